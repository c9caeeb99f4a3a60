using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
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
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "mainform_" + Guid.NewGuid().ToString("N"));

        static MainFormTests()
        {
            RuntimeHelpers.RunClassConstructor(typeof(CloudServerTests).TypeHandle);
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("SELNORA_DOCUMENTS", Dir);
        }

        // Starts the program's main window; the About box it opens closes once the cloud has given
        // this PC its client id.
        static MainForm Start(params string[] args)
        {
            using (Timer closeAbout = new Timer { Interval = 100 })
            {
                closeAbout.Tick += (s, e) => { foreach (Form f in Application.OpenForms) if (f is AboutTT) { f.Close(); break; } };
                closeAbout.Start();
                return new MainForm(args);
            }
        }

        static T Field<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        // The licence check removed the page; it is put back as TabPageBase.Enable would with a licence.
        static void ShowBehindLicence(TabControl tabs, object tabPage)
        {
            typeof(TabPageBase).GetField("_isEnabled", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tabPage, true);
            TabPage page = ((TabPageBase)tabPage).Page;
            tabs.TabPages.Add(page);
            tabs.SelectedTab = page;
        }

        [Fact]
        public void TrackFromTheCommandLineFillsSelectAndLegsGrids()
        {
            string gpx = Path.Combine(Dir, "kea.gpx");
            using (StreamWriter w = new StreamWriter(gpx))
            {
                w.WriteLine("<?xml version=\"1.0\"?><gpx version=\"1.1\" xmlns=\"http://www.topografix.com/GPX/1/1\"><trk><name>Kea</name><trkseg>");
                for (int i = 0; i < 120; i++)
                    w.WriteLine("<trkpt lat=\"{0:F6}\" lon=\"{1:F6}\"><time>{2:yyyy-MM-ddTHH:mm:ssZ}</time></trkpt>", -36.84 + i * 0.00004, 174.76 + (i / 30 % 2) * 0.0002 + i * 0.00002, new DateTime(2024, 6, 1, 10, 0, 0).AddSeconds(i * 5));
                w.WriteLine("</trkseg></trk></gpx>");
            }
            TrackDataList source = new TrackDataList();
            new TrackLibrarian().LoadFile(gpx, source, TrackSplitMode.NoSplit);
            string ttx = Path.Combine(Dir, "kea.ttx");
            new ConvertTtx(ttx).ExportTtx(source);

            using (MainForm form = Start(ttx))
            {
                TabControl bottom = Field<TabControl>(form, "tabControlBottom");
                Assert.Empty(bottom.TabPages);      // unlicensed: no result page is offered
                DataGridView select = Field<DataGridView>(form, "selectGrid"), legs = Field<DataGridView>(form, "legsDataGrid");

                ShowBehindLicence(bottom, Field<object>(form, "_selectTabPage"));
                Assert.Equal(1, select.Rows.Count);
                Assert.Equal(source[0].Trackee.Moniker, select.Rows[0].Cells[1].Value);
                Assert.Equal(true, select.Rows[0].Cells[0].Value);

                ShowBehindLicence(bottom, Field<object>(form, "_legsTabPage"));
                Assert.NotEmpty(legs.Rows);
                Assert.Equal(source[0].Trackee.Moniker, legs.Rows[0].Cells[1].Value);
                Assert.Equal("Track \"" + source[0].Trackee.Name + "\"", Field<Label>(form, "lbTitle").Text);
            }
        }

        [Fact]
        public void SettingsSavedOnClosingComeBackAtTheNextStart()
        {
            string folder = Path.Combine(Dir, "gps");
            using (MainForm form = Start())
            {
                Settings.Browser.FilePath = folder;
                Settings.BackGroundColor = "DarkSlateGray";
                form.Close();
            }
            Settings.Browser.FilePath = "";
            Settings.BackGroundColor = "White";

            using (MainForm form = Start())
            {
                Assert.Equal(folder, Settings.Browser.FilePath);
                // The old dark scheme is replaced at start.
                Assert.Equal("LightBlue", Settings.BackGroundColor);
                Assert.Equal("MidnightBlue", Settings.ForeGroundColor);
            }
        }
    }
}
