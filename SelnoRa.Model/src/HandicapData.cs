using System;
using System.Linq;
using System.Text;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    /// <summary>
    /// Wind-bucketted handicap data, used to weight handicap values based on
    /// wind strength, and to calculate time on time and time on distance 
    /// handicaps for a race.
    /// </summary>
    public class HandicapData
    {
        /// <summary>
        /// Constructor - creates a default valued handicap data instance
        /// </summary>
        public HandicapData() : this(1.0, 0.0, 1.0, 0.0, 1.0, 1.0, 1.0)
        {
        }

        /// <summary>
        /// Constructor - creates a HandicapData instance from a list of values
        /// </summary>
        public HandicapData(double tcc, double tod, double plt, double pld, double tccLow, double tccMed, double tccHigh)
        {
            Tcc = tcc;
            Tod = tod;
            Plt = plt;
            Pld = pld;
            TccLow = tccLow;
            TccMed = tccMed;
            TccHigh = tccHigh;
        }

        /// <summary>
        /// All members are doubles, so this field-by-field copy is fully independent of the
        /// original.
        /// </summary>
        public HandicapData Clone()
        {
            return new HandicapData(Tcc, Tod, Plt, Pld, TccLow, TccMed, TccHigh);
        }

        /// <summary>
        /// Constructor - creates a HandicapData instance from a comma seperated list of values
        /// </summary>
        public HandicapData(string str) : this()
        {
            // Missing or empty trailing fields keep the defaults from the parameterless
            // constructor. For example, "0.95" gives Tcc 0.95, Tod 0, Plt 1, Pld 0, and 1 for the
            // three Tcc bands.
            string[] sa = str.Split(new char[] { ',' });
            try
            {
                if (!String.IsNullOrEmpty(sa[0]))
                    Tcc = TtMath.ParseDouble(sa[0]);
                if (sa.Length > 1 && !String.IsNullOrEmpty(sa[1]))
                    Tod = TtMath.ParseDouble(sa[1]);
                if (sa.Length > 2 && !String.IsNullOrEmpty(sa[2]))
                    Plt = TtMath.ParseDouble(sa[2]);
                if (sa.Length > 3 && !String.IsNullOrEmpty(sa[3]))
                    Pld = TtMath.ParseDouble(sa[3]);
                if (sa.Length > 4 && !String.IsNullOrEmpty(sa[4]))
                    TccLow = TtMath.ParseDouble(sa[4]);
                if (sa.Length > 5 && !String.IsNullOrEmpty(sa[5]))
                    TccMed = TtMath.ParseDouble(sa[5]);
                if (sa.Length > 6 && !String.IsNullOrEmpty(sa[6]))
                    TccHigh = TtMath.ParseDouble(sa[6]);
            }
            catch (Exception x)
            {
                // The parse error is only built into a local string and not reported. Fields
                // parsed before the failure keep their new values, and the rest keep their
                // defaults.
                string message = "Unable to parse handicap data: " + str + "\nException: " + x.Message;
            }
        }

        /// <summary>
        /// Returns true if only a Time allowance is given
        /// </summary>
        public bool IsTccOnly
        {
            // The defaults set Plt and the Tcc bands to 1.0, so a default instance does not count
            // as Tcc-only; this requires all of these to be zero.
            get { return Tod == 0.0 && Plt == 0.0 && Pld == 0.0 && TccLow == 0.0 && TccMed == 0.0 && TccHigh == 0.0; }
        }
        /// <summary>
        /// The HandicapData values output as a comma seperated list of values
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            // Tod and Pld are written with 2 decimals and the rest with 4, so a round trip through
            // the string constructor rounds the values.
            result.Append(Tcc.ToString("F4", TtMath.NumberFormat));
            result.Append(",");
            result.Append(Tod.ToString("F2", TtMath.NumberFormat));
            result.Append(",");
            result.Append(Plt.ToString("F4", TtMath.NumberFormat));
            result.Append(",");
            result.Append(Pld.ToString("F2", TtMath.NumberFormat));
            result.Append(",");
            result.Append(TccLow.ToString("F4", TtMath.NumberFormat));
            result.Append(",");
            result.Append(TccMed.ToString("F4", TtMath.NumberFormat));
            result.Append(",");
            result.Append(TccHigh.ToString("F4", TtMath.NumberFormat));
            return result.ToString();
        }

        public double Tcc { get; set; }
        public double Tod { get; set; }
        public double Plt { get; set; }
        public double Pld { get; set; }
        public double TccLow { get; set; }
        public double TccMed { get; set; }
        public double TccHigh { get; set; }
    }
}
