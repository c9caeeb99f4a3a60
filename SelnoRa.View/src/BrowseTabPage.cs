/*
 * Drives a tab page whose tree view lists competitor schedules and a year, month, race and track
 * hierarchy read from the track library, and turns clicks and context-menu choices on that tree
 * into loads, exports, edits and cloud uploads. Populate builds schedules, years, months and races
 * in one pass. Track nodes are added lazily, for one race at a time, when that race is clicked.
 * Races and tracks are loaded into the shared TrackDataList, which the other handlers then read
 * for export, overlay, wind import and publishing. The _isDirty flag and the page's visibility
 * decide when a full rebuild actually runs, and HandleEventUpdate rebuilds only the affected year
 * or month after library changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using SelnoRa.Framework;
using SelnoRa.Framework.Modules;
using SelnoRa.Model;
using SelnoRa.View.Cloud;

namespace SelnoRa.View
{
	/// <summary>
	/// Holds no track data of its own: every load goes into the TrackDataList passed to the
	/// constructor, so selecting a race or track here replaces the contents of that shared list.
	/// </summary>
	class BrowseTabPage : TabPageBase
	{
		private TrackLibrarian _trackLibrarian;
		private TrackDataList _tdList;
		private TrackPlotter _trackPlot;
		private ComboBox _eventFilter;
		private TreeView _treeView;
		/// <summary>
		/// The one race node whose track children are currently in the tree;
		/// PopulateBrowseTreeEventTracks empties the previous holder before filling a new one.
		/// </summary>
		private TreeNode _tracksNode;
		private MainForm _mainForm;
		/// <summary>
		/// Set while a save dialog or delete confirmation opened from a menu handler is showing;
		/// HandleTreeNodeMouseClick ignores clicks while it is true.
		/// </summary>
		private bool _inOperation;
		/// <summary>
		/// True when the last Populate added at least one schedule node; HandleUpdateSchedule uses
		/// it to decide whether a rebuild is needed to show a newly written schedule.
		/// </summary>
		private bool _hasSchedule;
		/// <summary>
		/// Starts true so the first visible Populate builds the tree; Populate clears it after a
		/// rebuild, and every refresh path sets it again before calling Populate.
		/// </summary>
		private bool _isDirty = true;

		public BrowseTabPage(TabControl tabControl,
							 TabPage tabPage,
							 TrackDataList trackDataList,
							 TrackLibrarian trackLibrarian,
							 TrackPlotter trackPlot,
							 ImageList imageList,
							 ComboBox cmbEventFilter,
							 TreeView treeView,
							 MainForm mainForm)
			: base(tabControl, tabPage)
		{
			_tdList = trackDataList;
			_trackLibrarian = trackLibrarian;
			// Library changes raise EventUpdateEvent with a year and an optional month, which
			// HandleEventUpdate turns into a partial rebuild.
			_trackLibrarian.EventUpdateEvent += HandleEventUpdate;
			_trackPlot = trackPlot;
			_eventFilter = cmbEventFilter;
			// The order of these adds fixes the combo indexes: index 0 is the all-types entry,
			// followed by one entry per event type.
			_eventFilter.Items.Add(new FilterItem());
			_eventFilter.Items.Add(new FilterItem(EventData.EventType.YachtRace));
			_eventFilter.Items.Add(new FilterItem(EventData.EventType.GeneralRace));
			_eventFilter.Items.Add(new FilterItem(EventData.EventType.VariableLapsRace));
			_eventFilter.Items.Add(new FilterItem(EventData.EventType.LogRally));
			// The selection is set before the SelectedValueChanged handler is attached, so this
			// initial choice does not trigger an extra Populate.
			_eventFilter.SelectedIndex = 0;
			_eventFilter.SelectedValueChanged += HandleEventFilterChanged;
			_treeView = treeView;
			// Every context menu later borrows this same list, so menu ImageIndex values refer to
			// the same images as the node icons.
			_treeView.ImageList = imageList;
			_treeView.BackColor = Color.White;
			_treeView.NodeMouseClick += HandleTreeNodeMouseClick;
			_mainForm = mainForm;

            // The cloud service is a single shared instance, so this handler receives the
            // completion of every request; HandleWcsComplete filters for schedule uploads.
            WebCloudService.Instance().RequestCompleteEvent += HandleWcsComplete;
			// Builds the tree only if the page is already visible; otherwise _isDirty stays true
			// and the first TabPageSelected does the work.
			Populate();
		}

		/// <summary>
		/// Queue a refresh of the browse list.  This should be used instead of calling Populate directly so that the
		/// refresh request is delayed until the Browse tab is back in focus.
		/// </summary>
		public void Refresh()
		{
			_isDirty = true;
			Populate();
		}

		/// <summary>
		///     Populates the browse tree with files from the SelnoRa root folder.
		///     The level numbering from the root is as follows:
		///     0 - the years from SelnoRaRootFolder
		///     1 - the months for each year
		///     2 - the events in each month
		///     3 - each track in each event
		/// </summary>
		public void Populate()
		{
			// A hidden page leaves _isDirty untouched, so a pending rebuild is kept rather than
			// lost.
			if (!IsVisible || !_isDirty)
				return;

			// BeginUpdate here and the EndUpdate at the end hold off redrawing until the whole
			// tree has been rebuilt.
			_treeView.BeginUpdate();
			if (_treeView.Nodes.Count != 0)
			{
				// Startup will not have any content, but subsequent calls will...
				SaveBrowserSettings();
				_treeView.Nodes.Clear();
			}

			// First, we want to go through a list of Tracker Schedules
            _hasSchedule = false;
            // Schedule nodes go first at level 0 and carry the Name "Schedule", which is how
            // HandleTreeNodeMouseClick tells them apart from year nodes on the same level.
            foreach (string schedule in TrackeeSchedule.ListSchedules())
            {
                TreeNode scheduleNode = new TreeNode("Competitor Schedule " + TrackeeSchedule.ScheduleName(schedule));
                scheduleNode.Name = "Schedule";
                scheduleNode.ImageIndex = scheduleNode.SelectedImageIndex = 8;
                // The Tag holds the schedule file name, which the handlers combine with
                // TrackeeSchedule.SchedulePath.
                scheduleNode.Tag = schedule;
                ContextMenuStrip contextMenu = new ContextMenuStrip();
                contextMenu.ImageList = _treeView.ImageList;
                // menuIndex always points at the item just added, so each Tag lands on the
                // matching entry; the four shared items take indexes 0 to 3.
                int menuIndex = 0;
                contextMenu.Items.Add("Open Schedule", null, HandleScheduleOpen).ImageIndex = 8;
                contextMenu.Items[menuIndex++].Tag = schedule;
                contextMenu.Items.Add("Reload Schedule", null, HandleScheduleReload).ImageIndex = 12;
                contextMenu.Items[menuIndex++].Tag = schedule;
                contextMenu.Items.Add("Upload Schedule to Cloud", null, HandleScheduleUpload).ImageIndex = 18;
                contextMenu.Items[menuIndex++].Tag = schedule;
                contextMenu.Items.Add("Copy to New Schedule", null, HandleScheduleCopy);
                contextMenu.Items[menuIndex++].Tag = schedule;
                // Only non-primary schedules get the copy-over-primary, rename and delete entries,
                // so from this menu the primary schedule cannot be copied onto itself, renamed or
                // deleted.
                if (TrackeeSchedule.PrimarySchedule != schedule)
                {
                    contextMenu.Items.Add("Copy over Primary Schedule", null, HandleScheduleCopyPrimary);
                    contextMenu.Items[menuIndex++].Tag = schedule;
                    contextMenu.Items.Add("Rename", null, HandleScheduleRename);
                    contextMenu.Items[menuIndex++].Tag = schedule;
                    contextMenu.Items.Add("Delete", null, HandleScheduleDelete);
                    contextMenu.Items[menuIndex++].Tag = schedule;
                }

                scheduleNode.ContextMenuStrip = contextMenu;
                _treeView.Nodes.Add(scheduleNode);
                _hasSchedule = true;
            }

			// Next we generate the list of years
            string[] rootFolders = TrackLibrary.RootFolders();
			// Each year's months and races are built immediately; only track nodes are deferred
			// until a race is clicked.
			foreach (string year in rootFolders)
			{
				var yearNode = new TreeNode(year);
				yearNode.Name = year;
				yearNode.ImageIndex = yearNode.SelectedImageIndex = 1;
				var contextMenu = new ContextMenuStrip();
				contextMenu.ImageList = _treeView.ImageList;
				// The year string travels in the item's Tag so HandleRefreshYear can rebuild just
				// this year.
				contextMenu.Items.Add("Refresh", null, HandleRefreshYear).Tag = year;
				contextMenu.Items[0].ImageIndex = 12;

				yearNode.ContextMenuStrip = contextMenu;
				_treeView.Nodes.Add(yearNode);

				// Now populate the months for the year
				PopulateBrowseTreeMonths(year, yearNode);
			}

			// Cleared only after a full rebuild; the early return above leaves it set.
			_isDirty = false;

			_treeView.EndUpdate();
		}

		/// <summary>
		/// Records, for each expanded top-level node, the texts of its expanded child nodes;
		/// collapsed top-level nodes are skipped, and a collapsed month under an expanded year is
		/// left out of that year's list.
		/// </summary>
		public void SaveBrowserSettings()
		{
			// The previous record is wiped first, so a year that is now collapsed is no longer
			// restored as open.
			Settings.Browser.ResetBrowseTree();

			// Save the expansion state of the tree.  This lets us remember, and will be used to pre-expand the tree nodes when we
			// leave and return to the tab.
			
			foreach (TreeNode year in _treeView.Nodes)
			{
				if (year.IsExpanded)
				{
					List<string> months = new List<string>();
					foreach (TreeNode month in year.Nodes)
					{
						if (month.IsExpanded)
						{
							months.Add(month.Text);
						}
					}
					Settings.Browser.SetOpenMonths(year.Text, months);
				}
			}
		}
		
		/// <summary>
		/// Loads one GPS file into the shared TrackDataList through the librarian with the given
		/// split mode. The four caught exception types are shown in a message box and swallowed, so
		/// a caller looping over several files carries on with the next one; any other exception
		/// type propagates.
		/// </summary>
		public void InputGpsData(string gpsFile, TrackSplitMode splitMode)
		{
			try
			{
				_trackLibrarian.LoadFile(gpsFile, _tdList, splitMode);
			}
			catch (InvalidDataException ide)
			{
				MessageBox.Show(_mainForm, ide.Message, @"Invalid GPS Data - Cannot Load", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			catch (XmlException xe)
			{
				MessageBox.Show(_mainForm, xe.Message, @"Invalid GPS XML Data - Cannot Load", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			catch (FileNotFoundException ex)
			{
				MessageBox.Show(_mainForm, ex.Message, @"File Not Found", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			catch (ApplicationException ae)
			{
				// ApplicationException is reported under a licence-violation title; this catch
				// comes last, after the more specific types above.
				MessageBox.Show(_mainForm, ae.Message, @"License Violation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
		}
		
		/// <summary>
		/// Runs when the tab is selected; with _isDirty set, this is where deferred rebuilds
		/// happen.
		/// </summary>
		public override void TabPageSelected()
		{
			Populate();
		}

		/// <summary>
		/// The three log features this tab declares to TabPageBase.
		/// </summary>
		protected override Feature[] Feature()
		{
			return new[] {Framework.Modules.Feature.LogReview, Framework.Modules.Feature.LogEdit, Framework.Modules.Feature.LogPublish};
		}

		/// <summary>
		/// Adds a node for each month folder under the given year node and fills it with its race
		/// nodes, then re-expands the year and month when Settings records that month as open.
		/// </summary>
		private void PopulateBrowseTreeMonths(string yearFolder, TreeNode yearNode)
		{
            string[] months = TrackLibrary.SecondaryFolders(yearFolder);
			foreach (string monthFolder in months)
			{
				var monthNode = new TreeNode(monthFolder);
				monthNode.Name = monthFolder;
				monthNode.ImageIndex = 2;
				monthNode.SelectedImageIndex = 2;
				var contextMenu = new ContextMenuStrip();
				contextMenu.ImageList = _treeView.ImageList;
				// A two-element array, year then month, unpacked by index in HandleRefreshMonth.
				contextMenu.Items.Add("Refresh", null, HandleRefreshMonth).Tag = new []{yearFolder, monthFolder};
				contextMenu.Items[0].ImageIndex = 12;

				monthNode.ContextMenuStrip = contextMenu;
				yearNode.Nodes.Add(monthNode);

				// Now populate the events for the month
				PopulateBrowseTreeEvents(yearFolder, monthFolder, monthNode);
				// Expanding after the races are added restores the state saved by
				// SaveBrowserSettings; the year is expanded as well, since an expanded month
				// inside a collapsed year would stay hidden.
				if (Settings.Browser.IsMonthOpen(yearFolder, monthFolder))
				{
					yearNode.Expand();
					monthNode.Expand();
				}
			}
		}

		/// <summary>
		/// Removes any left-to-right marks, then, when the first word has letters before a run of
		/// trailing digits, puts one mark at the start and another between the letters and the
		/// digits. For "Jun05 Race", cut is 5 and the loop steps back past '5' and '0' to i = 3,
		/// giving mark + "Jun" + mark + "05 Race". For "12 Race" the loop reaches i = 0 and the
		/// name is returned unchanged. It is also returned unchanged when there is no space (cut
		/// and i are -1) or no digit before the space (i equals cut).
		/// </summary>
		private static string EventDisplayName(string eventFolder)
		{
			// Filter out ancient LTR mark - no longer required
			string name = eventFolder.Replace("\x200E", "");

			int cut = name.IndexOf(' ');
			int i = cut;
			for (; i > 0 && Char.IsDigit(name[i-1]); i--);
			if (i > 0 && i < cut) 
			{
				return "\x200E" + name.Substring(0, i) + "\x200E" + name.Substring(i);
			}
			else
			{
				return name;
			}
		}

		/// <summary>
		/// Adds a node for each race folder in the month that passes the type filter combo,
		/// choosing its icon from the event type, the lock state and autoplay membership; empty
		/// folder names are skipped.
		/// </summary>
		private void PopulateBrowseTreeEvents(string yearFolder, string monthFolder, TreeNode monthNode)
		{
            string[] events = TrackLibrary.EventFolders(yearFolder, monthFolder);
			foreach (string eventFolder in events)
			{
				if (!string.IsNullOrEmpty(eventFolder))
				{
					string eventPath = TrackLibrary.GetEventPath(yearFolder, monthFolder, eventFolder);

					EventData.EventType evtType = TrackLibrarian.GetEventType(eventPath);
					// Once the constructor has run, the combo always holds a FilterItem, and its
					// index-0 entry passes every type.
					FilterItem fitem = _eventFilter.SelectedItem as FilterItem;
					if (fitem.AllTypes || fitem.SelectedType == evtType)
					{
						bool isLocked = TrackLibrarian.IsEventLocked(eventPath);
						bool isInAutoPlayList = _trackLibrarian.IsEventInAutoPlayList(eventPath);

						var eventNode = new TreeNode(EventDisplayName(eventFolder));
						monthNode.Nodes.Add(eventNode);

						// The same tag object goes on both the node and its context menu, so tree
						// clicks and menu handlers see the same year, month and folder name.
						var enTag = new EventNodeTag(eventNode, yearFolder, monthFolder, eventFolder);
						eventNode.Tag = enTag;
						int imageIndex;
						switch (evtType)
						{
							case EventData.EventType.GeneralRace:
								imageIndex = 20;
								break;
							case EventData.EventType.LogRally:
								imageIndex = 21;
								break;
							case EventData.EventType.VariableLapsRace:
								imageIndex = 22;
								break;
							default:
								imageIndex = 3;
								break;
						}

						// Lock and autoplay state override the type icon: locked gives 4, or 7
						// when the race is also in autoplay, and autoplay alone gives 6. A locked
						// GeneralRace therefore shows 4 rather than 20.
						if (isLocked)
						{
							imageIndex = isInAutoPlayList ? 7 : 4;
						}
						else if (isInAutoPlayList)
						{
							imageIndex = 6;
						}
						eventNode.ImageIndex = imageIndex;

						eventNode.SelectedImageIndex = imageIndex;
						var contextMenu = new ContextMenuStrip();
						contextMenu.Tag = enTag;

						contextMenu.ImageList = _treeView.ImageList;
						// The placeholder is replaced whenever the menu opens: EventMenu_Opening
						// rebuilds the items from the current lock, autoplay and app-code state,
						// and EventMenu_Closing empties the menu again.
						contextMenu.Items.Add("Dummy menu item", null, HandleExportEvent);

						eventNode.ContextMenuStrip = contextMenu;
						eventNode.ContextMenuStrip.Opening += EventMenu_Opening;
						eventNode.ContextMenuStrip.Closing += EventMenu_Closing;
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the race menu from scratch on every opening and reads the lock and autoplay
		/// state at that moment, so the entries match changes made since the tree was built.
		/// </summary>
		private void EventMenu_Opening(object sender, CancelEventArgs e)
		{
			ContextMenuStrip contextMenu = sender as ContextMenuStrip;
			EventNodeTag enTag = contextMenu.Tag as EventNodeTag;
			
			contextMenu.Items.Clear();

			string eventPath = TrackLibrary.GetEventPath(enTag.Year, enTag.Month, enTag.EventName);
			bool isLocked = TrackLibrarian.IsEventLocked(eventPath);
			bool isInAutoPlayList = _trackLibrarian.IsEventInAutoPlayList(eventPath);

			// Bit 32 of Register.AppCode gates the autoplay and schedule entries. With the bit
			// clear, neither "Add to Autoplay list" nor the two schedule-update items appear,
			// though "Remove from Autoplay list" still does for a race that is already in the
			// list.
			bool isSchedulable = (Register.AppCode & 32) != 0;

			string eventDisplayName = enTag.EventName;
			// Menu labels use the text after the first space of the folder name, so "0612 Spring
			// Cup" gives "Spring Cup"; with no space the whole name is used.
			int cut = eventDisplayName.IndexOf(' ');
			if (cut != -1) eventDisplayName = eventDisplayName.Substring(cut + 1);

			// mindex tracks the index of the item just added so its Tag and ImageIndex can be set;
			// it has to be incremented once per Add, or later Tags would land on the wrong
			// entries.
			int mindex = 0;
			contextMenu.Items.Add("Open", null, HandleOpenEvent);
			contextMenu.Items[mindex++].Tag = enTag;

			contextMenu.Items.Add("Export race to TTZ file", null, HandleExportEvent);
			contextMenu.Items[mindex++].Tag = enTag;

			contextMenu.Items.Add("Export course to GPX file", null, HandleExportCourse);
			contextMenu.Items[mindex++].Tag = enTag;

			// A locked race only offers unlock; rename, delete and lock are added only for
			// unlocked races.
			if (isLocked)
			{
				contextMenu.Items.Add("Unlock Race", null, HandleUnlockEvent);
				contextMenu.Items[mindex].ImageIndex = 10;
				contextMenu.Items[mindex++].Tag = enTag;
			}
			else
			{
				contextMenu.Items.Add("Rename \"" + eventDisplayName +"\" ...", null, HandleRenameEvent);
				contextMenu.Items[mindex++].Tag = enTag;

				contextMenu.Items.Add("Delete \"" + eventDisplayName +"\" ...", null, HandleDeleteEvent);
				contextMenu.Items[mindex].ImageIndex = 11;
				contextMenu.Items[mindex++].Tag = enTag;

				contextMenu.Items.Add("Lock Race", null, HandleLockEvent);
				contextMenu.Items[mindex].ImageIndex = 9;
				contextMenu.Items[mindex++].Tag = enTag;
			}
			contextMenu.Items.Add("Overlay onto current race", null, HandleOverlayEvent);
			contextMenu.Items[mindex++].Tag = enTag;

			contextMenu.Items.Add("Copy to new Race", null, HandleCopyNewEvent);
			contextMenu.Items[mindex++].Tag = enTag;

            contextMenu.Items.Add("Import Wind Data", null, HandleImportWind).ImageIndex = 16;
            contextMenu.Items[mindex++].Tag = enTag;

			if (isInAutoPlayList)
			{
				contextMenu.Items.Add("Remove from Autoplay list", null, HandleRemoveAutoPlay);
				contextMenu.Items[mindex++].Tag = enTag;
			}
			else
			{
				if (isSchedulable)
				{
					contextMenu.Items.Add("Add to Autoplay list", null, HandleAddAutoPlay).ImageIndex = 13;
					contextMenu.Items[mindex++].Tag = enTag;
				}
			}

			if (isSchedulable)
			{
                contextMenu.Items.Add("Update Competitor Schedule from Race", null, HandleUpdateSchedule).ImageIndex = 14;
                contextMenu.Items[mindex++].Tag = enTag;
                contextMenu.Items.Add("Update Race from Competitor Schedule", null, HandleUpdateEventFromSchedule).ImageIndex = 15;
                contextMenu.Items[mindex++].Tag = enTag;
			}

            contextMenu.Items.Add("Publish Race", null, HandlePublishRace).ImageIndex = 18;
            contextMenu.Items[mindex++].Tag = enTag;
		}

		/// <summary>
		/// Emptying the menu on close means every opening goes through the rebuild in
		/// EventMenu_Opening.
		/// </summary>
		private void EventMenu_Closing(object sender, CancelEventArgs e)
		{
			ContextMenuStrip contextMenu = sender as ContextMenuStrip;
			contextMenu.Items.Clear();
		}

		/// <summary>
		/// Fills one race node with its track files and keeps track children on only one race at a
		/// time: a repeat call for the same node does nothing, and a call for a different node
		/// first empties the previous one. The lock state is read once for all the tracks and
		/// decides whether Delete Track is offered.
		/// </summary>
		private void PopulateBrowseTreeEventTracks(string yearFolder, string monthFolder, string eventFolder, TreeNode eventNode)
		{
			if (_tracksNode == eventNode)
			{
				return;
			}

			if (_tracksNode != null)
			{
				_tracksNode.Nodes.Clear();
			}

			_tracksNode = eventNode;

            string[] trackPaths = TrackLibrarian.GetTrackPaths(yearFolder, monthFolder, eventFolder);
			// Each track gets its own copy of this race tag with TrackName set to the full track
			// path, so track handlers know both the race and the file.
			var enTag = new EventNodeTag(eventNode, yearFolder, monthFolder, eventFolder);

			string eventPath = TrackLibrary.GetEventPath(yearFolder, monthFolder, eventFolder);
			bool isLocked = TrackLibrarian.IsEventLocked(eventPath);

			foreach (string trackPath in trackPaths)
			{
				var trackNode = new TreeNode(Path.GetFileName(trackPath));
				trackNode.ImageIndex = trackNode.SelectedImageIndex = 5;

				EventNodeTag etag = new EventNodeTag(enTag);
				etag.TrackName = trackPath;
				trackNode.Tag = etag;

				var contextMenu = new ContextMenuStrip();
				contextMenu.ImageList = _treeView.ImageList;
				// Items are added in a fixed order, so the literal indexes 0 to 3 match the
				// entries; index 3 exists only for unlocked races.
				contextMenu.Items.Add("Export to GPX file ...", null, HandleExportGpx);
				contextMenu.Items[0].Tag = etag;
				contextMenu.Items.Add("Export to NMEA file ...", null, HandleExportNmea);
				contextMenu.Items[1].Tag = etag;
				contextMenu.Items.Add("Export to KML file ...", null, HandleExportKml);
				contextMenu.Items[2].Tag = etag;
				if (!isLocked)
				{
					contextMenu.Items.Add("Delete Track", null, HandleDeleteTrack);
					contextMenu.Items[3].ImageIndex = 11;
					contextMenu.Items[3].Tag = etag;
				}

				trackNode.ContextMenuStrip = contextMenu;
				eventNode.Nodes.Add(trackNode);
			}
		}

		/// <summary>
		/// Replaces the shared TrackDataList with a whole race: first its EventData and race
		/// events, then every track file that exists, then a full analysis and selection of the
		/// first track when any loaded. Notifications are stopped right after the clear and resumed
		/// at the end, including on the failure return below. When the event data file is missing,
		/// the tracks are still loaded without it.
		/// </summary>
		private void SelectEvent(EventNodeTag enTag)
		{
			// Reset our trackdata, as we are now populating it with actual trackee data
			_tdList.Clear(0, "");
			_tdList.StopNotifications();

			// Select Event to load all tracks and the associated EventData
			string eventPath = TrackLibrary.GetEventPath(enTag.Year, enTag.Month, enTag.EventName);
            string eventDataFile = TrackLibrary.GetEventDataPath(eventPath);

            // Only a failure while reading event data aborts the load; a bad track file is
            // reported by InputGpsData and the loop moves on.
            if (File.Exists(eventDataFile))
			{
                EventData eventData;
                try
                {
                    eventData = new EventData(eventDataFile);
                    eventData.SetContext(enTag.EventName);
                    _tdList.EventData = eventData;
                    TrackLibrarian.LoadRaceEvents(_tdList, eventPath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(_mainForm, ex.Message, @"Unable to Load - this race may be corrupted", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    // Notifications are resumed here, because ResumeNotifications at the end is
                    // never reached.
                    _tdList.ResumeNotifications();
                    return;
                }
			}

            string[] eventTracks = TrackLibrarian.GetTrackPaths(enTag.Year, enTag.Month, enTag.EventName);

			foreach (string eventTrack in eventTracks)
			{
                if (File.Exists(eventTrack))
                {
                    InputGpsData(eventTrack, TrackSplitMode.Legs);
                }
			}

			Trace.WriteLine("Loaded TrackDataList record count = " + _tdList.RecordCount);

			// AnalyseFull and SelectFirst run only when at least one track loaded; a race with
			// event data but no tracks skips them.
			if (_tdList.Count > 0)
			{
				_tdList.AnalyseFull();
				_tdList.SelectFirst();
			}

            // Player settings are loaded even for a race with no tracks.
            _tdList.PlayerSettings.LoadEventPath(eventPath);

			_tdList.ResumeNotifications();
		}

		/// <summary>
		/// Loads one track, together with its race's EventData and race events, into the shared
		/// list without stopping notifications. Exceptions from reading the event data are not
		/// caught here and reach the caller. The main form title becomes the track path when the
		/// track loaded data, and is cleared when the file is missing.
		/// </summary>
		private void SelectEventTrack(EventNodeTag enTag)
		{
			// Reset our trackdata, as we are now populating it with actual trackee data
			_tdList.Clear(0, "");

			// Select Event to load all tracks
            string eventDataFile = TrackLibrary.GetEventDataPath(enTag.Year, enTag.Month, enTag.EventName );

            if (File.Exists(eventDataFile))
			{
				EventData eventData = new EventData(eventDataFile);
				eventData.SetContext(enTag.EventName);
				_tdList.EventData = eventData;
				TrackLibrarian.LoadRaceEvents(_tdList, TrackLibrary.GetEventPath(enTag.Year, enTag.Month, enTag.EventName));
			}

            if (File.Exists(enTag.TrackName))
            {
                InputGpsData(enTag.TrackName, TrackSplitMode.Legs);
                _tdList.AnalyseFull();
                // If the file exists but yields no data, the title keeps its previous value.
                if (_tdList.Count != 0)
                {
                    _mainForm.Title = enTag.TrackName;
                }
            }
            else
            {
                _mainForm.Title = "";
            }
		}

		/// <summary>
		/// A filter change affects every month, so the whole tree is rebuilt rather than patched.
		/// </summary>
		private void HandleEventFilterChanged(object sender, EventArgs e)
		{
			_isDirty = true;
			Populate();
		}

		/// <summary>
		/// Maps a left click to an action by tree level. A schedule node opens the schedule editor.
		/// A race at level 2 gets its track nodes and is loaded into the list. A track at level 3
		/// loads just that track. A year or month empties the list and the title.
		/// </summary>
		private void HandleTreeNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			// Clicks are dropped while a dialog opened from a menu handler is showing, so they
			// cannot start a second load.
			if (e.Button != MouseButtons.Left || _inOperation) return;

			TreeNode treeNode = e.Node;
			TreeViewHitTestInfo hitTestInfo = _treeView.HitTest(e.X, e.Y);
			// Clicking the expand glyph only expands or collapses; without this return it would
			// also load the node's data.
			if (hitTestInfo.Location == TreeViewHitTestLocations.PlusMinus) return;

			if (treeNode.Level == 0 && treeNode.Name == "Schedule")
            {
                OpenSchedule(treeNode.Tag as string);
                return;
			}
			if (treeNode.Level == 2)
			{
				EventNodeTag enTag = treeNode.Tag as EventNodeTag;

				// Track nodes are built only when the race has no children yet;
				// PopulateBrowseTreeEventTracks also returns early for the node that already holds
				// them.
				if (treeNode.Nodes.Count == 0)
				{
					PopulateBrowseTreeEventTracks(enTag.Year, enTag.Month, enTag.EventName, treeNode);
				}

				SelectEvent(enTag);
				return;
			}
			if (treeNode.Level == 3)
			{
				EventNodeTag enTag = treeNode.Tag as EventNodeTag;

				SelectEventTrack(enTag);
				return;
			}
			if (treeNode.Level == 0 || treeNode.Level == 1)
			{
				// Selecting a year or month clears the loaded data and the title, leaving nothing
				// loaded.
				_tdList.Clear(0, "");
				_mainForm.Title = string.Empty;
				return;
			}
		}

		private void HandleScheduleOpen(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			string schedule = item.Tag as string;
            OpenSchedule(schedule);
		}

		/// <summary>
		/// Reloads the main form's schedule rather than the one named in the item's Tag, then
		/// rebuilds the tree.
		/// </summary>
		private void HandleScheduleReload(object sender, EventArgs e)
		{
			_mainForm.Schedule.Load();
			Refresh();
		}

		/// <summary>
		/// Copies a schedule file to a new name entered by the user. The entered name goes through
		/// TrackeeSchedule.ScheduleFileName before it is compared with the source, so entering the
		/// source's own name does nothing. File.Copy without overwrite throws when the target
		/// exists, which ends in the error message instead of replacing a schedule.
		/// </summary>
		private void HandleScheduleCopy(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			string schedule = item.Tag as string;

            using (EventRename eventRename = new EventRename("", "Name to identify the schedule"))
            {

                DialogResult dlgresult = eventRename.ShowDialog(_mainForm);
                if (dlgresult == DialogResult.OK)
                {
                    string newName = TrackeeSchedule.ScheduleFileName(eventRename.NewName);
                    if (newName != schedule)
                    {
                        try
                        {
                            string fromPath = Path.Combine(TrackeeSchedule.SchedulePath, schedule);
                            string toPath = Path.Combine(TrackeeSchedule.SchedulePath, newName);

                            File.Copy(fromPath, toPath);

                            Refresh();
                        }
                        catch (Exception)
                        {
                            MessageBox.Show(_mainForm, "An error occurred when trying to copy the schedule.",
                                            "Unable to Copy Schedule", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Overwrites the primary schedule file with this one, then reloads the main form's
		/// schedule so it picks up the new content before the tree is rebuilt. The entry is only
		/// offered for non-primary schedules, so source and target differ.
		/// </summary>
		private void HandleScheduleCopyPrimary(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			string schedule = item.Tag as string;

            string fromPath = Path.Combine(TrackeeSchedule.SchedulePath, schedule);
            string toPath = Path.Combine(TrackeeSchedule.SchedulePath, TrackeeSchedule.PrimarySchedule);

            try
            {
                File.Copy(fromPath, toPath, true);
                _mainForm.Schedule.Load();
                Refresh();
            }
            catch (Exception)
            {
                MessageBox.Show(_mainForm, "An error occurred when trying to copy the schedule.", "Unable to Copy Schedule", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
		}

		/// <summary>
		/// File.Move fails when the target name already exists, and that failure is shown as a
		/// message; the tree is rebuilt only after a successful move.
		/// </summary>
		private void HandleScheduleRename(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			string schedule = item.Tag as string;

			using (EventRename eventRename = new EventRename(TrackeeSchedule.ScheduleName(schedule), ""))
			{
				DialogResult dlgresult = eventRename.ShowDialog(_mainForm);
				if (dlgresult == DialogResult.OK)
				{
					string newName = TrackeeSchedule.ScheduleFileName(eventRename.NewName);
					if (newName != schedule)
					{
						try
						{
							string fromPath = Path.Combine(TrackeeSchedule.SchedulePath, schedule);
							string toPath = Path.Combine(TrackeeSchedule.SchedulePath, newName);

							File.Move(fromPath, toPath);

                            Refresh();
						}
						catch (Exception)
						{
							MessageBox.Show(_mainForm, @"Rename was not successful.", @"Unable to Rename Schedule", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
			}
		}

		/// <summary>
		/// A file that is already gone is ignored without a message; the tree is rebuilt only after
		/// a successful delete.
		/// </summary>
		private void HandleScheduleDelete(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			string schedule = item.Tag as string;

            string filePath = Path.Combine(TrackeeSchedule.SchedulePath, schedule);

            if (File.Exists(filePath))
			{
				try
				{
					File.Delete(filePath);

                    Refresh();
				}
				catch (Exception)
				{
					MessageBox.Show(_mainForm, @"Could not delete the schedule.", @"Unable to Delete Schedule", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

        /// <summary>
        /// Needs a cloud login: the login form is offered once, and the upload stops if the user is
        /// still logged out. The schedule is serialised to JSON and sent to the race chosen in
        /// RaceListForm with the chosen update mode. The result is reported by HandleWcsComplete
        /// when the service raises its completion event.
        /// </summary>
        private void HandleScheduleUpload(object sender, EventArgs e)
        {
            if (!WebServer.LoggedIn)
            {
                using (CloudWebForm wfm = new CloudWebForm(CloudWebForm.Mode.Login))
                {
                    wfm.ShowDialog();
                    if (!WebServer.LoggedIn) return;
                }
            }

            ToolStripItem item = sender as ToolStripItem;
            string schedule = item.Tag as string;
            TrackeeSchedule ts = new TrackeeSchedule(schedule);
            using (RaceListForm rlf = new RaceListForm("Select Tracker List or Schedule to Update", "Upload Competitor Schedule",
                new[] { "Update existing trackers already scheduled", "Add trackers to the schedule and update existing", "Replace the tracker schedule with my list" }))
            {
                rlf.ListScheduledRaces();

                DialogResult dlgResult = rlf.ShowDialog(_mainForm);
                if (dlgResult == DialogResult.OK)
                {
                    string json;
                    // SaveAsJSON writes to a stream, so the writer is flushed and the stream
                    // rewound before the text is read back into a string, all before the stream is
                    // disposed.
                    using (MemoryStream str = new MemoryStream())
                    {
                        using (StreamWriter w = new StreamWriter(str, Encoding.UTF8))
                        {
                            ts.SaveAsJSON(w);
                            w.Flush();
                            str.Position = 0;
                            using (StreamReader rd = new StreamReader(str, Encoding.UTF8))
                            {
                                json = rd.ReadToEnd();
                            }
                        }
                    }

                    // An empty result counts as no uploadable rows, as the message below explains,
                    // and nothing is sent.
                    if (string.IsNullOrEmpty(json))
                    {
                        MessageBox.Show(_mainForm, "Only records with a device Nickname are uploaded - and currently the "+
                            "Nickname column is empty.  Please supply a nickname for matching competitor records with a tracker.", "No Records Uploaded", 
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        WebCloudService.UploadTrackeeScheduleAction action = WebCloudService.UploadTrackeeScheduleAction.update;
                        // A SelectedAction of -1 keeps the update default. Any other value is cast
                        // directly to the enum, so the order of the three options given to
                        // RaceListForm has to follow the enum's numeric values.
                        if (rlf.SelectedAction != -1)
                        {
                            action = (WebCloudService.UploadTrackeeScheduleAction)rlf.SelectedAction;
                        }
                        WebCloudService.Instance().UploadTrackeeSchedule(rlf.SelectedRaceId, action, json);
                    }
                }
            }
        }

        /// <summary>
        /// Receives completions for every cloud request but reacts only to competitor-tracker
        /// uploads; any status other than OK counts as a failure.
        /// </summary>
        private void HandleWcsComplete(WebCloudConnection wcc, object context)
        {
            if (wcc.ServiceType == WebServer.ServiceType.PutCompetitorTrackers)
            {
                if (wcc.StatusCode == HttpStatusCode.OK)
                {
                    MessageBox.Show(_mainForm, "Competitor Schedule was successfully uploaded", "Competitor Schedule Uploaded", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(_mainForm, "Competitor Schedule was not uploaded.", "Upload Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Opens the schedule CSV in CsvEditor with per-column value generators and validators.
        /// After an OK, the schedule is reloaded into a fresh TrackeeSchedule instance local to
        /// this method.
        /// </summary>
        private void OpenSchedule(string schedule)
        {
            TrackeeSchedule ts = new TrackeeSchedule(schedule);
            string schedulePath = Path.Combine(TrackeeSchedule.SchedulePath, schedule);
            using (CsvEditor csvEditor = new CsvEditor(schedulePath,
                                                       "Competitor Schedule " + TrackeeSchedule.ScheduleName(schedule),
                                                       "Defines competitor data which is matched by name against each new track.",
                                                       "NAME",
                                                       TrackeeSchedule.ReferenceHeaders))
            {
                // Each generator supplies a value for one column: COLOR gets a random palette
                // entry, CRAFT gets "SmallMono", and the numeric columns get "0" or "1".
                csvEditor.SetRowValueGenerator("COLOR", NextColor);
                csvEditor.SetRowValueGenerator("CRAFT", DefaultCraft);
                csvEditor.SetRowValueGenerator("FEET", DefaultZero);
                csvEditor.SetRowValueGenerator("METERS", DefaultZero);
                csvEditor.SetRowValueGenerator("TCC", DefaultOne);
                csvEditor.SetRowValueGenerator("TOD", DefaultZero);
                csvEditor.SetRowValueGenerator("PLT", DefaultOne);
                csvEditor.SetRowValueGenerator("PLD", DefaultZero);
                csvEditor.SetRowValueGenerator("TCCLOW", DefaultOne);
                csvEditor.SetRowValueGenerator("TCCMED", DefaultOne);
                csvEditor.SetRowValueGenerator("TCCHIGH", DefaultOne);
                csvEditor.SetRowValueGenerator("OTCC", DefaultOne);
                csvEditor.SetRowValueGenerator("OTOD", DefaultZero);
                csvEditor.SetRowValueGenerator("OPLT", DefaultOne);
                csvEditor.SetRowValueGenerator("OPLD", DefaultZero);
                csvEditor.SetRowValueGenerator("OTCCLOW", DefaultOne);
                csvEditor.SetRowValueGenerator("OTCCMED", DefaultOne);
                csvEditor.SetRowValueGenerator("OTCCHIGH", DefaultOne);

                // Applying NoSpaceValidator and then Trunc6Validator to "AB CD EFG" gives
                // "ABCDEFG" and then "ABCDEF".
                csvEditor.AddColumnValidator("FLEET", NoSpaceValidator);
                csvEditor.AddColumnValidator("FLEET", Trunc6Validator);
                csvEditor.AddColumnValidator("COLOR", Trackee.FindColor);
                csvEditor.AddColumnValidator("CRAFT", Trackee.FindCraftType);

                csvEditor.SetClearColumn("NICKNAME");

                DialogResult result = csvEditor.ShowDialog(_mainForm);
                if (result == DialogResult.OK)
                {
                    ts.Load();
                }
            }
        }

		/// <summary>
		/// Removes every space; a null value becomes an empty string.
		/// </summary>
		private static string NoSpaceValidator(string val)
		{
      if (val == null) return "";
			return val.Replace(" ", "");
		}

    /// <summary>
    /// A null value becomes empty and values of up to six characters pass through unchanged, so
    /// "RACERS1" becomes "RACERS".
    /// </summary>
    private static string Trunc6Validator(string val)
    {
      if (val == null) return "";
      // Magnetic fleet names are ASCII 6 characters max.
      if (val.Length <= 6) return val;
      return val.Substring(0, 6);
    }

		/// <summary>
		/// Seeds a new Random from the current time of day in milliseconds and uses it to pick an
		/// index into Trackee.Colors.
		/// </summary>
		private static string NextColor()
		{
			Random rand = new Random(unchecked((int)DateTime.Now.TimeOfDay.TotalMilliseconds));
			int colorIndex = rand.Next(Trackee.Colors.Length - 1);
			return Trackee.Colors[colorIndex];
		}

		private static string DefaultOne()
		{
			return "1";
		}

		private static string DefaultZero()
		{
			return "0";
		}

		private static string DefaultCraft()
		{
			return "SmallMono";
		}

		/// <summary>
		/// Rebuilds the smallest part of the tree that covers a library change. With a month, only
		/// that month's race nodes are rebuilt. With null, or with a month not yet in the tree,
		/// every month of the year is rebuilt. When the year itself is missing, a full Populate is
		/// requested.
		/// </summary>
		private void HandleEventUpdate(string year, string month)
		{
			TreeNode yearNode = null;

			foreach (TreeNode nd in _treeView.Nodes)
			{
				if (nd.Text == year)
				{
					yearNode = nd;

					foreach (TreeNode md in yearNode.Nodes)
					{
						// With month null, no month node matches, so every month of the year is
						// rebuilt below.
						if (month != null && md.Text == month)
						{
							_treeView.BeginUpdate();
							md.Nodes.Clear();
							// md.Name is set to the month folder name in PopulateBrowseTreeMonths,
							// the same value as its text.
							PopulateBrowseTreeEvents(year, md.Name, md);
							_treeView.EndUpdate();
							return;
						}
					}
					// Reached when the year exists but no month matched, so the code below
					// rebuilds the whole year, for example for the first race of a new month.
					break;
				}
			}

			if (yearNode == null)
			{
				// We are out of date anyway as the year node is missing, let populate loose and populate all eventually
				// e.g. Downloaded first event for a new year
				_isDirty = true;
				// Populate may still return early if the page is hidden; _isDirty then keeps the
				// rebuild pending.
				Populate();
			}
			else
			{
				_treeView.BeginUpdate();
				yearNode.Nodes.Clear();
				// The rebuilt months read their open state from the Settings saved earlier, not
				// from the nodes just cleared.
				PopulateBrowseTreeMonths(year, yearNode);
				_treeView.EndUpdate();
			}
		}

		/// <summary>
		/// Passing a null month makes HandleEventUpdate rebuild every month of the year.
		/// </summary>
		private void HandleRefreshYear(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			string year = item.Tag as string;
			HandleEventUpdate(year, null);
		}

		private void HandleRefreshMonth(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			// The Tag is the year and month pair built in PopulateBrowseTreeMonths.
			string[] yearMonth = item.Tag as string[];

			HandleEventUpdate(yearMonth[0], yearMonth[1]);
		}

		/// <summary>
		/// Opens the rename dialog with the librarian and the race's location; this handler does
		/// not rebuild the tree itself.
		/// </summary>
		private void HandleRenameEvent(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

			using (EventRename eventRename = new EventRename(_trackLibrarian, enTag.Year, enTag.Month, enTag.EventName))
			{
				eventRename.ShowDialog();
			}
		}
		
	    /// <summary>
	    /// Loads the race first so that _tdList.EventData belongs to this race, then imports wind
	    /// into that EventData; nothing is imported when no EventData is present after the load.
	    /// </summary>
	    private void HandleImportWind(object sender, EventArgs e)
	    {
	        ToolStripItem item = sender as ToolStripItem;
	        EventNodeTag enTag = item.Tag as EventNodeTag;
	        SelectEvent(enTag);
	        if (_tdList.EventData!=null)
	        {
	            WindDataImporter wimp = new WindDataImporter(_tdList.EventData);
	            wimp.ImportWindData();
	        }
	    }

	    /// <summary>
	    /// Loads the single track, stops if no data resulted, and writes the current track to the
	    /// chosen GPX file. The suggested name keeps the track's base name with a .gpx extension,
	    /// so "Boat1.nmea" becomes "Boat1.gpx" in the user's Personal folder.
	    /// </summary>
	    private void HandleExportGpx(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

			SelectEventTrack(enTag);
            if (_tdList.Count == 0) return;

            string trackName = Path.GetFileName(enTag.TrackName);

            using (var dlg = new SaveFileDialog())
			{
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal); ;
				dlg.Filter = @"GPX Files|*.gpx";
				dlg.Title = "Save Track to a GPX File";
				dlg.FileName = dlg.InitialDirectory + "\\" + Path.GetFileNameWithoutExtension(trackName) + ".gpx";
				// _inOperation brackets the modal dialog so HandleTreeNodeMouseClick ignores tree
				// clicks until it closes.
				_inOperation = true;
				DialogResult result = dlg.ShowDialog();
				_inOperation = false;
				if (result != DialogResult.OK || dlg.FileName == string.Empty) return;

				ConvertGpx converter = new ConvertGpx(dlg.FileName);
				converter.ConvertFromTrackData(_tdList.Current);
			}
		}

		/// <summary>
		/// Same flow as HandleExportGpx, writing the current track as NMEA with a default .nmea
		/// extension; the filter also accepts .nme files.
		/// </summary>
		private void HandleExportNmea(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

			SelectEventTrack(enTag);
            if (_tdList.Count == 0) return;

            string trackName = Path.GetFileName(enTag.TrackName);

            using (var dlg = new SaveFileDialog())
			{
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal); ;
				dlg.Filter = @"NMEA Files|*.nmea;*.nme";
				dlg.Title = "Save Track to a NMEA File";
				dlg.FileName = dlg.InitialDirectory + "\\" + Path.GetFileNameWithoutExtension(trackName) + ".nmea";
				_inOperation = true;
				DialogResult result = dlg.ShowDialog();
				_inOperation = false;
				if (result != DialogResult.OK || dlg.FileName == string.Empty) return;

				ConvertNmea converter = new ConvertNmea(dlg.FileName);
				converter.ConvertFromTrackData(_tdList.Current);
			}
		}

		/// <summary>
		/// Loads the single track and suggests a KML file name built from the track's base name,
		/// with the same dialog flow as the other exports.
		/// </summary>
		private void HandleExportKml(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

			SelectEventTrack(enTag);
            if (_tdList.Count == 0) return;

            string trackName = Path.GetFileName(enTag.TrackName);

            using (var dlg = new SaveFileDialog())
			{
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal); ;
				dlg.Filter = @"Google Earth KML File|*.kml";
				dlg.Title = "Save Track to a KML File";
				dlg.FileName = dlg.InitialDirectory + "\\" + Path.GetFileNameWithoutExtension(trackName) + ".kml";
				_inOperation = true;
				DialogResult result = dlg.ShowDialog();
				_inOperation = false;
				if (result != DialogResult.OK || dlg.FileName == string.Empty) return;

				ConvertNmea converter = new ConvertNmea(dlg.FileName);
				converter.ConvertFromTrackData(_tdList.Current);

				ConvertKml converter2 = new ConvertKml(dlg.FileName);
                converter2.ConvertFromTrackData("SelnoRa", _tdList);
			}
		}

		/// <summary>
		/// Asks for confirmation, using the display form of the folder name, then clears the shared
		/// list, deletes the race through TrackLibrary and rebuilds that month. Any failure during
		/// the delete or the rebuild is shown together with the exception text.
		/// </summary>
		private void HandleDeleteEvent(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

            string prompt = string.Format("Are you sure you want to delete event \"{0}\"?", EventDisplayName(enTag.EventName));

			_inOperation = true;
			DialogResult result = MessageBox.Show(_mainForm, prompt, "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			_inOperation = false;

			if (result == DialogResult.Yes)
			{
				try
				{
					_tdList.Clear(0, "");
					TrackLibrary.DeleteEvent(enTag.Year, enTag.Month, enTag.EventName);

					HandleEventUpdate(enTag.Year, enTag.Month);
				}
				catch (Exception ex)
				{
					MessageBox.Show(_mainForm, "SelnoRa was unable to delete the event.  Please ensure you have write permissions to all files in the \"My Tracks\" folder.  Error: " + ex.Message, @"Unable to Delete", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Deletes one track file after confirmation, then rebuilds the races of the track's month.
		/// The rebuild runs even when the delete failed, and it replaces the race node as well, so
		/// the race shows without track children until it is clicked again.
		/// </summary>
		private void HandleDeleteTrack(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

            string trackName = Path.GetFileName(enTag.TrackName);
            string prompt = string.Format("Are you sure you want to delete track \"{0}\"?", trackName);

            _inOperation = true;
			DialogResult result = MessageBox.Show(_mainForm, prompt, "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			_inOperation = false;

			if (result == DialogResult.Yes)
			{
				try
				{
					TrackLibrary.DeleteTrack(enTag.TrackName);
				}
				catch (Exception ex)
				{
					MessageBox.Show(_mainForm, "SelnoRa was unable to delete the track.  Please ensure you have write permissions to all files in the \"My Tracks\" folder.  Error: " + ex.Message, @"Unable to Delete", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				// Now refresh
				_treeView.BeginUpdate();
				// The tag's EventNode is the race node, copied from the race tag in
				// PopulateBrowseTreeEventTracks, so its parent is the month node.
				TreeNode nd = enTag.EventNode.Parent;
				nd.Nodes.Clear();
				PopulateBrowseTreeEvents(enTag.Year, enTag.Month, nd);
				_treeView.EndUpdate();
			}
		}

		/// <summary>
		/// Loads a single track into the shared list, the same as clicking a track node.
		/// </summary>
		private void HandleOpenTrack(object sender, EventArgs e)
		{
			// Get the track name from the tag
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

			SelectEventTrack(enTag);
		}

		/// <summary>
		/// Loads the whole race, the same as clicking a race node but without building track nodes.
		/// </summary>
		private void HandleOpenEvent(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

			SelectEvent(enTag);
		}

		/// <summary>
		/// Race menus carry tags with no TrackName, so they export the whole race, while a track
		/// tag exports only that track. The race or track is loaded first and then written to a TTZ
		/// file.
		/// </summary>
		private void HandleExportEvent(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

			string trackName;

			if (string.IsNullOrEmpty(enTag.TrackName))
			{
				// No track specified, so export ENTIRE event to a TTZ file
				trackName = enTag.EventName;
				SelectEvent(enTag);
			}
			else
			{
				// Track specified, so export any track to a TTZ file
				trackName = Path.GetFileNameWithoutExtension(enTag.TrackName);
				SelectEventTrack(enTag);
			}

			// Export is refused only when neither tracks nor EventData were loaded; a race with
			// event data but no tracks can still be saved.
			if (_tdList.Count == 0 && _tdList.EventData == null)
			{
				MessageBox.Show(_mainForm, @"Please select race and try again.", @"No race found to save!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			
			// Now have the TrackDataList with the track(s) we wish to export
			using (var dlg = new SaveFileDialog())
			{
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				dlg.Filter = @"TTZ Files|*.ttz";
				dlg.Title = "Save Race to a SelnoRa TTZ File";
				dlg.FileName = dlg.InitialDirectory + "\\" + trackName + ".ttz";

				_inOperation = true;
				DialogResult result = dlg.ShowDialog();
				_inOperation = false;
				if (result != DialogResult.OK || dlg.FileName == string.Empty)
					return;

				ConvertTtx converter = new ConvertTtx(dlg.FileName);
				// LogRally exports keep the converter's default record cap; every other type takes
				// Settings.MaxExportRecords.
				if (_tdList.EventType != EventData.EventType.LogRally)
				{
				    converter.MaxExportRecordCount = Settings.MaxExportRecords;
				}
				try
				{
					converter.ExportTtx(_tdList);
				}
				catch (Exception ex)
				{
						MessageBox.Show(_mainForm, "Unable to save race to " + dlg.FileName + "\n" +ex.Message, @"Save Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Writes only the course from the loaded EventData, so the tracks do not matter; it stops
		/// when the load produced no EventData.
		/// </summary>
		private void HandleExportCourse(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

			string trackName;

			if (string.IsNullOrEmpty(enTag.TrackName))
			{
				// No track specified, so export the course of the ENTIRE event
				trackName = enTag.EventName;
				SelectEvent(enTag);
			}
			else
			{
				// Track specified, so export the course of the track's event
				trackName = Path.GetFileNameWithoutExtension(enTag.TrackName);
				SelectEventTrack(enTag);
			}

			if (_tdList.EventData == null)
			{
				MessageBox.Show(_mainForm, @"Please select race and try again.", @"No course to save!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			
			using (var dlg = new SaveFileDialog())
			{
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				dlg.Filter = @"GPX Files|*.gpx";
				dlg.Title = "Save Course to a GPX File";
				dlg.FileName = dlg.InitialDirectory + "\\" + trackName + ".gpx";

				_inOperation = true;
				DialogResult result = dlg.ShowDialog();
				_inOperation = false;
				if (result != DialogResult.OK || dlg.FileName == string.Empty)
					return;

				ConvertGpx converter = new ConvertGpx(dlg.FileName);
				try
				{
					converter.WriteCourse(_tdList.EventData);
				}
				catch (Exception ex)
				{
					MessageBox.Show(_mainForm, "Unable to save course to " + dlg.FileName + "\n" + ex.Message, @"Save Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}
		
		/// <summary>
		/// Needs a race already loaded in the shared list, then asks the librarian to overlay the
		/// chosen race onto it; the check runs before the chosen race is located.
		/// </summary>
		private void HandleOverlayEvent(object sender, EventArgs e)
		{
			if (_tdList.EventData == null)
			{
				MessageBox.Show(_mainForm, @"You must first select a race to overlay onto.", @"Race Overlay", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

			string eventPath = TrackLibrary.GetEventPath(enTag.Year, enTag.Month, enTag.EventName);

            _trackLibrarian.OverlayEvent(_tdList, eventPath);
		}

		/// <summary>
		/// Locks the race and rebuilds its month so the race icon and menu reflect the lock; a
		/// failure is shown with the exception text.
		/// </summary>
		private void HandleLockEvent(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

			string eventPath = TrackLibrary.GetEventPath(enTag.Year, enTag.Month, enTag.EventName);

			try
			{
				TrackLibrarian.LockEvent(eventPath);

				HandleEventUpdate(enTag.Year, enTag.Month);
			}
			catch (Exception ex)
			{
				MessageBox.Show(_mainForm, "SelnoRa was unable to lock the event.  Please ensure you have write permissions to all files in the \"My Tracks\" folder.  Error: " + ex.Message, @"Unable to Lock", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Mirror of HandleLockEvent that unlocks the race instead.
		/// </summary>
		private void HandleUnlockEvent(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

			string eventPath = TrackLibrary.GetEventPath(enTag.Year, enTag.Month, enTag.EventName);

			try
			{
				TrackLibrarian.UnlockEvent(eventPath);

				HandleEventUpdate(enTag.Year, enTag.Month);
			}
			catch (Exception ex)
			{
				MessageBox.Show(_mainForm, "SelnoRa was unable to unlock the event.  Please ensure you have write permissions to all files in the \"My Tracks\" folder.  Error: " + ex.Message, @"Unable to Unlock", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Adds the race to the autoplay list and rebuilds its month so the autoplay icon appears;
		/// no failure is caught here.
		/// </summary>
		private void HandleAddAutoPlay(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

			string eventPath = TrackLibrary.GetEventPath(enTag.Year, enTag.Month, enTag.EventName);

			_trackLibrarian.AddEventToAutoPlayList(eventPath);

			HandleEventUpdate(enTag.Year, enTag.Month);
		}

		/// <summary>
		/// Mirror of HandleAddAutoPlay that removes the race from the list.
		/// </summary>
		private void HandleRemoveAutoPlay(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

			string eventPath = TrackLibrary.GetEventPath(enTag.Year, enTag.Month, enTag.EventName);

			_trackLibrarian.RemoveEventFromAutoPlayList(eventPath);

			HandleEventUpdate(enTag.Year, enTag.Month);
		}

		/// <summary>
		/// Updates the main form's schedule from the race's tracks and reports the result; a null
		/// schedule counts as not updated.
		/// </summary>
		private void HandleUpdateSchedule(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

			string eventPath = TrackLibrary.GetEventPath(enTag.Year, enTag.Month, enTag.EventName);

			if (_mainForm.Schedule != null && _mainForm.Schedule.UpdateSchedule(eventPath))
			{
				MessageBox.Show(_mainForm, @"Schedule Updated using tracks from race " + eventPath, @"Schedule Updated",
								MessageBoxButtons.OK, MessageBoxIcon.Information);
                // With no schedule node in the tree, the schedule just written would not show, so
                // the tree is rebuilt; when schedule nodes already exist, the tree is left as it
                // is.
                if (!_hasSchedule)
			    {
			        // Populate so the new primary schedule is shown
			        Refresh();
			    }
			}
			else
			{
				MessageBox.Show(_mainForm, @"Schedule was not updated", @"Not Updated", MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Updates the race's tracks from the schedule, then reloads the race so the shared list
		/// shows the changed tracks before the confirmation appears.
		/// </summary>
		private void HandleUpdateEventFromSchedule(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

			string eventPath = TrackLibrary.GetEventPath(enTag.Year, enTag.Month, enTag.EventName);

			if (_mainForm.Schedule != null && _mainForm.Schedule.UpdateEventFromSchedule(eventPath))
			{
				SelectEvent(enTag);

				MessageBox.Show(_mainForm, @"Tracks have been updated from the Competitor Schedule",
                                @"Race Updated", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				MessageBox.Show(_mainForm, @"No tracks were updated from the Competitor Schedule.", @"Not Updated", MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Opens CreateEvent seeded with this race's EventData. On OK with a result, the new
		/// EventData is saved, its month is rebuilt so the new race appears, and the new race is
		/// loaded through a tag built from the new year, month and name. That tag keeps the source
		/// race's node.
		/// </summary>
		private void HandleCopyNewEvent(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;
			
			string eventPath = TrackLibrary.GetEventPath(enTag.Year, enTag.Month, enTag.EventName);
            string eventDataPath = TrackLibrary.GetEventDataPath(eventPath);

			// The event data file is read only when it exists, and no error here is caught.
			if (!File.Exists(eventDataPath))
			{
				MessageBox.Show(_mainForm, @"This race has no event data to copy.", @"Unable to Copy Race", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			EventData eventData = new EventData(eventDataPath);
			eventData.SetContext(enTag.EventName);

			using (CreateEvent eventForm = new CreateEvent("Create a new race copied from " + EventDisplayName(enTag.EventName), eventData))
			{
				DialogResult dlgResult = eventForm.ShowDialog(_mainForm);
				if (dlgResult == DialogResult.OK && eventForm.EventData != null)
				{
					eventData = eventForm.EventData;
					
					eventPath = TrackLibrary.CreateEventPath(eventData.StartLocalTime, eventData.NameContext);
					TrackLibrarian.SaveEventData(eventData, false);
					// The new race may fall in a different year or month than the source, so the
					// rebuild uses the new data's contexts.
					HandleEventUpdate(eventData.YearContext, eventData.MonthContext);
					enTag = new EventNodeTag(enTag.EventNode,
					                         eventData.YearContext, eventData.MonthContext, eventData.NameContext);
					SelectEvent(enTag);
				}
			}
		}

		/// <summary>
		/// Loads the race and drops the text up to the first space from the folder name to form the
		/// publish name, so "0612  Spring Cup" gives "Spring Cup" after TrimStart. The cloud form
		/// is shown only when already logged in; there is no login prompt here, so for a logged-out
		/// user nothing appears.
		/// </summary>
		private void HandlePublishRace(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

			TrackLibrary.GetEventPath(enTag.Year, enTag.Month, enTag.EventName);
            
            SelectEvent(enTag);
			string eventName = enTag.EventName;
			int cut = eventName.IndexOf(' ');
			if (cut != -1) eventName = eventName.Substring(cut + 1).TrimStart();

			var cs = new PublishController(_tdList, eventName);
			using (var cloudForm = new CloudServiceForm(cs))
			{
				if (WebServer.LoggedIn)
				{
					cloudForm.ShowDialog(_mainForm);
				}
			}
		}

		/// <summary>
		/// Loads the race and builds a cloud form around a track-fetching controller for it,
		/// passing the full folder name; as with publishing, the form is shown only when already
		/// logged in.
		/// </summary>
		private void HandleGetTracks(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			EventNodeTag enTag = item.Tag as EventNodeTag;

			TrackLibrary.GetEventPath(enTag.Year, enTag.Month, enTag.EventName);

			SelectEvent(enTag);
			var cs = new GetRaceTracksController(_tdList, _trackLibrarian, enTag.EventName);
			using (var cloudForm = new CloudServiceForm(cs))
			{
				if (WebServer.LoggedIn)
				{
					cloudForm.ShowDialog(_mainForm);
				}
			}
		}

		/// <summary>
		/// One entry of the event-type filter combo: the parameterless form matches every type, the
		/// other form matches one type, and ToString supplies the text shown in the combo.
		/// </summary>
		private class FilterItem
		{
			private readonly EventData.EventType _evtType;
			public bool AllTypes { get; private set; }

			public FilterItem()
			{
				AllTypes = true;
			}

			public FilterItem(EventData.EventType evtType)
			{
				_evtType = evtType;
				AllTypes = false;
			}

			public EventData.EventType SelectedType
			{
				get { return _evtType; }
			}

			public override string ToString()
			{
				if (AllTypes) return "All events";
				switch (_evtType)
				{
					case EventData.EventType.GeneralRace:
						return "Multi-purpose Races";
					case EventData.EventType.VariableLapsRace:
						return "Variable Laps Races";
					case EventData.EventType.LogRally:
						return "Navigation Rallies";
                    // YachtRace falls to this default label, as would any type not listed above.
                    default:
                        return "Yacht Races";
				}
			}
		}

		/// <summary>
		/// Carries a race's year, month and folder name between tree nodes, menus and handlers,
		/// plus the full track path for track nodes. Everything except TrackName is fixed at
		/// construction, and the copy constructor lets each track tag share its race's fields.
		/// </summary>
		private class EventNodeTag
		{
			/// <summary>
			/// For race tags this is the race node; track tags copy it, so it still refers to the
			/// race, not the track.
			/// </summary>
			private readonly TreeNode _eventNode;
			private readonly string _year;
			private readonly string _month;
			private readonly string _eventName;
			/// <summary>
			/// Null on race tags; HandleExportEvent and HandleExportCourse use that to choose
			/// whole-race export.
			/// </summary>
			private string _trackName;

			public EventNodeTag(TreeNode eventNode, string year, string month, string eventName)
			{
				_eventNode = eventNode;
				_year = year;
				_month = month;
				_eventName = eventName;
			}

			public EventNodeTag(EventNodeTag source)
			{
				_eventNode = source._eventNode;
				_year = source._year;
				_month = source._month;
				_eventName = source._eventName;
				_trackName = source._trackName;
			}

			public TreeNode EventNode
			{
				get { return _eventNode; }
			}

			public string Year
			{
				get { return _year; }
			}

			public string Month
			{
				get { return _month; }
			}

			public string EventName
			{
				get { return _eventName; }
			}

			public string TrackName
			{
				get { return _trackName; }
				set { _trackName = value; }
			}
		}
	}
}
