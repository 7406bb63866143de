using System;
using System.Threading;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Security.Permissions;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace Renlevex.WebControls
{
	/// <summary>
	/// The DateTimePicker Class allows the population of a date and/or time. The content can be displayed as text, or as HTML SELECT elements, allowing the user to select a date / time. 
	/// </summary>
	[
	ParseChildren(true),
	DefaultProperty("DisplayFormat"),
	ToolboxData("<{0}:DateTimePicker runat=server />"),
	DefaultEvent("ValueChanged"),
	ValidationProperty("Value"),
	LicenseProvider(typeof(Renlevex.Licensing.Provider))
	]
	public class DateTimePicker : WebControl, IPostBackDataHandler
	{
		public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);
		public event ValueChangedEventHandler ValueChanged;

		private DateTime _PreviousValue;
		/// <summary>
		/// Tick count used throughout as the marker for no value; HasValue, HasNewValue and
		/// HasPreviousValue compare against it.
		/// </summary>
		internal static long _InvalidDateTicks = 13;
		private static char[] _TrimChars = new char[]{',', ' '};
		private static string _LicenceMessage = null;

		public enum InvalidMonthAndDayActionEnum : short
		{
			LeaveAsInvalid = 0,
			ChangeToLastDayOfMonth = 1,
			TreatAsDateSerial = 2
		};
		private InvalidMonthAndDayActionEnum _InvalidMonthAndDayAction;

		private int _YearUpperBound;
		private int _YearLowerBound;

		public enum GraduationOption : int
		{
			One = 1,
			Two = 2,
			Five = 5,
			Ten = 10,
			Fifteen = 15,
			Twenty = 20,
			Thirty = 30
		}
		private GraduationOption _MinuteSecondGraduation = GraduationOption.One;

		
		private short _ClientValidateScriptOn;
		private string _ClientValidateOnChangeScript;

		private CultureInfo _Culture;

		private int _iDisplayYear;
		private int _iDisplayMonth;
		private int _iDisplayDay;
		private int _iDisplayHour24;
		private int _iDisplayMinute;
		private int _iDisplaySecond;

		private FormattedElements _Elements;
		private Color _DropDownBackColour;
		private short _DropDownTabIndex;
		private string _TerminatingString = "";

		/// <summary>
		/// Suffixes appended to UniqueID for each select's id and posted key.
		/// </summary>
		private static string _YearPostFix 		= "Y";
		private static string _MonthPostFix 	= "M";
		private static string _DayPostFix 	= "D";
		private static string _HourPostFix 	= "H";
		private static string _MinutePostFix 	= "Mi";
		private static string _SecondPostFix = "S";
		private static string _AMPMPostFix = "A";

		private enum DateTimeElementDisplayFormat : int
		{
			OneDigitNumeral = 0,
			TwoDigitNumeral = 1,
			FourDigitNumeral = 2,
			ThreeLetterAbbreviation = 3,
			FullWord = 4
		};
		
		private enum DateTimeElementType : short
		{
			Year = 0,
			Month = 1,
			Day = 2,
			Hour12 = 3,
			Hour24 = 4,
			Minute = 5,
			Second = 6,
			AMPM = 7
		};

		private class FormattedElements : CollectionBase
		{
			public FormattedElements()
			{}

			/// <summary>
			/// Rejects a format that repeats an element or contains none. The array is indexed by
			/// the element type's value and has one slot per type. It then makes the hour type
			/// agree with AMPM: h without t becomes Hour24, because morning and afternoon could not
			/// be told apart; H with t becomes Hour12.
			/// </summary>
			public void Validate()
			{
				bool[] ElementExistence;
				ElementExistence = new bool[8] {false, false, false, false, false, false, false, false};

				foreach (FormattedElement Element in this)
				{
					if ( ElementExistence[(short)Element.Type] )
					{
						throw new Exception("Invalid DisplayFormat. " + Element.Type.ToString() + " occurs more than once.");
					}
					ElementExistence[(short)Element.Type] = true;
				}
				
				if ( Count == 0 )
					throw new Exception("Invalid DisplayFormat. None of y, M, d, H, h, m, s or a standard date format specifier is present in the DisplayFormat property." );

				// If Hour12 element exists without AMPM, change Hour12 element to Hour24.
				if ( ContainsElementType(DateTimeElementType.Hour12) && !ContainsElementType(DateTimeElementType.AMPM) )
				{
					foreach (FormattedElement Element in this)
					{
						if ( Element.Type == DateTimeElementType.Hour12 )
						{
							Element.Type = DateTimeElementType.Hour24;
							break;
						}
					}
				}

				// If Hour24 element exists with AMPM, change Hour24 element to Hour12.
				if ( ContainsElementType(DateTimeElementType.Hour24) && ContainsElementType(DateTimeElementType.AMPM) )
				{
					foreach (FormattedElement Element in this)
					{
						if ( Element.Type == DateTimeElementType.Hour24 )
						{
							Element.Type = DateTimeElementType.Hour12;
							break;
						}
					}
				}

			}

			public bool ContainsElementType( DateTimeElementType aiDateTimeElementType )
			{
				bool Result = false;
				foreach (FormattedElement Element in this)
				{
					if ( Element.Type == aiDateTimeElementType)
						Result = true;
				}
				return Result;
			}

			#region CollectionBase Implementation
			public FormattedElement Item(int IndexKey) {return (FormattedElement)List[IndexKey]; }
			public void Add(FormattedElement Element) {List.Add(Element);}
			/// <summary>
			/// This typed enumerator hides the base one, so foreach over the collection yields
			/// FormattedElement items.
			/// </summary>
			public FormattedElementEnumerator GetEnumerator() {return new FormattedElementEnumerator(this);}
			#endregion
		}

		#region CollectionBase Implementation

		private class FormattedElementEnumerator : System.Collections.IEnumerator
		{
			private int nIndex;
		
			private FormattedElements collection;

			/// <summary>
			/// Starts before the first item, so Current is only valid after MoveNext returns true.
			/// </summary>
			public FormattedElementEnumerator(FormattedElements coll)
			{
				collection = coll;
				nIndex = -1;
			}

			public bool MoveNext()
			{
				nIndex++;
				return (nIndex < collection.Count);
			}

			public object Current
			{
				get {return collection.Item(nIndex);}
			}

			public void Reset()
			{
				nIndex = -1;
			}
		}

		#endregion

		private class FormattedElement
		{
			private DateTimeElementType mType;
			private DateTimeElementDisplayFormat mFormat;
			public string PreceedingDelimiter;

			public DateTimeElementType Type
			{
				get{ return mType; }
				// Validate runs again so a format stays legal when Validate on the collection
				// switches the hour type.
				set
				{
					mType = value;
					Validate();
				}
			}

			public DateTimeElementDisplayFormat Format
			{
				get{ return mFormat; }
			}

			private FormattedElement() {;}

			/// <summary>
			/// Maps the run length to a format: 1, 2 and 3 give one digit, two digits and an
			/// abbreviation. 4 gives the full name for Month and four digits for the rest, and any
			/// other length gives the type default. Validate then narrows it, so "MMMMM" ends up as
			/// two-digit months.
			/// </summary>
			public FormattedElement(DateTimeElementType Element, int NumCharacters, string asPreceedingDelimiter )
			{
				if (asPreceedingDelimiter == null )
					PreceedingDelimiter = "";
				else
					PreceedingDelimiter = asPreceedingDelimiter;
				
				mType = Element;

				switch ( NumCharacters )
				{
					case 1 : mFormat = DateTimeElementDisplayFormat.OneDigitNumeral;break;
					case 2 : mFormat = DateTimeElementDisplayFormat.TwoDigitNumeral;break;
					case 3 : mFormat = DateTimeElementDisplayFormat.ThreeLetterAbbreviation;break;
					case 4 : 	switch ( mType )
								{
									case DateTimeElementType.Month  : 
										mFormat = DateTimeElementDisplayFormat.FullWord; 
										break;
									default : 			
										mFormat = DateTimeElementDisplayFormat.FourDigitNumeral;  
										break;
								}
								break;
					default : SetDefaultFormat();break;
				}
				Validate();
			}

			public FormattedElement(DateTimeElementType Element, DateTimeElementDisplayFormat DesiredFormat, string asPreceedingDelimiter)
			{
				if ( asPreceedingDelimiter == null )
					PreceedingDelimiter = "";
				else
					PreceedingDelimiter = asPreceedingDelimiter;

				mFormat = DesiredFormat;
				mType = Element;
				Validate();
			}

			private void SetDefaultFormat()
			{
				if ( mType == DateTimeElementType.Year )
					mFormat = DateTimeElementDisplayFormat.FourDigitNumeral;
				else
					mFormat = DateTimeElementDisplayFormat.TwoDigitNumeral;
			}
			

			/// <summary>
			/// Keeps each type to formats it can render. Month is never four digits. Year is only
			/// two or four digits, so "y" shows four. Day, hour, minute and second are only one or
			/// two digits. AMPM keeps whatever it was given.
			/// </summary>
			private void Validate()
			{
				switch ( mType )
				{
					case DateTimeElementType.Month :	if ( mFormat == DateTimeElementDisplayFormat.FourDigitNumeral )
															mFormat = DateTimeElementDisplayFormat.TwoDigitNumeral;
														return;
					case DateTimeElementType.Year :		switch ( mFormat )
														{
															case DateTimeElementDisplayFormat.FullWord :
																mFormat = DateTimeElementDisplayFormat.FourDigitNumeral;
																break;
															case DateTimeElementDisplayFormat.OneDigitNumeral :
																mFormat = DateTimeElementDisplayFormat.FourDigitNumeral;
																break;
															case DateTimeElementDisplayFormat.ThreeLetterAbbreviation :
																mFormat = DateTimeElementDisplayFormat.FourDigitNumeral;
																break;
														}
														return;
					case DateTimeElementType.Day :		switch ( mFormat )
														{
															case DateTimeElementDisplayFormat.ThreeLetterAbbreviation :
																mFormat = DateTimeElementDisplayFormat.OneDigitNumeral;
																break;
															case DateTimeElementDisplayFormat.FourDigitNumeral :
																mFormat = DateTimeElementDisplayFormat.OneDigitNumeral;
																break;
															case DateTimeElementDisplayFormat.FullWord :
																mFormat = DateTimeElementDisplayFormat.OneDigitNumeral;
																break;
														}
														return;
					case DateTimeElementType.Hour24 :	break;
					case DateTimeElementType.Hour12 :   break;
					case DateTimeElementType.Minute :	break;
					case DateTimeElementType.Second :	break;
					default:							return;
				}

				if ( (mFormat != DateTimeElementDisplayFormat.TwoDigitNumeral) && (mFormat != DateTimeElementDisplayFormat.OneDigitNumeral) )
					mFormat = DateTimeElementDisplayFormat.TwoDigitNumeral;
			}

			/// <summary>
			/// Placeholder text for the blank option, one dash per digit of the element's width.
			/// </summary>
			public string FormatString()
			{
				switch( mFormat )
				{
					case DateTimeElementDisplayFormat.OneDigitNumeral 		: return "-";
					case DateTimeElementDisplayFormat.TwoDigitNumeral 		: return "--";
					case DateTimeElementDisplayFormat.ThreeLetterAbbreviation 	: return "---";
					case DateTimeElementDisplayFormat.FourDigitNumeral 		: return "----";
					case DateTimeElementDisplayFormat.FullWord 				: return "----";
				}
				return "--";
			}
		}

		internal class DateTimeDisplayFormat
		{
			private string _Abbreviation;
			private string _Description;

			public DateTimeDisplayFormat(string asAbbreviation, string asDescription)
			{
				_Abbreviation = asAbbreviation;
				_Description = asDescription;
			}

			public string Abbreviation
			{
				get{return _Abbreviation;}
			}

			public string Description
			{
				get{return _Description;}
			}
		}

		public class ValueChangedEventArgs : System.EventArgs
		{
			private DateTime _NewValue;
			private DateTime _PreviousValue;

			private ValueChangedEventArgs(){;}

			internal ValueChangedEventArgs(DateTime aNewValue, DateTime aPreviousValue)
			{
				_NewValue = aNewValue;
				_PreviousValue = aPreviousValue;
			}

			public DateTime NewValue
			{
				get
				{
					// Check HasNewValue first; the no-value marker makes this throw.
					if ( HasNewValue )
						return _NewValue;
					else
						throw new Exception("The ValueChangedEventArgs NewValue Property is not currently set to a valid value. Please ensure HasNewValue returns TRUE before accessing this property.");
				}
			}

			public bool HasNewValue
			{
				get
				{
					if (_NewValue.Ticks == _InvalidDateTicks)
						return false;
					else
						return true;
				}
			}

			public bool HasPreviousValue
			{
				get
				{
					if (_PreviousValue.Ticks == _InvalidDateTicks)
						return false;
					else
						return true;
				}
			}

			public DateTime PreviousValue
			{
				get
				{
					if ( HasPreviousValue )
						return _PreviousValue;
					else
						throw new Exception("The ValueChangedEventArgs PreviousValue Property is not currently set to a valid value. Please ensure HasPreviousValue returns TRUE before accessing this property.");
				}
			}
		}

		/// <summary>
		/// Creates a new instances of the DateTimePicker class.
		/// </summary>
		public DateTimePicker()
		{
			SetNull();
			YearLowerBound = -10;
			IsEditable = true;
			
			AllowNullValue = false;
			AutoPostBack = false;
			InvalidMonthAndDayAction = InvalidMonthAndDayActionEnum.ChangeToLastDayOfMonth;
			YearUpperBound = 10;
			YearLowerBound = -10;
			DisplayFormat = "D";

			// The licence check runs at most once every 10 minutes across all instances, since the
			// timestamp and message are static. A null result or an evaluation licence leaves a
			// message that RenderContents shows.
			if ( (DateTime.Now - _LicenceLastChecked).TotalMinutes > 10 )
			{
				_LicenceLastChecked = DateTime.Now;
				License l = LicenseManager.Validate( typeof(DateTimePicker), this );
				if ( l != null )
				{
					Renlevex.Licensing.ComponentLicence licence = (Renlevex.Licensing.ComponentLicence)l;
					if ( licence.Context == Renlevex.Licensing.LicenceContext.Evaluation )
						_LicenceMessage = "<font color=red>Renlevex DateTimePicker Licensing Message : " + licence.HTMLSummary + "  <a href=\"http://www.vendor.example/\">INFO</a> | <a href=\"http://www.vendor.example/purchase/\">PURCHASE</a></font>";
					else
						_LicenceMessage = null;
					licence.Dispose();
				}
				else
				{
					_LicenceMessage = "<font color=red>Renlevex DateTimePicker Licensing Message :  EVALUATION use only. No valid licence found.  <a href=\"http://www.vendor.example/\">INFO</a> | <a href=\"http://www.vendor.example/purchase/\">PURCHASE</a></font>";
				}
			}
		}

		private bool IsDateTimeCharacter(char aChar)
		{
			switch (aChar)
			{
				// day of month, with one digit or two
				case 'd'		: return true;
				// hour of day, 12-hour format, one digit or two
				case 'h'		: return true;
				// hour of day, 24-hour format, one digit or two
				case 'H'		: return true;
				// minute, one digit or two
				case 'm'		: return true;
				// month, one digit or two
				case 'M'		: return true;
				// second, one digit or two
				case 's'		: return true;
				// one character indicating AM or PM
				case 't'		: return true;
				// year expressed with four digits, eg 2001
				case 'y'		: return true;
				default		: return false;
			}
		}

		private DateTimeElementType DateTimeCharacterType(char aChar)
		{
			switch (aChar)
			{
				case 'd'		: return DateTimeElementType.Day;
				case 'h'		: return DateTimeElementType.Hour12;
				case 'H'		: return DateTimeElementType.Hour24;
				case 'm'		: return DateTimeElementType.Minute;
				case 'M'		: return DateTimeElementType.Month;
				case 's'		: return DateTimeElementType.Second;
				case 't'		: return DateTimeElementType.AMPM;
				case 'y'		: return DateTimeElementType.Year;
				// Only reached for characters that IsDateTimeCharacter rejects; the parser checks
				// first.
				default		: throw new Exception("An unexpected error occurred. The character (" + aChar + ") is not a standard datetime format character.");
			}
		}

		/// <summary>
		/// A null or empty format uses the culture's long date pattern. One character is read as a
		/// standard specifier, and anything longer is parsed as a custom pattern.
		/// </summary>
		private void InitialiseFormat()
		{
			if ( DisplayFormat == null )
				InitialiseFormatFromString( Culture.DateTimeFormat.LongDatePattern );
			else
			{
				Int32 DisplayFormatLength = DisplayFormat.Length;
				if ( DisplayFormatLength == 0 )
					InitialiseFormatFromString( Culture.DateTimeFormat.LongDatePattern );
				else if ( DisplayFormatLength == 1 )
					InitialiseFormatFromString( GetFormatFromCharacterCode(DisplayFormat[0]) );
				else
					InitialiseFormatFromString( DisplayFormat );
			}
		}

		/// <summary>
		/// Removes the first "dddd", or failing that "ddd", then trims commas and spaces from both
		/// ends: "dddd, MMMM dd, yyyy" becomes "MMMM dd, yyyy". Without this the weekday name would
		/// parse as a second Day element, which Validate rejects as a duplicate.
		/// </summary>
		private string Strip_dddd(string a_DisplayFormatString)
		{
			Int32 i = a_DisplayFormatString.IndexOf("dddd");
			if (i == -1)
			{
				i = a_DisplayFormatString.IndexOf("ddd");
				if (i == -1)
					return a_DisplayFormatString;
				else
					return a_DisplayFormatString.Remove( i, 3 ).TrimEnd(_TrimChars).TrimStart(_TrimChars);
			}
			else
				return a_DisplayFormatString.Remove( i, 4 ).TrimEnd(_TrimChars).TrimStart(_TrimChars);
		}

		private string GetFormatFromCharacterCode(char a_DisplayFormatChar)
		{
			switch (a_DisplayFormatChar)
			{
				case 'd' : return Culture.DateTimeFormat.ShortDatePattern;
				case 'D' : return Strip_dddd(Culture.DateTimeFormat.LongDatePattern);
				case 't' : return Culture.DateTimeFormat.ShortTimePattern;
				case 'T' : return Culture.DateTimeFormat.LongTimePattern;
				case 'f' : return Strip_dddd(Culture.DateTimeFormat.LongDatePattern) + " " + Culture.DateTimeFormat.ShortTimePattern;
				case 'F' : return Strip_dddd(Culture.DateTimeFormat.LongDatePattern) + " " + Culture.DateTimeFormat.LongTimePattern;
				case 'g' : return Culture.DateTimeFormat.ShortDatePattern 	+ " " + Culture.DateTimeFormat.ShortTimePattern;
				case 'G' : return Culture.DateTimeFormat.ShortDatePattern 	+ " " + Culture.DateTimeFormat.LongTimePattern;
				case 'm' : return Culture.DateTimeFormat.MonthDayPattern;
				case 'M' : return Culture.DateTimeFormat.MonthDayPattern;
				case 'r' : return Strip_dddd(Culture.DateTimeFormat.RFC1123Pattern );
				case 'R' : return Strip_dddd(Culture.DateTimeFormat.RFC1123Pattern );
				case 's' : return Culture.DateTimeFormat.SortableDateTimePattern;
				case 'y' : return Culture.DateTimeFormat.YearMonthPattern;
				case 'Y' : return Culture.DateTimeFormat.YearMonthPattern;
				case 'u' : return Culture.DateTimeFormat.UniversalSortableDateTimePattern;
				case 'U' : return Strip_dddd(Culture.DateTimeFormat.LongDatePattern) + " " + Culture.DateTimeFormat.LongTimePattern;
				default	 : throw new FormatException("The specified DateTime DisplayFormat character, \"" + a_DisplayFormatChar + "\" is not recognised as standard." );
			}
		}

		private void InitialiseFormatFromString(string a_DisplayFormat)
		{
			bool ValidFormatString = true;
			if ( a_DisplayFormat == null )
				ValidFormatString = false;
			if (a_DisplayFormat.Length < 2)
				ValidFormatString = false;

			if ( !ValidFormatString )
			{
				string DisplayFormatDefault = Culture.DateTimeFormat.LongDatePattern;
				if (DisplayFormatDefault.Length < 2)
					throw new Exception("The LongDatePattern ('" + DisplayFormatDefault + "') for the DateTimeFormat of the " + Culture.EnglishName + " culture does not appear to be valid as it is less than two characters long.");
				InitialiseFormatFromString( DisplayFormatDefault );				
			}
			else
			{
				char[] str = a_DisplayFormat.ToCharArray();
				Int32 LastIndex = str.GetUpperBound(0);
				StringBuilder Delimiter = new StringBuilder("", 20);

				bool StillReadingDelimiter = true;
				bool WithinQuoteDelimiter = false;
				// Walks the pattern as a two-state machine. Literal text before each element is
				// gathered into Delimiter. '/' and ':' become the culture's separators, a
				// backslash takes the next character literally, and text inside single quotes is
				// copied verbatim.
				for (Int32 i = 0; i <= LastIndex; i++)
					if (StillReadingDelimiter) 
						if (WithinQuoteDelimiter)
							if (str[i] != '\'')
								Delimiter.Append(str[i]);
							else
								WithinQuoteDelimiter = false;
						else if (str[i] == '/')
							Delimiter.Append(Culture.DateTimeFormat.DateSeparator);
						else if (str[i] == ':') 
							Delimiter.Append(Culture.DateTimeFormat.TimeSeparator);
						else if (str[i] == '\\')
						{
							if (i < LastIndex)
							{
								i++;
								Delimiter.Append( str[i] );
							}
						}
						else if (str[i] == '\'') 
							WithinQuoteDelimiter = true;
						else if ( IsDateTimeCharacter(str[i]) )
						{
							StillReadingDelimiter = false;
							// Steps back so the loop's increment lands on this character again,
							// now in the element branch.
							i -= 1;
						}
						else
							Delimiter.Append(str[i]);
					else
					{
						char ElementChar = str[i];
						DateTimeElementType FormatType = DateTimeCharacterType(ElementChar);
						Int32 FormatCount = 1;

						// Counts the run of one repeated character: "MMMM" gives 4. The loop
						// leaves i on the first character after the run.
						while (true)
						{
							if (i < LastIndex)
								i++;
							else
								break;
							if (ElementChar == str[i])
								FormatCount ++;
							else
								break;
						}

						GetFormat().Add( new FormattedElement ( FormatType, FormatCount, Delimiter.ToString() ) );
						
						if (i < LastIndex)
						{
							Delimiter = new StringBuilder("", 25);
							// Steps back so the first character after the run is read again as
							// delimiter text.
							i--;
							StillReadingDelimiter = true;
						}
					}
				// Text after the last element is written once after all elements when rendering.
				if (StillReadingDelimiter)
					_TerminatingString = Delimiter.ToString();

				GetFormat().Validate();
			}
		}
	
		private FormattedElements GetFormat()
		{	
			// _Elements is assigned before InitialiseFormat runs. The parse reaches this method
			// again through GetFormat().Add, so it must find the collection already there rather
			// than start another parse.
			if ( _Elements == null )
			{
				_Elements = new FormattedElements();
				InitialiseFormat();
			}
			return _Elements;
		}

		/// <summary>
		/// Sets a boolean flag indicating whether the control should allow no Datetime to be selected.
		/// </summary>
		/// <remarks>
		/// If AllowNullValue is true, the control allows the user to not select a specific DateTime, by including blank (--) picker options. Default value : FALSE.
		/// </remarks>
		[DefaultValue(false)]
		[BindableAttribute(true)]
		[CategoryAttribute("Behavior")]
		[DescriptionAttribute("Sets a boolean flag indicating whether the control should allow no Datetime to be selected. \n\nIf AllowNullValue is true, the control allows the user to not select a specific DateTime, by including blank (--) picker options. Default value : FALSE.")]
		public bool AllowNullValue
		{
			get {return (bool)ViewState["ANV"];}
			set {ViewState["ANV"] = value;}
		}

		/// <summary>
		/// Gets or sets a boolean flag indicating whether the control should automatically post back if the date or time is changed.
		/// </summary>
		/// <remarks>
		/// Default value : FALSE
		/// </remarks>
		[DefaultValue(false)]
		[BindableAttribute(true)]
		[CategoryAttribute("Behavior")]
		[DescriptionAttribute("Gets or sets a boolean flag indicating whether the control should automatically post back if the date or time is changed.\n\nDefault value : FALSE")]
		public bool AutoPostBack
		{
			get {return (bool)ViewState["AP"];}
			set {ViewState["AP"] = value;}  
		}

		/// <summary>
		/// Sets a boolean value indicating whether the control's Value is editable by the user or not. 
		/// </summary>
		/// <remarks>
		/// If TRUE the control renders as HTML select lists. 
		/// If FALSE the control renders the DateTime value as text.
		/// </remarks>
		[CategoryAttribute("Behavior")]
		[DefaultValue(true)]
		[BindableAttribute(true)]
		[DescriptionAttribute("Sets a boolean value indicating whether the control's Value is editable by the user or not. \n\nIf TRUE the control renders as HTML select lists. \n\nIf FALSE the control renders the DateTime value as text.")]
		public Boolean IsEditable
		{
			get {return (Boolean)ViewState["IE"];}
			set {ViewState["IE"] = value;}  
		}

		/// <summary>
		/// Gets or sets a flag indicating what action the control should do (on server side postback) if an invalid month and day combination ( Eg 31 April ) is posted by a user. 
		/// </summary>
		/// <remarks>
		/// Invalid dates can be posted if the user's browser is not Internet Explorer 5 or up.
		/// </remarks>
		[CategoryAttribute("Behavior-Advanced")]
		[DefaultValue(InvalidMonthAndDayActionEnum.ChangeToLastDayOfMonth)]
		[BindableAttribute(false)]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("Gets or sets a flag indicating what action the control should do (on server side postback) if an invalid month and day combination ( Eg 31 April ) is posted by a user. Invalid dates can be posted if the user's browser is not Internet Explorer 5 or up.")]
		public DateTimePicker.InvalidMonthAndDayActionEnum InvalidMonthAndDayAction
		{
			get{ return _InvalidMonthAndDayAction;}
			set{ _InvalidMonthAndDayAction = value;}
		}

		/// <summary>
		/// Gets or Sets a reference to the Culture being used by the control. 
		/// </summary>
		/// <remarks>
		/// The Culture affects the display formats, month names, etc.
		/// </remarks>
		[CategoryAttribute("Behavior")]
		[BrowsableAttribute(true)]
		[DescriptionAttribute("Gets or Sets a reference to the Culture being used by the control. The Culture affects the display formats, month names, etc.")]
		public CultureInfo Culture
		{
			get
			{
				if ( _Culture == null )
					Culture = System.Threading.Thread.CurrentThread.CurrentCulture;
				return _Culture;
			}
			// A different culture discards the parsed elements, because separators and patterns
			// come from it. A neutral culture is swapped for a specific one built from its name,
			// and for the invariant culture if that fails. The first getter call goes through this
			// setter with the thread's current culture.
			set 
			{
				if ( _Culture != null )
				{
					if ( !_Culture.Equals(value) )
						_Elements = null;
				}
				_Culture = value;
				if ( _Culture.IsNeutralCulture )
				{
					try
					{
						_Culture = CultureInfo.CreateSpecificCulture( _Culture.Name );
					}
					catch
					{
						_Culture = CultureInfo.InvariantCulture;
					}
				}
			}
		}

		private DateTime _Value
		{
			get{return (DateTime)ViewState["DV"];}
			// Stores the value snapped down to the minute/second graduation so it always matches
			// an option in the stepped select. Seconds take priority: with Fifteen and a seconds
			// element, 10:07:44 becomes 10:07:30 (44 mod 15 = 14). Without seconds but with
			// minutes, it becomes 10:00:44 and the seconds are left as they are. The no-value
			// marker skips snapping and sets every display field to -1, which IsNull relies on.
			set
			{
				if ( value.Ticks == _InvalidDateTicks )
				{
					ViewState["DV"] = new DateTime(_InvalidDateTicks);
					_iDisplayYear = -1;
					_iDisplayMonth = -1;
					_iDisplayDay = -1;
					_iDisplayHour24 = -1;
					_iDisplayMinute = -1;
					_iDisplaySecond = -1;
				}
				else
				{
					DateTime step = value;
					int intervalStep = GetMinuteSecondStep ( DateTimeElementType.Second  );
					if ( intervalStep != 1 )
					{
						Int32 intervalRemainder;
						Math.DivRem( value.Second, intervalStep, out intervalRemainder );
						step = step.Subtract( new TimeSpan( 0, 0, intervalRemainder ) );
					}
					else
					{
						intervalStep = GetMinuteSecondStep ( DateTimeElementType.Minute   );
						if ( intervalStep != 1 )
						{
							Int32 intervalRemainder;
							Math.DivRem( value.Minute, intervalStep, out intervalRemainder );
							step = step.Subtract( new TimeSpan( 0, intervalRemainder, 0 ) );
						}
					}
					
					ViewState["DV"] = step;
					_iDisplayYear = step.Year;
					_iDisplayMonth = step.Month;
					_iDisplayDay = step.Day;
					_iDisplayHour24 = step.Hour;
					_iDisplayMinute = step.Minute;
					_iDisplaySecond = step.Second;
				}
			}
		}

		/// <summary>
		/// Gets or sets a System.DateTime representing the Date / Time value which is either rendered by the DateTimePicker ( when IsEditable is False ) or is currently selected in the controls rendered HTML SELECT lists ( when IsEditable is True ).
		/// </summary>
		/// <remarks>
		/// If HasValue returns true, the DateTimePicker has a valid DateTime value (and therefore the Value property is readable without error). If HasValue returns false, accessing the Value Property will raise an exception. 
		/// This is because the control allows the render of HTML selects in and initially is ambiguous about whether a user has selected a value or not. 
		/// If the Value Property is not set, or is set to a null value or invalid DateTime, HasValue will return false and the relevant HTML SELECT's will render accordingly.
		/// </remarks>
		[BrowsableAttribute(false)]
		[BindableAttribute(true)]
		public DateTime Value
		{
			get
			{
				DateTime e = _Value;
				if ( e.Ticks == _InvalidDateTicks )
					throw new Exception("The DateTimePicker Value Property is not currently set to a valid value. Please ensure HasValue returns TRUE before accessing this property.");
				else
					return e;
			}
			set{_Value = value;}
		}

		/// <summary>
		/// Returns a boolean indicating whether the control currently has a valid DateTime assigned (either by user input or by code). If HasValue returns true, the DateTimePicker has a valid DateTime value (and therefore the Value property is readable without error). If HasValue returns false, accessing the Value Property will raise an exception. 
		/// </summary>
		/// <remarks>
		/// This is because the control allows the render of HTML selects in and initially is ambiguous about whether a user has selected a value or not. 
		/// If the Value Property is not set, or is set to a null value or invalid DateTime, HasValue will return false and the relevant HTML SELECT's will render accordingly.
		/// </remarks>
		[BrowsableAttribute(false)]
		public bool HasValue
		{
			// A value counts as missing only when its ticks equal the no-value marker.
			get	{ return (_Value.Ticks != _InvalidDateTicks);}
		}

		/// <summary>
		/// Returns a boolean indicating whether the user has chosen 'Null' (not present, or '--' value) for the Month, Day and Time portions of the control. If IsNull returns true, and AllowNullValue is true, the HasValue property will also return true. If the IsNull returns true and Value is assigned a non null DateTime, IsNull will return false and HasValue will return true.
		/// </summary>
		/// <remarks>
		/// Only applies to situations where AllowNullValue is set to TRUE.
		/// </remarks>
		[BrowsableAttribute(false)]
		public bool IsNull
		{
			// True only when nulls are allowed and all six display fields are -1, as SetNull and a
			// no-value assignment leave them.
			get
			{
				if ( AllowNullValue )
				{
					if (_iDisplayYear == -1)
						if (_iDisplayMonth == -1)
							if (_iDisplayDay == -1)
								if (_iDisplayHour24 == -1)
									if (_iDisplayMinute == -1)
										if (_iDisplaySecond == -1)
											return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Sets the value for the DateTimePicker to no date or time, as according to the display format.
		/// </summary>
		[BrowsableAttribute(false)]
		public void SetNull()
		{
			Value = new DateTime(_InvalidDateTicks);
		}

		/// <summary>
		/// Tri-state cache: 0 means not yet decided, -1 means no and 1 means yes. It is decided
		/// once per instance. The script reads the day, month and year selects by id, so all three
		/// must be in the format. The control must also be editable, outside design mode and on a
		/// browser that passes the check. Any exception leaves the answer as no.
		/// </summary>
		private Boolean IsClientValidateScriptNeeded()
		{
			if ( _ClientValidateScriptOn == 0 )
			{
				_ClientValidateScriptOn = -1;
				if (IsEditable)
				{
					bool IsDesignMode = false;
					if (Site != null)
					{
						if ( Site.DesignMode )
							IsDesignMode = true;
					}

					if ( !IsDesignMode )
					{
						try
						{
							if ( (Page.Request != null) && (Page.Request.Browser.Browser == "IE") && ( Page.Request.Browser.MajorVersion >= 5 ) )
								if ( GetFormat().ContainsElementType(DateTimePicker.DateTimeElementType.Day) )
									if ( GetFormat().ContainsElementType(DateTimePicker.DateTimeElementType.Month) )
										if ( GetFormat().ContainsElementType(DateTimePicker.DateTimeElementType.Year) )
											_ClientValidateScriptOn = 1;

						}
						catch {/*Ignore all errors*/}
					}
				}
			}
			return (_ClientValidateScriptOn == 1);
		}

		/// <summary>
		/// Sets a System.Int32 value used by the DateTimePicker to determine the greatest year number to render in the year select list. 
		/// </summary>
		/// <remarks>
		/// Eg. If YearUpperBound is 50, and the current system year is 2002, then the greatest year the user will be able to select will be 2052 ( 2002 + 50 ). 
		/// Only applicable if a year element is part of the DisplayFormat. Note that YearUpperBound must be greater than YearLowerBound. 
		/// The default value is 10.
		/// </remarks>
		[CategoryAttribute("Behavior")]
		[DefaultValue(10)]
		[BindableAttribute(true)]
		[DescriptionAttribute("Sets a System.Int32 value used by the DateTimePicker to determine the greatest year number to render in the year select list. \n\nEg. If YearUpperBound is 50, and the current system year is 2002, then the greatest year the user will be able to select will be 2052 ( 2002 + 50 ). \n\nOnly applicable if a year element is part of the DisplayFormat. Note that YearUpperBound must be greater than YearLowerBound. \n\nThe default value is 10.")]
		public Int32 YearUpperBound
		{
			get{ return _YearUpperBound;}
			set{ _YearUpperBound = value;}
		}

		/// <summary>
		/// Sets a System.Int32 value used by the DateTimePicker to determine the lowest year number to render in the year select list. 
		/// </summary>
		/// <remarks>
		/// Eg. If YearLowerBound is -100, and the current system year is 2002, then the lowest year the user will be able to select will be 1902 ( 2002 - 100 ). 
		/// Only applicable if a year element is part of the DisplayFormat. Note that YearUpperBound must be greater than YearLowerBound. 
		/// The default value is -10.
		/// </remarks>
		[CategoryAttribute("Behavior")]
		[DefaultValue(-10)]
		[BindableAttribute(true)]
		[DescriptionAttribute("Sets a System.Int32 value used by the DateTimePicker to determine the lowest year number to render in the year select list. \n\nEg. If YearLowerBound is -100, and the current system year is 2002, then the lowest year the user will be able to select will be 1902 ( 2002 - 100 ). \n\nOnly applicable if a year element is part of the DisplayFormat. Note that YearUpperBound must be greater than YearLowerBound. \n\nThe default value is -10.")]
		public Int32 YearLowerBound
		{
			get{ return _YearLowerBound;}
			set{ _YearLowerBound = value;}
		}

		/// <summary>
		/// Gets or sets a System.Int32 value used by the DateTimePicker to graduate the seconds drop down list (or minutes drop down list if seconds are not being used). E.g. Setting this property to 15 will cause only 00, 15, 30 and 45 minutes/seconds to display.
		/// </summary>
		[BindableAttribute(true)]
		[CategoryAttribute("Behavior")]
		[DefaultValue(GraduationOption.One)]
		[BrowsableAttribute(true)]
		[DescriptionAttribute("Gets or sets a System.Int32 value used by the DateTimePicker to graduate the seconds drop down list (or minutes drop down list if seconds are not being used). E.g. Setting this property to 15 will cause only 00, 15, 30 and 45 minutes/seconds to display.")]
		public GraduationOption MinuteSecondGraduation 
		{
			get{ return _MinuteSecondGraduation; }
			// Any value outside the named options, for example a cast integer, falls back to One.
			set
			{
				switch ( value )
				{
					case GraduationOption.One:
					case GraduationOption.Two:
					case GraduationOption.Five:
					case GraduationOption.Ten:
					case GraduationOption.Fifteen:
					case GraduationOption.Twenty:
					case GraduationOption.Thirty:
						_MinuteSecondGraduation = value;
						break;
					default :
						_MinuteSecondGraduation = GraduationOption.One; break;
				}
			}
		}

		/// <summary>
		/// Sets a string value representing the display format of the DateTimePicker control.
		/// </summary>
		/// <remarks>
		/// Example standard ( 1 character ) formats include : "d" - Short date, "D" - Long date, "t" - Short time, "T" - Long time.
		/// Custom formats can be used as well, for example, "yyyy/MMM/dd", "HH:mm:ss", "hh:mm tt". 
		/// </remarks>
		[CategoryAttribute("Behavior")]
		[EditorAttribute(typeof(DisplayFormatDesignTimeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("D")]
		[BindableAttribute(true)]
		[DescriptionAttribute("Sets a string value representing the display format of the DateTimePicker control.\n\nExample standard ( 1 character ) formats include : \"d\" - Short date, \"D\" - Long date, \"t\" - Short time, \"T\" - Long time.\n\nCustom formats can be used as well, for example, \"yyyy/MMM/dd\", \"HH:mm:ss\", \"hh:mm tt\". ")]
		public String DisplayFormat
		{
			get{ return (string)ViewState["D"];}
			set
			{
				// A changed format discards the parsed elements so the next GetFormat parses the
				// new one.
				if ( ((string)ViewState["D"]) != value )
					_Elements = null;
				ViewState["D"] = value;
			}
		}

		/// <summary>
		/// Gets and sets the tab index of the control. Note that this results in a left-to-right tabbing behaviour within the DateTimePicker control regardless of the DisplayFormat used
		/// </summary>
		[CategoryAttribute("Behavior")]
		[BrowsableAttribute(true)]
		[DescriptionAttribute("Overridden from WebControl. Gets and sets the tab index of the control. Note that this results in a left-to-right tabbing behaviour within the DateTimePicker control regardless of the DisplayFormat used")]
		public override short TabIndex
		{
			get {return _DropDownTabIndex;}
			set{_DropDownTabIndex = value;}
		}

		/// <summary>
		/// Sets the background colour of the control. 
		/// </summary>
		/// <remarks>
		/// Note that this only applies to the background colour of the drop down lists, not the entire control area.
		/// </remarks>
		[CategoryAttribute("Appearance")]
		[BrowsableAttribute(true)]
		[DescriptionAttribute("Overridden from WebControl. Sets the background colour of the control. \n\nNote that this only applies to the background colour of the drop down lists, not the entire control area.")]
		public override System.Drawing.Color BackColor
		{
			get {return base.BackColor;}
			set {base.BackColor = value;}
		}

		/// <summary>
		/// This property is ignored as no browsers support border formatting of SELECT HTML Elements.
		/// </summary>
		[BrowsableAttribute(false)]
		[DescriptionAttribute("Overridden from WebControl. This property is ignored as no browsers support border formatting of SELECT HTML Elements.")]
		public override Color BorderColor
		{
			get{return Color.Empty;}
			set{}
		}

		/// <summary>
		/// This property is ignored as no browsers support border formatting of SELECT HTML Elements.
		/// </summary>
		[BrowsableAttribute(false)]
		[DescriptionAttribute("Overridden from WebControl. This property is ignored as no browsers support border formatting of SELECT HTML Elements.")]
		public override BorderStyle BorderStyle
		{
			get{return BorderStyle.NotSet;}
			set{}
		}

		/// <summary>
		/// This property is ignored as no browsers support border formatting of SELECT HTML Elements.
		/// </summary>
		[BrowsableAttribute(false)]
		[DescriptionAttribute("Overridden from WebControl. This property is ignored as no browsers support border formatting of SELECT HTML Elements.")]
		public override Unit BorderWidth
		{
			get{return 0;}
			set{}
		}

		/// <summary>
		/// The ids are built from the same UniqueID and suffixes as the selects. n is 1 when a
		/// blank option exists, because it shifts every day index by one.
		/// </summary>
		private String ClientValidateOnChangeScript()
		{
			if ( _ClientValidateOnChangeScript == null )
			{
				String s = "0";
				if (AllowNullValue) s = "1";

				_ClientValidateOnChangeScript = "Dune5DateOnChange('"
					+ this.UniqueID + _DayPostFix 
					+ "', '" + this.UniqueID + _MonthPostFix 
					+ "', '" + this.UniqueID + _YearPostFix  
					+ "', "
					+ s 
					+ ")";
			}
			return _ClientValidateOnChangeScript;
		}

		private static DateTime _LicenceLastChecked;

		/// <summary>
		/// Loads the page's view state prior to render.
		/// </summary>
		/// <remarks>
		/// This method is called internally by ASP.NET and should not be called externally.
		/// </remarks>
		protected override void LoadViewState(object savedState)
		{
			base.LoadViewState(savedState);
			object t = ViewState["DV"];
			if (t != null ) 
			{
				Value = (DateTime) t;
			}
		}

		/// <summary>
		/// Loads post data from HTTP POST into local scope variables and assigns the Value property respectively. 
		/// </summary>
		/// <remarks>
		/// This method is called internally by ASP.NET and should not be called externally.
		/// </remarks>
		public virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			DateTime newValue;

			string yearPT, monthPT, dayPT, hourPT, minutePT, secondPT, ampmPT;

			bool isPM = false;
			bool blankValueFound = false;
			bool filledValueFound = false;

			yearPT =   postCollection[ postDataKey + _YearPostFix ];
			monthPT =  postCollection[ postDataKey + _MonthPostFix ];
			dayPT	=  postCollection[ postDataKey + _DayPostFix ];
			hourPT	=  postCollection[ postDataKey + _HourPostFix ];
			minutePT =  postCollection[ postDataKey + _MinutePostFix ];
			secondPT =  postCollection[ postDataKey + _SecondPostFix ];
			ampmPT	=  postCollection[ postDataKey + _AMPMPostFix ];

			if ( (ampmPT != null ) && ( ampmPT == "PM" ) )
				isPM = true;

			if ( yearPT != null )
			{
				if ( yearPT == "" )
				{
					blankValueFound = true;
					this._iDisplayYear = -1;
				}
				else
				{
					filledValueFound = true;
					_iDisplayYear = Convert.ToInt32(yearPT);
				}
			}
			else 
				this._iDisplayYear = -1;

			if ( monthPT != null )
			{
				if ( monthPT == "" ) 
				{
					blankValueFound = true;
					_iDisplayMonth = -1;
				}
				else
				{
					filledValueFound = true;
					_iDisplayMonth = Convert.ToInt32(monthPT);
				}
			}
			else 
				_iDisplayMonth = -1;

			if ( dayPT != null )
			{
				if ( dayPT == "" )
				{
					blankValueFound = true;
					_iDisplayDay = -1;
				}
				else
				{
					filledValueFound = true;
					_iDisplayDay = Convert.ToInt32(dayPT);
				}
			}
			else 
				_iDisplayDay = -1;

			if ( hourPT != null )
			{
				if ( hourPT == "" )
				{
					blankValueFound = true;
					_iDisplayHour24 = -1;
				}
				else
				{
					filledValueFound = true;
					_iDisplayHour24 = Convert.ToInt32(hourPT);
					// The 12-hour select offers 0..11, with 0 labelled "12". So 12 AM posts 0 and
					// stays 0, and 12 PM posts 0 with PM and becomes 12; 11 PM becomes 23.
					if ( isPM && ( _iDisplayHour24 < 12 ) )
						_iDisplayHour24 += 12;
				}
			}
			else 
				_iDisplayHour24 = -1;

			if ( minutePT != null )
			{
				if ( minutePT == "" )
				{
					blankValueFound = true;
					_iDisplayMinute = -1;
				}
				else
				{
					filledValueFound = true;
					_iDisplayMinute = Convert.ToInt32(minutePT);
				}
			}
			else 
				_iDisplayMinute = -1;

			if ( secondPT != null )
			{
				if ( secondPT == "" )
				{
					blankValueFound = true;
					_iDisplaySecond = -1;
				}
				else
				{
					filledValueFound = true;
					_iDisplaySecond = Convert.ToInt32(secondPT);
				}
			}
			else 
				_iDisplaySecond = -1;

			// Any blank select, or no select posted at all, gives no value. Parts that are missing
			// from the format default to 2000, January, day 1 and 00:00:00, so a time-only format
			// still builds a full DateTime.
			if (blankValueFound || !filledValueFound)
				newValue = new DateTime(_InvalidDateTicks);
			else
			{
				int DTYear;
				int DTMonth;
				int DTDay;
				int DTHour;
				int DTMin;
				int DTSec;

				if (_iDisplayYear < 0 )
					DTYear = 2000;
				else
					DTYear = _iDisplayYear;

				if (_iDisplayMonth < 0 )
					DTMonth = 1;
				else
					DTMonth = _iDisplayMonth;

				if (_iDisplayDay < 0 )
					DTDay = 1;
				else
					DTDay = _iDisplayDay;

				if (_iDisplayHour24 < 0 )
					DTHour = 0;
				else
					DTHour = _iDisplayHour24;

				if (_iDisplayMinute < 0 )
					DTMin = 0;
				else
					DTMin = _iDisplayMinute;

				if (_iDisplaySecond < 0 )
					DTSec = 0;
				else
					DTSec = _iDisplaySecond;

				try
				{
					newValue = new DateTime(DTYear, DTMonth, DTDay, DTHour, DTMin, DTSec, 0);
				}
				catch
				{
					if ( (InvalidMonthAndDayAction != InvalidMonthAndDayActionEnum.LeaveAsInvalid) && (DTMonth > 0) && (DTDay > 28) )
					{
						if ( InvalidMonthAndDayAction == InvalidMonthAndDayActionEnum.TreatAsDateSerial )
						{
							newValue = new DateTime(0);
							newValue = newValue.AddYears(DTYear - 1);
							newValue = newValue.AddMonths(DTMonth - 1);
							newValue = newValue.AddDays(DTDay - 1);
							newValue = newValue.AddHours(DTHour);
							newValue = newValue.AddMinutes(DTMin);
							newValue = newValue.AddSeconds(DTSec);
						}
						else if ( InvalidMonthAndDayAction == InvalidMonthAndDayActionEnum.ChangeToLastDayOfMonth )
							newValue = new DateTime(DTYear, DTMonth, DateTime.DaysInMonth( DTYear, DTMonth ), DTHour, DTMin, DTSec);						
						else
							newValue = new DateTime(_InvalidDateTicks);
					}
					else
						newValue = new DateTime(_InvalidDateTicks);
				}
			}

			// Only parts shown by the format are compared, so a difference in a hidden part is not
			// a change. The old value is captured before Value is assigned, because
			// RaisePostDataChangedEvent reports both. Returning true is what makes ASP.NET call
			// RaisePostDataChangedEvent.
			if (!IsValueEqualForCurrentFormat( newValue ))
			{
				_PreviousValue = _Value;
				Value = newValue;
				return true;
			}
			else
				return false;
		}
			
		/// <summary>
		/// AMPM has no case because the hour comparison already covers it.
		/// </summary>
		private bool IsValueEqualForCurrentFormat( DateTime otherValue )
		{
			DateTime thisValue = _Value;
			foreach (FormattedElement Element in GetFormat())
			{
				switch ( Element.Type )
				{
					case DateTimeElementType.Year		: if ( thisValue.Year != otherValue.Year ) return false;break;
					case DateTimeElementType.Month		: if ( thisValue.Month != otherValue.Month ) return false;break;
					case DateTimeElementType.Day		: if ( thisValue.Day != otherValue.Day ) return false;break;
					case DateTimeElementType.Hour24		: if ( thisValue.Hour != otherValue.Hour ) return false;break;
					case DateTimeElementType.Hour12		: if ( thisValue.Hour != otherValue.Hour ) return false;break;
					case DateTimeElementType.Minute		: if ( thisValue.Minute != otherValue.Minute ) return false;break;
					case DateTimeElementType.Second		: if ( thisValue.Second != otherValue.Second ) return false;break;
				}
			}
			return true;
		}

		/// <summary>
		/// Called by ASP.NET when the value of the control is changed on the server. 
		/// </summary>
		/// <remarks>
		/// This method is called internally by ASP.NET and should not be called externally.
		/// </remarks>
		public virtual void RaisePostDataChangedEvent() 
		{
			// _PreviousValue was set in LoadPostData just before the change was applied.
			OnValueChanged(new ValueChangedEventArgs(_Value, _PreviousValue ));
		}

		/// <summary>
		/// Fires the ValueChanged event. Override this method in an inherited class to interrupt or handle the control specific processing of this event.
		/// </summary>
		protected virtual void OnValueChanged(ValueChangedEventArgs e)
		{
			if (ValueChanged != null)
				ValueChanged(this, e);
		}

		/// <summary>
		/// Renders the starting span tag of the control.
		/// </summary>
		/// <remarks>
		/// This method is called internally by ASP.NET and should not be called externally.
		/// </remarks>
		public override void RenderBeginTag(HtmlTextWriter output) 
		{

			if ( ControlStyleCreated)
			{
				_DropDownBackColour = ControlStyle.BackColor;
				ControlStyle.BackColor = Color.Empty;
			}

			output.WriteLine();
			output.WriteLine("<!-- Renlevex www.vendor.example -->");
			base.RenderBeginTag(output); 
		}

		/// <summary>
		/// Renders the end span tag of the control.
		/// </summary>
		/// <remarks>
		/// This method is called internally by ASP.NET and should not be called externally.
		/// </remarks>
		public override void RenderEndTag(HtmlTextWriter output) 
		{
			base.RenderEndTag(output);
			output.WriteLine();
			// Restores the colour taken off in RenderBeginTag so the control's style is left as it
			// was.
			if ( ControlStyleCreated)
				ControlStyle.BackColor = _DropDownBackColour;
		}
		
		/// <summary>
		/// Retrieves the HTML snippet for the client scripts (for date validation) required by the control, then passes it up to base.OnPreRender().
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			String js = "\r\n<script language=\"javascript\">\r\n<!--\r\n"
			+ "// Renlevex DateTime Picker Validation Script - http://www.vendor.example/\r\n"
			+ "function Dune5DateOnChange(d,m,y,n)\r\n"
			+ "{\r\n"
			+ "\tdyel = document.getElementById(d);\r\n"
			+ "\tmnel = document.getElementById(m);\r\n"
			+ "\tyrel = document.getElementById(y);\r\n"
			+ "\tmaximum = monthDays(dyel[dyel.selectedIndex].value, mnel[mnel.selectedIndex].value, yrel[yrel.selectedIndex].value);\r\n"
			+ "\tif (maximum <  dyel[dyel.selectedIndex].value)\r\n"
			+ "\t{\r\n"
			+ "\t\tdyel[maximum-(1-n)].selected = true;\r\n"
			+ "\t}\r\n"
			+ "}\r\n"
			+ "function monthDays(d,m,y)\r\n"
			+ "{\r\n"
			+ "\tif (m == 2)\r\n"
			+ "\t\treturn (((y % 4 == 0) && (y % 100 != 0)) || (y % 400 == 0)) ? 29 : 28;\r\n"
			+ "\telse\r\n"
			+ "\t\treturn (m == 4 || m == 6 || m == 9 || m == 11) ? 30 : 31;\r\n"
			+ "}\r\n"
			+ "// -->\r\n</script>\r\n";
			
			// Registered under one key, so a page with several pickers emits the script once.
			if (IsClientValidateScriptNeeded()) 
			{
				if(!Page.IsClientScriptBlockRegistered("Dune5DateOnChange"))
					Page.RegisterClientScriptBlock("Dune5DateOnChange", js);
			}
			
			base.OnPreRender(e);
		}

		/// <summary>
		/// Renders the HTML of the Date and Time Controls
		/// </summary>
		/// <remarks>
		/// This method is called internally by ASP.NET and should not be called externally.
		/// </remarks>
		protected override void RenderContents(HtmlTextWriter output)
		{
			// If the control is not inside the form tags of the page, throw an exception.
			Page.VerifyRenderingInServerForm(this);
			
			// Check for valid YearUpper and Lower bounds.
			if ( _YearLowerBound > _YearUpperBound )
				throw new Exception("YearLowerBound must be an integer less than YearUpperBound.");

			int currentYear = DateTime.Now.Year;

			int nDisplayYear;
			// Widens the year bounds so the current value's year is always listed. With 2002 as
			// the current year, a 1980 value and a bound of -10, the lower bound becomes -22. This
			// writes through the property and so persists on the instance.
			if (HasValue)
			{
				nDisplayYear = Value.Year;
				if (nDisplayYear < (currentYear +  _YearLowerBound) )
					YearLowerBound = nDisplayYear - currentYear;
				if (nDisplayYear > (currentYear +  _YearUpperBound))
					YearUpperBound = nDisplayYear - currentYear;
			}

			int i;
			int FirstYearInSelectList = _YearLowerBound + currentYear;

			// Clamps the list to the years DateTime can hold.
			if (FirstYearInSelectList < DateTime.MinValue.Year)
				_YearLowerBound = DateTime.MinValue.Year - currentYear;
			
			int LastYearInSelectList = _YearUpperBound + currentYear;

			if (LastYearInSelectList > DateTime.MaxValue.Year)
				_YearUpperBound = DateTime.MaxValue.Year - currentYear;
			

			// Without a value there is nothing to show as text. The text branches below therefore
			// only run with valid display fields.
			if ( (!IsEditable) && (!HasValue) )
			{
				output.WriteLine("<!-- DateTimePicker Note : IsEditable is false and HasValue is false. Nothing to render...  -->");
			}
			else
			{
			
				DropDownList ddlSelect;
				
				if (IsEditable)
				{
					// Render a Hidden Field so the rendered HTML SELECT elements can be accessed by the control when viewstate is changed.
					output.Write("<input type=\"hidden\" name=\"");
					output.Write(this.UniqueID);
					output.Write("\" id=\"");
					output.Write(this.UniqueID);
					output.WriteLine("\" value=\"\">");


					// Hidden field rendered. Next, create an instance of an empty dropdown list to use to write the HTML SELECT's in the code below.
				
					ddlSelect = new DropDownList();

					if ( ControlStyleCreated)
					{
						ddlSelect.ApplyStyle(ControlStyle);
						ddlSelect.ControlStyle.Width = Unit.Empty;
						ddlSelect.ControlStyle.Height = Unit.Empty;
						ddlSelect.ControlStyle.BackColor = _DropDownBackColour;
					}

					ddlSelect.Enabled = Enabled;
					ddlSelect.TabIndex = _DropDownTabIndex;
				}
				else
				{
					ddlSelect = null;
				}

				foreach (FormattedElement Element in GetFormat())
				{
					output.Write(Element.PreceedingDelimiter);

					switch(Element.Type)
					{
						// Year
						case DateTimeElementType.Year: 	

							if (IsEditable)
							{
								{
									ResetDropDown(ref ddlSelect);
									
									// The id is UniqueID plus the element suffix. LoadPostData
									// reads the same keys and the client script uses the day,
									// month and year ids, so all three must stay in step.
									ddlSelect.ID = this.UniqueID + _YearPostFix;

									if (AutoPostBack == true)
										ddlSelect.Attributes.Add("onchange", this.Page.GetPostBackEventReference(this));
									else if (IsClientValidateScriptNeeded())
									{
										ddlSelect.Attributes.Add("onchange",
											ClientValidateOnChangeScript() );
									}

									// j is the option index and counts the blank option when
									// present. A display year of -1 matches no option, so the
									// blank or first option stays selected.
									int j = 0;
									if (AllowNullValue)
									{
										ddlSelect.Items.Add( new ListItem(Element.FormatString(), "") );
										j++;
									}


									for (i = currentYear + _YearLowerBound; i <= currentYear + _YearUpperBound; i++)
									{
										String s = i.ToString();
										// The text may be two digits but the value is always the
										// full year, so posting never loses the century.
										if (Element.Format == DateTimeElementDisplayFormat.TwoDigitNumeral)
											ddlSelect.Items.Add( new ListItem( s.Substring( s.Length-2) , s) );
										else 
											ddlSelect.Items.Add( new ListItem( i.ToString("0000"), s) );
									
										if (_iDisplayYear == i)
											ddlSelect.SelectedIndex = j;
										j++;
									}
									ddlSelect.RenderControl(output);
								}
							}

							else
							{
								if (Element.Format == DateTimeElementDisplayFormat.TwoDigitNumeral)
								{
									String year = _iDisplayYear.ToString();
									output.Write( year.Substring( year.Length-2) );
								}
								else
									output.Write( this._iDisplayYear.ToString("0000") );

							}

							break;
						// Month of year
						case DateTimeElementType.Month: 	
							string[] monthNameArray;

							switch(Element.Format)
							{
								case DateTimeElementDisplayFormat.FullWord				: monthNameArray = Culture.DateTimeFormat.MonthNames; break;
								case DateTimeElementDisplayFormat.ThreeLetterAbbreviation 	: monthNameArray = Culture.DateTimeFormat.AbbreviatedMonthNames; break;
								case DateTimeElementDisplayFormat.TwoDigitNumeral 		:	monthNameArray = new string[]{"01", "02", "03", "04", "05", "06", "07", "08", "09", "10", "11", "12" }; break;
								case DateTimeElementDisplayFormat.OneDigitNumeral 		: 	monthNameArray = new string[]{"1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12" }; break;
								default 												: monthNameArray = Culture.DateTimeFormat.MonthNames; break;
							}

							if (IsEditable)
							{
								ResetDropDown(ref ddlSelect);

								ddlSelect.ID = this.UniqueID + _MonthPostFix;

								if (AutoPostBack == true)
									ddlSelect.Attributes.Add("onchange", this.Page.GetPostBackEventReference(this));
								else if (IsClientValidateScriptNeeded())
								{
									ddlSelect.Attributes.Add("onchange",
										ClientValidateOnChangeScript() );
								}

								i = 0;
								if (AllowNullValue)
								{
									ddlSelect.Items.Add( new ListItem(Element.FormatString(), "") );
									i++;
								}

								for (i = 1; i <= 12; i++)
								{
									// Option values are always 1..12 whatever the text. MonthNames
									// has a trailing empty 13th entry, which is never used.
									ddlSelect.Items.Add( new ListItem( monthNameArray[i-1] , i.ToString()));
									if (_iDisplayMonth == i)
										ddlSelect.SelectedIndex = i - 1 + Convert.ToInt16(AllowNullValue);
								}

								ddlSelect.RenderControl(output);
							}
						

							else
								output.Write( monthNameArray[_iDisplayMonth-1] );
							
							break;
						// Day of month
						case DateTimeElementType.Day: 	

							if (IsEditable)
							{
								ResetDropDown(ref ddlSelect);

								ddlSelect.ID = this.UniqueID + _DayPostFix;

								if (AutoPostBack == true)
									ddlSelect.Attributes.Add("onchange", this.Page.GetPostBackEventReference(this));
								else if (IsClientValidateScriptNeeded())
								{
									ddlSelect.Attributes.Add("onchange",
										ClientValidateOnChangeScript() );
								}

								i = 0;
								if (AllowNullValue)
								{
									ddlSelect.Items.Add( new ListItem(Element.FormatString(), "") );
									i++;
								}

								for (i = 1; i <= 31; i++)
								{
									string s = i.ToString();
									if (Element.Format == DateTimeElementDisplayFormat.TwoDigitNumeral)
										ddlSelect.Items.Add( new ListItem( i.ToString("00") , s));
									else
										ddlSelect.Items.Add( new ListItem( s, s));
									if (_iDisplayDay == i)
										ddlSelect.SelectedIndex = i - 1 + Convert.ToInt16(AllowNullValue);
								}

								ddlSelect.RenderControl(output);
							}


							else
							{
								if (Element.Format == DateTimeElementDisplayFormat.TwoDigitNumeral)
									output.Write( this._iDisplayDay.ToString("00") );
								else
									output.Write( this._iDisplayDay.ToString() );
							}
							break;
						// Hour of day
						case DateTimeElementType.Hour12: 
						case DateTimeElementType.Hour24: 	
							if (IsEditable)
							{
								ResetDropDown(ref ddlSelect);

								ddlSelect.ID = this.UniqueID + _HourPostFix;

								if (AutoPostBack == true)
									ddlSelect.Attributes.Add("onchange", this.Page.GetPostBackEventReference(this));;

								// For 12-hour display, 13..23 selects 1..11 and 12 selects 0,
								// which is labelled "12".
								int SelectedHourValue = _iDisplayHour24;
								int j = 0;
								Int32 upperLimit;

								if ( Element.Type == DateTimeElementType.Hour12 )
								{
									upperLimit = 12;
									if ( SelectedHourValue >= 12 )
										SelectedHourValue -= 12;
								}
								else
									upperLimit = 24;

								if (AllowNullValue)
								{
									ddlSelect.Items.Add( new ListItem(Element.FormatString(), "") );
									j++;
								}
								for (i = 0; i < upperLimit; i++)
								{
									String s = i.ToString();
									if ( (i == 0) && (Element.Type  == DateTimeElementType.Hour12) )
										ddlSelect.Items.Add( new ListItem( "12" , "0"));
									else if (Element.Format == DateTimeElementDisplayFormat.TwoDigitNumeral )
										ddlSelect.Items.Add( new ListItem( i.ToString("00") , s));
									else
										ddlSelect.Items.Add( new ListItem( s, s));
									if (i == SelectedHourValue)
										ddlSelect.SelectedIndex = j;
									j++;
								}

								ddlSelect.RenderControl(output);
							}


							else
							{
								if (Element.Format == DateTimeElementDisplayFormat.TwoDigitNumeral)
								{
									if ( Element.Type  == DateTimeElementType.Hour12 )
									{
										// Text form of the 12-hour clock: 0 shows 12, 13..23 show
										// 1..11, and 12 stays 12.
										if ( _iDisplayHour24 == 0 )
											output.Write( "12" );
										else if ( _iDisplayHour24 > 12 )
											output.Write( (_iDisplayHour24 - 12).ToString("00") );
										else
											output.Write( _iDisplayHour24.ToString("00") );
									}
									else
										output.Write( _iDisplayHour24.ToString("00") );
								}
								else
								{
									if ( Element.Type  == DateTimeElementType.Hour12 )
									{
										if ( _iDisplayHour24 == 0 )
											output.Write( "12" );
										else if ( _iDisplayHour24 > 12 )
											output.Write( (_iDisplayHour24 - 12).ToString() );
										else
											output.Write( _iDisplayHour24.ToString() );
									}
									else
										output.Write( _iDisplayHour24.ToString() );
								}
							}
							break;
						// Minute of hour
						case DateTimeElementType.Minute: 	
							if (IsEditable)
							{
								int j = 0;
								ResetDropDown(ref ddlSelect);

								ddlSelect.ID = this.UniqueID + _MinutePostFix;

								if (AutoPostBack == true)
									ddlSelect.Attributes.Add("onchange", this.Page.GetPostBackEventReference(this));
								if (AllowNullValue)
								{
									ddlSelect.Items.Add( new ListItem(Element.FormatString(), "") );
									j++;
								}
								int intervalStep = GetMinuteSecondStep ( DateTimeElementType.Minute  );
								// Stepped by the graduation: Fifteen gives 0, 15, 30 and 45.
								// Stored values are snapped to the same step, so one of these
								// always matches.
								for (i = 0; i <= 59; i+=intervalStep)
								{
									String s = i.ToString();
									if (Element.Format == DateTimeElementDisplayFormat.TwoDigitNumeral)
										ddlSelect.Items.Add( new ListItem( i.ToString("00") , s));
									else
										ddlSelect.Items.Add( new ListItem( s, s));
									if (_iDisplayMinute == i)
										ddlSelect.SelectedIndex = j;
									j++;
								}

								ddlSelect.RenderControl(output);
							}


							else
							{
								if (Element.Format == DateTimeElementDisplayFormat.TwoDigitNumeral)
									output.Write( this._iDisplayMinute.ToString("00") );
								else
									output.Write( this._iDisplayMinute.ToString() );
							}
							break;
						// Second of minute
						case DateTimeElementType.Second: 	
							if (IsEditable)
							{
								int j = 0;
								ResetDropDown(ref ddlSelect);

								ddlSelect.ID = this.UniqueID + _SecondPostFix;

								if (AutoPostBack == true)
									ddlSelect.Attributes.Add("onchange", this.Page.GetPostBackEventReference(this));
								if (AllowNullValue)
								{
									ddlSelect.Items.Add( new ListItem(Element.FormatString(), "") );
									j++;
								}
								int intervalStep = GetMinuteSecondStep ( DateTimeElementType.Second  );
								for (i = 0; i <= 59; i+=intervalStep)
								{
									String s = i.ToString();
									if (Element.Format == DateTimeElementDisplayFormat.TwoDigitNumeral)
										ddlSelect.Items.Add( new ListItem( i.ToString("00") , s));
									else
										ddlSelect.Items.Add( new ListItem( s, s));
									if (_iDisplaySecond == i)
										ddlSelect.SelectedIndex = j;
									j++;
								}

								ddlSelect.RenderControl(output);
							}


							else
							{
								if (Element.Format == DateTimeElementDisplayFormat.TwoDigitNumeral)
									output.Write( this._iDisplaySecond.ToString("00") );
								else
									output.Write( this._iDisplaySecond.ToString() );
							}
							break;

						// AM / PM flag
						case DateTimeElementType.AMPM: 	
							if (IsEditable)
							{
								ResetDropDown(ref ddlSelect);

								ddlSelect.ID = this.UniqueID + _AMPMPostFix;
	
								if (AutoPostBack == true)
									ddlSelect.Attributes.Add("onchange", this.Page.GetPostBackEventReference(this));;

								if (Element.Format == DateTimeElementDisplayFormat.OneDigitNumeral)
									ddlSelect.Items.Add( new ListItem( Culture.DateTimeFormat.AMDesignator[0].ToString(), "AM"));
								else
									ddlSelect.Items.Add( new ListItem( Culture.DateTimeFormat.AMDesignator, "AM"));

								if (Element.Format == DateTimeElementDisplayFormat.OneDigitNumeral)
									ddlSelect.Items.Add( new ListItem( Culture.DateTimeFormat.PMDesignator[0].ToString(), "PM"));
								else
									ddlSelect.Items.Add( new ListItem( Culture.DateTimeFormat.PMDesignator, "PM"));

								// No value (-1) falls on AM.
								if ( this._iDisplayHour24 < 12 )
									ddlSelect.SelectedIndex = 0;
								else
									ddlSelect.SelectedIndex = 1;

								ddlSelect.RenderControl(output);
							}


							else
							{
								// "t" shows only the first character of the designator and "tt"
								// shows the full designator.
								if (Element.Format == DateTimeElementDisplayFormat.OneDigitNumeral)
								{
									if ( this._iDisplayHour24 > 11 )
										output.Write( Culture.DateTimeFormat.PMDesignator[0] );
									else
										output.Write( Culture.DateTimeFormat.AMDesignator[0] );
								}
								else
								{
									if ( this._iDisplayHour24 > 11 )
										output.Write( Culture.DateTimeFormat.PMDesignator );
									else
										output.Write( Culture.DateTimeFormat.AMDesignator );
								}
							}
							break;
					}
				}

				output.Write(_TerminatingString);

				output.WriteLine();
			}

			// Shows the message on about one render in fifteen.
			if ( (_LicenceMessage != null) && (new System.Random().Next(0,15)==2))
				output.WriteLine(_LicenceMessage);

		}

		/// <summary>
		/// Returns the list step for minutes or seconds. Only one of the two is ever graduated. If
		/// the format shows seconds, seconds use the graduation and minutes use 1. Minutes use the
		/// graduation only when seconds are absent and minutes are present. Every other case uses
		/// 1.
		/// </summary>
		private Int32 GetMinuteSecondStep(DateTimeElementType el)
		{
			if ( _MinuteSecondGraduation == GraduationOption.One )
				return 1;
			else if ( el == DateTimeElementType.Second )
			{
				if ( GetFormat().ContainsElementType(DateTimeElementType.Second ) )
					return (Int32)_MinuteSecondGraduation;
				else
					return 1;
			}
			else if ( el == DateTimeElementType.Minute )
			{
				if ( GetFormat().ContainsElementType(DateTimeElementType.Second ) )
					return 1;
				else if ( GetFormat().ContainsElementType(DateTimeElementType.Minute ) )
					return (Int32)_MinuteSecondGraduation;
				else
					return 1;
			}
			else
				return 1;
		}

		/// <summary>
		/// SelectedIndex is reset before the items are cleared so the previous element's selection
		/// does not carry over.
		/// </summary>
		private void ResetDropDown(ref System.Web.UI.WebControls.DropDownList DDL)
		{
			DDL.ID = "";
			DDL.SelectedIndex = 0;
			DDL.Items.Clear();
			DDL.Attributes.Clear();
		}

		internal class DisplayFormatDesignTimeEditor : System.Drawing.Design.UITypeEditor
		{
			private System.Windows.Forms.Design.IWindowsFormsEditorService edSvc = null;

			public DisplayFormatDesignTimeEditor(){;}

			/// <summary>
			/// Edit the value.
			/// </summary>
			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) 
			{
				if (context != null && context.Instance != null && provider != null)
				{
					edSvc = (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
					if (edSvc != null)
					{

						System.Windows.Forms.ListBox lb = new System.Windows.Forms.ListBox();
						
						lb.Click += new System.EventHandler(this.ValueChanged);

						ArrayList al = new ArrayList();

						al.Add(new DateTimeDisplayFormat("d", "d - ShortDate Pattern" ));
						al.Add(new DateTimeDisplayFormat("D", "D - LongDate Pattern" ));
						al.Add(new DateTimeDisplayFormat("t", "t - ShortTime Pattern" ));
						al.Add(new DateTimeDisplayFormat("T", "T - LongTime Pattern" ));
						al.Add(new DateTimeDisplayFormat("dd/MMMM/yyyy", "dd/MMMM/yyyy - Custom Example 1" ));
						al.Add(new DateTimeDisplayFormat("hh:mm tt", "hh:mm tt - Custom Example 2" ));
						al.Add(new DateTimeDisplayFormat("f", "f - Long date and short time" ));
						al.Add(new DateTimeDisplayFormat("F", "F - Long date and long time" ));
						al.Add(new DateTimeDisplayFormat("g", "g - Short date and short time" ));
						al.Add(new DateTimeDisplayFormat("G", "G - Short date and long time" ));
						al.Add(new DateTimeDisplayFormat("m", "m - MonthDay Pattern" ));
						al.Add(new DateTimeDisplayFormat("r", "r - RFC1123 Pattern" ));
						al.Add(new DateTimeDisplayFormat("s", "s - Sortable DateTime Pattern" ));
						al.Add(new DateTimeDisplayFormat("y", "y - YearMonth Pattern" ));

						lb.Width = 350;
						lb.BorderStyle = System.Windows.Forms.BorderStyle.None;						

						lb.DataSource = al;
						lb.DisplayMember = "Description";
						lb.ValueMember = "Abbreviation";
						lb.ScrollAlwaysVisible = true;

						edSvc.DropDownControl(lb);
						if ( lb.SelectedIndex != -1 )
							value = ((DateTimeDisplayFormat)lb.Items[lb.SelectedIndex]).Abbreviation;
						else
							value = "";
					}
				}
				
				return value;

			}

			/// <summary>
			/// Determines the UITypeEditorEditStyle of the values
			/// </summary>
			public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) 
			{
				if (context != null && context.Instance != null)
					return UITypeEditorEditStyle.DropDown;
				return base.GetEditStyle(context);
			}

			private void ValueChanged(object sender, System.EventArgs e)
			{
				if (edSvc != null)
					edSvc.CloseDropDown();
			}
		}
	}
}
