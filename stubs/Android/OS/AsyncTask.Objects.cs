// Stand-in for Android.OS.AsyncTask, the part the update screen calls: Execute with Java objects, as
// the non-generic AsyncTask takes them; each is handed on as the task's parameter type.
using System;

namespace Android.OS
{
    public abstract partial class AsyncTask<TParams, TProgress, TResult>
    {
        public AsyncTask<TParams, TProgress, TResult> Execute(params Java.Lang.Object[] @params)
        {
            return Execute(Array.ConvertAll(@params ?? new Java.Lang.Object[0], p => p is TParams ? (TParams)(object)p : (TParams)(object)new Java.Lang.String(p == null ? null : p.ToString())));
        }
    }
}
