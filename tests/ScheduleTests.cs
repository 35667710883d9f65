/*
 * Walks the Schedule sequence for documents of folder 500. Schedule follows a document's sequence
 * link to the prompts step, EnterPrompt sets a prompt through the viewer and returns to the step,
 * and Form with Next submits a step and reads where it sends the browser. Step URLs carry a
 * tempObjId, and the tests reopen earlier steps by rewriting such a URL to another action with the
 * same query, checking that entered values stay with the temporary object while cancel leaves the
 * document unchanged.
 */
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace AnalyticalReporting.Tests
{
	/// <summary>The Schedule sequence from the host's start page: the prompts step, the caching steps, and the pending instance at its end.</summary>
	public class ScheduleTests
	{
		private const string Prompts = "PlatformActions/Shared_Prompts/Shared_Prompts.aspx";

		/// <summary>Follows the Schedule link of a document of the Sales folder: its prompts step.</summary>
		private static string Schedule(Browser b, int objId)
		{
			string start = b.Get("InfoView/start.aspx?folder=500").Text;
			// The & after the id keeps 1001 from matching a longer id such as 10010.
			return b.Get(HttpUtility.HtmlDecode(Regex.Match(start, "class=\"sequence\" href=\"([^\"]*objId=" + objId + "&[^\"]*)\"").Groups[1].Value)).Text;
		}

		/// <summary>The page's hidden parameters as a form body, with the command and more fields.</summary>
		private static string Form(string page, string cmd, string more)
		{
			// more is appended right after cmd, so it must start with '&'; the page's hidden cmd
			// is skipped so only the given command is sent.
			StringBuilder sb = new StringBuilder("cmd=" + cmd + more);
			// Only hidden inputs written exactly as name, then value, then "/>" and with
			// word-character names are copied.
			foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"(\\w+)\" value=\"([^\"]*)\"/>"))
				if (m.Groups[1].Value != "cmd") sb.Append("&" + m.Groups[1].Value + "=" + HttpUtility.UrlEncode(HttpUtility.HtmlDecode(m.Groups[2].Value)));
			return sb.ToString();
		}

		/// <summary>The URL the page sends the browser on to.</summary>
		private static string Next(Reply r) { return HttpUtility.HtmlDecode(Regex.Match(r.Text, "id=\"next\" href=\"([^\"]*)\"").Groups[1].Value); }

		/// <summary>Modify on the prompts step: the viewer's prompt page takes the value, then the step shows it.</summary>
		private static string EnterPrompt(Browser b, string page, string value, int doc = 0)
		{
			// doc selects the nth setPrompts call on the page (0 for the first document); an index
			// past the matches throws ArgumentOutOfRangeException.
			string sentry = Regex.Matches(page, "setPrompts\\(\"([^\"]*)\"")[doc].Groups[1].Value;
			// back is the address the viewer returns to once the prompt is set.
			string back = Regex.Match(page, "encodeURIComponent\\(\"([^\"]*)\"\\)").Groups[1].Value;
			Assert.Contains("name=\"prompt0\"", b.Get("Viewer/enterPrompts.aspx?sEntry=" + sentry + "&back=" + HttpUtility.UrlEncode(back)).Text);
			// The viewer answers the post with a redirect, and its Location is loaded to get the
			// prompts step showing the new value.
			return b.Get(b.Post("Viewer/enterPrompts.aspx", "sEntry=" + sentry + "&back=" + HttpUtility.UrlEncode(back) + "&prompt0=" + value).Header("Location")).Text;
		}

		[Fact]
		public void PromptsStepKeepsTheNewValueAndCancelChangesNothing()
		{
			Browser b = new Browser().LogOn("Administrator", "Admin123");
			string page = Schedule(b, 1001);
			Assert.Contains("Enter Country:", page);
			Assert.Contains("France", page);
			page = EnterPrompt(b, page, "Germany");
			Assert.Contains("Germany", page);
			// Submitting the prompts step sends the browser on to the Web Intelligence caching
			// step of a temporary object.
			string caching = Next(b.Post(Prompts, Form(page, "submit", "")));
			Assert.Contains("/PlatformActions/Webi_Caching/WebiCaching.aspx?actId=5002&tempObjId=", caching);
			// The caching URL with its action swapped for the prompts action reopens the prompts
			// step of the same temporary object.
			string again = b.Get(caching.Replace("Webi_Caching/WebiCaching.aspx?actId=5002", "Shared_Prompts/Shared_Prompts.aspx?actId=5001")).Text;
			Assert.Contains("Germany", again);
			Assert.Contains("result=cancel", b.Post(Prompts, Form(again, "cancel", "")).Header("Location"));
			// A fresh Schedule still shows France: the cancelled value never reached the document.
			page = Schedule(b, 1001);
			Assert.Contains("France", page);
			Assert.DoesNotContain("Germany", page);
		}

		[Fact]
		public void WebiCachingStepKeepsTheFormatsAndLocalesThenGoesToTheDestination()
		{
			Browser b = new Browser().LogOn("Administrator", "Admin123");
			string caching = Next(b.Post(Prompts, Form(Schedule(b, 1001), "submit", "")));
			// The post goes to the caching path without its query, since the form carries the
			// step's hidden parameters; HTML and PDF are turned on, XLS off, and locale 1036
			// chosen.
			Reply done = b.Post(caching.Split('?')[0], Form(b.Get(caching).Text, "submit", "&isPreCacheHtml=true&isPreCachePdf=true&isPreCacheXls=false&selectedLocaleIds=1036"));
			// The temporary id is read so the destination URL can be checked to carry the same
			// one.
			string temp = Regex.Match(caching, "tempObjId=(\\d+)").Groups[1].Value;
			Assert.Contains("/PlatformActions/WebI_Destination/WebiDestinationFormatAction.aspx?actId=5006&tempObjId=" + temp + "&", Next(done));
			string again = b.Get(caching).Text;
			Assert.Matches("<input[^>]*id=\"htmlBox\"[^>]*checked", again);
			Assert.Matches("<input[^>]*id=\"pdfBox\"[^>]*checked", again);
			Assert.DoesNotMatch("<input[^>]*id=\"xlsBox\"[^>]*checked", again);
			// The chosen locale is expected as the first option of the selected locales list.
			Assert.Matches("id=\"selectedLocalesListBox\"[^>]*>\\s*<option value=\"1036\">", again);
		}

		[Fact]
		public void DeskiScheduleKeepsThePromptAndCachingThenGoesToTheDestination()
		{
			Browser b = new Browser().LogOn("Administrator", "Admin123");
			string page = EnterPrompt(b, Schedule(b, 1010), "West");
			string caching = Next(b.Post(Prompts, Form(page, "submit", "")));
			// A Desktop Intelligence document is routed to its own caching action rather than the
			// Web Intelligence one.
			Assert.Contains("/PlatformActions/FullClient_Caching/FullClientCaching.aspx?actId=5003&", caching);
			Reply done = b.Post(caching.Split('?')[0], Form(b.Get(caching).Text, "submit", "&isPreCacheXls=true&isPreCacheHtml=false&isPreCachePdf=false"));
			Assert.Contains("/PlatformActions/DeskI_Destination/DeskiDestinationFormatAction.aspx?actId=5007&", Next(done));
			Assert.Matches("<input[^>]*id=\"xlsBox\"[^>]*checked", b.Get(caching).Text);
			Assert.DoesNotMatch("<input[^>]*id=\"pdfBox\"[^>]*checked", b.Get(caching).Text);
			// The prompts step of the same temporary object still holds the value entered before
			// caching.
			Assert.Contains("West", b.Get(caching.Replace("FullClient_Caching/FullClientCaching.aspx?actId=5003", "Shared_Prompts/Shared_Prompts.aspx?actId=5001")).Text);
		}

		[Fact]
		public void PublicationPromptsOfEachDocumentStayWithIt()
		{
			Browser b = new Browser().LogOn("Administrator", "Admin123");
			// The publication has prompts for more than one document: the first call sets the
			// first document's prompt, the second uses doc 1 for the second document's.
			string page = EnterPrompt(b, EnterPrompt(b, Schedule(b, 1035), "Germany"), "e-Fashion Berlin", 1);
			Assert.Contains("Germany", page);
			Assert.Contains("e-Fashion Berlin", page);
			// the formats step reads each document's processing info that the prompts step kept
			string formats = b.Get(Next(b.Post(Prompts, Form(page, "submit", "")))).Text;
			// Each option reads "document: format"; Store Stock is expected with nothing after the
			// colon.
			Assert.Contains("Sales Summary: Adobe Acrobat</option>", formats);
			Assert.Contains("Store Stock: </option>", formats);
		}
	}
}
