/*
 * Holds a list of voice commands, each pairing an action tag and description with the spoken texts
 * that trigger it. Load clears the list and rebuilds it from an XML file in the settings folder,
 * and Save writes the list back in the layout Load reads. FindActionFromText matches recognized
 * speech against the list. It tries an exact phrase first, then the first word, which passes the
 * remaining words back as a value, then the nearest text by edit distance relative to that text's
 * length. The constructor publishes each new instance through the static Manager field.
 */
using System;
using System.Collections.Generic; 
using System.Linq;
using System.Xml;


namespace MIRITIA.CoreAndroid
{
    public class VoiceCommandManager
    {
        /// <summary>
        /// File name that both Load and Save join to the settings folder.
        /// </summary>
        const string VOICE_COMMAND_SETIINGS = "VoiceCommands.xml";

        string m_settingsPath;
        string m_SoundPath;
        string m_soundError;

        /// <summary>
        /// Shared by Load, Save, FindActionFromText and GetCommandIndex. Commands returns this same
        /// list, so callers can change it in place.
        /// </summary>
        List<VoiceCommand> m_commands;
        /// <summary>
        /// Overwritten by every constructor call, so it refers to the most recently created
        /// manager.
        /// </summary>
        public static  VoiceCommandManager Manager;

        public VoiceCommandManager(string settingsPath, string soundPath)
        {
            m_settingsPath = settingsPath;
            m_SoundPath = soundPath;

            m_commands = new List<VoiceCommand>();

            Manager = this;
        }

        public List<VoiceCommand> Commands
        {
            get { return m_commands; }
        }

        public string SoundPath
        {
            get { return m_SoundPath; }
        }

        /// <summary>
        /// The list is cleared before the file check, so a missing file leaves it empty. A parse
        /// failure is swallowed and keeps only the commands added before the failure.
        /// </summary>
        public void Load()
        {
            string sFile = System.IO.Path.Combine(m_settingsPath, VOICE_COMMAND_SETIINGS);

            m_commands.Clear();

            if (System.IO.File.Exists(sFile))
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external DTDs and entities named in the file are not fetched.
                xmlDoc.XmlResolver = null;

                try
                {
                    xmlDoc.Load(sFile);

                    XmlNodeList nodes = xmlDoc.GetElementsByTagName("VOICE_COMMAND");
                    if (nodes != null)
                    {
 
                        System.Console.WriteLine("### nodelst "+ nodes.Count.ToString());
                        VoiceCommand command = null;
                        XmlNode node, attr;
                        for (int i = 0; i < nodes.Count; i++)
                        {
                            node = nodes.Item(i);

                            // VOICE_COMMAND elements without an ACTION attribute are skipped.
                            attr = node.Attributes.GetNamedItem("ACTION");
                            if (attr != null)
                            {
                                ActionCommand action = null;
                                int action_tag = MIRITIA.Core.StringConverter.StringToInt(attr.Value);

                                attr = node.Attributes.GetNamedItem("DESCRIPTION");
                                if (attr != null)
                                {
                                    string description = attr.Value;

                                    // An action is built only when DESCRIPTION is also present.
                                    // Without it the action stays null and the element is dropped.
                                    action = new ActionCommand((ushort)action_tag, description);
                                }

                                if (action != null && node.ChildNodes.Count > 0)
                                {
                                    command = new VoiceCommand(action);

                                    // Child names are not checked. Every child may add a
                                    // RECOGNIZE_TEXT, and a later AUTOLEARNING_TEXT replaces an
                                    // earlier one.
                                    foreach (XmlNode nd2 in node.ChildNodes)
                                    {
                                        attr = nd2.Attributes.GetNamedItem("RECOGNIZE_TEXT");
                                        if (attr != null)
                                        {
                                            command.TextToRecognize.Add(attr.Value);
                                        }
                                        attr = nd2.Attributes.GetNamedItem("AUTOLEARNING_TEXT");
                                        if (attr != null)
                                        {
                                            command.TextFromAutoLearning = attr.Value;
                                        }
                                    }

                                    // Commands with no recognize text are dropped, even when they
                                    // carry auto-learning text.
                                    if (command.TextToRecognize.Count > 0)
                                    {
                                        m_commands.Add(command);

                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }

            }
        }

       /// <summary>
       /// Overwrites the file with the whole list. Any failure is swallowed, so the file may be
       /// left unwritten or partly written.
       /// </summary>
       public void Save()
        {

            string sFile = System.IO.Path.Combine(m_settingsPath, VOICE_COMMAND_SETIINGS);

            XmlDocument xmlDoc = new XmlDocument();

            try
            {
                XmlDeclaration xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");
                xmlDoc.AppendChild(xmlDeclaration);
                XmlNode rootNode = xmlDoc.CreateElement("VOICE_COMMANDS");
                xmlDoc.AppendChild(rootNode);

                XmlNode nodeCommand, nodeText;
                XmlAttribute attr;
                VoiceCommand command;

                for (int i = 0; i < m_commands.Count; i++)
                {
                    command = m_commands[i];

                    nodeCommand = xmlDoc.CreateElement("VOICE_COMMAND");

                    attr = xmlDoc.CreateAttribute("ACTION");
                    attr.Value = command.Action.Tag.ToString();
                    nodeCommand.Attributes.Append(attr);

                    attr = xmlDoc.CreateAttribute("DESCRIPTION");
                    attr.Value = command.Action.Description;
                    nodeCommand.Attributes.Append(attr);


                    foreach (string txt in command.TextToRecognize)
                    {
                            nodeText = xmlDoc.CreateElement("RECOGNIZE_TEXTS");

                            attr = xmlDoc.CreateAttribute("RECOGNIZE_TEXT");
                            // Stored upper-cased because FindActionFromText compares upper-cased
                            // input against these texts. A Load and Save round trip therefore
                            // normalizes their case.
                            attr.Value = txt.ToUpper();
                            nodeText.Attributes.Append(attr);

                            nodeCommand.AppendChild(nodeText);
                    }
                    // The auto-learning text goes in its own RECOGNIZE_TEXTS child, which Load
                    // reads in the same child loop, and it keeps its case.
                    if (command.TextFromAutoLearning != null && command.TextFromAutoLearning != "")
                    {
                        nodeText = xmlDoc.CreateElement("RECOGNIZE_TEXTS");

                        attr = xmlDoc.CreateAttribute("AUTOLEARNING_TEXT");
                        attr.Value = command.TextFromAutoLearning;
                        nodeText.Attributes.Append(attr);

                        nodeCommand.AppendChild(nodeText);
                    }

                    rootNode.AppendChild(nodeCommand);
                }

                xmlDoc.Save(sFile);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Edit distance between two strings, found by dynamic programming. d[i,j] is the number of
        /// insertions, deletions and substitutions needed to turn the first i characters of s into
        /// the first j of t. For example, "ZOM" against "ZOOM" gives 1.
        /// </summary>
        private static class LevenshteinDistance
        {
            public static int Compute(string s, string t)
            {
                int n = s.Length;
                int m = t.Length;
                int[,] d = new int[n + 1, m + 1];

                if (n == 0)
                {
                    return m;
                }

                if (m == 0)
                {
                    return n;
                }

                // Fills the first column with 0..n, the cost of deleting i characters. The second
                // loop fills the first row with insertion costs in the same way.
                for (int i = 0; i <= n; d[i, 0] = i++)
                {
                }

                for (int j = 0; j <= m; d[0, j] = j++)
                {
                }

                for (int i = 1; i <= n; i++)
                {
                    for (int j = 1; j <= m; j++)
                    {
                        int cost = (t[j - 1] == s[i - 1]) ? 0 : 1;

                        // Cheapest of a deletion, an insertion, or a match or substitution at this
                        // cell.
                        d[i, j] = Math.Min(
                            Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1),
                            d[i - 1, j - 1] + cost);
                    }
                }

                return d[n, m];
            }
        }

        /// <summary>
        /// Returns null when nothing matches closely enough. sValue stays empty except on a
        /// first-word match.
        /// </summary>
        public ActionCommand FindActionFromText(string text, out string sValue)
        {
            // A fuzzy score must fall strictly below 30 percent to count. Each later command must
            // then beat the best score so far.
            double minPercentage = 30;
            ActionCommand autoActionCommand = null;
            sValue = "";
            Dictionary<string, int> dLevenshtein;
            double percentage = 30;

            // With no spaces in the text, aText[0] is the whole text.
            string[] aText = text.Split(' ');
            foreach (VoiceCommand  vc in m_commands)
            {
                List<string>  sList = new List<string>();
                sList = vc.TextToRecognize.Distinct().ToList();

                if (vc.TextFromAutoLearning != null && vc.TextFromAutoLearning != "")
                {
                    // Semicolon-separated alternatives are merged in without duplicates. They are
                    // compared as stored, not upper-cased.
                    string[] aList = vc.TextFromAutoLearning.Split(';');
                    for (int j = 0; j < aList.Length; j++)
                    {
                        if (!sList.Contains(aList[j])) sList.Add(aList[j]);
                    }
                }

                try
                {
                    // An exact whole-phrase match ends the search at once, even if an earlier
                    // command won on fuzzy score.
                    if (sList.Contains(text.ToUpper()))
                    {
                        autoActionCommand = vc.Action;
                        break;
                    }
                    else if (sList.Contains(aText[0].ToUpper()))
                    {
                        // First-word match: the remaining words are joined with single spaces and
                        // keep their case. With "ZOOM" listed, "ZOOM 5 meters" gives sValue "5
                        // meters".
                        autoActionCommand = vc.Action;
                        if (aText.Length > 1)
                        {
                            for (int i = 1; i < aText.Length; i++)
                            {
                                sValue = sValue + aText[i] + " ";
                            }
                        }
                        sValue = sValue.TrimEnd();
                        break;
                    }
                    else if (sList.Count > 1)
                    {
                        // Keys are unique because of the Distinct call and the Contains check, so
                        // Add cannot hit a duplicate.
                        dLevenshtein = new Dictionary<string, int>();
                        foreach (string sAux in sList)
                        {
                            dLevenshtein.Add(sAux, LevenshteinDistance.Compute(text.ToUpper(), sAux));
                        }

                        // OrderBy is stable, so a tie on distance goes to the entry earliest in
                        // the list. The score is distance over that entry's length: "ZOM" against
                        // "ZOOM" gives 1/4, or 25 percent, which passes.
                        KeyValuePair<string, int> dMinLevDistance = dLevenshtein.OrderBy(c => c.Value).FirstOrDefault();
                        percentage = ((double)dMinLevDistance.Value / (double)dMinLevDistance.Key.Length) * 100;
                    }
                    else if (sList.Count == 1)
                    {
                        string s1 = sList[0];
                        // A single entry is scored the same way.
                        int lvDistance = LevenshteinDistance.Compute(text.ToUpper(), s1);
                        percentage = ((double)lvDistance / (double)s1.Length) * 100;
                    }

                    // A fuzzy winner is kept unless a later command scores lower or matches
                    // exactly or by first word.
                    if (percentage < minPercentage)
                    {
                        minPercentage = percentage;
                        autoActionCommand = vc.Action;
                    }
                }
                catch
                {
                }
            }

            return autoActionCommand;
        }


        /// <summary>
        /// Returns the index of the first command whose action has this tag, or -1 when none has
        /// it.
        /// </summary>
        public int GetCommandIndex(ushort tag)
        {
            int index = -1;

            for (int i = 0; i < m_commands.Count; i++)
            {
                if (m_commands[i].Action.Tag == tag)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }
    }
}
