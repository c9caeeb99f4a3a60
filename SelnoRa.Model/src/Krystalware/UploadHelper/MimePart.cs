namespace Krystalware.UploadHelper
{
	using System;
	using System.IO;
	using System.Collections.Specialized;
	using System.Text;

	/// <summary>
	/// Abstract base class for all parts of a Mime post (body, file, buffer)
	/// </summary>
	public abstract class MimePart:IDisposable
	{
		private byte[] _header;
		/// <summary>
		/// AllKeys keeps insertion order. A key holding several values prints them comma-joined.
		/// </summary>
		private NameValueCollection _headers = new NameValueCollection();

		#region Abstract members

		public abstract Stream Data{get;}

		public abstract void Dispose();
	
        #endregion
		
		#region Properties

		public NameValueCollection Headers
		{
			get{return _headers;}
		}
		
		public byte[] Header
		{
			get{return _header;}
		}
		
		#endregion

		/// <summary>
		/// Generates the header portion of the output posted
		/// </summary>
		/// <param name="boundary">the boundary this part is seperated with</param>
		public long GenerateHeaderFooterData( string boundary )
		{
			// Writes "--boundary", then one "Name: value" line per header, then a blank line.
			// Header is null until this runs.
			StringBuilder result = new StringBuilder();

			result.Append( "--" );
			result.Append( boundary );
			result.AppendLine();
			foreach( string name in _headers.AllKeys )
			{
				result.Append( name );
				result.Append( ": " );
				result.AppendLine( _headers[ name ] );
			}
			result.AppendLine();


			_header = Encoding.UTF8.GetBytes( result.ToString() );

			// The extra 2 bytes leave room for the line break that follows the data.
			return _header.Length + Data.Length + 2;
		}
	}
}
