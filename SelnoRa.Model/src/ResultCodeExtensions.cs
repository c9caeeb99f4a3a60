/*
 * Converts race result codes between enum values, their upper-case text form and a readable
 * description, and sorts each code into a result status. String and FromString undo each other for
 * the fourteen listed codes, with None standing for both the empty string and any text that is not
 * recognized.
 */
using System;

namespace SelnoRa.Model
{
    public static class ResultCodeExtensions
    {
        /// <summary>
        /// None renders as an empty string rather than "None", so a result without a code prints
        /// blank; every other value uses its enum name, which is exactly the text FromString
        /// accepts.
        /// </summary>
        public static string String(this ResultCode code)
        {
            return code == ResultCode.None ? "" : code.ToString();
        }

        public static ResultCode FromString(string code)
        {

            // Input is upper-cased before matching, so "dnf" and "DNF" both give DNF; a null
            // argument throws NullReferenceException from ToUpper.
            switch (code.ToUpper())
            {
                case "DNC": return ResultCode.DNC;
                case "DNS": return ResultCode.DNS;
                case "OCS": return ResultCode.OCS;
                case "ZFP": return ResultCode.ZFP;
                case "UFD": return ResultCode.UFD;
                case "BFD": return ResultCode.BFD;
                case "NSC": return ResultCode.NSC;
                case "DNF": return ResultCode.DNF;
                case "TLE": return ResultCode.TLE;
                case "RET": return ResultCode.RET;
                case "DSQ": return ResultCode.DSQ;
                case "DNE": return ResultCode.DNE;
                case "RDG": return ResultCode.RDG;
                case "SCP": return ResultCode.SCP;
                // Unknown text, including the empty string that String gives for None, maps to
                // None, so FromString(String(c)) returns c for each code.
                default: return ResultCode.None;
            }
        }

        public static string Description(this ResultCode code)
        {
            switch (code)
            {
                case ResultCode.DNC: return "Did Not Compete";
                case ResultCode.DNS: return "Did Not Start";
                case ResultCode.OCS: return "On Course Side";
                case ResultCode.ZFP: return "Z Flag Penalty";
                case ResultCode.UFD: return "U-Flag Disqualification";
                case ResultCode.BFD: return "Black Flag Disqualification";
                case ResultCode.NSC: return "Not Sailed the Course";
                case ResultCode.DNF: return "Did Not Finish";
                case ResultCode.TLE: return "Time Limit Expired";
                case ResultCode.RET: return "Retired";
                case ResultCode.DSQ: return "Disqualified";
                case ResultCode.DNE: return "Disqualified (Not Excludable)";
                case ResultCode.RDG: return "Redress Given";
                case ResultCode.SCP: return "Scoring Penalty";
            }
            // None and any value not listed fall through the switch and get an empty description.
            return "";
        }

        /// <summary>
        /// Not-started and disqualification codes (DNC, DNS, OCS, UFD, BFD, DSQ, DNE) give Out;
        /// NSC, DNF, TLE and RET give Started; the penalty and redress codes ZFP, SCP and RDG give
        /// Finished. For example, RET gives Started and ZFP gives Finished.
        /// </summary>
        public static ResultStatus Status(this ResultCode code)
        {
            switch (code)
            {
                case ResultCode.DNC: return ResultStatus.Out;
                case ResultCode.DNS: return ResultStatus.Out;
                case ResultCode.OCS: return ResultStatus.Out;
                case ResultCode.ZFP: return ResultStatus.Finished;
                case ResultCode.UFD: return ResultStatus.Out;
                case ResultCode.BFD: return ResultStatus.Out;
                case ResultCode.NSC: return ResultStatus.Started;
                case ResultCode.DNF: return ResultStatus.Started;
                case ResultCode.TLE: return ResultStatus.Started;
                case ResultCode.RET: return ResultStatus.Started;
                case ResultCode.DSQ: return ResultStatus.Out;
                case ResultCode.DNE: return ResultStatus.Out;
                case ResultCode.RDG: return ResultStatus.Finished;
                case ResultCode.SCP: return ResultStatus.Finished;
                // None, and any value not listed above, counts as Finished, so a result with no
                // code is treated as a normal finish.
                default: return ResultStatus.Finished;
            }
        }
    }
}
