// Stand-in for Android.Content Intent/IntentFilter/BroadcastReceiver: intents carry an action,
// a target activity type and extras; broadcasts reach registered receivers on the main looper.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public partial class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
        public const string ActionTimeTick = "android.intent.action.TIME_TICK";
        public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        Bundle extras;
        readonly List<string> categories = new List<string>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, global::System.Type type) { Component = type; }
        public Intent(Intent o)
        {
            Action = o.Action; Data = o.Data; Component = o.Component; Flags = o.Flags; MimeType = o.MimeType;
            if (o.extras != null) extras = new Bundle(o.extras);
            categories.AddRange(o.categories);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        /// <summary>The activity (or service) class the intent names, if any.</summary>
        public global::System.Type Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public string MimeType { get; set; }
        public string Type { get { return MimeType; } set { MimeType = value; } }
        public Bundle Extras { get { return extras == null ? null : new Bundle(extras); } }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { MimeType = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; MimeType = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { categories.Add(category); return this; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var i = new Intent(ActionChooser);
            i.PutExtra(ExtraIntent, target);
            i.PutExtra(ExtraTitle, title);
            return i;
        }
        public static Intent CreateChooser(Intent target, Java.Lang.ICharSequence title) { return CreateChooser(target, title == null ? null : title.ToString()); }

        Bundle X { get { return extras ?? (extras = new Bundle()); } }

        public Intent PutExtras(Bundle b) { X.PutAll(b); return this; }
        public Intent PutExtras(Intent src) { if (src.extras != null) X.PutAll(src.extras); return this; }

        public Intent PutExtra(string name, string value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, int value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, short value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, long value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, float value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, double value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, byte[] value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, int[] value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, double[] value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { X.Put(name, value); return this; }
        public Intent PutExtra(string name, Java.IO.ISerializable value) { X.Put(name, value); return this; }

        public string GetStringExtra(string name) { return extras == null ? null : extras.Raw(name) as string; }
        public bool GetBooleanExtra(string name, bool defaultValue) { return extras == null ? defaultValue : extras.GetBoolean(name, defaultValue); }
        public int GetIntExtra(string name, int defaultValue) { return extras == null ? defaultValue : extras.GetInt(name, defaultValue); }
        public short GetShortExtra(string name, short defaultValue) { return extras == null ? defaultValue : extras.GetShort(name, defaultValue); }
        public double GetDoubleExtra(string name, double defaultValue) { return extras == null ? defaultValue : extras.GetDouble(name, defaultValue); }
        public Java.Lang.Object GetParcelableExtra(string name) { return extras == null ? null : extras.Raw(name) as Java.Lang.Object; }
        public Java.IO.ISerializable GetSerializableExtra(string name) { return extras == null ? null : extras.Raw(name) as Java.IO.ISerializable; }

        /// <summary>The intent as the receiving side gets it: serializable extras go through their
        /// writeObject/readObject, so the receiver holds copies (as after parceling on a device).</summary>
        internal Intent ForDelivery()
        {
            var copy = new Intent(this);
            if (extras != null)
                foreach (string key in new List<string>(extras.KeySet()))
                {
                    object v = extras.Raw(key);
                    if (v is Java.IO.ISerializable) copy.extras.Put(key, Java.IO.Serialization.Copy(v));
                }
            return copy;
        }

        public int DescribeContents() { return 0; }
        public void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags) { dest.WriteParcelable(this, 0); }

        public override string ToString() { return "Intent { act=" + Action + (Component != null ? " cmp=" + Component.FullName : "") + " }"; }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        ClearTop = 0x04000000,
        GrantReadUriPermission = 0x00000001,
    }

    public partial class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();
        readonly List<string> categories = new List<string>();
        public IntentFilter() { }
        public IntentFilter(string action) { actions.Add(action); }
        public void AddAction(string action) { if (!actions.Contains(action)) actions.Add(action); }
        public void AddCategory(string category) { categories.Add(category); }
        public bool HasAction(string action) { return actions.Contains(action); }
        public int Priority { get; set; }
        public bool Matches(Intent intent) { return intent != null && intent.Action != null && actions.Contains(intent.Action); }
    }

    public abstract partial class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }
        protected BroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract void OnReceive(Context context, Intent intent);
        public bool IsInitialStickyBroadcast { get; internal set; }
    }

    [Flags]
    public enum FileCreationMode
    {
        Private = 0,
        Append = 32768,
    }

    [Flags]

    public enum ReceiverFlags { Exported = 2 }
}
