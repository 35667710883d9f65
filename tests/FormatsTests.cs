/*
 * Walks the formats steps of the publication's schedule sequence, Web Intelligence first and then
 * Desktop Intelligence. It checks that each document keeps its own formats and report, and that
 * cancel leaves the stored choices unchanged. Open takes the start page's sequence link for a
 * publication and swaps in the step page and action id. Post resubmits the last reply's hidden
 * fields with given fields over them. Format fields apply to the document currently shown, and
 * chgDocId picks the document shown next. okOrCancel=schedule ends the Webi step with a next link
 * to the DeskI step, whose schedule or cancel redirects to the host.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace AnalyticalReporting.Tests
{
	/// <summary>The formats steps of the publication's Schedule sequence (Web Intelligence, then Desktop Intelligence documents).</summary>
	public class FormatsTests
	{
		private const string Webi = "PlatformActions/Webi_Format/WebiFormatAction.aspx", Deski = "PlatformActions/Deski_Format/FullClientFormatAction.aspx";

		/// <summary>Opens a step of the publication's Schedule sequence with the parameters of the start page's Schedule link.</summary>
		private static Reply Open(Browser b, string page, int actId, int objId = 1030)
		{
			string start = b.Get("InfoView/start.aspx").Text;
			// The '&' after the id keeps 1030 from matching a longer id that starts with it.
			string link = HttpUtility.HtmlDecode(Regex.Match(start, "class=\"sequence\" href=\"([^\"]*\\?objId=" + objId + "&[^\"]*)\"").Groups[1].Value);
			// The step's page replaces whatever PlatformActions path the link has, and the first
			// step's actId=5001 becomes the step's own.
			return b.Get(Regex.Replace(link, "PlatformActions/[^?]*", page).Replace("actId=5001", "actId=" + actId));
		}

		/// <summary>Posts the step's form: its hidden fields, with the given fields in their place.</summary>
		private static Reply Post(Browser b, string page, Reply form, string fields)
		{
			Dictionary<string, string> f = new Dictionary<string, string>();
			foreach (Match m in Regex.Matches(form.Text, "<input type=\"hidden\"(?: id=\"[^\"]*\")? name=\"([^\"]*)\" value=\"([^\"]*)\""))
				f[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value);
			// Pairs are split on '&' and then on '=', so a value must contain neither character;
			// the values used here don't.
			foreach (string pair in fields.Split('&'))
				f[pair.Split('=')[0]] = pair.Split('=')[1];
			List<string> body = new List<string>();
			// Only values are URL-encoded; names are sent as written.
			foreach (KeyValuePair<string, string> kv in f) body.Add(kv.Key + "=" + HttpUtility.UrlEncode(kv.Value));
			return b.Post(page, string.Join("&", body));
		}

		private static string Next(Reply r) { return HttpUtility.HtmlDecode(Regex.Match(r.Text, "id=\"next\" href=\"([^\"]*)\"").Groups[1].Value); }

		[Fact]
		public void WebiFormatsKeepEachDocumentsChoiceAndCancelChangesNothing()
		{
			Browser b = new Browser().LogOn("Administrator", "Admin123");
			// The document selector's markup before any change is kept; it must reappear unchanged
			// after the cancel at the end.
			string before = Regex.Match(Open(b, Webi, 5004).Text, "<select name=\"chgDocId\".*?</select>", RegexOptions.Singleline).Value;
			Assert.Contains("Sales Summary", before);
			Reply r = Open(b, Webi, 5004);
			// Traced: Webi and Excel with report R2 go to the shown Sales Summary before 1003 is
			// shown, and Pdf with R1 then goes to Customer List; this yields the two option texts
			// asserted below.
			r = Post(b, Webi, r, "okOrCancel=ok&chgDocId=1003&Webi=true&Excel=true&Pdf=false&MHTML=false&selectedReportId=R2&selectedFormat=Pdf");
			r = Post(b, Webi, r, "okOrCancel=ok&chgDocId=1001&Pdf=true&Webi=false&selectedReportId=R1&selectedFormat=Webi");
			Assert.Contains("Sales Summary: Web Intelligence [Stores], Microsoft Excel</option>", r.Text);
			Assert.Contains("Customer List: Adobe Acrobat [Customers]</option>", r.Text);
			// Scheduling ends the Webi step and its next link opens the DeskI step; cancelling
			// there must leave the Webi choices as they were.
			r = b.Get(Next(Post(b, Webi, r, "okOrCancel=schedule&chgDocId=1001")));
			Assert.Contains("Desktop Intelligence formats", r.Text);
			Assert.Contains("Cancelled.", b.Get(Post(b, Deski, r, "okOrCancel=cancel&chgDocId=1001").Header("Location")).Text);
			Assert.Contains(before, Open(b, Webi, 5004).Text);
		}

		[Fact]
		public void ScheduleKeepsTheChosenFormatAndReportOfEachDocument()
		{
			Browser b = new Browser().LogOn("Administrator", "Admin123");
			// the sequence starts with the prompts of the publication's documents of the first document's kind that have prompts
			string prompts = Open(b, "PlatformActions/Shared_Prompts/Shared_Prompts.aspx", 5001).Text;
			Assert.Contains("for&nbsp;Sales Summary", prompts);
			Assert.DoesNotContain("Customer List", prompts);
			Assert.DoesNotContain("Headcount", prompts);
			// MHTML replaces Webi on the shown Sales Summary while switching to 1003; the schedule
			// post then stores Webi for Customer List.
			Reply r = Post(b, Webi, Open(b, Webi, 5004), "okOrCancel=ok&chgDocId=1003&Webi=false&MHTML=true&selectedReportId=&selectedFormat=Webi");
			r = b.Get(Next(Post(b, Webi, r, "okOrCancel=schedule&chgDocId=1003&Webi=true")));
			// Excel and Rtf land on Revenue by Region when switching to 1012, and Pdf with report
			// R2 lands on Headcount when scheduling.
			r = Post(b, Deski, r, "okOrCancel=ok&chgDocId=1010&selectedFormat=FullClient");
			r = Post(b, Deski, r, "okOrCancel=ok&chgDocId=1012&FullClient=false&Excel=true&Rtf=true&selectedFormat=Pdf");
			r = Post(b, Deski, r, "okOrCancel=schedule&chgDocId=1012&Pdf=true&selectedReportName=R2");
			Assert.Contains("Scheduled: Monthly Sales Pack", b.Get(r.Header("Location")).Text);
			string webi = Open(b, Webi, 5004).Text, deski = Open(b, Deski, 5005).Text;
			Assert.Contains("Sales Summary: Web page (HTML)</option>", webi);
			Assert.Contains("Customer List: Web Intelligence</option>", webi);
			Assert.Contains("Revenue by Region: Microsoft Excel, Rich text</option>", deski);
			Assert.Contains("Headcount: Adobe Acrobat [Headcount by Department]</option>", deski);
		}

		[Fact]
		public void PublicationWhoseDocumentHasNoProcessingInfoYetIsScheduled()
		{
			Browser b = new Browser().LogOn("Administrator", "Admin123");
			// Publication 1032's document has no processing info yet; scheduling must still
			// succeed and store Pdf for it.
			Reply r = b.Get(Next(Post(b, Webi, Open(b, Webi, 5004, 1032), "okOrCancel=schedule&chgDocId=1003&Pdf=true")));
			Assert.Contains("Scheduled: Customer Pack", b.Get(Post(b, Deski, r, "okOrCancel=schedule&chgDocId=1003").Header("Location")).Text);
			Assert.Contains("Customer List: Adobe Acrobat</option>", Open(b, Webi, 5004, 1032).Text);
		}
	}
}
