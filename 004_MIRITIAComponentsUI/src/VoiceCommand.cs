using System;
using System.Collections.Generic;

namespace MIRITIA.CoreAndroid
{
    /// <summary>
    /// An action a screen can run on a voice command: its numeric tag and the text describing it.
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
    /// The phrases that call one action: those written in the command file, and the ones learnt
    /// from use (kept ';'-separated in TextFromAutoLearning).
    /// </summary>
    public class VoiceCommand
    {
        public ActionCommand Action;
        public List<string> TextToRecognize = new List<string>();
        public string TextFromAutoLearning;

        public VoiceCommand(ActionCommand action)
        {
            Action = action;
        }
    }
}
