/*
 * Keeps per-author text notes and moves them to and from XML. GetMine finds or creates the note
 * for the current Register.Name, and a Note's Text setter stamps its author and time. Restore
 * clears the list and registers Notes for the "Notes" element; each "Note" start element then
 * builds a Note that takes its own attributes and text from the reader. ToString sorts the notes
 * newest first and returns their joined text, with the offset of each heading.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;

using SelnoRa.Framework;

namespace SelnoRa.Model
{
	//
	// Individual note
	//		
	public class Note : XmlDelegate
	{
		DateTime _lastUpdate;
		string _author;
		string _text = string.Empty;
		
		public Note(string author)
		{
			_author = author;
		}
		public Note()
		{
			// The Text setter also reassigns _author to Register.Name, so the value set here lasts
			// only until the first edit.
			_author = Register.Name;  // author will never change
		}
		
		public Note(StreamingXmlReader xr)
		{
			xr.RegisterAndUseDelegate(this, "Note");
		}

		public void Serialise(StreamingXmlWriter xw)
		{
			xw.WriteStartElement("Note");
			// The local stamp set by the Text setter is converted to UTC and written without
			// milliseconds.
			xw.WriteAttributeString("Date", DateUtils.UtcToStringNoMs(_lastUpdate.ToUniversalTime()));
			xw.WriteAttributeString("Author", _author);
			xw.WriteString(_text);
			xw.WriteEndElement();
		}

		public string Author { get { return _author; } }
		
		public string Text 
		{ 
			get { return _text; }
			set
			{
				// An edit makes the current user the author and sets the local-time stamp that is
				// used for sorting and for the heading.
				_author = Register.Name;
				_text = value;
				_lastUpdate = DateTime.Now;
			}
		}
		public bool IsMine
		{
			// An empty Register.Name never owns a note, even one whose author is also empty.
			get { return _author == Register.Name && _author != string.Empty; }
		}
		public DateTime LastUpdate { get { return _lastUpdate; } }

		// Deserialiser
		public void ReadXmlStartElement(string elementName, Dictionary<string, string> attributes, StreamingXmlReader reader)
		{
			if (elementName == "Note")
                 {
				// Both attributes are optional; a missing one leaves its field as it was
				// constructed.
				if (attributes.ContainsKey("Date"))
				{
					string dateStr = attributes["Date"];
					_lastUpdate = DateUtils.DateFromDateTimeString(dateStr);
				}
             	if (attributes.ContainsKey("Author"))
				{
					_author = attributes["Author"];
				}
			}
		}
		// Deserialiser
		public void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader)
		{
			if (elementName == "Note")
			{
				// The text comes from the element content when the element ends, after the start
				// element has set the date and author.
				_text = content;
			}
		}
				
	}

	//
	// Notes collection
	//		
	public class Notes : XmlDelegate
	{
		List<Note> _notes = new List<Note>();

		public Notes()
		{
		}

		// Update or create my entry for notes
		public Note GetMine 
		{
			get 
			{
				// With no user name there is no note to own, so null is returned and nothing is
				// added.
				if (Register.Name == string.Empty)
					return null;
					
				foreach (Note note in _notes)
					if (note.IsMine)
						return note;
				
				// The new note takes Register.Name as its author and has empty text, so it is not
				// serialised until Text is set.
				Note newNote = new Note();
				_notes.Add(newNote);
				return newNote;
			}
		}

		// Composite text of all notes, with the headings:
		//		Composite,
		//		LastUpdated (DateTme) in descending order
		//		Author
		public string ToString(out int[,] headings)
		{
			// Sorts the stored list in place, newest first, so the heading rows follow the sorted
			// order.
			_notes.Sort(CompareNotesByDate);
			
			StringBuilder sb = new StringBuilder();
			headings = new int[_notes.Count, 2];
			int start = 0;
			
			for (int i = 0; i < _notes.Count; i++)
			{
				Note note = _notes[i];
				
				if (!String.IsNullOrEmpty(note.Text))
				{                   
			        // This formatting should match tone char/photo header formatting in *AlbumView.cs, to apply the same color headings.
					string header = note.Author + "  " + note.LastUpdate.ToString("d MMM:  ");
					// Row i holds the start offset and length of note i's header. Example: author
					// "Ann" updated 3 May gives the header "Ann  3 May:  ", with length 13 at
					// offset 0.
					headings[i, 0] = start;
					headings[i, 1] = header.Length;
					sb.Append(header);
					
					sb.Append(note.Text);
					sb.AppendLine();
					// The offset advances by the header, the text and one character for the line
					// break.
					start += header.Length + note.Text.Length + 1;
				}
				else
				{
					// A note with empty text gets a zero row and adds nothing to the text.
					headings[i, 0] = 0;
					headings[i, 1] = 0;
				}
			}
			
			return sb.ToString();
		}
		
		//
		// Serialise
		//

		public void Restore(StreamingXmlReader xr)
		{
			_notes.Clear();
			xr.RegisterDelegate(this, "Notes");
		}
		
		public void Serialise(StreamingXmlWriter xw)
		{
			xw.WriteStartElement("Notes");
			foreach (Note note in _notes)
			{
				// Notes with no text, such as those GetMine created and nobody edited, are left
				// out.
				if (!String.IsNullOrEmpty(note.Text))
				{
					note.Serialise(xw);
				}
			}
			xw.WriteEndElement();
		}

		private static int CompareNotesByDate(Note N1, Note N2)
	    {
	    	// An earlier note sorts after a later one, which gives descending date order.
	    	if (N1.LastUpdate < N2.LastUpdate) return 1;
	    	if (N1.LastUpdate == N2.LastUpdate) return 0;
	      return -1;
	    }

		// Deserialiser
		public void ReadXmlStartElement(string elementName, Dictionary<string, string> attributes, StreamingXmlReader reader)
		{
			if (elementName == "Note")
			{
				// The Note constructor registers the new note with the reader for its own element,
				// so the note reads its own attributes and content.
				Note note = new Note(reader);
				_notes.Add(note);
			}
		}
		// Deserialiser
		public void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader)
		{
		// nothing to do
		}
	}
}
