// Stand-in for Java.IO: File over System.IO, Java-style streams, and object streams that write
// Java's DataOutput format (big-endian numbers, modified UTF-8 strings).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Android.Runtime;

namespace Java.IO
{
    public partial interface ISerializable : IJavaObject { }
    public partial interface ICloseable : IJavaObject { void Close(); }
    public partial interface IFileFilter : IJavaObject { bool Accept(File pathname); }

    public partial class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
        public IOException(string message, System.Exception cause) : base(message, cause) { }
    }
    public partial class FileNotFoundException : IOException
    {
        public FileNotFoundException() { }
        public FileNotFoundException(string message) : base(message) { }
    }
    public partial class EOFException : IOException
    {
        public EOFException() { }
        public EOFException(string message) : base(message) { }
    }
    public partial class UTFDataFormatException : IOException
    {
        public UTFDataFormatException(string message) : base(message) { }
    }

    public partial class File : Java.Lang.Object, ISerializable
    {
        public static readonly string Separator = "/";
        readonly string path;

        public File(string pathname) { path = pathname ?? throw new Java.Lang.NullPointerException(); }
        public File(string parent, string child) { path = parent == null ? child : System.IO.Path.Combine(parent, child); }
        public File(File parent, string child) : this(parent == null ? null : parent.path, child) { }

        public string Path { get { return path; } }
        public string AbsolutePath { get { return System.IO.Path.GetFullPath(path); } }
        public string Name { get { return System.IO.Path.GetFileName(path.TrimEnd('/')); } }
        public string Parent { get { return System.IO.Path.GetDirectoryName(AbsolutePath); } }
        public bool IsDirectory { get { return System.IO.Directory.Exists(path); } }
        public bool IsFile { get { return System.IO.File.Exists(path); } }

        public bool Exists() { return System.IO.File.Exists(path) || System.IO.Directory.Exists(path); }
        public bool CanRead() { return Exists(); }
        public bool CanWrite() { return Exists(); }
        public long Length() { return System.IO.File.Exists(path) ? new System.IO.FileInfo(path).Length : 0; }

        public bool Delete()
        {
            if (System.IO.File.Exists(path)) { System.IO.File.Delete(path); return true; }
            if (System.IO.Directory.Exists(path))
            {
                if (System.IO.Directory.GetFileSystemEntries(path).Length > 0) return false;
                System.IO.Directory.Delete(path);
                return true;
            }
            return false;
        }

        public string[] List()
        {
            if (!System.IO.Directory.Exists(path)) return null;
            var names = new List<string>();
            foreach (string e in System.IO.Directory.GetFileSystemEntries(path)) names.Add(System.IO.Path.GetFileName(e));
            return names.ToArray();
        }
        public File[] ListFiles()
        {
            if (!System.IO.Directory.Exists(path)) return null;
            var files = new List<File>();
            foreach (string e in System.IO.Directory.GetFileSystemEntries(path)) files.Add(new File(e));
            return files.ToArray();
        }
        public File[] ListFiles(IFileFilter filter)
        {
            File[] all = ListFiles();
            if (all == null || filter == null) return all;
            return Array.FindAll(all, f => filter.Accept(f));
        }

        public override string ToString() { return path; }
        public override bool Equals(object obj) { return obj is File && ((File)obj).AbsolutePath == AbsolutePath; }
        public override int GetHashCode() { return AbsolutePath.GetHashCode(); }
    }

    /// <summary>A Java-style input stream over a .NET stream (Read() gives -1 at the end).</summary>
    public partial class InputStream : Java.Lang.Object, ICloseable
    {
        protected System.IO.Stream BaseStream;
        protected InputStream() { }
        public InputStream(System.IO.Stream s) { BaseStream = s; }
        public virtual int Read() { try { return BaseStream.ReadByte(); } catch (System.IO.IOException e) { throw new IOException(e.Message, e); } }
        public virtual int Read(byte[] b) { return Read(b, 0, b.Length); }
        public virtual int Read(byte[] b, int off, int len)
        {
            if (len == 0) return 0;
            int n;
            try { n = BaseStream.Read(b, off, len); } catch (System.IO.IOException e) { throw new IOException(e.Message, e); }
            return n == 0 ? -1 : n;
        }
        public virtual int Available() { return BaseStream != null && BaseStream.CanSeek ? (int)(BaseStream.Length - BaseStream.Position) : 0; }
        public virtual long Skip(long n) { long k = 0; while (k < n && Read() >= 0) k++; return k; }
        public virtual void Close() { if (BaseStream != null) BaseStream.Dispose(); }
        public static implicit operator System.IO.Stream(InputStream s) { return s == null ? null : s.BaseStream; }
    }

    public partial class OutputStream : Java.Lang.Object, ICloseable
    {
        protected System.IO.Stream BaseStream;
        protected OutputStream() { }
        public OutputStream(System.IO.Stream s) { BaseStream = s; }
        public virtual void Write(int b) { BaseStream.WriteByte((byte)b); }
        public virtual void Write(byte[] b) { Write(b, 0, b.Length); }
        public virtual void Write(byte[] b, int off, int len)
        {
            try { BaseStream.Write(b, off, len); } catch (System.IO.IOException e) { throw new IOException(e.Message, e); }
        }
        public virtual void Flush() { BaseStream.Flush(); }
        public virtual void Close() { if (BaseStream != null) BaseStream.Dispose(); }
        public static implicit operator System.IO.Stream(OutputStream s) { return s == null ? null : s.BaseStream; }
    }

    public partial class FileInputStream : InputStream
    {
        public FileInputStream(string name) : this(new File(name)) { }
        public FileInputStream(File file)
        {
            if (!file.IsFile) throw new FileNotFoundException(file.Path + ": open failed: ENOENT (No such file or directory)");
            BaseStream = System.IO.File.OpenRead(file.Path);
        }
    }

    public partial class FileOutputStream : OutputStream
    {
        public FileOutputStream(string name) : this(new File(name), false) { }
        public FileOutputStream(string name, bool append) : this(new File(name), append) { }
        public FileOutputStream(File file) : this(file, false) { }
        public FileOutputStream(File file, bool append)
        {
            try { BaseStream = new System.IO.FileStream(file.Path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create); }
            catch (System.IO.IOException e) { throw new FileNotFoundException(file.Path + ": " + e.Message); }
            catch (UnauthorizedAccessException e) { throw new FileNotFoundException(file.Path + ": " + e.Message); }
        }
    }

    public partial class ByteArrayOutputStream : OutputStream
    {
        public ByteArrayOutputStream() { BaseStream = new System.IO.MemoryStream(); }
        public byte[] ToByteArray() { return ((System.IO.MemoryStream)BaseStream).ToArray(); }
        public int Size() { return (int)BaseStream.Length; }
        public override string ToString() { return Encoding.UTF8.GetString(ToByteArray()); }
    }

    public partial class ByteArrayInputStream : InputStream
    {
        public ByteArrayInputStream(byte[] buf) { BaseStream = new System.IO.MemoryStream(buf, false); }
    }

    /// <summary>Writes primitives as java.io.DataOutput does; objects go to a side list by reference.</summary>
    public partial class ObjectOutputStream : OutputStream
    {
        internal readonly List<object> Objects = new List<object>();
        public ObjectOutputStream(System.IO.Stream output) { BaseStream = output; }
        public ObjectOutputStream(OutputStream output) { BaseStream = (System.IO.Stream)output; }

        void Big(byte[] b) { if (BitConverter.IsLittleEndian) Array.Reverse(b); Write(b, 0, b.Length); }
        public void DefaultWriteObject() { }
        public void WriteBoolean(bool v) { Write(v ? 1 : 0); }
        public void WriteByte(int v) { Write(v); }
        public void WriteShort(int v) { Big(BitConverter.GetBytes((short)v)); }
        public void WriteInt(int v) { Big(BitConverter.GetBytes(v)); }
        public void WriteFloat(float v) { Big(BitConverter.GetBytes(v)); }
        public void WriteDouble(double v) { Big(BitConverter.GetBytes(v)); }
        public void WriteUTF(string s)
        {
            if (s == null) throw new Java.Lang.NullPointerException();
            var bytes = new List<byte>();
            foreach (char c in s)
            {
                if (c >= 1 && c <= 0x7f) bytes.Add((byte)c);
                else if (c <= 0x7ff) { bytes.Add((byte)(0xc0 | (c >> 6))); bytes.Add((byte)(0x80 | (c & 0x3f))); }
                else { bytes.Add((byte)(0xe0 | (c >> 12))); bytes.Add((byte)(0x80 | ((c >> 6) & 0x3f))); bytes.Add((byte)(0x80 | (c & 0x3f))); }
            }
            if (bytes.Count > 65535) throw new UTFDataFormatException("encoded string too long: " + bytes.Count + " bytes");
            WriteShort(bytes.Count);
            Write(bytes.ToArray());
        }
        public void WriteObject(object obj) { Objects.Add(obj); WriteInt(Objects.Count - 1); }
    }

    public partial class ObjectInputStream : InputStream
    {
        internal List<object> Objects = new List<object>();
        public ObjectInputStream(System.IO.Stream input) { BaseStream = input; }
        public ObjectInputStream(InputStream input) { BaseStream = (System.IO.Stream)input; }

        byte[] Big(int n)
        {
            var b = new byte[n];
            int got = 0;
            while (got < n)
            {
                int k = BaseStream.Read(b, got, n - got);
                if (k <= 0) throw new EOFException();
                got += k;
            }
            if (BitConverter.IsLittleEndian) Array.Reverse(b);
            return b;
        }
        public void DefaultReadObject() { }
        public bool ReadBoolean() { return Big(1)[0] != 0; }
        public sbyte ReadByte() { return (sbyte)Big(1)[0]; }
        public short ReadShort() { return BitConverter.ToInt16(Big(2), 0); }
        public char ReadChar() { return (char)BitConverter.ToUInt16(Big(2), 0); }
        public int ReadInt() { return BitConverter.ToInt32(Big(4), 0); }
        public float ReadFloat() { return BitConverter.ToSingle(Big(4), 0); }
        public double ReadDouble() { return BitConverter.ToDouble(Big(8), 0); }
        public string ReadUTF()
        {
            int len = (ushort)ReadShort();
            byte[] b = new byte[len];
            int got = 0;
            while (got < len) { int k = BaseStream.Read(b, got, len - got); if (k <= 0) throw new EOFException(); got += k; }
            var sb = new StringBuilder();
            for (int i = 0; i < len; )
            {
                int c = b[i];
                if (c < 0x80) { sb.Append((char)c); i++; }
                else if ((c & 0xe0) == 0xc0) { sb.Append((char)(((c & 0x1f) << 6) | (b[i + 1] & 0x3f))); i += 2; }
                else { sb.Append((char)(((c & 0x0f) << 12) | ((b[i + 1] & 0x3f) << 6) | (b[i + 2] & 0x3f))); i += 3; }
            }
            return sb.ToString();
        }
        public Java.Lang.Object ReadObject() { return Objects[ReadInt()] as Java.Lang.Object; }
    }

    /// <summary>Copies a serializable object the way passing it through an Intent or Bundle does:
    /// a new instance that gets what the original's writeObject wrote, through its readObject.</summary>
    public static partial class Serialization
    {
        public static object Copy(object value)
        {
            var s = value as ISerializable;
            if (s == null) return value;
            Type t = value.GetType();
            MethodInfo write = FindExport(t, "writeObject");
            MethodInfo read = FindExport(t, "readObject");
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (write == null || read == null || ctor == null) return value;
            var mem = new System.IO.MemoryStream();
            var output = new ObjectOutputStream(mem);
            Invoke(write, value, output);
            object copy = ctor.Invoke(null);
            mem.Position = 0;
            var input = new ObjectInputStream(mem);
            foreach (object o in output.Objects) input.Objects.Add(Copy(o));
            Invoke(read, copy, input);
            return copy;
        }

        static void Invoke(MethodInfo m, object target, object arg)
        {
            try { m.Invoke(target, new[] { arg }); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        static MethodInfo FindExport(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = m.GetCustomAttribute<Java.Interop.ExportAttribute>();
                    if (a != null && a.Name == name) return m;
                }
            return null;
        }
    }
}

namespace Java.Net
{
    public partial class URI : Java.Lang.Object
    {
        readonly string text;
        public URI(string text) { this.text = text; }
        public override string ToString() { return text; }
    }
}
