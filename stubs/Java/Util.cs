// Stand-in for Java.Util (UUID, Locale, regex, zip, concurrent): thin wrappers over .NET.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.Runtime;

namespace Java.Util
{
    public sealed partial class UUID : Java.Lang.Object
    {
        readonly Guid value;
        readonly string text;
        UUID(string text) { this.text = text.ToLowerInvariant(); value = Guid.Parse(text); }
        public static UUID FromString(string name)
        {
            try { return new UUID(name); }
            catch (FormatException) { throw new Java.Lang.IllegalArgumentException("Invalid UUID string: " + name); }
        }
        public override string ToString() { return text; }
        public override bool Equals(object obj) { var u = obj as UUID; return u != null && u.value == value; }
        public override int GetHashCode() { return value.GetHashCode(); }
    }

    public sealed partial class Locale : Java.Lang.Object
    {
        public Locale(string language) : this(language, "") { }
        public Locale(string language, string country) { Language = language ?? ""; Country = country ?? ""; }
        public string Language { get; private set; }
        public string Country { get; private set; }
        public static Locale Default { get; set; } = new Locale("en", "US");
        public static readonly Locale English = new Locale("en", "");
        public static readonly Locale Italy = new Locale("it", "IT");
        public static readonly Locale Italian = new Locale("it", "");
        public static readonly Locale German = new Locale("de", "");
        public static readonly Locale French = new Locale("fr", "");
        public static readonly Locale Root = new Locale("", "");
        public override string ToString() { return Country.Length == 0 ? Language : Language + "_" + Country; }
        public override bool Equals(object obj) { var l = obj as Locale; return l != null && l.Language == Language && l.Country == Country; }
        public override int GetHashCode() { return ToString().GetHashCode(); }
    }
}

namespace Java.Util.Regex
{
    public sealed partial class Pattern : Java.Lang.Object
    {
        readonly System.Text.RegularExpressions.Regex regex;
        readonly string pattern;
        Pattern(string p, RegexOptions o) { pattern = p; regex = new System.Text.RegularExpressions.Regex(p, o); }
        public const int CaseInsensitive = 2;
        public const int Multiline = 8;
        public const int Dotall = 32;
        public static Pattern Compile(string regex) { return new Pattern(regex, RegexOptions.None); }
        public static Pattern Compile(string regex, int flags)
        {
            var o = RegexOptions.None;
            if ((flags & CaseInsensitive) != 0) o |= RegexOptions.IgnoreCase;
            if ((flags & Multiline) != 0) o |= RegexOptions.Multiline;
            if ((flags & Dotall) != 0) o |= RegexOptions.Singleline;
            return new Pattern(regex, o);
        }
        public static bool Matches(string regex, Java.Lang.ICharSequence input) { return Compile(regex).Matcher(input.ToString()).Matches(); }
        public Matcher Matcher(string input) { return new Matcher(regex, input); }
        public Matcher Matcher(Java.Lang.ICharSequence input) { return new Matcher(regex, input.ToString()); }
        public override string ToString() { return pattern; }
    }

    public sealed partial class Matcher : Java.Lang.Object
    {
        readonly System.Text.RegularExpressions.Regex regex;
        readonly string input;
        System.Text.RegularExpressions.Match match;
        int from;
        internal Matcher(System.Text.RegularExpressions.Regex regex, string input) { this.regex = regex; this.input = input; }

        public bool Find()
        {
            if (from > input.Length) { match = null; return false; }
            match = regex.Match(input, from);
            if (!match.Success) { match = null; from = input.Length + 1; return false; }
            from = match.Length == 0 ? match.Index + 1 : match.Index + match.Length;
            return true;
        }
        public bool Matches()
        {
            var full = new System.Text.RegularExpressions.Regex("^(?:" + regex + ")$", regex.Options);
            System.Text.RegularExpressions.Match m = full.Match(input);
            match = m.Success ? regex.Match(input) : null;
            return m.Success;
        }
        public Matcher Reset() { from = 0; match = null; return this; }
        System.Text.RegularExpressions.Match M { get { if (match == null) throw new Java.Lang.IllegalStateException("No match found"); return match; } }
        public int GroupCount() { return regex.GetGroupNumbers().Length - 1; }
        public string Group() { return M.Value; }
        public string Group(int group) { Group g = M.Groups[group]; return g.Success ? g.Value : null; }
        public int Start() { return M.Index; }
        public int Start(int group) { return M.Groups[group].Index; }
        public int End() { return M.Index + M.Length; }
        public int End(int group) { Group g = M.Groups[group]; return g.Index + g.Length; }
    }
}

namespace Java.Util.Zip
{
    public partial class ZipEntry : Java.Lang.Object
    {
        public ZipEntry(string name) { Name = name; }
        public string Name { get; private set; }
        public bool IsDirectory { get { return Name.EndsWith("/"); } }
        public long Size { get; set; } = -1;
        public long Time { get; set; } = -1;
    }

    /// <summary>Writes a zip archive (deflated entries) to the stream.</summary>
    public partial class ZipOutputStream : Java.IO.OutputStream
    {
        readonly System.IO.Compression.ZipArchive archive;
        System.IO.Stream entry;
        public ZipOutputStream(System.IO.Stream output) { archive = new System.IO.Compression.ZipArchive(output, System.IO.Compression.ZipArchiveMode.Create, false); }
        public void PutNextEntry(ZipEntry e)
        {
            CloseEntry();
            var z = archive.CreateEntry(e.Name, System.IO.Compression.CompressionLevel.Optimal);
            if (e.Time > 0) z.LastWriteTime = DateTimeOffset.FromUnixTimeMilliseconds(e.Time);
            entry = z.Open();
            BaseStream = entry;
        }
        public void CloseEntry() { if (entry != null) { entry.Dispose(); entry = null; BaseStream = null; } }
        public override void Write(byte[] b, int off, int len)
        {
            if (entry == null) throw new Java.Util.Zip.ZipException("no current ZIP entry");
            entry.Write(b, off, len);
        }
        public override void Write(int b) { Write(new[] { (byte)b }, 0, 1); }
        public override void Flush() { }
        public void Finish() { CloseEntry(); }
        public override void Close() { CloseEntry(); archive.Dispose(); }
    }

    public partial class ZipException : Java.IO.IOException
    {
        public ZipException(string message) : base(message) { }
    }
}

namespace Java.Util.Concurrent
{
    /// <summary>Time units (a file imports this namespace; nothing in it is called).</summary>
    public partial class TimeUnit : Java.Lang.Object { }
}
