using System;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace AnalyticalReporting.Tests
{
	/// <summary>Opening the instance of a document that was run with given prompt values (sInstance=Param).</summary>
	public class OpenDocTests
	{
		/// <summary>Follows the start page's link for the object with the prompt value changed, the script redirect and
		/// the view action; gives the viewer's page, or the error page when no instance matches.</summary>
		private static string Open(Browser b, int objId, string value)
		{
			string start = b.Get("InfoView/start.aspx?folder=500").Text;
			// The raw HTML has &amp; before objId, so the pattern matches the encoded form and
			// decoding comes after.
			string link = HttpUtility.HtmlDecode(Regex.Match(start, "href=\"([^\"]*/OpenDoc/Params.aspx\\?[^\"]*&amp;objId=" + objId + "&[^\"]*)\"").Groups[1].Value);
			// Every parameter whose name starts with lsS gets the given value, whatever value it
			// held.
			Reply r = b.Get(Regex.Replace(link, "(lsS[^=&]*=)[^&]*", "$1" + value));
			Match script = Regex.Match(r.Text, "window.location.replace\\(\"([^\"]*)\"\\)");
			// Without the script redirect no instance matched; the reply's Location leads to the
			// error page.
			if (!script.Success)
				return b.Get(r.Header("Location")).Text;
			string view = b.Get(Regex.Unescape(script.Groups[1].Value)).Text;
			string viewer = HttpUtility.HtmlDecode(Regex.Match(view, "<iframe[^>]* src=\"([^\"]*)\"").Groups[1].Value);
			// The viewer URL is put first so callers can check it with StartsWith.
			return viewer + "\n" + b.Get(viewer).Text;
		}

		[Fact]
		public void OpensTheInstanceRunWithThePromptValues()
		{
			Browser b = new Browser().LogOn("jsmith", "jsmith1");
			string page = Open(b, 1001, "Germany");
			Assert.StartsWith("/AnalyticalReporting/Viewer/viewDocument.aspx?id=6301&", page);
			Assert.Contains("<title>Sales Summary</title>", page);
			Assert.Contains("No instance of this document was run with these prompt values.", Open(b, 1001, "Spain"));

			page = Open(b, 1010, "West");
			Assert.StartsWith("/AnalyticalReporting/Viewer/viewDocument.aspx?id=6311&kind=FullClient", page);
			Assert.Contains("<title>Revenue by Region</title>", page);
			Assert.Contains("No instance of this document was run with these prompt values.", Open(b, 1010, "North"));
		}
	}
}
