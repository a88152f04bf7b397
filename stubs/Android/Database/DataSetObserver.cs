// Stand-in for Android.Database: the data set observer adapters notify.
using System;
using Android.Runtime;

namespace Android.Database
{
    public abstract partial class DataSetObserver : Java.Lang.Object
    {
        protected DataSetObserver() { }
        protected DataSetObserver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual void OnChanged() { }
    }
}
