/*
 * Parses the text given to the constructor into columns through the base reader and keeps each
 * row's fields keyed by its ReferenceNo value. It then hands rows out as TrackeeOrcRecord objects
 * paired with the parsed headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using SelnoRa.Framework;


namespace SelnoRa.Model
{
	public class TrackeeOrcData: SpacedColumnReader
	{
		Dictionary<string,List<string>> _orcData = new Dictionary<string,List<string>>();

		public TrackeeOrcData(string orcData): base( ColumnType.Pandora, 16 )
		{ 
			using( TextReader tr = new StringReader( orcData ) )
				ReadScStream( tr );
        }

		public int Count
		{
			get{ return _orcData.Count; }
		}

		public IEnumerable<string> RefNumbers
		{
			get {return _orcData.Keys;}
		}

		public List<string> Headers
		{
			get { return base.Headers; }
		}

		public TrackeeOrcRecord RecordForRefNumber(string refNumber)
		{
			List<string> r = null;
			_orcData.TryGetValue( refNumber, out r );
			if( r != null )
				return new TrackeeOrcRecord( Headers, r );

			return null;
		}

		public TrackeeOrcRecord FirstRecord
		{
			get 
			{ 
				// Returns null when no row was stored.
				var r = _orcData.Values.FirstOrDefault();
				if( r != null )
					return new TrackeeOrcRecord( Headers, r );

				return null;
			}
		}

        protected override bool NewLine( List<string> data, Object userData )
        {
			string refNo = GetValue( data, "ReferenceNo" );
			if( refNo != null )
				_orcData[refNo] = data;

			return true;
		}
	}
}
