using System.Collections.Generic;

namespace MIRITIA.CoreAndroid
{
    /// <summary>
    /// An action the application can run by voice: its tag and its description.
    /// </summary>
    public class ActionCommand
    {
        public ushort Tag;
        public string Description;

        public ActionCommand(ushort tag, string description)
        {
            Tag = tag;
            Description = description;
        }
    }

    /// <summary>
    /// The texts that start an action: those to recognise, and the ';'-separated texts learnt
    /// automatically.
    /// </summary>
    public class VoiceCommand
    {
        public ActionCommand Action;
        public List<string> TextToRecognize;
        public string TextFromAutoLearning;

        public VoiceCommand(ActionCommand action)
        {
            Action = action;
            TextToRecognize = new List<string>();
            TextFromAutoLearning = "";
        }
    }
}
