/*
 * Drives the main window through JobUi. The first test generates a GPX track, converts it to a ttx
 * file and starts the window with that path. It then checks that the Select and Legs grids and the
 * title show the track. The second test checks that settings changed before closing are read back
 * at the next start.
 */
using System;
using System.IO;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Model;
using SelnoRa.View;
using Xunit;

namespace SelnoRa.Tests
{
    // The main window as the program starts it. It shares the cloud tests' stand-in server and data
    // folder (the client id the About box waits for comes from there), so it runs in their collection.
    [Collection("Cloud")]
    public class MainFormTests
    {
        [Fact]
        public void TrackFromTheCommandLineFillsSelectAndLegsGrids()
        {
            // Writes 120 points 5 s apart, 10 minutes in all, moving 0.00004° north per point. The
            // longitude also shifts east by 0.0002° on alternate blocks of 30 points, since (i /
            // 30 % 2) runs 0, 1, 0, 1, which gives the track changes of direction.
            string gpx = Path.Combine(JobUi.Dir, "kea.gpx");
            using (StreamWriter w = new StreamWriter(gpx))
            {
                w.WriteLine("<?xml version=\"1.0\"?><gpx version=\"1.1\" xmlns=\"http://www.topografix.com/GPX/1/1\"><trk><name>Kea</name><trkseg>");
                for (int i = 0; i < 120; i++)
                    w.WriteLine("<trkpt lat=\"{0:F6}\" lon=\"{1:F6}\"><time>{2:yyyy-MM-ddTHH:mm:ssZ}</time></trkpt>", -36.84 + i * 0.00004, 174.76 + (i / 30 % 2) * 0.0002 + i * 0.00002, new DateTime(2024, 6, 1, 10, 0, 0).AddSeconds(i * 5));
                w.WriteLine("</trkseg></trk></gpx>");
            }
            // The GPX is loaded unsplit and exported as ttx, so the window opens a file in the
            // program's own format.
            TrackDataList source = new TrackDataList();
            new TrackLibrarian().LoadFile(gpx, source, TrackSplitMode.NoSplit);
            string ttx = Path.Combine(JobUi.Dir, "kea.ttx");
            new ConvertTtx(ttx).ExportTtx(source);

            using (MainForm form = JobUi.Start(ttx))
            {
                TabControl bottom = JobUi.Field<TabControl>(form, "tabControlBottom");
                Assert.Empty(bottom.TabPages);      // unlicensed: no result page is offered
                DataGridView select = JobUi.Field<DataGridView>(form, "selectGrid"), legs = JobUi.Field<DataGridView>(form, "legsDataGrid");

                // The grid pages are hidden without a licence, so JobUi makes each one visible
                // before its grid is read.
                JobUi.ShowBehindLicence(form, "tabControlBottom", "_selectTabPage");
                // One track gives one row: column 1 holds the trackee's moniker and column 0 is
                // true.
                Assert.Equal(1, select.Rows.Count);
                Assert.Equal(source[0].Trackee.Moniker, select.Rows[0].Cells[1].Value);
                Assert.Equal(true, select.Rows[0].Cells[0].Value);

                JobUi.ShowBehindLicence(form, "tabControlBottom", "_legsTabPage");
                Assert.NotEmpty(legs.Rows);
                Assert.Equal(source[0].Trackee.Moniker, legs.Rows[0].Cells[1].Value);
                // The title label quotes the trackee's name.
                Assert.Equal("Track \"" + source[0].Trackee.Name + "\"", JobUi.Field<Label>(form, "lbTitle").Text);
            }
        }

        [Fact]
        public void SettingsSavedOnClosingComeBackAtTheNextStart()
        {
            // This path is only a value to round-trip; the folder itself is never created.
            string folder = Path.Combine(JobUi.Dir, "gps");
            using (MainForm form = JobUi.Start())
            {
                Settings.Browser.FilePath = folder;
                Settings.BackGroundColor = "DarkSlateGray";
                // Close runs the window's closing path, which saves the settings before the form
                // is disposed.
                form.Close();
            }
            // Resetting the static settings in memory means the second start can only get the
            // values back from what was saved.
            Settings.Browser.FilePath = "";
            Settings.BackGroundColor = "White";

            using (MainForm form = JobUi.Start())
            {
                Assert.Equal(folder, Settings.Browser.FilePath);
                // The old dark scheme is replaced at start.
                Assert.Equal("LightBlue", Settings.BackGroundColor);
                // ForeGroundColor is never set in this test, so MidnightBlue comes with the
                // replacement scheme.
                Assert.Equal("MidnightBlue", Settings.ForeGroundColor);
            }
        }
    }
}
