// Stand-in for the drive of a USB-drive GPS logger, which can't be had here: a folder laid out as the
// logger's drive (GPSFILES/GPS_yyyyMMdd_HHmmss.log NMEA files, selnora.xml, and QSTARZ.CFG for a QStarz)
// is served through UsbGpsDriver as if it were the drive root.
using System.IO;
using SelnoRa.Device;

namespace SelnoRa.Stubs
{
    public class UsbDriveFolder : UsbGpsDriver
    {
        readonly string _root;

        public UsbDriveFolder(string root) : base((DriveInfo)null) { _root = root; }

        public override bool IsOpen { get { return Directory.Exists(_root); } }
        public override string Name { get { return _root; } }
        public override long Capacity { get { return 16 * 1024 * 1024; } }

        public override long BytesUsed
        {
            get
            {
                long used = 0;
                foreach (string file in Directory.GetFiles(_root, "*", SearchOption.AllDirectories)) used += new FileInfo(file).Length;
                return used;
            }
        }
    }
}
