using System;
using System.IO;
using System.Xml;

using MIRITIA.Core;

namespace MIRITIA
{
    /// <summary>
    /// An XML file of named values: a root element holding one element per name. Values are read
    /// from the file at construction; with AutoSaveMode every Set writes the file at once,
    /// otherwise only Save does.
    /// </summary>
    public class XMLSettingsFile
    {
        private const string ROOT = "Settings";
        private const string ITEM = "Value";
        private const string NAME = "Name";

        private readonly string m_sFileName;
        private readonly XmlDocument m_doc;

        public bool AutoSaveMode;

        public XMLSettingsFile(string XMLFileName, string XMLTitle, bool AutoSave)
        {
            m_sFileName = XMLFileName;
            AutoSaveMode = AutoSave;
            m_doc = new XmlDocument();
            if (File.Exists(XMLFileName))
            {
                m_doc.Load(XMLFileName);
            }
            else
            {
                XmlElement root = m_doc.CreateElement(ROOT);
                root.SetAttribute("Title", XMLTitle);
                m_doc.AppendChild(root);
            }
        }

        public string FileName { get { return m_sFileName; } }

        public void Save()
        {
            m_doc.Save(m_sFileName);
        }

        private XmlElement FindItem(string sName)
        {
            foreach (XmlNode node in m_doc.DocumentElement.ChildNodes)
            {
                XmlElement e = node as XmlElement;
                if (e != null && e.Name == ITEM && e.GetAttribute(NAME) == sName)
                    return e;
            }
            return null;
        }

        public string GetStringValue(string sName, string sDefault)
        {
            XmlElement e = FindItem(sName);
            return e != null ? e.InnerText : sDefault;
        }

        public void SetStringValue(string sName, string sValue)
        {
            XmlElement e = FindItem(sName);
            if (e == null)
            {
                e = m_doc.CreateElement(ITEM);
                e.SetAttribute(NAME, sName);
                m_doc.DocumentElement.AppendChild(e);
            }
            e.InnerText = sValue;
            if (AutoSaveMode)
                Save();
        }

        public int GetIntValue(string sName, int iDefault)
        {
            XmlElement e = FindItem(sName);
            return e != null ? StringConverter.StringToInt(e.InnerText) : iDefault;
        }

        public void SetIntValue(string sName, int iValue)
        {
            SetStringValue(sName, iValue.ToString());
        }

        public bool GetBoolValue(string sName, bool bDefault)
        {
            XmlElement e = FindItem(sName);
            return e != null ? e.InnerText == bool.TrueString : bDefault;
        }

        public void SetBoolValue(string sName, bool bValue)
        {
            SetStringValue(sName, bValue.ToString());
        }
    }
}
