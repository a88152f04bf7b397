/*
 * Checks a web server for a newer app version, downloads the matching APK and an HTML news page
 * into a local folder, and hands the APK to the Android package installer. All state is static.
 * Initialization must run first to store the context, package name, server URL, language,
 * installed version and local folder. A version check then records the server's version in
 * newAppVer. GetUpdateVer turns that version into the folder and file token used by
 * DownloadUpdate, DownloadNews, GetNewsUrl and UpdateApkName, so the path the APK is saved to
 * matches the path InstallUpdate opens. Each web request appends the current tick count as a
 * noCache query value.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Android.Content;
using Android.Support.V4.Content;
using Android.Util;
using MIRITIA.Components.UI;
using MIRITIA.CoreAndroid;
using OnLanguageStringsEventHandler = MIRITIA.Components.OnLanguageStringsEventHandler;

namespace Zenith_Manager_Android.UpdateVersion
{
    public class AutoUpdate
    {
        public const string LOCAL_UPDATE_FOLDER = "Update/";
        public const string FTP_UPDATE_FOLDER = "Release/";
        private const string FILE_VERSION = "updatever.txt";
        /// <summary>
        /// Name pattern for news pages: {0} is the underscore version token and {1} the language,
        /// so token 1_2_3_004 with language en gives update_1_2_3_004-en.html.
        /// </summary>
        private const string FILE_NEWS_HTML = "update_{0}-{1}.html";
        private static Context pContext;
        private static string packageName;
        private static string appName;
        private static string url_server_update;
        private static string update_path;
        private static string language;
        private static Version currAppVer;
        public static OnLanguageStringsEventHandler ProcLanguageLoadStrings;
        /// <summary>
        /// Latest version read from the server. It starts as 0.0, so before a successful check
        /// GetUpdateVer yields "0_0".
        /// </summary>
        private static Version newAppVer = new Version();
        /// <summary>
        /// Message table indexed by casting a Strings value to int. Its length must stay equal to
        /// the number of Strings members, which is seven.
        /// </summary>
        public static string[] strList = null;

        public AutoUpdate()
        {
        }

        /// <summary>
        /// The order of these members defines each message's index in strList.
        /// </summary>
        public enum Strings { check_update, update_news, downloading_update, update_downloaded, no_internet_title, no_internet, new_ver_downloaded };

        /// <summary>
        /// Must be called before the other members, because they read the static fields set here.
        /// SetStrings runs first and resets any previously loaded messages to the built-in English
        /// text.
        /// </summary>
        public static void Initialization(Context context, string packageName, string appName, string url_server_update, string language, string currentVersion, string updatePath)
        {
            SetStrings();

            pContext = context;
            AutoUpdate.packageName = packageName;
            AutoUpdate.appName = appName;
            AutoUpdate.url_server_update = url_server_update;
            AutoUpdate.language = language;
            // Downloads land in a Latest subfolder of the given path. The trailing slash lets file
            // names be appended by plain concatenation.
            update_path = updatePath + @"/Latest/";
            // Throws if currentVersion is not a valid version string such as "1.2.3".
            currAppVer = new Version(currentVersion);
        }

        public static void SetStrings()
        {
            strList = new String[7];
            strList[(int)Strings.check_update] = "Check new update.";
            strList[(int)Strings.update_news] = "There are new updates.This app will be close and it will be installed new update..";
            strList[(int)Strings.downloading_update] = "Downloading update file...";
            strList[(int)Strings.update_downloaded] = "Updates downloaded successfully.";
            strList[(int)Strings.no_internet_title] = "NO INTERNET CONNECTION";
            strList[(int)Strings.no_internet] = "You are not connected to internet.";
            strList[(int)Strings.new_ver_downloaded] = "New version has been saved to:";
        }

        /// <summary>
        /// Returns true only for NewVerAvaliable. A same version, a failed request and no
        /// connection all give false. A successful check also updates newAppVer as a side effect.
        /// </summary>
        public static bool CheckUpdate()
        {
            var ret = false;
            if (true)
            {
                if (CheckNewVersionAvailable(pContext, currAppVer, url_server_update + FILE_VERSION) == CheckVerRet.NewVerAvaliable)
                    ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Error covers any failure after the connection check passed, including an unparseable
        /// version file. ErrCheckConnection means the device reported no internet.
        /// </summary>
        public enum CheckVerRet { Error, Same, NewVerAvaliable, ErrCheckConnection };
        /// <summary>
        /// Check new update
        /// </summary>
        /// <param name="context"></param>
        /// <param name="curVer"></param>
        /// <param name="verUrl"></param>
        /// <returns></returns>
        private static CheckVerRet CheckNewVersionAvailable(Context context, Version curVer, string verUrl)
        {
            var ret = CheckVerRet.Error;

            var checkConnection = Device.CheckInternet(context);
            if (checkConnection)
            {
                try
                {
                    // The tick count appended to this prefix makes each URL unique, so caches
                    // along the way do not return an older version file.
                    var url = verUrl + "?noCache=";
                    var httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(url + DateTime.Now.Ticks));
                    httpWebRequest.Timeout = 5000;
                    httpWebRequest.Method = "GET";

                    using (var webResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                    using (var reader = new StreamReader(webResponse.GetResponseStream()))
                    {
                        var txtLastVersion = reader.ReadToEnd();
                        // The server text is parsed as is. Malformed content throws and is caught
                        // below, leaving the result Error.
                        var version = new Version(txtLastVersion);
                        ret = CheckVerRet.Same;
                        // newAppVer is stored even when it is not newer, so later file names
                        // follow whatever version the server reports.
                        newAppVer = version;
                        // Version compares numerically component by component, so 1.2.10 is
                        // greater than 1.2.9. An absent component counts lower than zero, so 1.2
                        // is less than 1.2.0.
                        if (version > curVer)
                            ret = CheckVerRet.NewVerAvaliable;
                    }
                }
                catch
                {
                    //No Internet Access
                }
            }
            else
                ret = CheckVerRet.ErrCheckConnection;

            return ret;
        }

        /// <summary>
        /// Download the file from the server
        /// </summary>
        /// <returns></returns>
        public static bool DownloadUpdate(ProgressDialogTaskUpdateProgressProc procUpdateProgress)
        {
            try
            {
                if (!Directory.Exists(update_path))
                {
                    var dir = Directory.CreateDirectory(update_path);
                }
                string updvertxt = GetUpdateVer();
                string updapk = packageName + "_" + updvertxt + ".apk";
                // The server path is <server>/<token>/<apk name>, with the noCache query attached
                // to the last segment.
                var url = new Java.Net.URL(Path.Combine(url_server_update, GetUpdateVer(), updapk + "?noCache=" + DateTime.Now.Ticks));
                var connection = url.OpenConnection();
                connection.Connect();

                // this will be useful so that you can show a typical 0-100% progress bar
                int fileLength = connection.ContentLength;

                // download the file
                Stream input = connection.InputStream;
                // The file is written into the local update folder under the plain APK name,
                // without the query.
                Java.IO.OutputStream outputo = new Java.IO.FileOutputStream(update_path + updapk);

                byte[] data = new byte[4096];
                long total = 0;
                int count;
                // Reads in 4096-byte chunks until the stream reports no more data.
                while ((count = input.Read(data, 0, 4096)) > 0)
                {
                    total += count;
                    // publishing the progress....
                    outputo.Write(data, 0, count);
                    // ContentLength is -1 when the server sends no size, so progress is reported
                    // only for a known length. For example, 2048 of 8192 bytes reports 25.
                    if (fileLength > 0)
                        procUpdateProgress((int)(total * 100 / fileLength));
                }

                if (File.Exists(update_path + updapk))
                {
                    var apkPath = Path.ChangeExtension(update_path + updapk, ".apk");
                    if (apkPath != update_path + updapk)
                    {
                        File.Copy(update_path + updapk, apkPath, true);
                        File.Delete(update_path + updapk);
                    }

                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                // Any failure, including a missing server file, is logged and turned into false so
                // the caller can stop before installing.
                var d = Log.Debug("Update Error", "Download failed: " + e.Message);
                return false;
            }
        }

        public static bool DownloadNews(ProgressDialogTaskUpdateProgressProc procUpdateProgress)
        {
            try
            {
                if (!Directory.Exists(update_path))
                {
                    var dir = Directory.CreateDirectory(update_path);
                }

                // GetNewsUrl sends its own probe request first, so the server is contacted twice
                // for the news page.
                string newsurl = GetNewsUrl();
                // The saved name always carries the language, even when GetNewsUrl fell back to
                // the language-less page.
                string name = string.Format(FILE_NEWS_HTML, GetUpdateVer(), language);

                var url = new Java.Net.URL(newsurl);
                var connection = url.OpenConnection();
                connection.Connect();

                // this will be useful so that you can show a typical 0-100% progress bar
                int fileLength = connection.ContentLength;

                // download the file
                Stream input = connection.InputStream;
                Java.IO.OutputStream outputo = new Java.IO.FileOutputStream(update_path + name);

                byte[] data = new byte[4096];
                long total = 0;
                int count;
                while ((count = input.Read(data, 0, 4096)) > 0)
                {
                    total += count;
                    // publishing the progress....
                    outputo.Write(data, 0, count);
                    // The same progress callback as DownloadUpdate is used, so a shared bar climbs
                    // from 0 to 100 a second time.
                    if (fileLength > 0)
                        procUpdateProgress((int)(total * 100 / fileLength));
                }
                return true;
            }
            catch (Exception e)
            {
                var d = Log.Debug("Update Error", "Download failed: " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Start the installation of the latest version
        /// </summary>
        public static void InstallUpdate()
        {
            // Uses the path DownloadUpdate writes to, which depends on newAppVer still holding the
            // downloaded version.
            InstallUpdate(UpdateApkName);
        }

        /// <summary>
        /// Start the installation of the latest version
        /// </summary>
        /// <param name="apkFileName"></param>
        public static void InstallUpdate(string apkFileName)
        {
            // From API level 24 the APK must be exposed as a content URI through the FileProvider
            // registered under <package>.provider. Older levels accept a plain file URI.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 24)
            {
                var apkUri = FileProvider.GetUriForFile(pContext, packageName + ".provider", new Java.IO.File(apkFileName));

                var intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(apkUri, "application/vnd.android.package-archive");
                // The installer needs read permission granted on the content URI to open the APK.
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                // NewTask lets StartActivity work with the stored context even when it is not an
                // activity.
                intent.AddFlags(ActivityFlags.NewTask);
                intent.PutExtra("closeapp", true);


                pContext.StartActivity(intent);
            }
            else
            {
                var apkUri = Android.Net.Uri.FromFile(new Java.IO.File(apkFileName));
                var intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(apkUri, "application/vnd.android.package-archive");
                intent.AddFlags(ActivityFlags.NewTask);
                pContext.StartActivity(intent);
            }
        }

        /// <summary>
        /// Версия обновления в строковом представлении со всеми замещениями "." = "_"
        /// </summary>
        /// <returns></returns>
        public static string GetUpdateVer()
        {
            var updVer = newAppVer.ToString();
            updVer = updVer.Replace('.', '_');
            
            // special code for check update download
            if (updVer.Split('_').Length >= 4)
            {
                var sss = updVer.Split('_');
                sss[3] = sss[3].PadLeft(3, '0');
                updVer = sss[0];
                for (var i = 1; i < sss.Length; i++)
                    updVer += "_" + sss[i];
            }

            return updVer;
        }

        public static string GetNewsUrl()
        {
            bool isAccess = false;
            // Path.Combine inserts a separator between parts unless one is already present, giving
            // for example <server>/1_2_3_004/update_1_2_3_004-en.html.
            var url = Path.Combine(url_server_update, GetUpdateVer(), string.Format(FILE_NEWS_HTML, GetUpdateVer(), language));
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(url + "?noCache=" + DateTime.Now.Ticks));
                httpWebRequest.Timeout = 5000;
                httpWebRequest.Method = "GET";
                // Only reachability matters here; the response body is never read.
                using (var webResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    isAccess = true;
                }
            }
            catch (Exception e)
            {
                var d = Log.Debug("WebError", "Request failed: " + e.Message);
            }
            // On any request failure this falls back to a page at the server root with an empty
            // language, such as update_1_2_3_004-.html. That fallback is returned without being
            // probed.
            if (!isAccess)
                url = url_server_update + string.Format(AutoUpdate.FILE_NEWS_HTML, GetUpdateVer(), "");
            return url;
        }

        /// <summary>
        /// Unlike GetNewsUrl, this uses the installed version with dots replaced but no padding,
        /// and looks at the server root rather than a version folder. It returns an empty string
        /// when the page cannot be fetched.
        /// </summary>
        public static string GetCurrVerNewsUrl()
        {
            bool access = false;
            var ver = currAppVer.ToString();
            ver = ver.Replace('.', '_');
            var url = url_server_update + string.Format(FILE_NEWS_HTML, ver, language);
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(url + "?noCache=" + DateTime.Now.Ticks));
                httpWebRequest.Timeout = 5000;
                httpWebRequest.Method = "GET";
                using (var webResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    access = true;
                }
            }
            catch (Exception e)
            {
                var d = Log.Debug("WebError", "Request failed: " + e.Message);
            }
            if (access)
                return url;
            return "";
        }

        #region properties
        public static string UpdatePath
        {
            get
            {
                return update_path;
            }
        }

        /// <summary>
        /// Full local path that DownloadUpdate writes to, recomputed from newAppVer on each read.
        /// </summary>
        public static string UpdateApkName
        {
            get
            {
                var updvertxt = GetUpdateVer();
                return update_path + packageName + "_" + updvertxt + ".apk";
            }
        }

        public static string PackageName
        {
            get { return packageName; }
        }

        public static string AppName
        {
            get { return appName; }
        }

        public static string UpdateVer
        {
            // Turns the token back into dots but keeps the padding, so 1_2_3_004 gives 1.2.3.004.
            get { return GetUpdateVer().Replace('_','.'); }
        }
        #endregion
    }
}
