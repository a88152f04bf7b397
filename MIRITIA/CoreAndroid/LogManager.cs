using System;
using System.IO;

namespace MIRITIA.CoreAndroid
{
    /// <summary>
    /// Application log: while Active, each line is appended with its time to LOG-yyyyMMdd.txt in
    /// LogPath (the external storage root unless set). Failures to write are ignored.
    /// </summary>
    public static class LogManager
    {
        private static object m_lock = new object();
        private static string m_sLogPath = null;

        public static bool Active = false;

        public static string AppVersion = "";

        /// <summary>
        /// Folder of the log files, ending with "/" so a file name can be appended.
        /// </summary>
        public static string LogPath
        {
            get
            {
                if (m_sLogPath == null)
                {
                    return FileUtils.GetDataPath(null);
                }
                return m_sLogPath;
            }
            set
            {
                m_sLogPath = (value.EndsWith("/") ? value : value + "/");
            }
        }

        public static void WriteLogFile(string sMsg)
        {
            if (!Active)
            {
                return;
            }

            try
            {
                lock (m_lock)
                {
                    string sFile = LogPath + "LOG-" + DateTime.Now.ToString("yyyyMMdd") + ".txt";
                    File.AppendAllText(sFile, DateTime.Now.ToString("HH:mm:ss.fff") + " - " + sMsg + System.Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }
}
