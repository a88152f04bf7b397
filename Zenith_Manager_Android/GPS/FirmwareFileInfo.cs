/*
 * Holds a file name, a date-time and a size with no logic of its own. It derives from
 * Java.Lang.Object, so instances can be handed to Android APIs that take Java objects.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Zenith_Manager_Android.GPS
{
    public class FirmwareFileInfo : Java.Lang.Object
    {
        private System.String _fileName;
        private DateTime _dateTime;
        private long _fileSize;

        /// <summary>
        /// Defaults to an empty name, size 0 and the local time at the moment of construction, so
        /// two default instances made at different moments differ in dateTime.
        /// </summary>
        public FirmwareFileInfo()
        {
            fileName = "";
            dateTime = DateTime.Now;
            fileSize = 0;
        }

        /// <summary>
        /// Stores the arguments as given without checks, so a null name stays null.
        /// </summary>
        public FirmwareFileInfo(System.String fileName, DateTime dateTime, long fileSize)
        {
            this.fileName = fileName;
            this.dateTime = dateTime;
            this.fileSize = fileSize;
        }

        public System.String fileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
            }
        }

        public DateTime dateTime
        {
            get
            {
                return _dateTime;
            }
            set
            {
                _dateTime = value;
            }
        }

        public long fileSize
        {
            get
            {
                return _fileSize;
            }
            set
            {
                _fileSize = value;
            }
        }

    }
}
