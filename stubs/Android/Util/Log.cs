// Stand-in for Android.Util Log/Patterns: log lines go to standard error (and a list the host can read).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Android.Util
{
    public enum LogPriority { Verbose = 2, Debug = 3, Info = 4, Warn = 5, Error = 6, Assert = 7 }

    public static partial class Log
    {
        /// <summary>Lowest priority written to standard error (default Warn; every line is kept in Lines).</summary>
        public static LogPriority EchoLevel = LogPriority.Warn;
        static readonly List<string> lines = new List<string>();

        public static IList<string> Lines { get { lock (lines) return lines.ToArray(); } }

        static int Write(LogPriority p, string tag, string msg, Exception e)
        {
            string line = p.ToString().Substring(0, 1) + "/" + tag + ": " + msg + (e == null ? "" : "\n" + e);
            lock (lines) { lines.Add(line); if (lines.Count > 5000) lines.RemoveRange(0, 1000); }
            if (p >= EchoLevel) Console.Error.WriteLine(line);
            return line.Length;
        }

        public static int V(string tag, string msg) { return Write(LogPriority.Verbose, tag, msg, null); }
        public static int Verbose(string tag, string msg) { return Write(LogPriority.Verbose, tag, msg, null); }
        public static int D(string tag, string msg) { return Write(LogPriority.Debug, tag, msg, null); }
        public static int Debug(string tag, string msg) { return Write(LogPriority.Debug, tag, msg, null); }
        public static int Debug(string tag, string format, params object[] args) { return Write(LogPriority.Debug, tag, string.Format(format, args), null); }
        public static int I(string tag, string msg) { return Write(LogPriority.Info, tag, msg, null); }
        public static int Info(string tag, string msg) { return Write(LogPriority.Info, tag, msg, null); }
        public static int Info(string tag, string format, params object[] args) { return Write(LogPriority.Info, tag, string.Format(format, args), null); }
        public static int W(string tag, string msg) { return Write(LogPriority.Warn, tag, msg, null); }
        public static int Warn(string tag, string msg) { return Write(LogPriority.Warn, tag, msg, null); }
        public static int Warn(string tag, string format, params object[] args) { return Write(LogPriority.Warn, tag, string.Format(format, args), null); }
        public static int E(string tag, string msg) { return Write(LogPriority.Error, tag, msg, null); }
        public static int E(string tag, string msg, Java.Lang.Throwable tr) { return Write(LogPriority.Error, tag, msg, tr); }
        public static int Error(string tag, string msg) { return Write(LogPriority.Error, tag, msg, null); }
        public static int Error(string tag, string format, params object[] args) { return Write(LogPriority.Error, tag, string.Format(format, args), null); }
        public static int Error(string tag, Java.Lang.Throwable tr, string msg) { return Write(LogPriority.Error, tag, msg, tr); }
        public static int Error(string tag, string msg, Exception tr) { return Write(LogPriority.Error, tag, msg, tr); }
    }

    public static partial class Patterns
    {
        public static readonly Java.Util.Regex.Pattern EmailAddress = Java.Util.Regex.Pattern.Compile(
            "[a-zA-Z0-9\\+\\.\\_\\%\\-\\+]{1,256}\\@[a-zA-Z0-9][a-zA-Z0-9\\-]{0,64}(\\.[a-zA-Z0-9][a-zA-Z0-9\\-]{0,25})+");
        public static readonly Java.Util.Regex.Pattern IpAddress = Java.Util.Regex.Pattern.Compile(
            "((25[0-5]|2[0-4][0-9]|[0-1][0-9]{2}|[1-9][0-9]|[1-9])\\.(25[0-5]|2[0-4][0-9]|[0-1][0-9]{2}|[1-9][0-9]|[1-9]|0)\\.(25[0-5]|2[0-4][0-9]|[0-1][0-9]{2}|[1-9][0-9]|[1-9]|0)\\.(25[0-5]|2[0-4][0-9]|[0-1][0-9]{2}|[1-9][0-9]|[0-9]))");
        public static readonly Java.Util.Regex.Pattern Phone = Java.Util.Regex.Pattern.Compile("(\\+[0-9]+[\\- \\.]*)?(\\([0-9]+\\)[\\- \\.]*)?([0-9][0-9\\- \\.]+[0-9])");
    }
}
