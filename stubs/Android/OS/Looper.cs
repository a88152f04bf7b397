// Stand-in for Android.OS Looper/Handler/Message: a message queue run by one thread per looper.
using System;
using System.Collections.Generic;
using System.Threading;
using Java.Lang;

namespace Android.OS
{
    public partial class Looper : Java.Lang.Object
    {
        [ThreadStatic] static Looper mine;
        static Looper main;
        static readonly object mainSync = new object();

        // queue ordered by due time, then by arrival
        readonly SortedDictionary<(long, long), Action> queue = new SortedDictionary<(long, long), Action>();
        readonly object sync = new object();
        long seq;
        bool busy;
        System.Threading.Thread thread;

        Looper() { }

        public Java.Lang.Thread Thread { get { return Java.Lang.Thread.CurrentThread(); } }

        /// <summary>The app's main (UI) looper; its thread starts on first use.</summary>
        public static Looper MainLooper
        {
            get
            {
                lock (mainSync)
                {
                    if (main == null)
                    {
                        var l = new Looper();
                        var t = new System.Threading.Thread(() => { mine = l; l.RunLoop(); });
                        t.IsBackground = true;
                        t.Name = "main";
                        l.thread = t;
                        main = l;
                        t.Start();
                    }
                    return main;
                }
            }
        }

        public static Looper MyLooper() { return mine; }

        public static void Prepare()
        {
            if (mine != null) throw new RuntimeException("Only one Looper may be created per thread");
            mine = new Looper { thread = System.Threading.Thread.CurrentThread };
        }


        void RunLoop()
        {
            while (true)
            {
                Action next = null;
                lock (sync)
                {
                    while (next == null)
                    {
                        long now = SystemClock.UptimeMillis();
                        if (queue.Count > 0)
                        {
                            var first = FirstKey();
                            if (first.Item1 <= now)
                            {
                                next = queue[first];
                                queue.Remove(first);
                                busy = true;
                                break;
                            }
                            Monitor.PulseAll(sync);
                            Monitor.Wait(sync, (int)System.Math.Min(int.MaxValue, first.Item1 - now));
                        }
                        else
                        {
                            Monitor.PulseAll(sync);
                            Monitor.Wait(sync);
                        }
                    }
                }
                try { next(); }
                catch (System.Exception e) { Android.App.Host.ReportUnhandled(e); }
                finally { lock (sync) { busy = false; Monitor.PulseAll(sync); } }
            }
        }


        (long, long) FirstKey()
        {
            foreach (var k in queue.Keys) return k;
            return default;
        }


        public bool IsCurrentThread { get { return System.Threading.Thread.CurrentThread == thread; } }

        internal object Enqueue(Action action, long uptimeMillis)
        {
            lock (sync)
            {
                var key = (uptimeMillis, seq++);
                queue[key] = action;
                Monitor.PulseAll(sync);
                return key;
            }
        }

        /// <summary>Drops every queued message (a new device starts with none).</summary>
        internal void Clear() { lock (sync) { queue.Clear(); Monitor.PulseAll(sync); } }

        internal void RemoveWhere(Func<Action, bool> match)
        {
            lock (sync)
            {
                var gone = new List<(long, long)>();
                foreach (var kv in queue) if (match(kv.Value)) gone.Add(kv.Key);
                foreach (var k in gone) queue.Remove(k);
            }
        }

        /// <summary>Waits until nothing runs and nothing is due (later timed posts don't count).</summary>
        internal bool WaitIdle(int timeoutMillis)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMillis);
            lock (sync)
            {
                while (true)
                {
                    bool due = queue.Count > 0 && FirstKey().Item1 <= SystemClock.UptimeMillis();
                    if (!busy && !due) return true;
                    int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0) return false;
                    Monitor.Wait(sync, System.Math.Min(left, 50));
                }
            }
        }
    }

    public partial class Message : Java.Lang.Object
    {
        public int What;
        public int Arg1;
        public int Arg2;
        public Java.Lang.Object Obj;
        public Handler Target { get; set; }
        internal Action Callback;
        Bundle data;

        public Message() { }
        public static Message Obtain() { return new Message(); }
        public static Message Obtain(Handler h) { return new Message { Target = h }; }
        public static Message Obtain(Handler h, int what) { return new Message { Target = h, What = what }; }
        public static Message Obtain(Handler h, int what, Java.Lang.Object obj) { return new Message { Target = h, What = what, Obj = obj }; }
        public static Message Obtain(Handler h, int what, int arg1, int arg2) { return new Message { Target = h, What = what, Arg1 = arg1, Arg2 = arg2 }; }
        public static Message Obtain(Handler h, int what, int arg1, int arg2, Java.Lang.Object obj) { return new Message { Target = h, What = what, Arg1 = arg1, Arg2 = arg2, Obj = obj }; }

        public Bundle Data { get { return data ?? (data = new Bundle()); } set { data = value; } }
        public void SetData(Bundle b) { data = b; }
        public void SendToTarget() { Target.SendMessage(this); }
        public void Recycle() { }
    }

    public partial class Handler : Java.Lang.Object
    {
        public partial interface ICallback : Android.Runtime.IJavaObject
        {
            bool HandleMessage(Message msg);
        }

        readonly Looper looper;
        readonly Action<Message> handle;
        readonly ICallback callback;

        /// <summary>A handler on the current thread's looper (the main looper if the thread has none).</summary>
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }
        public Handler(Looper looper) { this.looper = looper ?? Looper.MainLooper; }
        public Handler(Action<Message> handler) : this() { handle = handler; }
        public Handler(Looper looper, ICallback callback) : this(looper) { this.callback = callback; }
        public Handler(ICallback callback) : this() { this.callback = callback; }
        public Handler(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this() { }

        public Looper Looper { get { return looper; } }

        public virtual void HandleMessage(Message msg) { }

        public void DispatchMessage(Message msg)
        {
            if (msg.Callback != null) { msg.Callback(); return; }
            if (callback != null && callback.HandleMessage(msg)) return;
            if (handle != null) handle(msg);
            else HandleMessage(msg);
        }

        bool Enqueue(Message msg, long uptimeMillis)
        {
            msg.Target = this;
            looper.Enqueue(new MessageAction(this, msg).Run, uptimeMillis);
            return true;
        }

        sealed class MessageAction
        {
            public readonly Handler Handler; public readonly Message Msg;
            public MessageAction(Handler h, Message m) { Handler = h; Msg = m; }
            public void Run() { Handler.DispatchMessage(Msg); }
        }

        public bool SendMessage(Message msg) { return Enqueue(msg, SystemClock.UptimeMillis()); }

        public bool Post(Action action) { return PostDelayed(action, 0); }
        public bool Post(IRunnable r) { return PostDelayed(r, 0); }
        public bool PostDelayed(Action action, long delayMillis) { return Enqueue(new Message { Callback = action, Obj = new ActionToken(action) }, SystemClock.UptimeMillis() + System.Math.Max(0, delayMillis)); }
        public bool PostDelayed(IRunnable r, long delayMillis) { return Enqueue(new Message { Callback = r.Run, Obj = r as Java.Lang.Object }, SystemClock.UptimeMillis() + System.Math.Max(0, delayMillis)); }

        sealed class ActionToken : Java.Lang.Object
        {
            public readonly Action Action;
            public ActionToken(Action a) { Action = a; }
        }

        public Message ObtainMessage() { return Message.Obtain(this); }
        public Message ObtainMessage(int what) { return Message.Obtain(this, what); }
        public Message ObtainMessage(int what, Java.Lang.Object obj) { return Message.Obtain(this, what, obj); }
        public Message ObtainMessage(int what, int arg1, int arg2) { return Message.Obtain(this, what, arg1, arg2); }
        public Message ObtainMessage(int what, int arg1, int arg2, Java.Lang.Object obj) { return Message.Obtain(this, what, arg1, arg2, obj); }

        bool Mine(Action a, Func<Message, bool> match)
        {
            var ma = a.Target as MessageAction;
            return ma != null && ma.Handler == this && match(ma.Msg);
        }

        public void RemoveCallbacks(Action action) { looper.RemoveWhere(a => Mine(a, m => m.Obj is ActionToken && ((ActionToken)m.Obj).Action == action)); }
        public void RemoveCallbacks(IRunnable r) { looper.RemoveWhere(a => Mine(a, m => m.Callback != null && ReferenceEquals(m.Obj, r))); }
    }

    public static partial class SystemClock
    {
        // the device has been up as long as this machine
        public static long UptimeMillis() { return System.Environment.TickCount64; }
        public static long ElapsedRealtimeNanos() { return System.Environment.TickCount64 * 1000000L; }
        public static void Sleep(long ms) { System.Threading.Thread.Sleep((int)ms); }
    }
}
