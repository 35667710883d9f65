/*
 * Exercises the Dynamic Recipients dialog of object 1030. Open finds the dialog's properties link
 * on the start page and follows the iframe inside it to the recipients tab, returning both the
 * dialog URL and the tab's markup. Post resubmits the tab's hidden fields with overrides to one
 * fixed page, so each step builds on the markup of the previous reply. Pressing OK yields a
 * temporary id through parent.dataProviderSubmit, and posting that id to the dialog URL stores it
 * on the publication, which the next Open reads back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace AnalyticalReporting.Tests
{
	/// <summary>The dynamic recipients of a publication, from the host's start page.</summary>
	public class RecipientsTests
	{
		/// <summary>
		/// Every Post goes to this page, whichever reply its markup came from.
		/// </summary>
		private const string Page = "PlatformActions/Shared_DataProvider/SharedDataProvider.aspx";

		/// <summary>
		/// Returns the HTML-decoded first group of the first match, or an empty string when nothing
		/// matches.
		/// </summary>
		private static string Find(string text, string pattern) { return HttpUtility.HtmlDecode(Regex.Match(text, pattern).Groups[1].Value); }

		/// <summary>Posts the page's form: its hidden fields, changed by the given ones.</summary>
		private static string Post(Browser b, string page, params string[] changes)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			// An id attribute may stand before or after name, but value must follow directly.
			foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" (?:id=\"[^\"]*\" )?name=\"([^\"]*)\"(?: id=\"[^\"]*\")? value=\"([^\"]*)\""))
				form[HttpUtility.HtmlDecode(m.Groups[1].Value)] = HttpUtility.HtmlDecode(m.Groups[2].Value);
			// changes is read as name, value pairs, so it must have an even count; a pair
			// overrides a hidden field of the same name.
			for (int i = 0; i < changes.Length; i += 2)
				form[changes[i]] = changes[i + 1];
			// Unlike PreferencesTests, keys are URL-encoded too.
			return b.Post(Page, string.Join("&", form.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value)))).Text;
		}

		/// <summary>Opens the publication's Dynamic Recipients dialog from the start page: the dialog and its tab.</summary>
		private static string[] Open(Browser b)
		{
			// The & after 1030 keeps longer ids that start with 1030 from matching.
			string dialog = Find(b.Get("InfoView/start.aspx").Text, "href=\"([^\"]*properties.aspx\\?objId=1030&[^\"]*)\"");
			// Index 0 is the dialog URL used to save, index 1 is the tab's markup used for the
			// posts.
			return new string[] { dialog, b.Get(Find(b.Get(dialog).Text, "<iframe[^>]* src=\"([^\"]*)\"")).Text };
		}

		[Fact]
		public void MapsAndChoosesRecipientsThenTheDialogSavesThemOnThePublication()
		{
			Browser b = new Browser().LogOn("Administrator", "Admin123");
			// an opening left unsaved, then one that adds to the publication's recipients and keeps its exclusion
			Post(b, Open(b)[1], "command", "addToExclude", "availableSelection", "C005;Jones;jones@example.com", "URE_Excluded$cmd", "refresh");
			string[] opened = Open(b);
			// availableSelection holds several entries separated by a tab, each as id;name;email.
			string page = Post(b, opened[1], "command", "addToSelected", "availableSelection", "C004;Gentil;gentil@example.com\tC005;Jones;jones@example.com", "URE_Selected$cmd", "refresh");
			// The number in parent.dataProviderSubmit('n') is posted as tempObjId to the dialog
			// URL, which saves the selection.
			b.Post(opened[0], "tempObjId=" + Find(Post(b, page, "hiddenSubmit", "OK"), "parent.dataProviderSubmit\\('(\\d+)'\\)"));
			page = Open(b)[1];
			string selected = Find(page, "(<div id=\"URE_Selected\"[\\s\\S]*?</div>)"), excluded = Find(page, "(<div id=\"URE_Excluded\"[\\s\\S]*?</div>)");
			// The matched ids are sorted so the check does not depend on the order on the page.
			Assert.Equal(new[] { "C001", "C002", "C004", "C005" }, Regex.Matches(selected, "value=\"(C\\d+)\"").Cast<Match>().Select(m => m.Groups[1].Value).OrderBy(v => v));
			// C005, excluded only in the unsaved opening, is not among the exclusions.
			Assert.Equal(new[] { "C003" }, Regex.Matches(excluded, "value=\"(C\\d+)\"").Cast<Match>().Select(m => m.Groups[1].Value));

			opened = Open(b);
			// The inner post switches the tab to browsing sources and the outer one opens an entry
			// of the source list.
			page = Post(b, Post(b, opened[1], "refresh", "browse", "showURE", "true"), "UREPubSource$cmd", "open:1:23");
			Assert.Contains("Customer List", page);
			Assert.Contains("Headcount", page);

			// a document without data providers is refused with the reason, then another is chosen
			Assert.Contains("The document 4913 has no data provider", Post(b, page, "refresh", "changeReport", "reportId", "4913", "reportName", ""));
			// 1003 is accepted, and its Customers data provider comes back selected.
			page = Post(b, page, "refresh", "changeReport", "reportId", "1003", "reportName", "");
			Assert.Contains("<option value=\"Customers\" selected = \"selected\">", page);
			// Maps the id, name and email columns; with useEntireList false, single entries are
			// offered for selection.
			page = Post(b, page, "refresh", "changeColumn", "recipientIdColumn", "Customer Id", "recipientFullNameColumn", "Customer Name",
				"recipientEmailColumn", "Email", "useEntireList", "false");
			Assert.Contains("value=\"C004;Gentil;gentil@example.com\"", page);
			page = Post(b, page, "command", "addToSelected", "availableSelection", "C004;Gentil;gentil@example.com\tC005;Jones;jones@example.com", "URE_Selected$cmd", "refresh");
			page = Post(b, page, "command", "addToExclude", "availableSelection", "C001;Baker;baker@example.com", "URE_Excluded$cmd", "refresh");
			// Chosen entries are shown as "id - name".
			Assert.Contains("C005 - Jones", page);
			Assert.Contains("C001 - Baker", page);

			string temp = Find(Post(b, page, "hiddenSubmit", "OK"), "parent.dataProviderSubmit\\('(\\d+)'\\)");
			Assert.Contains("Saved: Monthly Sales Pack.", b.Post(opened[0], "tempObjId=" + temp).Text);

			page = Open(b)[1];
			Assert.Contains("<option value=\"Customer Name\" selected = \"selected\">", page);
			Assert.Contains("<option value=\"Email\" selected = \"selected\">", page);
			selected = Find(page, "(<div id=\"URE_Selected\"[\\s\\S]*?</div>)");
			excluded = Find(page, "(<div id=\"URE_Excluded\"[\\s\\S]*?</div>)");
			Assert.Contains("value=\"C004\"", selected);
			Assert.Contains("value=\"C005\"", selected);
			// C002, selected before, is not in the selection saved from the new source.
			Assert.DoesNotContain("C002", selected);
			Assert.Contains("value=\"C001\"", excluded);
		}
	}
}
