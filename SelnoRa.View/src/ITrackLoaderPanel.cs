/*
 * Panel contract for the track loader: type, group and cleanup hook.
 */
using System;
using System.Windows.Forms;

namespace SelnoRa.View
{

    interface ITrackLoaderPanel
    {
        TrackLoader.PanelType Type { get; }
        TrackLoader.PanelGroup Group { get; }
        void Cleanup();
    }
}
