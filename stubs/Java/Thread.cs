// Stand-in for java.lang.Thread: a .NET thread running Run(), with Java's interrupt flag.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public partial class Thread : Object, IRunnable
    {
        public partial interface IUncaughtExceptionHandler : IJavaObject
        {
            void UncaughtException(Thread t, Throwable e);
        }

        [ThreadStatic] static Thread current;
        static IUncaughtExceptionHandler defaultHandler = new PlatformHandler();

        /// <summary>The handler the platform sets first: on a device it ends the app; here the host
        /// records the crash.</summary>
        sealed class PlatformHandler : Object, IUncaughtExceptionHandler
        {
            public void UncaughtException(Thread t, Throwable e)
            {
                Android.App.Host.ReportUnhandled(e.GetType() == typeof(Throwable) && e.InnerException != null ? e.InnerException : e);
            }
        }

        readonly IRunnable target;
        readonly Action action;
        System.Threading.Thread thread;
        volatile bool interrupted;
        string name;

        public Thread() { }
        public Thread(IRunnable runnable) { target = runnable; }
        public Thread(Action action) { this.action = action; }
        public Thread(IRunnable runnable, string threadName) { target = runnable; name = threadName; }
        public Thread(string threadName) { name = threadName; }

        public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler
        {
            get { return defaultHandler; }
            set { defaultHandler = value; }
        }

        public static Thread CurrentThread()
        {
            if (current == null) current = new Thread(System.Threading.Thread.CurrentThread.Name);
            return current;
        }

        public string Name
        {
            get { return name; }
            set { name = value; if (thread != null && thread.Name == null && value != null) try { thread.Name = value; } catch (InvalidOperationException) { } }
        }

        public int Priority { get; set; }
        public bool IsAlive { get { return thread != null && thread.IsAlive; } }
        public bool IsInterrupted { get { return interrupted; } }
        public long Id { get { return thread != null ? thread.ManagedThreadId : 0; } }

        public virtual void Run()
        {
            if (target != null) target.Run();
            else if (action != null) action();
        }

        public virtual void Start()
        {
            if (thread != null) throw new IllegalStateException("Thread already started");
            thread = new System.Threading.Thread(() =>
            {
                current = this;
                try { Run(); }
                catch (System.Threading.ThreadInterruptedException) { }
                catch (System.Exception e)
                {
                    // an uncaught exception ends the app on a device: the handler set for the process
                    // gets it, else the host records it as a crash
                    if (defaultHandler != null) defaultHandler.UncaughtException(this, Throwable.FromException(e));
                    else Android.App.Host.ReportUnhandled(e);
                }
            });
            thread.IsBackground = true;
            if (name != null) thread.Name = name;
            thread.Start();
        }

        /// <summary>Sets the interrupt flag and wakes the thread from a sleep or a wait.</summary>
        public virtual void Interrupt()
        {
            interrupted = true;
            if (thread != null && thread != System.Threading.Thread.CurrentThread) thread.Interrupt();
        }

        public void Join() { if (thread != null) thread.Join(); }
        public void Join(long millis) { if (thread != null) thread.Join((int)millis); }

        public static void Sleep(long millis)
        {
            try { System.Threading.Thread.Sleep((int)millis); }
            catch (System.Threading.ThreadInterruptedException) { throw new InterruptedException(); }
        }

        public static void Yield() { System.Threading.Thread.Yield(); }
    }
}
