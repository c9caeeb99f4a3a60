/*
 * Holds a country's Code2, Code3 and Name; instances print and sort by Code3, and ImageName puts
 * "country_" before the lowercased Code2.
 */
using System;

namespace SelnoRa.Model
{
	public class Country:IComparable<Country>

    {
		public string Code2;
		public string Code3;
		public string Name;

		public string ImageName { get { return "country_" + Code2.ToLower(); } }

		public override string ToString()
		{
			return Code3;
		}

		public int CompareTo(Country other)
        {
			return Code3.CompareTo(other.Code3);
        }
    }
}
