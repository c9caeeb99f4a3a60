/*
 * Adds to the main form a tab selector, a set of image identifiers and a handler that saves the
 * loaded race to the library, then confirms it with an information message box.
 */
using System;
using System.Threading;
using System.Windows.Forms;

using SelnoRa.Model;

namespace SelnoRa.View
{
    public partial class MainForm : TTForm
    {
        public enum TopTab
        {
            Races,
            Browse,

            LogRallyEvent
        }

        /// <summary>
        /// Blank is fixed at 0 and each later member counts up in declaration order, so inserting a
        /// member shifts the value of every member after it.
        /// </summary>
        public enum TrackImage
        {
            Blank = 0,
            Year,
            Month,
            Event,
            EventLocked,
            Track,
            EventAutoPlay,
            EventLockedAutoPlay,
            TrackeeSchedule,
            Lock,
            Unlock,
            Delete,
            Refresh,
            AutoPlay,
            UpdateTrackeeSchedule,
            UpdateTrackeeFromSchedule,
            Wind,
            CloudGet,
            Publish,
            Cloud,
            EventGeneral,
            EventLogRally,
            EventVarLaps,
        };

        private void OnSaveToLibrary(object sender, EventArgs e)
        {
            // With no event data loaded, nothing is saved and no message appears.
            if(_tdList.EventData == null)
                return;

            _trackLibrarian.SaveEvent(_tdList);

            MessageBox.Show(this, string.Format("Race \"{0}\" has been saved to the Library", _tdList.EventData.FullNameContext), 
                "Saved", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
