// Stand-in for the Android.Media types the app calls: volume, scanner, EXIF reader, player; no sound plays.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Media
{
    public enum Stream
    {
        VoiceCall = 0,
        System = 1,
        Ring = 2,
        Music = 3,
        Alarm = 4,
        Notification = 5,
    }

    [Flags]
    public enum VolumeNotificationFlags
    {
        None = 0,
        ShowUi = 1,
        AllowRingerModes = 2,
        PlaySound = 4,
        RemoveSoundAndVibrate = 8,
        Vibrate = 16,
    }

    public partial class AudioManager : Java.Lang.Object
    {
        readonly Dictionary<Stream, int> volumes = new Dictionary<Stream, int>();

        /// <summary>The device's audio service, as GetSystemService(AudioService) gives it.</summary>
        public static AudioManager Instance { get { return (AudioManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.AudioService); } }

        public int GetStreamMaxVolume(Stream stream) { return 15; }

        public int GetStreamVolume(Stream stream)
        {
            lock (volumes)
            {
                int v;
                return volumes.TryGetValue(stream, out v) ? v : 7;
            }
        }

        public void SetStreamVolume(Stream stream, int index, VolumeNotificationFlags flags)
        {
            lock (volumes) volumes[stream] = Math.Max(0, Math.Min(GetStreamMaxVolume(stream), index));
        }
    }

    public partial class MediaScannerConnection : Java.Lang.Object
    {
        public partial interface IOnScanCompletedListener : Android.Runtime.IJavaObject
        {
            void OnScanCompleted(string path, Android.Net.Uri uri);
        }

        /// <summary>Files the media scanner was asked to index.</summary>
        public static readonly List<string> Scanned = new List<string>();

        public static void ScanFile(Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback)
        {
            lock (Scanned) Scanned.AddRange(paths);
        }
    }

    /// <summary>Reads the orientation tag of a JPEG's EXIF block; other files have no tags.</summary>
    public partial class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        readonly Dictionary<string, string> tags = new Dictionary<string, string>();

        public ExifInterface(string filename)
        {
            if (!System.IO.File.Exists(filename)) throw new Java.IO.FileNotFoundException(filename);
            byte[] b = System.IO.File.ReadAllBytes(filename);
            // APP1 "Exif\0\0" segment right after SOI, then a TIFF header and IFD0.
            if (b.Length < 20 || b[0] != 0xFF || b[1] != 0xD8) return;
            int p = 2;
            while (p + 4 < b.Length && b[p] == 0xFF)
            {
                int len = (b[p + 2] << 8) | b[p + 3];
                if (b[p + 1] == 0xE1 && p + 10 < b.Length && b[p + 4] == 'E' && b[p + 5] == 'x' && b[p + 6] == 'i' && b[p + 7] == 'f')
                {
                    int t = p + 10;
                    bool le = b[t] == 'I';
                    Func<int, int> u16 = o => le ? b[t + o] | (b[t + o + 1] << 8) : (b[t + o] << 8) | b[t + o + 1];
                    Func<int, int> u32 = o => le ? u16(o) | (u16(o + 2) << 16) : (u16(o) << 16) | u16(o + 2);
                    int ifd = u32(4);
                    int n = u16(ifd);
                    for (int i = 0; i < n; i++)
                    {
                        int e = ifd + 2 + i * 12;
                        if (u16(e) == 0x0112)
                            tags[TagOrientation] = u16(e + 8).ToString();
                    }
                    return;
                }
                p += 2 + len;
            }
        }

        public string GetAttribute(string tag)
        {
            string v;
            return tags.TryGetValue(tag, out v) ? v : null;
        }

        public int GetAttributeInt(string tag, int defaultValue)
        {
            int v;
            return int.TryParse(GetAttribute(tag), out v) ? v : defaultValue;
        }
    }

    /// <summary>A player that plays nothing: it checks the file and records what was played.</summary>
    public partial class MediaPlayer : Java.Lang.Object
    {
        public static readonly List<string> Played = new List<string>();
        string source;

        public void SetDataSource(string path)
        {
            if (!System.IO.File.Exists(path)) throw new Java.IO.IOException("setDataSource failed: " + path);
            source = path;
        }

        public void Prepare()
        {
            if (source == null) throw new Java.Lang.IllegalStateException("no data source");
        }

        public void Start()
        {
            lock (Played) Played.Add(source);
        }

        public void Release() { source = null; }
    }
}
