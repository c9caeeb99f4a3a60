/*
 * Provides an owner-drawn list box of events that marks library-locked events with a lock icon and
 * grey text. It also holds a structure laid out like the Win32 ICONINFO record. EventItem wraps
 * each EventData, supplies the displayed name and checks the lock state. EventListBox fills itself
 * from a sequence of events and draws each item itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;

using SelnoRa.Model;

namespace SelnoRa.View
{
    #region EventListBox
    public class EventItem
    {
        public EventData EventData { get; private set; }
        public EventItem(EventData eventData)
        {
            EventData = eventData;
        }
        /// <summary>
        /// Checked against the library on every read, so each redraw reflects the current lock
        /// state.
        /// </summary>
        public bool Locked { get { return TrackLibrarian.IsEventLocked(TrackLibrarian.GetEventPath(EventData, true)); } }
        public override string ToString()
        {
            return EventData.FullNameContext;
        }
    }
    public class EventListBox : ListBox
    {
        public EventListBox()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            Items.Clear();
        }
        public void Populate(IEnumerable<EventData> events)
        {
            Items.Clear();
            foreach (EventData e in events) Items.Add(new EventItem(e));
            Invalidate();
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            // The whole list is redrawn so the previously selected item loses its highlight.
            Invalidate();
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            // Draw requests for an index outside the items, such as -1 on an empty list, are
            // ignored.
            if (e.Index < 0 || e.Index >= Items.Count) return;
            EventItem item = Items[e.Index] as EventItem;
            Rectangle bounds = e.Bounds;
            bool isSelected = SelectedIndices.Contains(e.Index);
            bool isLocked = item.Locked;

            e.Graphics.FillRectangle(Brushes.GhostWhite, bounds);
            if (isSelected) e.Graphics.FillRectangle(SystemBrushes.Highlight, bounds);

            Image lockImage = null;
            // The lock icon comes from the first open MainForm; with none open, no icon is drawn.
            foreach (Form f in Application.OpenForms)
            {
                if (f is MainForm)
                {
                    MainForm mf = f as MainForm;
                    lockImage = mf.GetTrackImage(MainForm.TrackImage.Lock);
                    break;
                }
            }
            if (lockImage != null) { if (isLocked) e.Graphics.DrawImageUnscaled(lockImage, bounds.X + 1, bounds.Y + 3); }

            Brush textBrush = Brushes.Black;
            if (isSelected) textBrush = SystemBrushes.HighlightText;
            else if (isLocked) textBrush = Brushes.DimGray;
            // Text starts 20 pixels in, leaving room for the lock icon. Selected text uses the
            // highlight colour, and locked unselected text is grey.
            e.Graphics.DrawString(item.ToString(), Font, textBrush, bounds.X + 20, bounds.Y + 3);
        }
    }
    #endregion
    #region IconInfo
    /// <summary>
    /// Fields follow the Win32 ICONINFO layout in order: icon flag, hotspot x and y, then the mask
    /// and colour bitmap handles.
    /// </summary>
    public struct IconInfo
    {
        public bool fIcon;
        public int xHotspot;
        public int yHotspot;
        public IntPtr hbmMask;
        public IntPtr hbmColor;
    }
    #endregion
}
