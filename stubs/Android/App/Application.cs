// Stand-in for Android.App.Application: the one application context of the process.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    public partial class Application : ContextWrapper
    {
        static Context context;

        public Application() { }
        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The process's application context (created on first use).</summary>
        public static Context Context
        {
            get
            {
                if (context == null) context = new Application();
                return context;
            }
            internal set { context = value; }
        }

        public override Context ApplicationContext { get { return Context; } }

        public virtual void OnCreate() { }
        public virtual void OnLowMemory() { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed partial class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }
}
