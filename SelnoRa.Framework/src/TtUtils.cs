using System;

namespace SelnoRa.Framework
{
    public static partial class TtUtils
    {
        // Throws on a name the enum does not hold.
        public static object EnumParse(Type enumType, string value)
        {
            return Enum.Parse(enumType, value);
        }

        public static void ArrayCopy(Array source, Array destination, int length)
        {
            Array.Copy(source, destination, length);
        }
    }
}
