/*
 * Holds the empty static constructor of the partial EditRace user control.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using SelnoRa.Model;
using SelnoRa.Framework;
using SelnoRa.Device;

namespace SelnoRa.View
{
    public partial class EditRace : UserControl, ITrackLoaderPanel
    {
        static EditRace()
        {

        }
    }
}
