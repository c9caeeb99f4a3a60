/*
 * Models a tracked craft or mark: name, details, map line color, length, speed, craft type, fleet,
 * country, ORC reference and handicap values for two course types. Its state travels as one
 * dash-separated string: the base fields, then the "-++-" separator, then fleet and country. The
 * string constructor parses that string and ToString builds it. Property setters sanitise their
 * input and go through NotifyChanged, which sets the changed flag and raises TrackeeChangedEvent
 * unless notification is suppressed. Update and UpdateFromTrackee suppress notification while they
 * set many fields. CorrectedTime turns an elapsed time into a handicapped one, using the event's
 * mode and course type.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;

using SelnoRa.Framework;

namespace SelnoRa.Model
{
	public class Trackee
	{
		public const string DefaultFleet = "";
		public const string UnknownTrackee = "unknown";

		public delegate void TrackeeChanged(Trackee trackee);
		public event TrackeeChanged TrackeeChangedEvent;

		public static string[] Colors
		{
			get { return _colors; }
		}

		public static string RandomColor(String name)
		{
			// Seeded with the name's hash, so a name gets the same color whenever its hash is the
			// same.
			Random rand = new Random(name.GetHashCode());
			return _colors[rand.Next(_colors.Length - 1)];
		}

		// Return the palette color whose name starts with the string.
		public static string FindColor(string color)
		{
			// see if it is one of our colors
			string colorLC = color.ToLower();
			foreach (string aColor in _colors)
			{
				string colorAColorLC = aColor.ToLower();
				if (colorAColorLC.StartsWith(colorLC))
					return aColor;
			}

			return null;
		}

		public static string ColorHex(string color)
		{
			// A palette name in any case maps to the hex entry at the same index; any other name
			// gets an entry chosen from its hash.
			for (int i = 0; i < _colors.Length; i++)
				if (_colors[i].Equals(color, StringComparison.OrdinalIgnoreCase))
					return _colorHex[i];

			Random rand = new Random(color.GetHashCode());
			return _colorHex[rand.Next(_colorHex.Length - 1)];
		}

		//
		// Public
		//

		public Trackee(string name, string details, string lineColor)
		{
			// Update's setters mark the trackee as changed, so the flag is cleared afterwards; a
			// new trackee starts unchanged, with craft SmallMono.
			Update(name, details, "", "", lineColor, _craft);
			_changed = false;
		}

		// serialiser
		// parameters in already-loaded trackee
		public Trackee(string trackeeString)
		{
			// Null or empty input becomes an "unknown" trackee.
			if (string.IsNullOrEmpty(trackeeString))
				trackeeString = _unknownTrackee;

			string trackeeExtras = "";

			// Look for complex TrackeeExtras first, since it contains a dash.  
			int i = trackeeString.IndexOf(_extrasSeparator);
			// The extras are split off first because the separator itself contains dashes:
			// "Alpha-Crew-Red-++-ABC-GBR" gives the base "Alpha-Crew-Red" and the extras
			// "ABC-GBR".
			if (i != -1)
			{
				trackeeExtras = trackeeString.Substring(i + _extrasSeparator.Length);
				trackeeString = trackeeString.Substring(0, i);
			}

			String	name = trackeeString;   String details = string.Empty; String lineColor = null;
			Trackee.Craft craftType = _craft;
			// Besides its out values, the parse sets length, speed, handicap data and the ORC
			// reference directly on the fields.
			ParseTrackeeString(trackeeString, out name, out details, out lineColor, out craftType);
			
			String fleet; String country;
			ParseExtrasString(trackeeExtras, out fleet, out country);

			Update(name, details, fleet, country, lineColor, craftType);
			
			_changed = false;
		}

		// Base string, before the more complex extras
		void ParseTrackeeString(string trackeeString, 
			out String name, out String details, out String lineColor, out Trackee.Craft craft)
		{
			// After splitting on '-', the positions are name, details, color, length, speed, old
			// Tcc, craft, inshore data, offshore data and ORC reference, and each one is read only
			// if present. A string with no dash is all name.
			name = trackeeString; details = string.Empty;
			craft = _craft;

			// Break the trackee string apart at its separators and store.
			String[] trackeeElements = trackeeString.Split(new [] { '-' });
			
			lineColor = null;
			if (trackeeElements.Length > 1)
			{
				name = trackeeElements[0];
				details = trackeeElements[1];
			}
			if (trackeeElements.Length > 2)
			{
				lineColor = trackeeElements[2];
				// The color must be a palette name in any case; otherwise it is picked from the
				// name's hash. Example: a hash of 30 gives index 3, which is "Violet".
				if (!_lcColors.Contains(lineColor.ToLower())) 
					lineColor = null;
			}
			if (lineColor == null)
				lineColor = _colors[Math.Abs(name.GetHashCode()) % _colors.Length];
			
			if (trackeeElements.Length > 3)
			{
				_lengthMeter = TtMath.ParseDouble(trackeeElements[3]);
				// Lengths outside 1 to 100 metres are stored as 0.
				if (_lengthMeter < 1.0 || _lengthMeter > 100.0)
					_lengthMeter = 0.0;					// back-compatible
			}
				
			if (trackeeElements.Length > 4)
			{
				_speedKmh = TtMath.ParseDouble(trackeeElements[4]);
			}

			// ToString leaves this slot empty, so only strings that carry an old-style Tcc reach
			// this branch.
			if (trackeeElements.Length > 5 && !string.IsNullOrEmpty(trackeeElements[5]))
			{
				double tcc = TtMath.ParseDouble(trackeeElements[5]);
				if (tcc != 0)					// back-compatible
				{
					// Setting tcc here will make this a HandicapData[] object,
					// so leave this structure null if there is no Tcc parameter.
					_handicapData = new HandicapData[2];
					_handicapData[0] = new HandicapData();
					_handicapData[0].Tcc = tcc;

					// Derive a Tod from the Tcc:  Tod = 5300 / (Tcc * 10 - 1.75)
					double coefficient = tcc * 10;
					// Example: Tcc 0.95 gives a coefficient of 9.5 and a Tod of 5300 / 7.75 ≈
					// 683.9. A Tcc of 0.175 would divide by zero, so in that case Tod is left
					// unset.
					if (coefficient != 1.75)
						_handicapData[0].Tod = 5300 / (coefficient - 1.75);
				}
			}
			
			if (trackeeElements.Length > 6 && !string.IsNullOrEmpty(trackeeElements[6]))
			{
				try
				{
					// An unrecognised craft name is ignored, and the craft stays at its default.
					craft = (Craft)TtUtils.EnumParse(typeof(Craft), trackeeElements[6]);
				}
				catch (Exception) { }
			}

			// Inshore and offshore handicap data, replacing any old style Tcc above.
			if (trackeeElements.Length > 7 && !string.IsNullOrEmpty(trackeeElements[7]))
			{
				HandicapData inshoreData = new HandicapData(trackeeElements[7]);
				if (_handicapData == null)
					_handicapData = new HandicapData[2];
				// The slot index is the course type cast to int, the same indexing that
				// FindHandicapData uses.
				_handicapData[(int) EventData.CourseType.Inshore] = inshoreData;
			}
			if (trackeeElements.Length > 8 && !string.IsNullOrEmpty(trackeeElements[8]))
			{
				HandicapData offshoreData = new HandicapData(trackeeElements[8]);
				if (_handicapData == null)
					_handicapData = new HandicapData[2];
				_handicapData[(int) EventData.CourseType.Offshore] = offshoreData;
			}
			if (trackeeElements.Length > 9)
				_orcRef = trackeeElements[9].Trim();
		}

		// Extra string, containing fleet and country
		void ParseExtrasString(string TrackeeExtras, out String fleet, out String country)
		{
			fleet = "";
			country = "";

			if (TrackeeExtras == null || TrackeeExtras == "")
				return;

			// Break the extras string apart at its separators and store.
			String[] TrackeeElements = TrackeeExtras.Split(new [] { '-' });

			if (TrackeeElements.Length > 0)
			{
				// Fleet and country are taken raw here; Update sanitises them.
				fleet = TrackeeElements[0];
			}
			if (TrackeeElements.Length > 1)
			{
				country = TrackeeElements[1];
			}
		}

		// update all and tell OS
		public void Update(string name, string details, string fleet, string country, string lineColor, 
			Trackee.Craft craftType)
		{
			// The setters called below still run NotifyChanged, which only sets the changed flag
			// while notification is suppressed; a single event follows at the end.
			_suppressNotification = true;  // issue only 1 update event

			// _name is set before LineColor, so an unmatched color is chosen from the new name's
			// hash.
			_name = SanitiseName(name);
			Details = SanitiseDetails(details);
			_craft = craftType;
			LineColor = lineColor;
			_fleet = SanitiseFleet(fleet);
			_country = Countries.Sanitise(country);
			
			_suppressNotification  = false;

			// The event is raised even when no field changed.
			TrackeeChangedEvent?.Invoke(this);
		}

		// update from another trackee, except for position changes,
		// so no OS (event) notification is initiated
		public void UpdateFromTrackee(Trackee src)
		{
			// This goes through the property, so turning suppression off raises one event if the
			// changed flag is set, including a flag that was already set before this call.
			SuppressNotification = true;
			Name = src.Name;
			Fleet = src.Fleet;
			Country = src.Country;
			Details = src.Details;
			LengthMeter = src.LengthMeter;
			LineColor = src.LineColor;
			// The CraftType setter sets the changed flag without calling NotifyChanged.
			CraftType = src.CraftType;
			if (src._handicapData == null)
				_handicapData = null;
			else
			{
				// A new array is built and each non-null slot is copied through Clone, so the two
				// trackees never share the array.
				_handicapData = new HandicapData[2];
				if (src._handicapData[0] != null)
					_handicapData[0] = src._handicapData[0].Clone();
				if (src._handicapData[1] != null)
					_handicapData[1] = src._handicapData[1].Clone();
			}
			_orcRef = src._orcRef;
			SuppressNotification = false;
		}

		
		// Since this object supports creation and populating in a separate thread
		// so that the UI isn't blocked due to phone geolocation waits
		public bool IsChanged { get { return _changed; } set { _changed = value; } }
		
		#region state
		// protect OS events during update
		public bool SuppressNotification 
		{ 
			get { return _suppressNotification; }
			set
			{
				// Only a real change of value has any effect; turning suppression off sends a
				// pending change as one event.
				if (_suppressNotification != value)
				{
					_suppressNotification = value;
					if (!_suppressNotification && _changed)
						NotifyChanged();
				}
			}
		}

		string SerialiseBase()
		{
			StringBuilder sb = new StringBuilder(_name);
			sb.Append("-");
			sb.Append(_details);
			sb.Append("-");
			sb.Append(_lineColor);
			sb.Append("-");
			sb.Append(_lengthMeter.ToString("F2", TtMath.NumberFormat));
			sb.Append("-");
			sb.Append(_speedKmh.ToString("F2", TtMath.NumberFormat));
			// The old Tcc slot is left empty, so parsing reads no Tcc from it.
			sb.Append("--");								// old slot for tcc - empty
			sb.Append(_craft.ToString());
			
			// The inshore and offshore slots are written together, even when empty, so the ORC
			// reference always lands at position 9. Example, with a dot decimal format and no
			// handicap data or reference: "Alpha-Crew-Red-4.50-0.00--SmallMono".
			if (_handicapData != null || !string.IsNullOrEmpty(_orcRef))
			{
				sb.Append("-");
				if (_handicapData != null && _handicapData[(int) EventData.CourseType.Inshore] != null)
					sb.Append(_handicapData[(int) EventData.CourseType.Inshore].ToString());
				sb.Append("-");
				if (_handicapData != null && _handicapData[(int) EventData.CourseType.Offshore] != null)
					sb.Append(_handicapData[(int) EventData.CourseType.Offshore].ToString());

				if (!string.IsNullOrEmpty(_orcRef))
				{
					sb.Append("-");
					sb.Append(_orcRef);
				}
			}
			return sb.ToString();
		}

		string SerialiseExtras()
		{
			// Returns an empty string when both fleet and country are empty.
			return (Fleet.Length == 0 && Country.Length == 0) ? "" : string.Format("{0}-{1}",  Fleet , Country); 
		}
		public override string ToString()
		{
			// The separator is written even when there are no extras; parsing then finds it and
			// reads an empty extras string.
			return string.Format("{0}{1}{2}", SerialiseBase(), _extrasSeparator, SerialiseExtras());
		}

		public string Moniker
		{
			get 
			{ 
				// Gives "Alpha", or "Alpha-Crew" when details are present.
				StringBuilder sb = new StringBuilder(_name);
				if (!string.IsNullOrEmpty(_details))
				{
					sb.Append("-");
					sb.Append(_details);
				}
				return sb.ToString();
			}
		}
						
		public string Name
		{
			get { return _name; }
			set
			{
				string s = SanitiseName(value);
				// The comparison is made after sanitising, so a value that sanitises to the
				// current name raises nothing.
				if (s != _name)
				{
					_name = s;
					NotifyChanged();
				}
			}
		}
		public string Details
		{
			get { return _details; }
			set
			{
				string s =  SanitiseDetails(value);
				if (_details != s)
				{
					_details = s;
					NotifyChanged();
				}
			}
		}
		public string Fleet
		{
			get { return _fleet; }
			set
			{
				string s = SanitiseFleet(value);
				if (_fleet != s)
				{
					_fleet = s;
					NotifyChanged();
				}
			}
		}
		public string Country
		{
			get { return _country; }
			set 
			{ 
				string s = Countries.Sanitise(value);
				if (_country != s)
				{
					_country = s;
					NotifyChanged();
				}

			}
		}

		public static string SanitiseName(string nameArg)
		{
			// Trims the name, replaces characters that TrackLibrary rejects with '_' and keeps at
			// most 20 characters; a null argument throws at Trim.
			string name = TrackLibrary.ReplaceInvalidChars(nameArg.Trim(), '_', true);
			if (name.Length > 20)
				name = name.Substring(0, 20);
			return name;
		}
		public static string SanitiseDetails(string details)
		{
			// Dashes become spaces because a dash would split this field when the serialised
			// string is parsed; at most 20 characters are kept, and a null argument throws.
			string d = details.Trim().Replace('-', ' ');
			if (d.Length > 20)
				d = d.Substring(0, 20);
			return d;
		}
		public static string SanitiseFleet(string fleet)
		{
			if (fleet == null)
				return "";
			
			// Upper-cased first, so an escaped ampersand appears as "&AMP;" by the time of the
			// Replace below.
			fleet = fleet.Trim().ToUpper();
			List<char> validChars = new List<char>();
			fleet = fleet.Replace("&AMP;", "&");
			for (int i = 0; i < fleet.Length; i++)
			{
				char c = fleet[i];
				char[] validFleetChars = new [] { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z', '1', '2', '3', '4', '5', '6', '7', '8', '9', '0', '+', '.', ':', '&', '(', ')', '@', '#' };
				// At most six characters from the list are kept, and all others, including the
				// dash, are dropped. Example: " a-b &amp; c " becomes "A-B &AMP; C", then "A-B &
				// C", then "AB&C".
				if (validFleetChars.Contains(c))
				{
					validChars.Add(c);
					if (validChars.Count == 6)
						break;
				}
			}
			return new string(validChars.ToArray());
		}

		// Actual color in the map
		public string LineColor
		{
			get { return _lineColor; }
			set
			{
				// comparison is less precise than for Color 
				if (_lineColor != null && _lineColor == value)
					return;

				if (!string.IsNullOrEmpty(value))
				{
					string color = FindColor(value);

					if (color != null)
					{
						_lineColor = color;
						NotifyChanged();
						return;
					}
				}

				// no match found, pick a random one based on trackee name.
				_lineColor = RandomColor(_name);
				NotifyChanged();
			}
		}

		public double LengthMeter
		{
			get { return _lengthMeter; }
			set
			{
				// Values of 100 or more are ignored, and values below 1, including negatives, are
				// stored as 0. Example: 0.5 stores 0.
				if (value != _lengthMeter && value < 100.0)
				{
					if (value < 1.0)
						value = 0.0;
					_lengthMeter = value;
					NotifyChanged();
				}
			}
		}
		public double LengthFeet
		{
			get { return TtMath.LengthFeet(_lengthMeter); }
			set { LengthMeter = TtMath.LengthMeter(value); }
		}

		public double SpeedKmh
		{
			get
			{
				// A stored 0 means the speed is unset, so the settings default is returned;
				// IsSpeedSet tells the two cases apart.
				if (_speedKmh != 0.0)
					return _speedKmh;
				return Settings.DefaultSpeedKmh;
			}
			set
			{
				if (value != _speedKmh)
				{
					_speedKmh = value;
					NotifyChanged();
				}
			}
		}

		// Generally would use > SpeedKmh  for this.
		public bool IsSpeedSet
		{
			get { return (_speedKmh != 0.0); }
		}

		// User-defined (on Phone), +/- corrects start time
		public int StartOffsetSeconds
		{
			get { return _startOffsetSeconds; }
			// This value is not part of the serialised string and raises no change event.
			set { _startOffsetSeconds = value; }
		}

		// Handicap data for the course type, else the data at the fallback index
		HandicapData FindHandicapData(EventData.CourseType courseType)
		{
			if (_handicapData == null)
				return null;

			// Relies on the two course types casting to 0 and 1, the slots of the two-element
			// array.
			int index = (int)courseType;
			if (_handicapData[index] != null)
				return _handicapData[index];

			// The fallback is the slot of the other course type, which may also be null.
			int fallback = 1 - index;
			return _handicapData[fallback];
		}

		// Time correction coefficient.  Default is 1
		public double GetTcc(EventData.CourseType courseType)
		{
			HandicapData handicapData = FindHandicapData(courseType);

			return (handicapData == null) ? 1 : handicapData.Tcc;
		}
		public void SetTcc(EventData.CourseType courseType, double tcc)
		{
			if (_handicapData == null)
			{
				// With no data, a Tcc of 1 equals GetTcc's default, so no array is created; the
				// other setters create the array for any value.
				if (tcc == 1.0)
					return;
				_handicapData = new HandicapData[2];
			}

			if (_handicapData[(int)courseType] == null)
				_handicapData[(int)courseType] = new HandicapData();

			if (_handicapData[(int)courseType].Tcc != tcc)
			{
				_handicapData[(int)courseType].Tcc = tcc;
				NotifyChanged();
			}
		}

		// True when only Tcc values are held, for both course types.
		public bool IsTccOnly
		{
			get
			{
				// No data was ever set.
				if (_handicapData == null)
					return true;

				// A null slot counts as Tcc-only.
				return (_handicapData[0] == null || _handicapData[0].IsTccOnly)
					&& (_handicapData[1] == null || _handicapData[1].IsTccOnly);
			}
		}

		// Tod: time allowance in seconds per nautical mile.  Default is 0
		public double GetTod(EventData.CourseType courseType)
		{
			HandicapData handicapData = FindHandicapData(courseType);
			
			return (handicapData == null) ? 0 : handicapData.Tod;
		}
		public void SetTod(EventData.CourseType courseType, double tod)
		{
			if (_handicapData == null)
				_handicapData = new HandicapData[2];

			if (_handicapData[(int)courseType] == null)
				_handicapData[(int)courseType] = new HandicapData();

			if (_handicapData[(int)courseType].Tod != tod)
			{
				_handicapData[(int)courseType].Tod = tod;
				NotifyChanged();
			}
		}

		// Plt: multiplier of the elapsed time.  Default is 1
		public double GetPlt(EventData.CourseType courseType)
		{
			HandicapData handicapData = FindHandicapData(courseType);

			return (handicapData == null) ? 1 : handicapData.Plt;
		}
		public void SetPlt(EventData.CourseType courseType, double plt)
		{
			if (_handicapData == null)
				_handicapData = new HandicapData[2];
			
			if (_handicapData[(int)courseType] == null)
				_handicapData[(int)courseType] = new HandicapData();

			if (_handicapData[(int)courseType].Plt != plt)
			{
				_handicapData[(int)courseType].Plt = plt;
				NotifyChanged();
			}
		}

		// Pld: seconds per nautical mile subtracted from the adjusted time.  Default is 0
		public double GetPld(EventData.CourseType courseType)
		{
			HandicapData handicapData = FindHandicapData(courseType);

			return (handicapData == null) ? 0 : handicapData.Pld;
		}
		public void SetPld(EventData.CourseType courseType, double pld)
		{
			if (_handicapData == null)
				_handicapData = new HandicapData[2];
			
			if (_handicapData[(int)courseType] == null)
				_handicapData[(int)courseType] = new HandicapData();

			if (_handicapData[(int)courseType].Pld != pld)
			{
				_handicapData[(int)courseType].Pld = pld;
				NotifyChanged();
			}
		}

		// 3-Factor "constant" for low wind.  Default is 1
		public double GetTccLow(EventData.CourseType courseType)
		{
			HandicapData handicapData = FindHandicapData(courseType);

			return (handicapData == null) ? 1 : handicapData.TccLow;
		}
		public void SetTccLow(EventData.CourseType courseType, double tccLow)
		{
			if (_handicapData == null)
				_handicapData = new HandicapData[2];
			
			if (_handicapData[(int)courseType] == null)
				_handicapData[(int)courseType] = new HandicapData();

			if (_handicapData[(int)courseType].TccLow != tccLow)
			{
				_handicapData[(int)courseType].TccLow = tccLow;
				NotifyChanged();
			}
		}

		// 3-Factor "constant" for medium wind.  Default is 1
		public double GetTccMed(EventData.CourseType courseType)
		{
			HandicapData handicapData = FindHandicapData(courseType);

			return (handicapData == null) ? 1 : handicapData.TccMed;
		}
		public void SetTccMed(EventData.CourseType courseType, double tccMed)
		{
			if (_handicapData == null)
				_handicapData = new HandicapData[2];
			
			if (_handicapData[(int)courseType] == null)
				_handicapData[(int)courseType] = new HandicapData();

			if (_handicapData[(int)courseType].TccMed != tccMed)
			{
				_handicapData[(int)courseType].TccMed = tccMed;
				NotifyChanged();
			}
		}

		// 3-Factor "constant" for high wind.  Default is 1
		public double GetTccHigh(EventData.CourseType courseType)
		{
			HandicapData handicapData = FindHandicapData(courseType);
			
			return (handicapData == null) ? 1 : handicapData.TccHigh;
		}
		public void SetTccHigh(EventData.CourseType courseType, double tccHigh)
		{
			if (_handicapData == null)
				_handicapData = new HandicapData[2];
			
			if (_handicapData[(int)courseType] == null)
				_handicapData[(int)courseType] = new HandicapData();

			if (_handicapData[(int)courseType].TccHigh != tccHigh)
			{
				_handicapData[(int)courseType].TccHigh = tccHigh;
				NotifyChanged();
			}
		}
		#endregion state
		#region appearance

		public Trackee.Craft CraftType
		{
			get { return _craft; }
			set
			{
				if (_craft != value)
				{
					_craft = value;
					_changed = true;
				}
			}
		}
		public static string FindCraftType(string craft)
		{
			string craftLC = craft.ToLower();
			// Matches case-insensitively by prefix, in enum order, so "s" gives "SmallMono"; a
			// null argument throws.
			foreach (string aCraft in _craftNames)
			{
				string aCraftLC = aCraft.ToLower();
				if (aCraftLC.StartsWith(craftLC))
					return aCraft;
			}
			return null;
		}
		
		/// <summary>
		/// Spectators and course marks are not competitors.
		/// </summary>
		public bool IsCompetitor { get { return _craft != Craft.Spectator && _craft != Craft.CourseMark; } }
		
		// As per ORC Certificate (S/P) - identifies yachts for export to ORC as part of results
		public string OrcReference 
		{ 
			get { return _orcRef; }
			set { _orcRef = value; }
		}

		#endregion appearance
		#region control

		public static bool HandicapUsesDistance(Settings.Handicap handicapMode)
		{
			// These are the two modes that use the sailed distance in CorrectedTime.
			return (handicapMode == Settings.Handicap.PERFORMANCE || handicapMode == Settings.Handicap.ADJUSTED);
		}

		// check for non-default values we need for this event
		public bool HasHandicaps(EventData eventData)
		{
			// Returns false for null event data, a non-competitor, missing data for the course
			// type or a mode not listed below. Otherwise it returns true when that mode's value
			// differs from its default.
			if (eventData == null || !IsCompetitor)
				return false;

			// There is no data
			HandicapData handicapData = FindHandicapData(eventData.HandicapCourseType);
			if (handicapData == null)
				return false;
			
			switch (eventData.HandicapMode)
			{
				case Settings.Handicap.TCF:
					return handicapData.Tcc != 1.0;
				case Settings.Handicap.PERFORMANCE:
					return handicapData.Tod != 0.0;
				case Settings.Handicap.ADJUSTED:
					return handicapData.Pld != 0.0;
				case Settings.Handicap.FACTOR3:
					return handicapData.TccLow != 1.0 || handicapData.TccMed != 1.0 || handicapData.TccHigh != 1.0;

				default:
					return false;
			}
		}

		// Corrected time for the event's handicap mode
		public TimeSpan CorrectedTime(EventData eventData, TimeSpan elapsed, double distMeter)
		{
			// Without event data, or with an unlisted mode, the elapsed time is returned
			// unrounded.
			if (eventData == null)
				return elapsed;

			double secs = elapsed.TotalSeconds;
			
			switch (eventData.HandicapMode)
			{
				case Settings.Handicap.TCF:
					// Example: 3600 s at a Tcc of 0.95 gives 3420 s.
					secs *= GetTcc(eventData.HandicapCourseType);
					break;
				case Settings.Handicap.PERFORMANCE:
					// corrected time = elapsed time – (time allowance sec/nm x distance nm)
					secs -= GetTod(eventData.HandicapCourseType) * TtMath.LengthNMFromMeter(distMeter);
				break;
				case Settings.Handicap.ADJUSTED:
					// corrected time = Plt * elapsed time - Pld * distance nm
					secs = GetPlt(eventData.HandicapCourseType) * secs - GetPld(eventData.HandicapCourseType) * TtMath.LengthNMFromMeter(distMeter);
					break;
				case Settings.Handicap.FACTOR3:
					// Coefficient chosen by wind strength; plain Tcc when no wind is known
					double windKnots = TtMath.SpeedKnots(eventData.Wind.SpeedKmh);
					// A converted speed of exactly -1 uses the plain Tcc. Up to 9 knots uses the
					// low value, above 9 and up to 14 the medium value, and above 14 the high
					// value. Example: 12 knots uses TccMed.
					if (windKnots == -1.0)
						secs *= GetTcc(eventData.HandicapCourseType);
					else if (windKnots <= 9.0)
						secs *= GetTccLow(eventData.HandicapCourseType);
					else if (windKnots <= 14.0)
						secs *= GetTccMed(eventData.HandicapCourseType);
					else
						secs *= GetTccHigh(eventData.HandicapCourseType);
					break;

				default:
					return elapsed;
			}
			
			// round to the nearest second
			secs = Math.Round(secs);
			return TimeSpan.FromSeconds(secs);
		}
		#endregion control
		#region local

		public void ApplyOrcRecord(TrackeeOrcRecord orcRcd)
		{
			// Both slots are replaced with values from the ORC record, and no change is flagged
			// and no event is raised.
			if (_handicapData == null)
				_handicapData = new HandicapData[2];

			HandicapData handicapData = new HandicapData();
				handicapData.Tcc = orcRcd.GetTcc(EventData.CourseType.Inshore);
				handicapData.Tod = orcRcd.GetTod(EventData.CourseType.Inshore);
				handicapData.Plt = orcRcd.GetPlt(EventData.CourseType.Inshore);
				handicapData.Pld = orcRcd.GetPld(EventData.CourseType.Inshore);
				handicapData.TccLow  = orcRcd.GetTccLow(EventData.CourseType.Inshore); 
				handicapData.TccMed  = orcRcd.GetTccMed(EventData.CourseType.Inshore);
				handicapData.TccHigh = orcRcd.GetTccHigh(EventData.CourseType.Inshore);
			_handicapData[(int) EventData.CourseType.Inshore] = handicapData;

			handicapData = new HandicapData();
				handicapData.Tcc = orcRcd.GetTcc(EventData.CourseType.Offshore);
				handicapData.Tod = orcRcd.GetTod(EventData.CourseType.Offshore);
				handicapData.Plt = orcRcd.GetPlt(EventData.CourseType.Offshore);
				handicapData.Pld = orcRcd.GetPld(EventData.CourseType.Offshore);
				handicapData.TccLow  = orcRcd.GetTccLow(EventData.CourseType.Offshore); 
				handicapData.TccMed  = orcRcd.GetTccMed(EventData.CourseType.Offshore);
				handicapData.TccHigh = orcRcd.GetTccHigh(EventData.CourseType.Offshore);
			_handicapData[(int) EventData.CourseType.Offshore] = handicapData;
		}

		#endregion local
		#region details

		void NotifyChanged()
		{
			// The flag is set even while notification is suppressed, so a later
			// SuppressNotification = false can raise the event.
			_changed = true;
			if (_suppressNotification == false && TrackeeChangedEvent != null)
				TrackeeChangedEvent(this);
		}
		#endregion details
		#region craft description

		/// <summary>
		/// _craftNames lists these names in the same order, for FindCraftType.
		/// </summary>
		public enum Craft
		{
			SmallMono,			// Laser
			LargeMono,			// 34ft Clipper
			SailBoard,
			Catamaran,
			MotorBoat,
			Vehicle,
			Bike,
			Marker,				// mobile placemarker to note a waypoint to share
			Spectator,
			CourseMark
		};
		#endregion craft description
		#region attributes

		static readonly string[] _colors =
			new [] { "Red", "Lime", "Blue", "Violet", "Yellow", "Purple", "Green", "Maroon", "LightCoral", "CornflowerBlue", "Chocolate", "Firebrick", "DeepPink", "Turquoise", "Tomato", "DarkKhaki", "Coral", "GreenYellow", "OrangeRed", "Sienna", "LightGreen", "Peru", "Tan", "Orange", "Olive", "Orchid", "SlateBlue" };
		/// <summary>
		/// A lowercase copy of _colors, used for the membership check when parsing.
		/// </summary>
		static readonly string[] _lcColors =
			new [] { "red", "lime", "blue", "violet", "yellow", "purple", "green", "maroon", "lightcoral", "cornflowerblue", "chocolate", "firebrick", "deeppink", "turquoise", "tomato", "darkkhaki", "coral", "greenyellow", "orangered", "sienna", "lightgreen", "peru", "tan", "orange", "olive", "orchid", "slateblue" };
		/// <summary>
		/// Indexed in parallel with _colors by ColorHex.
		/// </summary>
		static readonly string[] _colorHex =
			new [] { "#FF0000", "#00FF00", "#0000FF", "#EE82EE", "#FFFF00", "#800080", "#008000", "#800000", "#F08080", "#6495ED", "#D2691E", "#B22222", "#FF1493", "#40E0D0", "#FF6347", "#BDB76B", "#FF7F50", "#ADFF2F", "#FF4500", "#A0522D", "#90EE90", "#CD853F", "#D2B48C", "#FFA500", "#808000", "#DA70D6", "#6A5ACD" };

		static readonly string[] _craftNames = 
			new [] { "SmallMono", "LargeMono", "SailBoard", "Catamaran", "MotorBoat", "Vehicle", "Bike", "Marker", "Spectator", "CourseMark" };

		static readonly string _unknownTrackee = "unknown";

		/// <summary>
		/// Sits between the base fields and the extras in the serialised string.
		/// </summary>
		static readonly string _extrasSeparator = "-++-";

		string	_name;
		string	_details;
		string	_lineColor;
		double	_lengthMeter;
		double	_speedKmh;
		int		_startOffsetSeconds;
		bool	_suppressNotification;
		/// <summary>
		/// Set by NotifyChanged and by the CraftType setter; cleared by the constructors or through
		/// IsChanged.
		/// </summary>
		bool	_changed;

		Trackee.Craft _craft = Craft.SmallMono;
        /// <summary>
        /// Null until a handicap value is set or parsed; once created, it has two slots indexed by
        /// course type.
        /// </summary>
        HandicapData[] _handicapData = null;
		string	_fleet = "";
		string	_country = "";
		string	_orcRef = "";
		
		/// <summary>
		/// Built once from Countries.List() when the class is first used.
		/// </summary>
		public static string[] CountryNames = Countries.List().Select(c => c.Name).ToArray();
		#endregion attributes
	}
}
