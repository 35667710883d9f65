/*
 * Exercises a document's history page, reached from the start page: the instance list, the status,
 * owner and time filters, pause and resume, and the status page of one instance. Form rebuilds a
 * post from the page's hidden fields with given name, value pairs laid over them, so each filter
 * post carries the page's state. Rows reads each listed instance's id and its status title. Listed
 * checks which ids must and must not appear. One test runs two users' filters in parallel so that
 * each reply must reflect only its own user's filter.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace AnalyticalReporting.Tests
{
	/// <summary>The history of a document from the host's start page: its instances, filters, pause and resume, and the
	/// status of an instance.</summary>
	public class HistoryTests
	{
		/// <summary>
		/// Appended to the direct URLs to supply the host kind, the container and the encoded
		/// service path.
		/// </summary>
		private const string SERVICE = "&appKind=InfoView&containerId=500&service=%2fAnalyticalReporting%2fInfoView%2fservice.aspx";

		/// <summary>The page's hidden fields with the given fields, as a form post.</summary>
		private static string Form(string page, params string[] fields)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			// Each hidden input is matched whole and then name and value are read separately, so
			// attribute order in the tag does not matter; a tag without a value attribute gets an
			// empty value.
			foreach (Match m in Regex.Matches(page, "<input[^>]*type=\"hidden\"[^>]*>"))
				form[Regex.Match(m.Value, "name=\"([^\"]*)\"").Groups[1].Value] = HttpUtility.HtmlDecode(Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value);
			for (int i = 0; i < fields.Length; i += 2)
				form[fields[i]] = fields[i + 1];
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> f in form)
				sb.Append(sb.Length > 0 ? "&" : "").Append(f.Key).Append('=').Append(HttpUtility.UrlEncode(f.Value));
			return sb.ToString();
		}

		/// <summary>The listed instances: id and status.</summary>
		private static Dictionary<string, string> Rows(string page)
		{
			Dictionary<string, string> rows = new Dictionary<string, string>();
			// Each row's selection value is the id, and the nearest title attribute after it is
			// that row's status, for example Paused or Pending.
			foreach (Match m in Regex.Matches(page, "\\$sel\" value=\"(\\d+)\".*?title=\"(\\w+)\""))
				rows[m.Groups[1].Value] = m.Groups[2].Value;
			return rows;
		}

		private static void Listed(string page, string ids, string notIds)
		{
			Dictionary<string, string> rows = Rows(page);
			// An empty notIds splits into one empty id that no row has, so passing "" asserts
			// nothing is absent.
			foreach (string id in ids.Split(','))
				Assert.True(rows.ContainsKey(id), id + " missing: " + page);
			foreach (string id in notIds.Split(','))
				Assert.False(rows.ContainsKey(id), id + " listed");
		}

		[Fact]
		public void HistoryListsFiltersPausesAndResumesInstances()
		{
			Browser b = new Browser().LogOn("jsmith", "jsmith1");
			string start = b.Get("InfoView/start.aspx?folder=500").Text;
			string url = HttpUtility.HtmlDecode(Regex.Match(start, "href=\"([^\"]*History.aspx\\?objId=1001&[^\"]*)\"").Groups[1].Value);
			string page = b.Get(url).Text;
			Listed(page, "1002,6020,6021,6022,6023,6024", "1011");
			Assert.Contains("<td class=\"cell\">jsmith</td><td class=\"cell\">Germany</td><td class=\"cell\">Web Intelligence</td>", page);
			Assert.Contains("<td class=\"cell\">Sales Summary</td><td class=\"cell\">Administrator</td><td class=\"cell\">US</td>", page);
			Assert.Contains("<td class=\"cell\">jsmith</td><td class=\"cell\">France</td><td class=\"cell\">Adobe Acrobat</td>", page);
			Assert.Contains("[&#39;6301&#39;]); return false;\">2/1/2007 8:01 AM</a>", page);

			// Each filter is posted from the first page's fields, not from the previous reply, so
			// filters do not build on one another.
			Listed(b.Post(url, Form(page, "rbdList", "completed")).Text, "1002,6020,6021,6022", "6023,6024");
			Listed(b.Post(url, Form(page, "filterByOwnerCheck", "on")).Text, "6020,6022,6023", "1002,6021,6024");
			// Hour 12 with AM is midnight, so the range runs from the start of the first date to
			// the start of the second; 1002 and 6024 fall outside it.
			Listed(b.Post(url, Form(page, "filterByTimeCheck", "on",
				"timeFilterDateStart$dateDisplayTextBox", "11/4/2006", "timeFilterDateStart$hoursDropDownList", "12", "timeFilterDateStart$minutesDropDownList", "00", "timeFilterDateStart$ampmDropDownList", "AM",
				"timeFilterDateEnd$dateDisplayTextBox", "1/16/2007", "timeFilterDateEnd$hoursDropDownList", "12", "timeFilterDateEnd$minutesDropDownList", "00", "timeFilterDateEnd$ampmDropDownList", "AM")).Text,
				"6020,6021,6022,6023", "1002,6024");
			// the dates as the calendar shows them in a 24-hour locale; a date that the locale can't read leaves the list whole
			string de = url + "&pvl=de-DE";
			Listed(b.Post(de, Form(b.Get(de).Text, "filterByTimeCheck", "on", "timeFilterDateStart$dateDisplayTextBox", "04.11.2006", "timeFilterDateStart$hoursDropDownList", "00", "timeFilterDateStart$minutesDropDownList", "00",
				"timeFilterDateEnd$dateDisplayTextBox", "16.01.2007", "timeFilterDateEnd$hoursDropDownList", "00", "timeFilterDateEnd$minutesDropDownList", "00")).Text, "6020,6021,6022,6023", "1002,6024");
			Listed(b.Post(url, Form(page, "filterByTimeCheck", "on", "timeFilterDateStart$dateDisplayTextBox", "31/12/2006", "timeFilterDateEnd$dateDisplayTextBox", "31/1/2007")).Text, "1002,6020,6021,6022,6023,6024", "");

			Assert.Contains("cafAction(&#39;Shared_Pause_PlatformServices&#39;", page);
			// The explorer's cmd field names the custom action and its sel field names the
			// instance; the row's title must read Paused, and then Pending after resume.
			string paused = b.Post(url, Form(page, "UniversalRepositoryExplorer1$cmd", "custom:PauseCustomAction", "UniversalRepositoryExplorer1$sel", "6023")).Text;
			Assert.Equal("Paused", Rows(paused)["6023"]);
			string resumed = b.Post(url, Form(paused, "UniversalRepositoryExplorer1$cmd", "custom:ResumeCustomAction", "UniversalRepositoryExplorer1$sel", "6023")).Text;
			Assert.Equal("Pending", Rows(resumed)["6023"]);
		}

		[Fact]
		public void UsersFilteringAtTheSameTimeKeepTheirOwnFilters()
		{
			string url = "PlatformActions/Shared_History/History.aspx?objId=1001&actId=6001" + SERVICE;
			Browser a = new Browser().LogOn("jsmith", "jsmith1"), b = new Browser().LogOn("Administrator", "Admin123");
			string byOwnerAndTime = Form(a.Get(url).Text, "filterByOwnerCheck", "on", "filterByTimeCheck", "on",
				"timeFilterDateStart$dateDisplayTextBox", "11/4/2006", "timeFilterDateStart$hoursDropDownList", "12", "timeFilterDateStart$minutesDropDownList", "00", "timeFilterDateStart$ampmDropDownList", "AM",
				"timeFilterDateEnd$dateDisplayTextBox", "1/16/2007", "timeFilterDateEnd$hoursDropDownList", "12", "timeFilterDateEnd$minutesDropDownList", "00", "timeFilterDateEnd$ampmDropDownList", "AM");
			string completed = Form(b.Get(url).Text, "rbdList", "completed");
			// Each user posts its own filter 30 times at once, and every reply must list only that
			// user's result, so no filter may leak between sessions.
			System.Threading.Tasks.Parallel.Invoke(
				() => { for (int i = 0; i < 30; i++) Listed(a.Post(url, byOwnerAndTime).Text, "6020,6022", "1002,6021,6024"); },
				() => { for (int i = 0; i < 30; i++) Listed(b.Post(url, completed).Text, "1002,6020,6021,6022", "6023,6024"); });
		}

		[Fact]
		public void StatusActionShowsTheInstanceDetails()
		{
			Browser b = new Browser().LogOn("jsmith", "jsmith1");
			// The history row of instance 6021 must carry the script call that opens its status
			// action.
			Assert.Contains("cafAction(&#39;HistoryStatus&#39;, [&#39;6021&#39;])", b.Get("PlatformActions/Shared_History/History.aspx?objId=1001&actId=6001" + SERVICE).Text);
			string failed = b.Get("PlatformActions/Shared_HistoryStatus/HistoryStatus.aspx?objId=6021" + SERVICE).Text;
			Assert.Contains("<th>Status</th><td>Failed</td>", failed);
			Assert.Contains("<th>Error Message</th><td>The connection to the eFashion database failed.</td>", failed);
			Assert.Contains("<th>Location</th><td>Public Folders/Sales/Sales Summary/</td>", failed);
			Assert.Contains("<th>Parameters</th><td>US</td>", failed);
			string mailed = b.Get("PlatformActions/Shared_HistoryStatus/HistoryStatus.aspx?objId=6022" + SERVICE).Text;
			Assert.Contains("<th>Destination</th><td>Email to jsmith@example.com, subject: Sales Summary (6022)</td>", mailed);
			Assert.Contains("<th>Parameters</th><td>France</td>", mailed);
		}
	}
}
