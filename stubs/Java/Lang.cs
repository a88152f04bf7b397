// Stand-in for the Java.Lang binding types: plain .NET classes, no Java VM behind them.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
    public partial interface ICharSequence : IJavaObject, IEnumerable<char>
    {
        char CharAt(int index);
        int Length();
        string ToString();
    }

    public partial interface IRunnable : IJavaObject
    {
        void Run();
    }


    /// <summary>Base of every bound Java type; here a plain object that keeps a (zero) handle.</summary>
    public partial class Object : IJavaObject, IDisposable
    {
        static readonly Dictionary<IntPtr, Object> peers = new Dictionary<IntPtr, Object>();
        IntPtr handle;

        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { SetHandle(handle, transfer); }

        public IntPtr Handle { get { return handle; } }
        protected virtual IntPtr ThresholdClass { get { return IntPtr.Zero; } }
        protected virtual Type ThresholdType { get { return GetType(); } }

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            handle = value;
            if (value != IntPtr.Zero)
                lock (peers) peers[value] = this;
        }


        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class
        {
            if (handle == IntPtr.Zero) return null;
            lock (peers)
            {
                Object o;
                return peers.TryGetValue(handle, out o) ? o as T : null;
            }
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class
        {
            return GetObject<T>(handle, transfer);
        }

        public T JavaCast<T>() where T : class { return this as T; }

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing)
        {
            if (handle != IntPtr.Zero)
                lock (peers) peers.Remove(handle);
        }

        public static implicit operator Object(string value) { return value == null ? null : new Java.Lang.String(value); }
        public static implicit operator Object(int value) { return new Java.Lang.Integer(value); }
        public static implicit operator Object(bool value) { return new Java.Lang.Boolean(value); }
        public static implicit operator Object(double value) { return new Java.Lang.Double(value); }
        public static implicit operator Object(float value) { return new Java.Lang.Float(value); }
        public static implicit operator Object(long value) { return new Java.Lang.Long(value); }
        public static implicit operator Object(byte[] value) { return value == null ? null : new JavaArray<byte>(value); }
        public static explicit operator byte[](Object value) { return value == null ? null : ((JavaArray<byte>)value).Copy(); }
        public static implicit operator Object(int[] value) { return value == null ? null : new JavaArray<int>(value); }
        public static explicit operator int[](Object value) { return value == null ? null : ((JavaArray<int>)value).Copy(); }
        public static implicit operator Object(long[] value) { return value == null ? null : new JavaArray<long>(value); }
        public static explicit operator long[](Object value) { return value == null ? null : ((JavaArray<long>)value).Copy(); }
        public static implicit operator Object(float[] value) { return value == null ? null : new JavaArray<float>(value); }
        public static explicit operator float[](Object value) { return value == null ? null : ((JavaArray<float>)value).Copy(); }
        public static implicit operator Object(double[] value) { return value == null ? null : new JavaArray<double>(value); }
        public static explicit operator double[](Object value) { return value == null ? null : ((JavaArray<double>)value).Copy(); }
        public static implicit operator Object(bool[] value) { return value == null ? null : new JavaArray<bool>(value); }
        public static explicit operator bool[](Object value) { return value == null ? null : ((JavaArray<bool>)value).Copy(); }
        public static implicit operator Object(string[] value) { return value == null ? null : new JavaArray<string>(value); }
        public static explicit operator string[](Object value) { return value == null ? null : ((JavaArray<string>)value).Copy(); }
        public static explicit operator string(Object value) { return value == null ? null : value.ToString(); }
        public static explicit operator int(Object value) { return Convert.ToInt32(((Java.Lang.Number)value).DoubleValue()); }
        public static explicit operator bool(Object value) { return ((Java.Lang.Boolean)value).BooleanValue(); }
        public static explicit operator double(Object value) { return ((Java.Lang.Number)value).DoubleValue(); }
        public static explicit operator long(Object value) { return ((Java.Lang.Number)value).LongValue(); }
        public static explicit operator float(Object value) { return (float)((Java.Lang.Number)value).DoubleValue(); }
    }

    /// <summary>An array passed as a Java object: a copy of the managed array, copied again when read back.</summary>
    public sealed partial class JavaArray<T> : Object
    {
        readonly T[] items;
        public JavaArray(T[] items) { this.items = (T[])items.Clone(); }
        public T[] Copy() { return (T[])items.Clone(); }
        public int Length { get { return items.Length; } }
    }

    public sealed partial class String : Object, ICharSequence
    {
        readonly string value;
        public String() { value = ""; }
        public String(string value) { this.value = value ?? ""; }
        public String(byte[] data) : this(data, 0, data.Length) { }
        public String(byte[] data, int offset, int byteCount) { value = System.Text.Encoding.UTF8.GetString(data, offset, byteCount); }
        public String(byte[] data, string charsetName) { value = System.Text.Encoding.GetEncoding(charsetName).GetString(data); }
        public String(char[] data) { value = new string(data); }
        public String(char[] data, int offset, int charCount) { value = new string(data, offset, charCount); }
        public byte[] GetBytes() { return System.Text.Encoding.UTF8.GetBytes(value); }
        public char CharAt(int index) { return value[index]; }
        public int Length() { return value.Length; }
        public override string ToString() { return value; }
        public override bool Equals(object obj) { return obj != null && obj.ToString() == value; }
        public override int GetHashCode() { return value.GetHashCode(); }
        public IEnumerator<char> GetEnumerator() { return value.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return value.GetEnumerator(); }
        public static implicit operator String(string value) { return value == null ? null : new String(value); }
        public static implicit operator string(String value) { return value == null ? null : value.value; }
    }

    /// <summary>A boxed Java number; it converts like a .NET number (Convert.ToDouble and the like).</summary>
    public abstract partial class Number : Object, IConvertible
    {
        public abstract double DoubleValue();
        public virtual long LongValue() { return (long)DoubleValue(); }
        public virtual int IntValue() { return (int)DoubleValue(); }
        public virtual float FloatValue() { return (float)DoubleValue(); }
        public virtual short ShortValue() { return (short)IntValue(); }

        protected virtual IConvertible Value { get { return DoubleValue(); } }
        TypeCode IConvertible.GetTypeCode() { return Value.GetTypeCode(); }
        bool IConvertible.ToBoolean(IFormatProvider p) { return Value.ToBoolean(p); }
        byte IConvertible.ToByte(IFormatProvider p) { return Value.ToByte(p); }
        char IConvertible.ToChar(IFormatProvider p) { return Value.ToChar(p); }
        DateTime IConvertible.ToDateTime(IFormatProvider p) { return Value.ToDateTime(p); }
        decimal IConvertible.ToDecimal(IFormatProvider p) { return Value.ToDecimal(p); }
        double IConvertible.ToDouble(IFormatProvider p) { return Value.ToDouble(p); }
        short IConvertible.ToInt16(IFormatProvider p) { return Value.ToInt16(p); }
        int IConvertible.ToInt32(IFormatProvider p) { return Value.ToInt32(p); }
        long IConvertible.ToInt64(IFormatProvider p) { return Value.ToInt64(p); }
        sbyte IConvertible.ToSByte(IFormatProvider p) { return Value.ToSByte(p); }
        float IConvertible.ToSingle(IFormatProvider p) { return Value.ToSingle(p); }
        string IConvertible.ToString(IFormatProvider p) { return Value.ToString(p); }
        object IConvertible.ToType(Type t, IFormatProvider p) { return Value.ToType(t, p); }
        ushort IConvertible.ToUInt16(IFormatProvider p) { return Value.ToUInt16(p); }
        uint IConvertible.ToUInt32(IFormatProvider p) { return Value.ToUInt32(p); }
        ulong IConvertible.ToUInt64(IFormatProvider p) { return Value.ToUInt64(p); }
    }

    public sealed partial class Short : Number
    {
        readonly short value;
        public Short(short value) { this.value = value; }
        public override double DoubleValue() { return value; }
        public override short ShortValue() { return value; }
        protected override IConvertible Value { get { return value; } }
        public override string ToString() { return value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        public override bool Equals(object obj) { return obj is Short && ((Short)obj).value == value; }
        public override int GetHashCode() { return value; }
    }

    public sealed partial class Integer : Number
    {
        readonly int value;
        public Integer(int value) { this.value = value; }
        public override double DoubleValue() { return value; }
        public override int IntValue() { return value; }
        protected override IConvertible Value { get { return value; } }
        public override string ToString() { return value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        public override bool Equals(object obj) { return obj is Integer && ((Integer)obj).value == value; }
        public override int GetHashCode() { return value; }
        public const int MaxValue = int.MaxValue;
        public const int MinValue = int.MinValue;
    }

    public sealed partial class Long : Number
    {
        readonly long value;
        public Long(long value) { this.value = value; }
        public override double DoubleValue() { return value; }
        public override long LongValue() { return value; }
        protected override IConvertible Value { get { return value; } }
        public override string ToString() { return value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        public override bool Equals(object obj) { return obj is Long && ((Long)obj).value == value; }
        public override int GetHashCode() { return value.GetHashCode(); }
    }

    public sealed partial class Float : Number
    {
        readonly float value;
        public Float(float value) { this.value = value; }
        public override double DoubleValue() { return value; }
        public override float FloatValue() { return value; }
        protected override IConvertible Value { get { return value; } }
        public override string ToString() { return value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        public override bool Equals(object obj) { return obj is Float && ((Float)obj).value.Equals(value); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public static bool IsNaN(float f) { return float.IsNaN(f); }
        public const float MaxValue = float.MaxValue;
        public const float MinValue = float.Epsilon;
    }

    public sealed partial class Double : Number
    {
        readonly double value;
        public Double(double value) { this.value = value; }
        public override double DoubleValue() { return value; }
        public override string ToString() { return value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        public override bool Equals(object obj) { return obj is Double && ((Double)obj).value.Equals(value); }
        public override int GetHashCode() { return value.GetHashCode(); }
    }

    public sealed partial class Boolean : Object
    {
        readonly bool value;
        public Boolean(bool value) { this.value = value; }
        public bool BooleanValue() { return value; }
        public override string ToString() { return value ? "true" : "false"; }
        public override bool Equals(object obj) { return obj is Boolean && ((Boolean)obj).value == value; }
        public override int GetHashCode() { return value ? 1 : 0; }
    }

    public sealed partial class StringBuilder : Object, ICharSequence
    {
        readonly System.Text.StringBuilder sb;
        public StringBuilder() { sb = new System.Text.StringBuilder(); }
        public StringBuilder(string s) { sb = new System.Text.StringBuilder(s); }
        public StringBuilder Append(string s) { sb.Append(s); return this; }
        public StringBuilder Append(char c) { sb.Append(c); return this; }
        public StringBuilder Append(int i) { sb.Append(i); return this; }
        public StringBuilder Append(object o) { sb.Append(o); return this; }
        public StringBuilder Insert(int offset, string s) { sb.Insert(offset, s); return this; }
        public StringBuilder Delete(int start, int end) { if (end > sb.Length) end = sb.Length; sb.Remove(start, end - start); return this; }
        public int IndexOf(string s) { return sb.ToString().IndexOf(s, StringComparison.Ordinal); }
        public string Substring(int start, int end) { return sb.ToString(start, end - start); }
        public StringBuilder Reverse() { var a = sb.ToString().ToCharArray(); Array.Reverse(a); sb.Clear().Append(a); return this; }
        public char CharAt(int index) { return sb[index]; }
        public int Length() { return sb.Length; }
        public void SetLength(int len) { sb.Length = len; }
        public override string ToString() { return sb.ToString(); }
        public IEnumerator<char> GetEnumerator() { return sb.ToString().GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public partial class Runnable : Object, IRunnable
    {
        readonly Action action;
        public Runnable(Action action) { this.action = action; }
        public virtual void Run() { if (action != null) action(); }
    }

    public static partial class JavaSystem
    {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        public static long NanoTime() { return (long)(clock.ElapsedTicks * (1e9 / System.Diagnostics.Stopwatch.Frequency)); }
        public static long CurrentTimeMillis() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
        public static string GetProperty(string key) { return key == "line.separator" ? "\n" : null; }
        public static void Exit(int status) { System.Environment.Exit(status); }
    }

    public static partial class Math
    {
        public static double Abs(double a) { return System.Math.Abs(a); }
        public static double Sqrt(double a) { return System.Math.Sqrt(a); }
        public static double Sin(double a) { return System.Math.Sin(a); }
        public static double Cos(double a) { return System.Math.Cos(a); }
        public static double Atan2(double y, double x) { return System.Math.Atan2(y, x); }
        public static double Pow(double a, double b) { return System.Math.Pow(a, b); }
        public static long Round(double a) { return (long)System.Math.Floor(a + 0.5); }
        public static int Round(float a) { return (int)System.Math.Floor(a + 0.5f); }
        public static double Floor(double a) { return System.Math.Floor(a); }
        public static int Max(int a, int b) { return System.Math.Max(a, b); }
        public static int Min(int a, int b) { return System.Math.Min(a, b); }
        public static double Max(double a, double b) { return System.Math.Max(a, b); }
        public static double Min(double a, double b) { return System.Math.Min(a, b); }
    }

    public partial class StackTraceElement : Object
    {
        readonly string text;
        public StackTraceElement(string text) { this.text = text; }
        public override string ToString() { return text; }
    }

    public partial class Throwable : System.Exception, IJavaObject
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception cause) : base(message, cause) { }
        public Throwable(IntPtr handle, JniHandleOwnership transfer) { }
        public IntPtr Handle { get { return IntPtr.Zero; } }
        public Throwable Cause { get { return InnerException as Throwable; } }
        public StackTraceElement[] GetStackTrace()
        {
            var list = new List<StackTraceElement>();
            foreach (string line in (StackTrace ?? "").Split('\n'))
                if (line.Trim().Length > 0) list.Add(new StackTraceElement(line.Trim()));
            return list.ToArray();
        }
        public void PrintStackTrace() { Console.Error.WriteLine(ToString()); }
        public static Throwable FromException(System.Exception e) { return e as Throwable ?? new Throwable(e.Message, e); }
        public void Dispose() { }
    }

    public partial class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception cause) : base(message, cause) { }
    }
    public partial class Error : Throwable
    {
        public Error() { }
        public Error(string message) : base(message) { }
    }
    public partial class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
        public RuntimeException(string message, System.Exception cause) : base(message, cause) { }
    }
    public partial class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }
    public partial class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }
    public partial class NullPointerException : RuntimeException
    {
        public NullPointerException() { }
        public NullPointerException(string message) : base(message) { }
    }
    public partial class NumberFormatException : IllegalArgumentException
    {
        public NumberFormatException() { }
        public NumberFormatException(string message) : base(message) { }
    }
    public partial class SecurityException : RuntimeException
    {
        public SecurityException() { }
        public SecurityException(string message) : base(message) { }
    }
    public partial class ClassNotFoundException : Exception
    {
        public ClassNotFoundException() { }
        public ClassNotFoundException(string message) : base(message) { }
    }
    public partial class InterruptedException : Exception
    {
        public InterruptedException() { }
        public InterruptedException(string message) : base(message) { }
    }
    public partial class OutOfMemoryError : Error
    {
        public OutOfMemoryError() { }
        public OutOfMemoryError(string message) : base(message) { }
    }
}
