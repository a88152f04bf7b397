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
        Base = 1, Donut = 4, Eclair = 5, Froyo = 8, Gingerbread = 9, Honeycomb = 11, HoneycombMr1 = 12, HoneycombMr2 = 13,
        IceCreamSandwich = 14, IceCreamSandwichMr1 = 15, JellyBean = 16, JellyBeanMr1 = 17, JellyBeanMr2 = 18,
        Kitkat = 19, KitkatWatch = 20, Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27,
        P = 28, Q = 29, R = 30, S = 31, SV2 = 32, Tiramisu = 33, UpsideDownCake = 34,
    }

    /// <summary>The stand-in device's identity; a host may set other values before the app starts.</summary>
    public static partial class Build
    {
        public static string Brand = "generic";
        public static string Device = "standin";
        public static string Manufacturer = "Generic";
        public static string Model = "Stand-in Phone";
        public static string Product = "standin";
        public static string Hardware = "standin";
        public static string Board = "standin";
        public static string Display = "standin-1";
        public static string Fingerprint = "generic/standin/standin:9/1/1:user/release-keys";
        public static string Id = "1";
        public static string Host = "localhost";
        public static string Serial = "0123456789";
        public static string Tags = "release-keys";
        public static string Type = "user";
        public static string CpuAbi = "x86_64";
        public static string CpuAbi2 = "";
        public static string[] SupportedAbis = { "x86_64" };
        public static long Time = 0;

        public static partial class VERSION
        {
            public static BuildVersionCodes SdkInt = BuildVersionCodes.P;
            public static string Release = "9";
            public static string Sdk = "28";
            public static string Incremental = "1";
            public static string Codename = "REL";
        }
    }

    public static partial class Environment
    {
        public const string MediaMounted = "mounted";
        public const string MediaMountedReadOnly = "mounted_ro";
        public const string MediaRemoved = "removed";
        public const string MediaUnmounted = "unmounted";
        public static string DirectoryDownloads = "Download";
        public static string DirectoryDocuments = "Documents";
        public static string DirectoryPictures = "Pictures";
        public static string DirectoryDcim = "DCIM";
        public static string DirectoryMusic = "Music";
        public static string DirectoryMovies = "Movies";

        /// <summary>The shared storage ("sdcard") under the host's device root.</summary>
        public static Java.IO.File ExternalStorageDirectory { get { return new Java.IO.File(Android.App.Host.ExternalStorage); } }
        public static string ExternalStorageState { get; set; } = MediaMounted;
        public static Java.IO.File DataDirectory { get { return new Java.IO.File(Android.App.Host.DataDir); } }
        public static Java.IO.File RootDirectory { get { return new Java.IO.File(Android.App.Host.DeviceRoot); } }
        public static Java.IO.File DownloadCacheDirectory { get { return Android.App.Host.Dir("cache"); } }
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) { return Android.App.Host.Dir("external/" + type); }
        public static string GetExternalStorageState(Java.IO.File path) { return ExternalStorageState; }
        public static bool IsExternalStorageRemovable { get { return false; } }
        public static bool IsExternalStorageEmulated { get { return true; } }
    }

    /// <summary>Developer checks for disk and network use on the main thread: kept, never enforced here.</summary>
    public sealed partial class StrictMode : Java.Lang.Object
    {
        public static VmPolicy CurrentVmPolicy { get; private set; }
        public static void SetVmPolicy(VmPolicy policy) { CurrentVmPolicy = policy; }

        public sealed partial class VmPolicy : Java.Lang.Object
        {
            public static readonly VmPolicy Lax = new VmPolicy();
            public sealed partial class Builder : Java.Lang.Object
            {
                public Builder() { }
                public Builder DetectAll() { return this; }
                public Builder PenaltyLog() { return this; }
                public VmPolicy Build() { return new VmPolicy(); }
            }
        }
    }

    public enum AsyncTaskStatus { Pending = 0, Running = 1, Finished = 2 }

    /// <summary>Runs RunInBackground on one worker thread (tasks one after another, as execute() does);
    /// OnPreExecute runs in Execute, OnProgressUpdate/OnPostExecute/OnCancelled on the main looper.</summary>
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

        protected void PublishProgress(params TProgress[] values)
        {
            if (!IsCancelled) Android.App.Host.Post(() => OnProgressUpdate(values));
        }

        public TResult Get() { throw new NotSupportedException("AsyncTask.Get is not used by the app"); }
    }

    public partial class PowerManager : Java.Lang.Object
    {
        internal PowerManager() { }
        public bool IsScreenOn { get { return true; } }
        public bool IsInteractive { get { return true; } }
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) { return new WakeLock(tag); }

        public partial class WakeLock : Java.Lang.Object
        {
            internal WakeLock(string tag) { Tag = tag; }
            public string Tag { get; private set; }
            public bool IsHeld { get; private set; }
            public void Acquire() { IsHeld = true; }
            public void Acquire(long timeout) { IsHeld = true; }
            public void Release() { IsHeld = false; }
            public void SetReferenceCounted(bool value) { }
        }
    }

    [Flags] public enum WakeLockFlags { Partial = 1, ScreenDim = 6, ScreenBright = 10, Full = 26, AcquireCausesWakeup = 268435456, OnAfterRelease = 536870912 }

    public partial class StatFs : Java.Lang.Object
    {
        readonly System.IO.DriveInfo drive;
        public StatFs(string path) { drive = new System.IO.DriveInfo(System.IO.Path.GetFullPath(path)); }
        public long BlockSizeLong { get { return 4096; } }
        public long AvailableBlocksLong { get { return drive.AvailableFreeSpace / 4096; } }
        public long BlockCountLong { get { return drive.TotalSize / 4096; } }
        public long FreeBlocksLong { get { return drive.TotalFreeSpace / 4096; } }
        public long AvailableBytes { get { return drive.AvailableFreeSpace; } }
        public long TotalBytes { get { return drive.TotalSize; } }
        public long FreeBytes { get { return drive.TotalFreeSpace; } }
        [Obsolete] public int BlockSize { get { return 4096; } }
        [Obsolete] public int AvailableBlocks { get { return (int)System.Math.Min(int.MaxValue, AvailableBlocksLong); } }
        [Obsolete] public int BlockCount { get { return (int)System.Math.Min(int.MaxValue, BlockCountLong); } }
    }
}
