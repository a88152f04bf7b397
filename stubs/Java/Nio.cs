// Stand-in for Java.Nio ByteBuffer/ByteOrder: reads numbers from a byte array in a chosen byte order.
using System;

namespace Java.Nio
{
    public sealed partial class ByteOrder : Java.Lang.Object
    {
        readonly bool little;
        ByteOrder(bool little) { this.little = little; }
        public static readonly ByteOrder BigEndian = new ByteOrder(false);
        public static readonly ByteOrder LittleEndian = new ByteOrder(true);
        internal bool IsLittle { get { return little; } }
        public override string ToString() { return little ? "LITTLE_ENDIAN" : "BIG_ENDIAN"; }
    }

    public partial class ByteBuffer : Java.Lang.Object
    {
        readonly byte[] data;
        readonly int offset, capacity;
        int position;
        int limit;
        ByteOrder order = ByteOrder.BigEndian;

        ByteBuffer(byte[] data, int offset, int length) { this.data = data; this.offset = offset; capacity = length; limit = length; }

        public static ByteBuffer Wrap(byte[] array) { return new ByteBuffer(array, 0, array.Length); }
        public static ByteBuffer Wrap(byte[] array, int offset, int length) { var b = new ByteBuffer(array, 0, array.Length); b.position = offset; b.limit = offset + length; return b; }

        public ByteBuffer Order(ByteOrder bo) { order = bo; return this; }
        public ByteOrder Order() { return order; }
        public int Position() { return position; }
        public ByteBuffer Position(int p) { position = p; return this; }
        public byte[] ToArray() { return data; }
        public ByteBuffer Clear() { position = 0; limit = capacity; return this; }

        byte[] Take(int index, int n, bool advance)
        {
            if (index < 0 || index + n > limit) throw new BufferUnderflowException();
            var b = new byte[n];
            Array.Copy(data, offset + index, b, 0, n);
            if (order.IsLittle != BitConverter.IsLittleEndian) Array.Reverse(b);
            if (advance) position += n;
            return b;
        }
        void Put(int index, byte[] b, bool advance)
        {
            if (index < 0 || index + b.Length > limit) throw new BufferOverflowException();
            if (order.IsLittle != BitConverter.IsLittleEndian) Array.Reverse(b);
            Array.Copy(b, 0, data, offset + index, b.Length);
            if (advance) position += b.Length;
        }

        public sbyte Get() { return (sbyte)Take(position, 1, true)[0]; }
        public sbyte Get(int index) { return (sbyte)Take(index, 1, false)[0]; }
        public ByteBuffer Get(byte[] dst) { for (int i = 0; i < dst.Length; i++) dst[i] = (byte)Get(); return this; }
        public short GetShort() { return BitConverter.ToInt16(Take(position, 2, true), 0); }
        public short GetShort(int index) { return BitConverter.ToInt16(Take(index, 2, false), 0); }
        public int GetInt() { return BitConverter.ToInt32(Take(position, 4, true), 0); }
        public int GetInt(int index) { return BitConverter.ToInt32(Take(index, 4, false), 0); }
        public long GetLong() { return BitConverter.ToInt64(Take(position, 8, true), 0); }
        public float GetFloat() { return BitConverter.ToSingle(Take(position, 4, true), 0); }
        public float GetFloat(int index) { return BitConverter.ToSingle(Take(index, 4, false), 0); }
        public double GetDouble() { return BitConverter.ToDouble(Take(position, 8, true), 0); }
        public double GetDouble(int index) { return BitConverter.ToDouble(Take(index, 8, false), 0); }
        public ByteBuffer Put(sbyte b) { Put(position, new[] { (byte)b }, true); return this; }
        public ByteBuffer Put(byte[] src) { foreach (byte b in src) Put((sbyte)b); return this; }
        public ByteBuffer PutShort(short v) { Put(position, BitConverter.GetBytes(v), true); return this; }
        public ByteBuffer PutInt(int v) { Put(position, BitConverter.GetBytes(v), true); return this; }
        public ByteBuffer PutLong(long v) { Put(position, BitConverter.GetBytes(v), true); return this; }
        public ByteBuffer PutFloat(float v) { Put(position, BitConverter.GetBytes(v), true); return this; }
        public ByteBuffer PutDouble(double v) { Put(position, BitConverter.GetBytes(v), true); return this; }
    }

    public partial class BufferUnderflowException : Java.Lang.RuntimeException { }
    public partial class BufferOverflowException : Java.Lang.RuntimeException { }
}
