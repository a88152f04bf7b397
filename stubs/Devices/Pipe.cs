// Stand-in link plumbing: a one-way byte pipe and the stream ends a socket and a stand-in device hold.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Stubs.Devices
{
    /// <summary>One direction of a link: writes queue bytes, reads block until bytes come or the pipe closes.</summary>
    public partial class Pipe
    {
        readonly Queue<byte> bytes = new Queue<byte>();
        bool closed;

        public bool IsClosed { get { lock (bytes) return closed; } }

        public void Write(byte[] buffer, int offset, int count)
        {
            lock (bytes)
            {
                if (closed)
                    throw new Java.IO.IOException("Broken pipe");
                for (int i = 0; i < count; i++)
                    bytes.Enqueue(buffer[offset + i]);
                Monitor.PulseAll(bytes);
            }
        }

        /// <summary>Blocks until at least one byte is there; a closed pipe throws, as a lost socket does.</summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            lock (bytes)
            {
                while (bytes.Count == 0 && !closed)
                    Monitor.Wait(bytes);
                if (bytes.Count == 0)
                    throw new Java.IO.IOException("bt socket closed, read return: -1");
                int n = 0;
                while (n < count && bytes.Count > 0)
                    buffer[offset + n++] = bytes.Dequeue();
                return n;
            }
        }

        public void Close()
        {
            lock (bytes)
            {
                closed = true;
                bytes.Clear();
                Monitor.PulseAll(bytes);
            }
        }
    }

    /// <summary>A stream over a pipe: the reading end or the writing end.</summary>
    public partial class PipeStream : System.IO.Stream
    {
        readonly Pipe pipe;
        readonly bool reading;

        public PipeStream(Pipe pipe, bool reading)
        {
            this.pipe = pipe;
            this.reading = reading;
        }

        public override bool CanRead { get { return reading; } }
        public override bool CanWrite { get { return !reading; } }
        public override bool CanSeek { get { return false; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override void Flush() { }
        public override long Seek(long offset, System.IO.SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!reading) throw new NotSupportedException();
            return pipe.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (reading) throw new NotSupportedException();
            pipe.Write(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            pipe.Close();
            base.Dispose(disposing);
        }
    }

    /// <summary>Both directions of one connection. The phone end and the device end each get two streams.</summary>
    public partial class Link
    {
        readonly Pipe toDevice = new Pipe();
        readonly Pipe toPhone = new Pipe();

        public Link()
        {
            PhoneIn = new PipeStream(toPhone, true);
            PhoneOut = new PipeStream(toDevice, false);
            DeviceIn = new PipeStream(toDevice, true);
            DeviceOut = new PipeStream(toPhone, false);
        }

        public System.IO.Stream PhoneIn { get; private set; }
        public System.IO.Stream PhoneOut { get; private set; }
        public System.IO.Stream DeviceIn { get; private set; }
        public System.IO.Stream DeviceOut { get; private set; }

        public bool IsClosed { get { return toDevice.IsClosed || toPhone.IsClosed; } }

        /// <summary>Drops the connection: blocked reads on both ends fail.</summary>
        public void Close()
        {
            toDevice.Close();
            toPhone.Close();
        }
    }
}
