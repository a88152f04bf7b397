/*
 * Static helpers for file and storage work: external storage paths, relative paths, encoding
 * detection from a byte order mark, media rescans, zip creation, USB storage detection and
 * copying, size formatting and file name checks. Most helpers stand alone. The USB part keeps
 * state: UsbStorage picks the first mass-storage device and copies at once when permission is
 * already held. Otherwise it queues the source and destination pair and asks for permission, and
 * its nested receiver replays the queue through DoCopyFileToUSBStorage and then unregisters.
 * CheckUsb with an out path probes folders under storage first and falls back to the same library
 * device check.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Hardware.Usb;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Webkit;
using Com.Github.Mjdev.Libaums;
using Com.Github.Mjdev.Libaums.FS;
using Com.Github.Mjdev.Libaums.FS.Fat32;
using Com.Github.Mjdev.Libaums.Partition;
using Java.IO;
using Java.Lang;
using Java.Util.Zip;
using System;
using System.Collections;
using System.Text;

namespace MIRITIA.CoreAndroid
{
    public static class FileUtils
    {
        /// <summary>
        /// Verifica se la memoria sd è montata
        /// </summary>
        /// <returns></returns>
        public static bool IsSDCardMounted()
        {
            // Reports mounted only in the read-write state. A read-only mount, or storage being
            // shared or removed, gives false.
            return Android.OS.Environment.ExternalStorageState.Equals(Android.OS.Environment.MediaMounted);
        }

        /// <summary>
        /// Returns the root path of the external storage.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static string GetDataPath(Context context)
        {
            // The context is not used. The result always ends with "/".
            return Android.OS.Environment.ExternalStorageDirectory.Path + "/";
        }

        /// <summary>
        /// Calcola il percorso
        /// </summary>
        /// <param name="workingDirectory"></param>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        public static string MakeRelativePath(string workingDirectory, string fullPath)
        {
            string result = string.Empty;

            // Fast path when fullPath lies under workingDirectory: the prefix and one separator
            // character are dropped, so "/a/b" with "/a/b/c.txt" gives "c.txt". If both paths are
            // equal, Min keeps the index in range and the result is "".
            if (fullPath.StartsWith(workingDirectory))
                return fullPath.Substring(System.Math.Min(workingDirectory.Length + 1, fullPath.Length));

            // Drive colons and both slash kinds all act as separators, so "C:\a" splits into "C",
            // "" and "a".
            string[] aWorkDir = workingDirectory.Split(':', '\\', '/');
            string[] afullPath = fullPath.Split(':', '\\', '/');

            // Paths whose first part differs, such as different drives, are returned unchanged
            // because no relative form is built.
            if (aWorkDir.Length == 0 || afullPath.Length == 0 || aWorkDir[0] != afullPath[0])
                return fullPath;

            int i = 1;
            for (; i < aWorkDir.Length && i < afullPath.Length; i++)
            {
                // The loop stops at the end of the shorter of the two part lists.
                if (aWorkDir[i] != afullPath[i])
                    break;
            }

            // Worked example: work "/a/b/c" and full "/a/d/e.txt" split into ["", a, b, c] and
            // ["", a, d, e.txt], and the loop stops at i = 2. Two "..//" are added for b and c,
            // then "d//", then "e.txt", giving "..//..//d//e.txt".
            for (int cnt = 0; cnt < aWorkDir.Length - i; cnt++)
                result += "..//";

            for (int cnt = i; cnt < afullPath.Length - 1; cnt++)
                result += afullPath[cnt] + "//";

            // The last part is appended without a trailing separator. If fullPath is fully
            // consumed by the common prefix, nothing is added.
            if (i < afullPath.Length)
                result += afullPath[afullPath.Length - 1];

            return result;
        }

        /// <summary>
        /// Calcola la codifica del file
        /// </summary>
        /// <param name="srcFile"></param>
        /// <returns></returns>
        public static Encoding GetFileEncoding(string srcFile)
        { 
           // Fallback used when the first bytes match none of the three checked marks.
           Encoding result = Encoding.Default;
           byte[] ss = new byte[5];
           //打开文件
           using (System.IO.FileStream fs = new System.IO.FileStream(srcFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
           {
              //初始化二进制读写
              // Files shorter than 5 bytes leave the rest of ss as zero, so they match no mark.
              fs.Read(ss, 0, 5);
              fs.Close();
           }
           // Detect the encoding from the byte order mark
           if (ss[0] == 0xEF && ss[1] == 0xBB && ss[2] == 0xBF)
           {
              result = Encoding.UTF8;
           }
           else if (ss[0] == 0xFE && ss[1] == 0xFF)
           { 
              // FE FF is the big-endian UTF-16 mark.
              result = Encoding.BigEndianUnicode;
           }
           else if (ss[0] == 0X2B && ss[1] == 0X2F && ss[2] == 0X76)
           { 
              // The bytes 2B 2F 76 are the UTF-7 mark; the fourth byte of that mark is not
              // examined.
              result = Encoding.UTF7;
           }
           return result;
        }

        public static void RescanPath(Context context, string sFileName)
        {
            context.SendBroadcast(new Intent(Intent.ActionMediaScannerScanFile, Android.Net.Uri.Parse("file://" + sFileName)));

            string[] files = { new File(sFileName).AbsolutePath };
            MediaScannerConnection.ScanFile(context, files, null, null);
        }

        /// <summary>
        /// Comprime i file di una cartella, le sottodirectory non vengono considerate
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="zipFile"></param>
        /// <returns></returns>
        public static bool ZipFolder(string sPath, string zipFile)
        {
            // GetFiles lists only the top level of sPath, which is why subdirectories are left
            // out. The full paths are handed to ZipFile as they are.
            string[] allFile = System.IO.Directory.GetFiles(sPath);
            System.Collections.ArrayList fileArrayList = new System.Collections.ArrayList();
            for (int i = 0; i < allFile.Length; i++)
            {
                fileArrayList.Add(allFile[i]);
            }
            return ZipFile(fileArrayList, zipFile);
        }

        /// <summary>
        /// Comprime in ZIP
        /// </summary>
        /// <param name="file"></param>
        /// <param name="zipFile"></param>
        /// <returns></returns>
        public static bool ZipFile(System.Collections.ArrayList file, string zipFile)
        {
            // Returns true only if every step completes. Any exception while creating, writing or
            // closing gives false and may leave a partial zip file behind.
            bool result = false;
            try
            {
                byte[] buffer = new byte[1024];
                ZipOutputStream zipOut = new ZipOutputStream(new System.IO.FileStream(zipFile,
                    System.IO.FileMode.Create));

                for (int i = 0; i < file.Count; i++)
                {
                    // Paths that do not exist are skipped silently, without affecting the result.
                    if (System.IO.File.Exists(file[i].ToString()))
                    {
                        FileInputStream @inp = new FileInputStream(file[i].ToString());

                        string sFile = (string)file[i];
                        string filename = System.IO.Path.GetFileName(sFile);

                        // Se il file è in una directory lo mette nello Zip preceduto dal percorso relativo al file ZIP
                        if (sFile.IndexOf("//") > 0)
                        {
                            filename = sFile.Replace(System.IO.Path.GetDirectoryName(zipFile) + "//", "");
                        }
                        zipOut.PutNextEntry(new ZipEntry(filename));
                        int len;
                        // Copies in 1024-byte chunks until Read signals the end of the input.
                        while ((len = @inp.Read(buffer)) > 0)
                        {
                            zipOut.Write(buffer, 0, len);
                        }

                        zipOut.CloseEntry();
                        @inp.Close();
                    }
                }

                zipOut.Close();
                result = true;
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Verifica se è presente una porta usb, se presente restituisce true
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static bool CheckUsb(Context context)
        {
            // API 12 is the first level with the USB host API, so older systems report no USB
            // storage.
            if ((int)Build.VERSION.SdkInt < 12)
                return false;

            UsbManager usbManager = (UsbManager)context.GetSystemService(Context.UsbService);
            UsbMassStorageDevice[] storageDevices = UsbMassStorageDevice.GetMassStorageDevices(context);

            // True when the USB library finds at least one mass-storage device, whether or not
            // this app has permission to use it.
            return storageDevices.Length > 0;
        }

        /// <summary>
        /// Verifica se è presente una porta usb, se presente restituisce true
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sUSBPath"></param>
        /// <returns></returns>
        public static bool CheckUsb(Context context, out string sUSBPath)
        {

            bool bResult = true;
            sUSBPath = "";

            // Mount folder names tried in order. The first one whose subdirectories can be listed
            // wins, and sUSBPath keeps that path.
            string[] aUsbPaths = { "usb0", "usb1", "usbdrive1", "usbcard1" };

            foreach (string sPath in aUsbPaths)
            {
                // Built as the relative path "storage/<name>", without a leading slash.
                sUSBPath = System.IO.Path.Combine("storage", sPath);
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(sUSBPath);

                try
                {
                    di.GetDirectories();
                    bResult = true;
                }
                catch
                {
                    bResult = false;
                    continue;
                }
                break;
            }

            if (!bResult)
            {
                try
                {
                    // Second pass: any folder under storage except self, emulated and names
                    // containing SDCARD (compared without regard to case) is tried. The first one
                    // that can be listed is accepted.
                    System.IO.DirectoryInfo[] directories = new System.IO.DirectoryInfo("storage").GetDirectories();
                    if (directories.Length > 0)
                    {
                        foreach(System.IO.DirectoryInfo directory in directories)
                        {
                            if (directory.Exists && directory.Name.ToUpper() != "SELF" && directory.Name.ToUpper() != "EMULATED" && !directory.Name.ToUpper().Contains("SDCARD"))
                            {
                                // Verifico ora se da errore
                                sUSBPath = System.IO.Path.Combine("storage", directory.Name);
                                try
                                {
                                    System.IO.DirectoryInfo directoryReal = new System.IO.DirectoryInfo(sUSBPath);
                                    directories = directoryReal.GetDirectories();

                                    bResult = true;
                                    break;
                                }
                                catch 
                                {
                                    bResult = false;
                                }
                            }
                            
                        }
                    }
                }
                catch
                {
                    bResult = false;
                }

                // Last resort: a mass-storage device found by the library gives true with sUSBPath
                // set to "", meaning no mount folder was found. When everything fails, the result
                // is false and sUSBPath holds the last path probed, not "".
                if (!bResult && UsbStorage.AllowUSBConnection)
                {
                    UsbManager usbManager = (UsbManager)context.GetSystemService(Context.UsbService);
                    UsbMassStorageDevice[] storageDevices = UsbMassStorageDevice.GetMassStorageDevices(context);

                    if (storageDevices.Length > 0)
                    {
                        bResult = true;
                        sUSBPath = "";
                    }
                }
            }           
            return bResult;
        }

        public static bool IsUsbPath(string sPath)
        {
            // Case-insensitive prefix test, with and without a leading slash. For example,
            // "/storage/usb0/x" gives true and "/storage/sdcard1/x" gives false.
            return sPath.ToUpper().StartsWith(System.IO.Path.Combine("STORAGE", "USB")) || sPath.ToUpper().StartsWith(System.IO.Path.Combine("/STORAGE", "USB")) ||
                    sPath.ToUpper().StartsWith(System.IO.Path.Combine("STORAGE", "USBDRIVE")) || sPath.ToUpper().StartsWith(System.IO.Path.Combine("/STORAGE", "USBDRIVE")) ||
                    sPath.ToUpper().StartsWith(System.IO.Path.Combine("STORAGE", "USBCARD")) || sPath.ToUpper().StartsWith(System.IO.Path.Combine("/STORAGE", "USBCARD"));
        }

        /// <summary>
        /// Restituisce l'Uri del file, tramite FileProvider dalla API 29
        /// </summary>
        /// <param name="context"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static Android.Net.Uri GetFileUri(Context context, string fileName)
        {
            // Every "/mnt/" in the name is removed, not only a leading one, so "/mnt/sdcard/a.pdf"
            // becomes "sdcard/a.pdf".
            fileName = fileName.Replace("/mnt/", "");
            if ((int)Build.VERSION.SdkInt >= 29)
                return FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", new File(fileName));

            return Android.Net.Uri.Parse("file:///" + fileName);
        }

        /// <summary>
        /// The external storage root, with a trailing "/" when bTrailingSlash is true.
        /// </summary>
        public static string GetExternalPath(bool bTrailingSlash)
        {
            return Android.OS.Environment.ExternalStorageDirectory.Path + (bTrailingSlash ? "/" : "");
        }

        /// <summary>
        /// A size in bytes as text in the largest unit that keeps it at least 1, with up to two
        /// decimals: 1536 gives "1.5 KB", 3221225472 gives "3 GB".
        /// </summary>
        public static string FileLengthToString(long length)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double value = length;
            int unit = 0;
            // Division stops at TB, so larger sizes stay in TB. Abs lets negative lengths scale
            // too: -2048 gives "-2 KB".
            while (System.Math.Abs(value) >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            // The invariant culture always uses "." as the decimal point, and "0.##" drops
            // trailing zeros, so 1024 gives "1 KB".
            return value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + " " + units[unit];
        }

        /// <summary>
        /// True when the name can be a file name: not empty or blank, not "." or "..", and without
        /// path separators or the characters \ / : * ? " < > | and control characters.
        /// </summary>
        public static bool ValidFileName(string sName)
        {
            if (sName == null || sName.Trim().Length == 0 || sName == "." || sName == "..")
                return false;
            foreach (char c in sName)
            {
                // Characters below space are the control characters 0 to 31.
                if (c < ' ' || "\\/:*?\"<>|".IndexOf(c) >= 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Copies files to the first USB mass-storage device through the library's FAT32 file
        /// system. Copy state is held in fields and is read by DoCopyFileToUSBStorage and by the
        /// nested receiver.
        /// </summary>
        public class UsbStorage
        {
            /// <summary>
            /// The device chosen by the last CopyFileToUSBStorage call; Dispose closes it.
            /// </summary>
            UsbMassStorageDevice device;
            UsbReciever m_usbReceiver;
            /// <summary>
            /// Source and destination of the copy currently being done. The receiver overwrites
            /// these for each queued file before copying it.
            /// </summary>
            string m_sourceFileName;
            string m_destFileName;
            /// <summary>
            /// Prevents a second registration when several permission requests are made before a
            /// broadcast arrives.
            /// </summary>
            bool m_receiverRegistered;
            // Source and destination of each file whose copy waits for the permission.
            System.Collections.Generic.List<string[]> m_pendingFiles = new System.Collections.Generic.List<string[]>();

            /// <summary>
            /// Broadcast action unique to this package, so the receiver reacts only to its own
            /// permission reply.
            /// </summary>
            internal string ACTION_USB_PERMISSION = "";

            /// <summary>
            /// Outcome of the latest copy. After a call that had to request permission it stays
            /// false until the receiver has finished the copy.
            /// </summary>
            public bool Result;

            public UsbStorage(Context context)
            {
                device = null;
                m_sourceFileName = "";
                m_destFileName = "";

                Result = false;

                ACTION_USB_PERMISSION = context.PackageName + ".USB_PERMISSION";
                m_usbReceiver = new UsbReciever(this);
                // Registered only when a permission request is made. The receiver unregisters
                // itself after its first broadcast.
            }

            public void Dispose()
            {
                if (device != null)
                    device.Close();
            }

            public static bool AllowUSBConnection
            {
                get
                {
                    // USB host support starts at API 12.
                    return (int)Build.VERSION.SdkInt >= 12;
                }
            }

            /// <summary>
            /// Copia una directory intera
            /// </summary>
            /// <param name="context"></param>
            /// <param name="sourceDirectory"></param>
            /// <param name="targetDirectoryUSB"></param>
            public void CopyDirectoryToUSBStorage(Context context, string sourceDirectory, string targetDirectoryUSB)
            {
                // Files in each directory are copied one at a time through CopyFileToUSBStorage.
                void CopyAll(System.IO.DirectoryInfo source, string targetUSB)
                {
                    // Each file goes through CopyFileToUSBStorage. Without permission, every file
                    // of the tree is queued and copied only after the grant arrives.
                    foreach (System.IO.FileInfo fi in source.GetFiles())
                    {
                        CopyFileToUSBStorage(context, fi.FullName, System.IO.Path.Combine(targetUSB, fi.Name));
                    }

                    // Recursion walks each subdirectory, and each call copies only the files
                    // directly in its own directory.
                    foreach (System.IO.DirectoryInfo diSourceSubDir in source.GetDirectories())
                    {
                        string subDir = System.IO.Path.GetDirectoryName(diSourceSubDir.FullName).TrimEnd('/');
                        subDir = System.IO.Path.GetFileName(subDir);

                        CopyAll(diSourceSubDir, subDir);
                    }
                }

                System.IO.DirectoryInfo source = new System.IO.DirectoryInfo(sourceDirectory);

                CopyAll(source, targetDirectoryUSB);
            }


            /// <summary>
            /// Copia un file
            /// </summary>
            /// <param name="context"></param>
            /// <param name="sourceFileName"></param>
            /// <param name="destFileName"></param>
            public void CopyFileToUSBStorage(Context context, string sourceFileName, string destFileName)
            {
                // Reset first, so an early return for a missing device leaves false.
                Result = false;

                m_sourceFileName = sourceFileName;
                m_destFileName = destFileName;

                UsbManager usbManager = (UsbManager)context.GetSystemService(Context.UsbService);
                UsbMassStorageDevice[] storageDevices = UsbMassStorageDevice.GetMassStorageDevices(context);

                if (storageDevices.Length == 0)
                    return;

                // Only the first device the library reports is used.
                device = storageDevices[0];

                // With permission already held, the copy runs synchronously, and the device is
                // left open because dispose is false.
                if (usbManager.HasPermission(device.UsbDevice))
                    DoCopyFileToUSBStorage(false);
                else
                {
                    if (!m_receiverRegistered)
                    {
                        context.RegisterReceiver(m_usbReceiver, new IntentFilter(ACTION_USB_PERMISSION));
                        m_receiverRegistered = true;
                    }
                    // Queued after registration, so the pair is present when the receiver handles
                    // the reply.
                    m_pendingFiles.Add(new string[] { sourceFileName, destFileName });
                    PendingIntent permissionIntent = PendingIntent.GetBroadcast(context, 0, new Intent(ACTION_USB_PERMISSION), 0);

                    // Shows the system permission dialog. The answer arrives later as the
                    // broadcast handled by UsbReciever.
                    usbManager.RequestPermission(device.UsbDevice, permissionIntent);
                }
            }

            /// <summary>
            /// Copia un file in fase effettiva
            /// </summary>
            /// <param name="dispose"></param>
            internal void DoCopyFileToUSBStorage(bool dispose)
            {
                try
                {
 
                    // Init opens the device so its partitions can be read. It runs again on each
                    // copy, including after an earlier Dispose.
                    device.Init();
                    // we always use the first partition of the device
                    IFileSystem currentFs = device.Partitions[0].FileSystem;

                    FatDirectory rootDir = (FatDirectory)currentFs.RootDirectory;
                    // Only the last folder name of the destination is kept, and it is looked up
                    // directly under the root. For example, "exports/day1/a.txt" gives "day1".
                    string directory = System.IO.Path.GetDirectoryName(m_destFileName).TrimEnd('/'); 
                    directory = System.IO.Path.GetFileName(directory);

                    // A missing folder is created. If creation fails, or the folder still cannot
                    // be found, files go to the root instead.
                    FatDirectory dir = (FatDirectory)rootDir.Search(directory);
                    try
                    {
                        if (dir == null)
                        {
                            rootDir.CreateDirectory(directory);
                            dir = (FatDirectory)rootDir.Search(directory);
                        }
                    }
                    catch { dir = rootDir; }
                    

                    if (dir == null)
                        dir = rootDir;

                    if (dir != null)
                    {
                        string name = System.IO.Path.GetFileName(m_destFileName);

                        // A file with the same name is deleted first, so the copy overwrites it.
                        FatFile file = (FatFile)dir.Search(name);
                        if (file != null)
                            file.Delete();

                        file = (FatFile)dir.CreateFile(name);
                        // The target length is set to the source size before writing.
                        file.Length = new System.IO.FileInfo(m_sourceFileName).Length;
                        InputStream inputStream = new FileInputStream(m_sourceFileName);

                        OutputStream outputStream = UsbFileStreamFactory.CreateBufferedOutputStream(file, currentFs);

                        byte[] tmp = new byte[4096];
                        int len;
                        // Reads 4096-byte chunks; the Java stream returns -1 at the end of input.
                        while ((len = inputStream.Read(tmp)) != -1)
                        {
                            outputStream.Write(tmp, 0, len);
                        }

                        outputStream.Close();
                        inputStream.Close();
                        file.Close();

                        // Set only after every stream is closed. Any exception above skips this
                        // line, so Result stays false.
                        Result = true;
                    }
                }
                catch (System.Exception)
                {
                }

                // The receiver passes true, closing the device after each queued file. Direct
                // copies pass false.
                if (dispose)
                    Dispose();
            }

            /// <summary>
            /// Effettua la procedura di Richiesta Accesso alla porta USB
            /// </summary>
            internal class UsbReciever : BroadcastReceiver
            {
                /// <summary>
                /// Owner whose queue and fields the receiver reads and writes.
                /// </summary>
                UsbStorage m_UsbStorage;

                public UsbReciever(UsbStorage UsbStorage)
                {
                    m_UsbStorage = UsbStorage;
                }

                public override void OnReceive(Context context, Intent intent)
                {
                    string action = intent.Action;

                    // Broadcasts with another action skip the copy but still reach the cleanup
                    // below.
                    if (m_UsbStorage.ACTION_USB_PERMISSION.Equals(action))
                    {
                        lock (this)
                        {
                            // A denied request, or a missing device extra, copies nothing.
                            UsbDevice device = (UsbDevice)intent.GetParcelableExtra(UsbManager.ExtraDevice);
                            if (intent.GetBooleanExtra(UsbManager.ExtraPermissionGranted, false))
                            {
                                if (device != null)
                                {
                                    // Queued files are copied in the order they were requested,
                                    // each one reusing the owner's source and destination fields.
                                    foreach (string[] pending in m_UsbStorage.m_pendingFiles)
                                    {
                                        m_UsbStorage.m_sourceFileName = pending[0];
                                        m_UsbStorage.m_destFileName = pending[1];
                                        m_UsbStorage.DoCopyFileToUSBStorage(true);
                                    }
                                }
                            }
                        }
                    }
                    // Runs for every broadcast, whether granted or denied. The queue is emptied,
                    // so denied files are dropped, and the receiver unregisters itself so the next
                    // request registers it again.
                    m_UsbStorage.m_pendingFiles.Clear();
                    m_UsbStorage.m_receiverRegistered = false;
                    context.UnregisterReceiver(this);
                }
            }
        }
    }
}
