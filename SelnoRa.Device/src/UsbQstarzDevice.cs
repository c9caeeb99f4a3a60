/*
 * Extends the drive logger with a settings file: Model and Interval read the text after 'key=' in
 * it, and WriteConfig rewrites it with the current model and a new interval in seconds. Reset
 * erases the log files through the base class and then writes that file, so the logger starts from
 * an empty log with the given interval.
 */
using System.IO;

namespace SelnoRa.Device
{
    /// <summary>
    /// QStarz logger in USB drive mode: the NMEA log files of UsbNmeaDevice, plus QSTARZ.CFG with
    /// the lines "Model=..." and "Interval=..." (seconds) that the logger reads at power-up.
    /// </summary>
    public class UsbQstarzDevice : UsbNmeaDevice
    {
        private const string ConfigFile = "QSTARZ.CFG";

        public static new bool Validate(UsbGpsDriver driver)
        {
            return UsbNmeaDevice.Validate(driver) && File.Exists(Path.Combine(driver.Name, ConfigFile));
        }

        public UsbQstarzDevice(UsbGpsDriver driver) : base(driver)
        {
        }

        public override bool CanConfigure
        {
            get { return true; }
        }

        public override string Model
        {
            get { return "QStarz " + ReadConfig("Model"); }
        }

        public override GpsDevice.LogInterval Interval
        {
            get { return (GpsDevice.LogInterval)int.Parse(ReadConfig("Interval")); }
        }

        public override void WriteConfig(GpsDevice.LogInterval interval)
        {
            // The model is read before the file is overwritten so it survives; e.g. TwoSec writes
            // Interval=2.
            File.WriteAllLines(ConfigPath, new string[] { "Model=" + ReadConfig("Model"), "Interval=" + (int)interval });
        }

        public override void Reset(GpsDevice.LogInterval interval)
        {
            base.Reset(interval);
            WriteConfig(interval);
        }

        private string ConfigPath
        {
            get { return Path.Combine(_driver.Name, ConfigFile); }
        }

        private string ReadConfig(string key)
        {
            foreach (string line in File.ReadAllLines(ConfigPath))
            {
                // The first line that starts with the key and '=' wins, matched case-sensitively;
                // no such line gives an empty string.
                if (line.StartsWith(key + "="))
                {
                    return line.Substring(key.Length + 1).Trim();
                }
            }
            return string.Empty;
        }
    }
}
