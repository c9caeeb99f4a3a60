using System;
using SelnoRa.Framework;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// The NewEvent dialog in its course-copy form: asks for the new race's name and start, and
    /// gives a copy of the source race at that start, or null when cancelled.
    /// </summary>
    public class CreateEvent : NewEvent
    {
        private readonly EventData _source;

        public CreateEvent(string title, EventData source)
            : base(title, source.NameContext, source)
        {
            _source = source;
        }

        public EventData EventData
        {
            get
            {
                if (EventName.Length == 0) return null;
                EventData copy = new EventData(_source, EventStart, _source.Span);
                copy.SetContext(TrackLibrary.EventFolderName(copy.StartLocalTime, EventName));
                return copy;
            }
        }
    }
}
