/*
 * Drives DateTimePicker without a web server. OnPage puts each picker in a form on a page with ID
 * Picker and the en-US culture. Render captures its HTML, and Post feeds LoadPostData the fields a
 * browser would send. Select, Values and Chosen use regular expressions to pull one select
 * element, its option values and its selected value out of the HTML, so each assertion reads one
 * element. StatefulPicker exposes the protected view-state methods for a save-and-load round trip.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Renlevex.Licensing;
using Xunit;

namespace Renlevex.WebControls.Tests
{
	public class DateTimePickerTests
	{
		private class StatefulPicker : DateTimePicker
		{
			public void Track() { TrackViewState(); }
			public object Save() { return SaveViewState(); }
			public void Load(object aState) { LoadViewState(aState); }
		}

		// Puts the picker in a form on a page, with its properties set as a page's markup sets them.
		private static DateTimePicker OnPage(string aDisplayFormat, DateTimePicker aPicker = null)
		{
			DateTimePicker picker = aPicker ?? new DateTimePicker();
			picker.ID = "Picker";
			picker.Culture = new CultureInfo("en-US");
			picker.DisplayFormat = aDisplayFormat;
			Page page = new Page();
			HtmlForm form = new HtmlForm();
			page.Controls.Add(form);
			form.Controls.Add(picker);
			return picker;
		}

		private static string Render(DateTimePicker aPicker)
		{
			StringWriter output = new StringWriter();
			aPicker.RenderControl(new HtmlTextWriter(output));
			return output.ToString();
		}

		// Posts "D=31&M=4..." as a browser posts the picker's hidden field and selects.
		private static bool Post(DateTimePicker aPicker, string aFields)
		{
			NameValueCollection posted = new NameValueCollection();
			// The picker's own UniqueID is posted empty, as its hidden field, and each select is
			// named UniqueID plus a suffix, so "D=31" becomes PickerD = 31.
			posted.Add(aPicker.UniqueID, "");
			foreach (string field in aFields.Split('&'))
				posted.Add(aPicker.UniqueID + field.Split('=')[0], field.Split('=')[1]);
			return aPicker.LoadPostData(aPicker.UniqueID, posted);
		}

		private static string Select(string aHtml, string aName)
		{
			// Singleline lets '.' cross line breaks, and the lazy '.*?' stops at the first closing
			// tag, so only the named select is matched; an absent name yields an empty string.
			return Regex.Match(aHtml, "<select name=\"" + aName + "\".*?</select>", RegexOptions.Singleline).Value;
		}

		private static string[] Values(string aHtml, string aName)
		{
			return Regex.Matches(Select(aHtml, aName), "<option.*?value=\"(.*?)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
		}

		private static string Chosen(string aHtml, string aName)
		{
			// Expects selected before value in the option markup; with no selected option the
			// group value is an empty string.
			return Regex.Match(Select(aHtml, aName), "selected=\"selected\" value=\"(.*?)\">(.*?)<").Groups[1].Value;
		}

		[Fact]
		public void EditableRenderShowsSelectsInDisplayFormatOrderWithTheValueChosen()
		{
			DateTimePicker picker = OnPage("dd/MMM/yyyy hh:mm tt");
			picker.Value = new DateTime(1990, 4, 30, 13, 5, 0);

			string html = Render(picker);

			// The separators between selects follow the literals in the display format: '/'
			// between date parts, then a space, ':' and a space.
			Assert.Matches(new Regex("<select name=\"PickerD\".*</select>/<select name=\"PickerM\".*</select>/<select name=\"PickerY\".*"
				+ "</select> <select name=\"PickerH\".*</select>:<select name=\"PickerMi\".*</select> <select name=\"PickerA\"", RegexOptions.Singleline), html);
			// Hour 13 under hh and tt shows as 1 with PM, and option values carry no zero padding.
			Assert.Equal(new[] { "30", "4", "1990", "1", "5", "PM" }, new[] { "D", "M", "Y", "H", "Mi", "A" }.Select(n => Chosen(html, "Picker" + n)));
			Assert.Contains("value=\"4\">Apr</option>", html);
			// With default year bounds the list is expected to start at 1990 and end ten years
			// after the current year.
			Assert.Equal(new[] { "1990", (DateTime.Now.Year + 10).ToString() }, new[] { Values(html, "PickerY").First(), Values(html, "PickerY").Last() });
			Assert.DoesNotContain(">--<", html);
		}

		[Fact]
		public void AllowNullValueAddsBlankOptionsAndGraduationStepsTheMinutes()
		{
			DateTimePicker picker = OnPage("yyyy HH:mm");
			picker.AllowNullValue = true;
			// The bounds are offsets from the current year: -2 and 1 give four years, after the
			// blank option.
			picker.YearLowerBound = -2;
			picker.YearUpperBound = 1;
			picker.MinuteSecondGraduation = DateTimePicker.GraduationOption.Fifteen;
			int year = DateTime.Now.Year;

			string html = Render(picker);

			Assert.Equal(new[] { "", (year - 2).ToString(), (year - 1).ToString(), year.ToString(), (year + 1).ToString() }, Values(html, "PickerY"));
			Assert.Equal(new[] { "", "0", "15", "30", "45" }, Values(html, "PickerMi"));
			Assert.Contains("value=\"\">--</option>", Select(html, "PickerH"));

			picker.Value = new DateTime(year, 1, 1, 10, 40, 0);
			// Minute 40 with a fifteen-minute step selects 30.
			Assert.Equal("30", Chosen(Render(picker), "PickerMi"));
		}

		[Fact]
		public void StandardFormatIsResolvedThroughCultureWithoutTheWeekday()
		{
			DateTimePicker picker = OnPage("D");
			picker.Culture = new CultureInfo("fr-FR");
			picker.Value = new DateTime(2026, 4, 30);

			string html = Render(picker);

			// Format D under fr-FR is the long date pattern; the test expects only day, month and
			// year selects, with the month name from the culture and no weekday.
			Assert.Equal(new[] { "PickerD", "PickerM", "PickerY" }, Regex.Matches(html, "<select name=\"(\\w+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
			Assert.Contains("selected=\"selected\" value=\"4\">avril<", html);
			Assert.DoesNotContain("jeudi", html);
		}

		[Fact]
		public void ReadOnlyRenderWritesTheValueAsTextOrNothing()
		{
			DateTimePicker picker = OnPage("dd/MMM/yyyy hh:mm tt");
			picker.IsEditable = false;
			picker.Value = new DateTime(2026, 4, 30, 13, 5, 0);

			string html = Render(picker);
			Assert.Contains("30/Apr/2026 01:05 PM", html);
			Assert.DoesNotContain("<select", html);

			picker.SetNull();
			// After SetNull the read-only render writes the placeholder text instead of a date.
			html = Render(picker);
			Assert.Contains("Nothing to render", html);
			Assert.DoesNotContain("Apr", html);
		}

		[Fact]
		public void PostedChoicesBecomeTheValueAndRaiseValueChangedOnlyWhenAShownElementChanges()
		{
			DateTimePicker picker = OnPage("dd/MMM/yyyy hh:mm tt");
			DateTimePicker.ValueChangedEventArgs changed = null;
			picker.ValueChanged += (sender, e) => changed = e;

			Assert.True(Post(picker, "D=30&M=4&Y=2026&H=1&Mi=5&A=PM"));
			picker.RaisePostDataChangedEvent();
			Assert.False(changed.HasPreviousValue);
			Assert.Equal(new DateTime(2026, 4, 30, 13, 5, 0), changed.NewValue);
			Assert.Equal(new DateTime(2026, 4, 30, 13, 5, 0), picker.Value);

			// Seconds are not shown: a value that differs only in its seconds has not changed.
			picker.Value = new DateTime(2026, 4, 30, 13, 5, 30);
			Assert.False(Post(picker, "D=30&M=4&Y=2026&H=1&Mi=5&A=PM"));

			Assert.True(Post(picker, "D=30&M=4&Y=2026&H=1&Mi=5&A=AM"));
			picker.RaisePostDataChangedEvent();
			// PreviousValue keeps its 30 seconds, while NewValue's seconds are zero because no
			// seconds are posted.
			Assert.Equal(new DateTime(2026, 4, 30, 13, 5, 30), changed.PreviousValue);
			Assert.Equal(new DateTime(2026, 4, 30, 1, 5, 0), changed.NewValue);
		}

		/// <summary>
		/// For 31 April: the last-day action gives 30 April, the date-serial action carries the
		/// extra day into 1 May, and leaving it invalid clears the value.
		/// </summary>
		[Theory]
		[InlineData(DateTimePicker.InvalidMonthAndDayActionEnum.ChangeToLastDayOfMonth, "2026-04-30")]
		[InlineData(DateTimePicker.InvalidMonthAndDayActionEnum.TreatAsDateSerial, "2026-05-01")]
		[InlineData(DateTimePicker.InvalidMonthAndDayActionEnum.LeaveAsInvalid, null)]
		public void PostedDayBeyondTheMonthFollowsInvalidMonthAndDayAction(DateTimePicker.InvalidMonthAndDayActionEnum aAction, string aExpected)
		{
			DateTimePicker picker = OnPage("dd/MM/yyyy");
			picker.InvalidMonthAndDayAction = aAction;
			picker.Value = new DateTime(2026, 1, 1);

			// Post reports a change in every case, even when the result is no value.
			Assert.True(Post(picker, "D=31&M=4&Y=2026"));

			Assert.Equal(aExpected, picker.HasValue ? picker.Value.ToString("yyyy-MM-dd") : null);
		}

		[Fact]
		public void PostedBlankUnderAllowNullValueLeavesNoValue()
		{
			DateTimePicker picker = OnPage("dd/MM/yyyy");
			picker.AllowNullValue = true;
			picker.Value = new DateTime(2026, 4, 30);

			// A blank day alone leaves the picker without a value, though month and year are
			// posted.
			Assert.True(Post(picker, "D=&M=4&Y=2026"));

			Assert.False(picker.HasValue);
			Assert.True(picker.IsNull);
		}

		[Fact]
		public void ValueSurvivesAViewStateRoundTrip()
		{
			StatefulPicker before = (StatefulPicker)OnPage("dd/MM/yyyy", new StatefulPicker());
			// Tracking starts before Value is set, the order in which a page tracks view state
			// before properties change.
			before.Track();
			before.Value = new DateTime(2026, 4, 30);
			object state = before.Save();

			StatefulPicker after = (StatefulPicker)OnPage("dd/MM/yyyy", new StatefulPicker());
			// The new picker never had Value set, so only the loaded state can give it 30 April.
			after.Load(state);

			Assert.Equal(new DateTime(2026, 4, 30), after.Value);
			Assert.Equal("30", Chosen(Render(after), "PickerD"));
		}

		[Fact]
		public void AutoPostBackPutsAPostBackCallOnEachSelect()
		{
			DateTimePicker picker = OnPage("dd/MM/yyyy hh:mm:ss tt");
			picker.AutoPostBack = true;

			string html = Render(picker);

			// Format hh:mm:ss tt gives seven selects (day, month, year, hour, minute, second,
			// AM/PM), and each must call __doPostBack with the picker's ID.
			Assert.Equal(7, Regex.Matches(html, "<select ").Count);
			Assert.Equal(7, Regex.Matches(html, "<select [^>]*onchange=\"__doPostBack\\(&#39;Picker&#39;").Count);
		}

		[Fact]
		public void EvaluationLicenceShowsTheLicensingMessageOnSomeRenders()
		{
			DateTimePicker picker = OnPage("dd/MM/yyyy");
			ComponentLicence licence = (ComponentLicence)LicenseManager.Validate(typeof(DateTimePicker), picker);
			Assert.Equal(LicenceContext.Evaluation, licence.Context);

			// Over 300 renders the message must appear at least once and be missing at least once,
			// so it shows on some renders but not all.
			int shown = Enumerable.Range(0, 300).Count(i => Render(picker).Contains("Licensing Message : " + licence.HTMLSummary + "  <a"));

			Assert.InRange(shown, 1, 299);
		}

		[Fact]
		public void InvalidSettingsFailTheRender()
		{
			// A repeated dd, an unknown standard format letter and a lower year bound above the
			// upper are each expected to fail when rendered.
			Assert.Contains("occurs more than once", Assert.ThrowsAny<Exception>(() => Render(OnPage("dd/MM/dd"))).Message);
			Assert.Throws<FormatException>(() => Render(OnPage("Q")));
			DateTimePicker picker = OnPage("yyyy");
			picker.YearLowerBound = 5;
			picker.YearUpperBound = 1;
			Assert.Contains("YearLowerBound must be", Assert.ThrowsAny<Exception>(() => Render(picker)).Message);
		}
	}
}
