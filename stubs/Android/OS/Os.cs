// Stand-in for Android.OS Build/Environment/AsyncTask/PowerManager: a fixed stand-in device,
// storage under the host's device root, background work on a serial worker thread.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Base = 1,
        HoneycombMr1 = 12,
        JellyBeanMr2 = 18,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
    }

    /// <summary>The stand-in device's identity; a host may set other values before the app starts.</summary>
    public static partial class Build
    {
        public static string Brand = "generic";
        public static string Device = "standin";
        public static string Manufacturer = "Generic";
        public static string Model = "Stand-in Phone";
        public static string Hardware = "standin";
        public static string Display = "standin-1";
        public static string Id = "1";
        public static string Host = "localhost";
        public static string Serial = "0123456789";
        public static string Type = "user";
        public static string CpuAbi = "x86_64";
        public static string[] SupportedAbis = { "x86_64" };
        public static long Time = 0;

        public static partial class VERSION
        {
            public static BuildVersionCodes SdkInt = BuildVersionCodes.P;
            public static string Release = "9";
        }
    }

    public static partial class Environment
    {
        public const string MediaMounted = "mounted";

        /// <summary>The shared storage ("sdcard") under the host's device root.</summary>
        public static Java.IO.File ExternalStorageDirectory { get { return new Java.IO.File(Android.App.Host.ExternalStorage); } }
        public static string ExternalStorageState { get; set; } = MediaMounted;
        public static Java.IO.File RootDirectory { get { return new Java.IO.File(Android.App.Host.DeviceRoot); } }
    }

    /// <summary>Developer checks for disk and network use on the main thread: kept, never enforced here.</summary>
    public sealed partial class StrictMode : Java.Lang.Object
    {
        public static VmPolicy CurrentVmPolicy { get; private set; }
        public static void SetVmPolicy(VmPolicy policy) { CurrentVmPolicy = policy; }

        public sealed partial class VmPolicy : Java.Lang.Object
        {
            public sealed partial class Builder : Java.Lang.Object
            {
                public Builder() { }
                public VmPolicy Build() { return new VmPolicy(); }
            }
        }
    }

    public enum AsyncTaskStatus { Pending = 0, Running = 1, Finished = 2 }

    /// <summary>Runs RunInBackground on one worker thread (tasks one after another, as execute() does);
    /// OnPreExecute runs in Execute, OnPostExecute/OnCancelled on the main looper.</summary>
    public abstract partial class AsyncTask : Java.Lang.Object
    {
        static readonly BlockingCollection<Action> serial = new BlockingCollection<Action>();
        static Thread worker;
        static readonly object workerSync = new object();
        volatile bool cancelled;
        public AsyncTaskStatus Status { get; private set; }

        protected AsyncTask() { }
        protected AsyncTask(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool IsCancelled { get { return cancelled; } }

        public bool Cancel(bool mayInterruptIfRunning)
        {
            if (Status == AsyncTaskStatus.Finished || cancelled) return false;
            cancelled = true;
            return true;
        }

        protected virtual void OnPreExecute() { }
        protected virtual void OnCancelled() { }

        static int pending;

        /// <summary>Whether background work of AsyncTasks is queued or running.</summary>
        internal static bool Busy { get { return System.Threading.Volatile.Read(ref pending) > 0; } }

        internal static void Enqueue(Action work)
        {
            Interlocked.Increment(ref pending);
            Action counted = () => { try { work(); } finally { Interlocked.Decrement(ref pending); } };
            lock (workerSync)
            {
                if (worker == null)
                {
                    worker = new Thread(() => { foreach (Action a in serial.GetConsumingEnumerable()) a(); }) { IsBackground = true, Name = "AsyncTask #1" };
                    worker.Start();
                }
            }
            serial.Add(counted);
        }

        internal void Begin()
        {
            if (Status != AsyncTaskStatus.Pending)
                throw new Java.Lang.IllegalStateException(Status == AsyncTaskStatus.Running ? "Cannot execute task: the task is already running." : "Cannot execute task: the task has already been executed (a task can be executed only once)");
            Status = AsyncTaskStatus.Running;
            OnPreExecute();
        }

        internal void End(Action post)
        {
            Android.App.Host.Post(() =>
            {
                Status = AsyncTaskStatus.Finished;
                if (cancelled) OnCancelled(); else post();
            });
        }
    }

    public abstract partial class AsyncTask<TParams, TProgress, TResult> : AsyncTask
    {
        protected AsyncTask() { }
        protected AsyncTask(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected abstract TResult RunInBackground(params TParams[] @params);
        protected virtual void OnPostExecute(TResult result) { }
        protected virtual void OnProgressUpdate(params TProgress[] values) { }
        protected virtual void OnCancelled(TResult result) { OnCancelled(); }

        public AsyncTask<TParams, TProgress, TResult> Execute(params TParams[] @params)
        {
            Begin();
            Enqueue(() =>
            {
                TResult result = default(TResult);
                try
                {
                    if (!IsCancelled) result = RunInBackground(@params);
                }
                catch (Exception e)
                {
                    Android.App.Host.Post(() => { throw new Java.Lang.RuntimeException("An error occurred while executing doInBackground(): " + e.Message, e); });
                    return;
                }
                TResult r = result;
                End(() => OnPostExecute(r));
            });
            return this;
        }

        public TResult Get() { throw new NotSupportedException("AsyncTask.Get is not used by the app"); }
    }
}
