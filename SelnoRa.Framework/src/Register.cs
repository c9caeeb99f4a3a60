using System;
using System.Globalization;

namespace SelnoRa.Framework
{
    // The licence holder. No licence file is read here: without an installed licence the program is
    // unlicensed (Id "", AppCode 0, Name ""), and only a trial granted by the server adds features.
    public static class Register
    {
        public static string Id { get; private set; } = "";
        // Feature bit mask.
        public static int AppCode { get; private set; }
        public static string Name { get; private set; } = "";

        public static void Invalidate(string error)
        {
            AppCode = 0;
            Name = "";
        }

        // A trial whose expiry date has passed or cannot be read grants nothing.
        public static void InstallTrialLicense(int appCode, string first, string last, string expiry)
        {
            DateTime expiryDate;
            if (!DateTime.TryParse(expiry, CultureInfo.InvariantCulture, DateTimeStyles.None, out expiryDate) || expiryDate.Date < DateTime.Today)
            {
                Invalidate("Trial license expired");
                return;
            }
            AppCode = appCode;
            Name = (first + " " + last).Trim();
        }
    }
}
