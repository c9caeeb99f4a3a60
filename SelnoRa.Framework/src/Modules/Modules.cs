/*
 * Lists the names of the features whose bit is set in an application code, in enum order; e.g.
 * code 11 (bits 0, 1 and 3) gives Core, Track and LogEdit.
 */
using System;
using System.Collections.Generic;

namespace SelnoRa.Framework.Modules
{
    // A feature's value is its bit number in Register.AppCode.
    public enum Feature { Core = 0, Track, LogReview, LogEdit, LogPublish }

    public static class Modules
    {
        public static string[] CurrentLicensedFeatureNames(int appCode)
        {
            List<string> names = new List<string>();
            foreach (Feature feature in Enum.GetValues(typeof(Feature)))
                if ((appCode & 1 << (int)feature) != 0)
                    names.Add(feature.ToString());
            return names.ToArray();
        }
    }
}
