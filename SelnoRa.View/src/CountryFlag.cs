using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// Shows the flag image of a country (resource "country_xx") as its background.
    /// </summary>
    public class CountryFlag : Panel
    {
        private Country _country;

        public Country Country
        {
            get { return _country; }
            set
            {
                _country = value;
                BackgroundImage = (value == null) ? null
                    : Properties.Resources.ResourceManager.GetObject(value.ImageName) as Image;
            }
        }
    }
}
