/*
 * Checks that a page with two pickers, rendered for an IE 6 request, carries the client date-check
 * function once and wires it to each picker's day, month and year selects. The test copies the
 * test and control assemblies into a temporary site's bin folder. ApplicationHost then creates
 * Host in a new application domain for that site, and the test calls across the domain boundary to
 * render. Host builds the request, browser and HttpContext, then runs TwoPickerPage through
 * ProcessRequest, which adds the pickers in OnInit.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Xunit;

namespace Renlevex.WebControls.Tests
{
	public class ClientDateCheckTests
	{
		// Runs a page with two pickers through ASP.NET's own page processing, in an application domain that System.Web hosts, for a request from IE 6.
		public class Host : MarshalByRefObject
		{
			public string RenderForInternetExplorer()
			{
				StringWriter output = new StringWriter();
				HttpRequest request = new HttpRequest("Default.aspx", "http://127.0.0.1/Default.aspx", "");
				request.Browser = new HttpBrowserCapabilities();
				// Setting Capabilities directly makes the request report browser IE, major version
				// 6, without any user-agent string.
				request.Browser.Capabilities = new Hashtable { { "browser", "IE" }, { "majorversion", "6" } };
				// HttpContext.Current is set before processing so code that reads the current
				// context during the page lifecycle finds this request.
				HttpContext.Current = new HttpContext(request, new HttpResponse(output));
				new TwoPickerPage().ProcessRequest(HttpContext.Current);
				return output.ToString();
			}
		}

		private class TwoPickerPage : Page
		{
			protected override void OnInit(EventArgs e)
			{
				HtmlForm form = new HtmlForm();
				Controls.Add(form);
				form.Controls.Add(new DateTimePicker { ID = "First", DisplayFormat = "dd/MM/yyyy HH:mm" });
				form.Controls.Add(new DateTimePicker { ID = "Second", DisplayFormat = "dd/MM/yyyy", AllowNullValue = true });
				base.OnInit(e);
			}
		}

		[Fact]
		public void InternetExplorerGetsTheDateCheckScriptOnceWiredToDayMonthAndYear()
		{
			string site = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(Path.Combine(site, "bin"));
			// Both assemblies must be in bin so the new application domain can load Host and
			// DateTimePicker.
			foreach (Type type in new[] { typeof(Host), typeof(DateTimePicker) })
				File.Copy(type.Assembly.Location, Path.Combine(site, "bin", Path.GetFileName(type.Assembly.Location)));

			string html = ((Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", site)).RenderForInternetExplorer();

			Assert.Single(Regex.Matches(html, "function Dune5DateOnChange"));
			// Each of First's D, M and Y selects passes all three IDs and 0, while Second, which
			// allows null, passes 1.
			foreach (string select in new[] { "FirstD", "FirstM", "FirstY" })
				Assert.Contains("<select name=\"" + select + "\" id=\"" + select + "\" onchange=\"Dune5DateOnChange(&#39;FirstD&#39;, &#39;FirstM&#39;, &#39;FirstY&#39;, 0)\"", html);
			Assert.Contains("onchange=\"Dune5DateOnChange(&#39;SecondD&#39;, &#39;SecondM&#39;, &#39;SecondY&#39;, 1)\"", html);
			// The hour select must carry no onchange.
			Assert.Contains("<select name=\"FirstH\" id=\"FirstH\">", html);
			Directory.Delete(site, true);
		}
	}
}
