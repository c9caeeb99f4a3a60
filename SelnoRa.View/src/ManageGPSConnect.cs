/*
 * Waits for a GPS device to become usable by polling every 500 ms: once the driver's device
 * manager reports a valid device and the driver is selected, it asks the track loader to show the
 * next panel. While waiting, it rebuilds the list of device locations from GPSDriver, picks a
 * location for the driver and shows either the no-devices or the wrong-port message. Clicking a
 * location while a valid device is present marks the driver selected and moves on. Cleanup stops
 * the timer and unhooks the position event before disposing.
 */
using System;
using System.Windows.Forms;
using SelnoRa.Device;

namespace SelnoRa.View
{
    public partial class ManageGPSConnect : UserControl, ITrackLoaderPanel
    {
        /// <summary>
        /// False while the list is being rebuilt, so list events raised by that rebuild do not
        /// change the driver location.
        /// </summary>
        private bool _locationReady;
        private TrackLoader _trackLoader;
        private Timer _timer;
        private TrackLoader.PanelType _nextPanel;
        private int _count;



        public ManageGPSConnect(TrackLoader trackLoader, TrackLoader.PanelType nextPanel)
        {
            InitializeComponent();
            lbErrorWrongPort.Hide();
            lbErrorNoPorts.Hide();
            _trackLoader = trackLoader;
            _nextPanel = nextPanel;
            _timer = new Timer();
            _timer.Interval = 500; //ms
            _timer.Tick += OnTimer;
            _timer.Start();
            _trackLoader.Driver.PositionReceivedEvent += HandlePositionReceived;
        }

        void OnTimer(object sender, EventArgs e)
        {
            if (_trackLoader.Driver.DeviceManager != null && _trackLoader.Driver.DeviceManager.ValidDevice && _trackLoader.Driver.Selected)
            {
                _trackLoader.ShowPanel(_nextPanel);
            }
            else
            {
                _count++;
                // Holds from the third tick on, about 1.5 s in; _count is never reset, so every
                // later tick rebuilds the list.
                if (_count > 2) //2 de 500ms intervals
                {
                    PopulateLocationList();
                    if (lbLocation.Items.Count == 0)
                    {
                        lbErrorNoPorts.Show();
                        lbErrorWrongPort.Hide();
                    } else
                    {
                        lbErrorNoPorts.Hide();
                        lbErrorWrongPort.Show();
                    }
                }
            }
        }

        private void PopulateLocationList()
        {
            _locationReady = false;
            int initialCount = lbLocation.Items.Count;
            lbLocation.Items.Clear();
            string[] aLocation = GPSDriver.ListLocations();
            lbLocation.Items.AddRange(aLocation);
       
            // A longer list is taken to mean the newest device is the last entry. For example,
            // going from 1 to 2 entries checks aLocation[1], and it is only adopted if it is a COM
            // location.
            if (initialCount < aLocation.Length) // only when a new device is added
            {
                string newLocation = aLocation[aLocation.Length - 1];
                if (GPSDriver.IsComLocation(newLocation))
                {
                    _trackLoader.Driver.Location = newLocation;
                }
            } else // window open or resumed
            {
                // Stops early if the current location is found. Otherwise, on the last entry, a
                // COM location becomes the driver location. For ["A","B","COM3"] with location "B"
                // nothing changes; with location "X", COM3 is chosen.
                for (int i = 0; i < aLocation.Length; i++)
                {
                    if (i+1 == aLocation.Length && GPSDriver.IsComLocation(aLocation[i])) //more than one device attached
                    {
                        _trackLoader.Driver.Location = aLocation[i];
                    } else if  (aLocation[i] == _trackLoader.Driver.Location)
                    {
                        break;
                    }
                }
            }
            
            lbLocation.Text = _trackLoader.Driver.Location;
            lbLocation.SelectedItem = _trackLoader.Driver.Location;
            _locationReady = true;
        }

        private void HandlePositionReceived(string latitude, string longitude)
        {
            if (_trackLoader.Driver.DeviceManager != null)
            {
                _trackLoader.Driver.DeviceManager.Refresh(); //repaint progress bar
            }
        }

        #region EventHandlers

        void lbLocation_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_locationReady)
            {
                if (lbLocation.SelectedItem != null)
                {
                    _trackLoader.Driver.Location = lbLocation.SelectedItem.ToString();
                }
                else // causes the list to repopulate
                {
                    PopulateLocationList();
                }
            }
        }

        private void lbLocation_Click(object sender, EventArgs e)
        {
            if (lbLocation.Items.Count == 0)
            {
                PopulateLocationList();
            } else if (_locationReady)
            {
                // Setting Selected also makes the next timer tick's check pass.
                if (_trackLoader.Driver.DeviceManager != null && _trackLoader.Driver.DeviceManager.ValidDevice)
                {
                    _trackLoader.Driver.Selected = true;
                    _trackLoader.ShowPanel(_nextPanel);
                }
            }
            
        }

        #endregion

        #region ITrackLoaderPanel implementation

        public TrackLoader.PanelType Type
        {
            get {return TrackLoader.PanelType.ConnectGps;}
        }

        public TrackLoader.PanelGroup Group { get {return TrackLoader.PanelGroup.TrackLoader;} }

        public void Cleanup()
        {
            // Stopping the timer first keeps OnTimer from running against a disposed control, and
            // unhooking the event stops the driver from calling back into it.
            _timer.Stop();
            _timer.Dispose();
            _trackLoader.Driver.PositionReceivedEvent -= HandlePositionReceived;
            Dispose();
        }
    #endregion
    }
}
