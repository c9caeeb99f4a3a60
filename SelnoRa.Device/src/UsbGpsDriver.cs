/*
 * Wraps a removable drive, found by a name in the form ListDrives produces, and reports its name,
 * size and used space. Every getter returns an empty string or zero once the drive is missing, not
 * ready or closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SelnoRa.Device
{
    public class UsbGpsDriver
    {
        DriveInfo _drive;

        public UsbGpsDriver(DriveInfo drive )
        {
            _drive = drive;
        }

        /// <summary>
        /// Keeps only the text before the first space, so an entry "E:\ GPSLOG" from ListDrives
        /// matches the drive named "E:\". With no ready removable match, _drive stays null and
        /// IsOpen is false.
        /// </summary>
        public UsbGpsDriver(string driveName)
        {
            driveName = driveName.Split(' ')[0].Trim();
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in drives)
            {
                if (drive.DriveType == DriveType.Removable && drive.IsReady && drive.Name == driveName)
                {
                    _drive = drive;
                    break;
                }
            }
        }

        public static string[] ListDrives()
        {
            List<string> drives = new List<string>();
            DriveInfo[] availDrives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in availDrives)
            {
                if (drive.DriveType == DriveType.Removable && drive.IsReady)
                {
                    // The volume label is appended after a space, which the string constructor
                    // strips off again.
                    drives.Add(drive.Name + " " + drive.VolumeLabel);
                }
            }
            return drives.ToArray();
        }

        public virtual bool IsOpen
        {
            get
            {
                return _drive != null && _drive.IsReady;
            }
        }
        public void Close()
        {
            _drive = null;
        }

        public virtual string Name
        {
            get
            {
                return IsOpen ? _drive.Name : "";
            }
        }

        public virtual long Capacity
        {
            get
            {
                return IsOpen ? _drive.TotalSize : 0;
            }
        }

        public virtual long BytesUsed
        {
            get
            {
                return IsOpen ? _drive.TotalSize - _drive.TotalFreeSpace : 0;
            }
        }
    }
}
