/*
 * Checks that the delivery rule page of publication 1030, reached through the start page's link,
 * stores each document's formula and a global rule and shows them again on reopening. Form scrapes
 * every input's name and value from the page, lays the given pairs over them and URL-encodes the
 * result as a POST body, so each post sends the page's current state with the changes. The second
 * post comes from a new logon, so the page must work without session state. It also names a global
 * document id that no longer exists: the name comes back empty while the formula is kept.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace AnalyticalReporting.Tests
{
	/// <summary>The delivery rule of a publication, from the host's start page.</summary>
	public class DeliveryRuleTests
	{
		/// <summary>The fields of the page's form, some of them set, as a POST body.</summary>
		private static string Form(string page, params string[] set)
		{
			Dictionary<string, string> f = new Dictionary<string, string>();
			// Groups 1 and 3 capture the opening quote and the back-references close each
			// attribute with the same quote, so either quote style matches; name has to come
			// before value within a tag.
			foreach (Match m in Regex.Matches(page, "<input[^>]*?name=([\"'])(.*?)\\1[^>]*?value=([\"'])(.*?)\\3"))
				f[HttpUtility.HtmlDecode(m.Groups[2].Value)] = HttpUtility.HtmlDecode(m.Groups[4].Value);
			for (int i = 0; i < set.Length; i += 2)
				f[set[i]] = set[i + 1];
			return string.Join("&", f.Select(p => HttpUtility.UrlEncode(p.Key) + "=" + HttpUtility.UrlEncode(p.Value)));
		}

		[Fact]
		public void FormulasAndGlobalRuleStayOnThePublication()
		{
			Browser b = new Browser().LogOn("jsmith", "jsmith1");
			string start = b.Get("InfoView/start.aspx?folder=23").Text;
			string url = HttpUtility.HtmlDecode(Regex.Match(start, "href=\"([^\"]*Delivery.aspx\\?objId=1030&[^\"]*)\"").Groups[1].Value);
			string page = b.Get(url).Text;
			Assert.Contains("Revenue by Region", page);
			Assert.Contains("name='1012:formula' value=''", page);
			Assert.DoesNotContain("1001:formula", page);

			// Document 1012's formula and the global rule are set; hiddenSubmit=OK saves and
			// redirects to the host's done page, and 1010's stored formula must come back
			// unchanged.
			Reply done = b.Post(url, Form(page, "1012:formula", "=Sum(<Employees>)>40", "globalReportID", "1012", "globalReportName", "Headcount",
				"globalReportFormula", "=Count(<Store name>)>2", "hiddenSubmit", "OK"));
			Assert.Contains("InfoView/done.aspx?result=done", done.Header("Location"));
			page = HttpUtility.HtmlDecode(b.Get(url).Text);
			Assert.Contains("name='1010:formula' value='=Sum(<Revenue>)>100000'", page);
			Assert.Contains("name='1012:formula' value='=Sum(<Employees>)>40'", page);
			Assert.Contains("name=\"globalReportName\" readonly=\"readonly\" size=\"40\" value=\"Headcount\"", page);
			Assert.Contains("name=\"globalReportFormula\" size=\"40\" value=\"=Count(<Store name>)>2\"", page);

			// posted again after a new logon (the session holds no page state), naming a global document deleted since
			page = b.Get(url).Text;
			b = new Browser().LogOn("jsmith", "jsmith1");
			done = b.Post(url, Form(page, "globalReportID", "1099", "globalReportName", "Old Headcount", "globalReportFormula", "=1", "hiddenSubmit", "OK"));
			Assert.Contains("InfoView/done.aspx?result=done", done.Header("Location"));
			page = b.Get(url).Text;
			Assert.Contains("name=\"globalReportName\" readonly=\"readonly\" size=\"40\" value=\"\"", page);
			Assert.Contains("name=\"globalReportFormula\" size=\"40\" value=\"=1\"", page);
		}
	}
}
