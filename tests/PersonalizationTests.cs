/*
 * Checks that profile targets and field mappings chosen on the personalization pages of
 * publication 1030 are stored and shown again on reopening, first for Web Intelligence and then
 * for Desktop Intelligence documents. Link takes a page's URL from the start page, Post resubmits
 * the page's hidden fields with chosen fields set, and Options reads a combo box's values with the
 * selected one first. Each refresh post adds a target or a filter field to one document and
 * returns the page with that row, so the next post must start from that reply. hiddenSubmit=OK
 * saves and redirects to the host's done page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace AnalyticalReporting.Tests
{
	/// <summary>The personalization of the publication's documents (Web Intelligence, then Desktop Intelligence), from the start page.</summary>
	public class PersonalizationTests
	{
		/// <summary>The start page's link to the page for the publication.</summary>
		private static string Link(Browser b, string page)
		{
			string start = b.Get("InfoView/start.aspx").Text;
			// The '&' after objId=1030 keeps longer ids from matching; the last test's Replace of
			// "=1030&" relies on this same shape.
			return HttpUtility.HtmlDecode(Regex.Match(start, "href=\"([^\"]*" + page + "\\?objId=1030&[^\"]*)\"").Groups[1].Value);
		}

		/// <summary>Posts the page's hidden fields with the given fields set, as the page's scripts do.</summary>
		private static Reply Post(Browser b, string url, string page, params string[] set)
		{
			Dictionary<string, string> f = new Dictionary<string, string>();
			// The lookahead requires type="hidden" anywhere in the tag, while name and value are
			// then read in that order.
			foreach (Match m in Regex.Matches(page, "<input (?=[^>]*type=\"hidden\")[^>]*name=\"([^\"]*)\"[^>]*value=\"([^\"]*)\""))
				f[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value);
			for (int i = 0; i < set.Length; i += 2)
				f[set[i]] = set[i + 1];
			return b.Post(url, string.Join("&", f.Select(p => HttpUtility.UrlEncode(p.Key) + "=" + HttpUtility.UrlEncode(p.Value))));
		}

		/// <summary>The options of a combo box, the selected one first.</summary>
		private static string[] Options(string page, string id)
		{
			string select = Regex.Match(page, "<SELECT[^>]* id=\"" + Regex.Escape(id) + "\".*?</SELECT>", RegexOptions.Singleline).Value;
			// OrderBy on whether the ' selected' group is empty is a stable sort: the selected
			// option comes first and the rest keep page order. With none selected, index 0 is
			// simply the first option.
			return Regex.Matches(select, "<OPTION( selected)? value=\"([^\"]*)\"").Cast<Match>()
				.OrderBy(m => m.Groups[1].Length == 0).Select(m => HttpUtility.HtmlDecode(m.Groups[2].Value)).ToArray();
		}

		[Fact]
		public void WebiTargetsAndFieldMappingsStayOnThePublication()
		{
			Browser b = new Browser().LogOn("Administrator", "Admin123");
			string url = Link(b, "personalizationshared.aspx"), page = b.Get(url).Text;
			Assert.Contains("Sales Summary", page);
			Assert.Contains("Country - Sales", Options(page, "addFilterFieldComboBoxR1001"));
			// The $cmd field names the explorer that handles the post; refresh adds the target or
			// field named in the add fields to document 1003.
			page = Post(b, url, page, "Parameter_Recipient_Mapping_URE$cmd", "refresh", "addGlobalTargetDocId", "1003", "addGlobalTargetNewName", "Country").Text;
			page = Post(b, url, page, "Filter_Recipient_Mapping_URE$cmd", "refresh", "addFilterFieldDocId", "1003", "addFilterFieldNewFieldName", "City - Customers").Text;
			// F0 is City - Customers, the first field added, and it is given the Region profile in
			// the same post that adds a second field.
			page = Post(b, url, page, "Filter_Recipient_Mapping_URE$cmd", "refresh", "addFilterFieldDocId", "1003", "addFilterFieldNewFieldName", "Customer Name - Customers",
				"EntRecMapComboTfR1003F0", "Region").Text;
			// Index 1 is the first option that is not selected, so the column chosen differs from
			// the one shown now.
			string column = Options(page, "DynRecMapComboTfR1003F1")[1];
			Reply done = Post(b, url, page, "DynRecMapComboTfR1003F1", column, "hiddenSubmit", "OK");
			Assert.Contains("InfoView/done.aspx?result=done", done.Header("Location"));

			// reopened: the fields with a mapping in the order of the document's dictionary
			page = b.Get(url).Text;
			Assert.Equal("Country", Options(page, "changeGlobalTargetComboBoxR1003FCountry")[0]);
			// On reopening, the rows are re-indexed in dictionary order, so the field added second
			// is now F0. The column set on F1 before saving is therefore read from F0, and the
			// Region profile set on F0 is read from F1.
			Assert.Equal(new[] { "Customer Name - Customers", "City - Customers" },
				Regex.Matches(page, "id=\"changeFilterFieldComboBoxR1003F([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value));
			Assert.Equal(column, Options(page, "DynRecMapComboTfR1003F0")[0]);
			Assert.Equal("Region", Options(page, "EntRecMapComboTfR1003F1")[0]);

			// jsmith may not read the Salary Band profile of Customer List
			b = new Browser().LogOn("jsmith", "jsmith1");
			// A denied profile is reported as text on the page, which is still returned.
			Assert.Contains("You do not have the right to view one or more of the profiles", b.Get(Link(b, "personalizationshared.aspx")).Text);
		}

		[Fact]
		public void DeskiTargetsAndFieldMappingsStayOnThePublication()
		{
			Browser b = new Browser().LogOn("Administrator", "Admin123");
			string url = Link(b, "personalization.aspx"), page = b.Get(url).Text;
			Assert.Contains("Headcount", page);
			Assert.Equal("Region", Options(page, "EntRecMapComboTfR1010F0")[0]);
			page = Post(b, url, page, "Parameter_Recipient_Mapping_URE$cmd", "refresh", "addGlobalTargetDocId", "1012", "addGlobalTargetNewName", "Country").Text;
			page = Post(b, url, page, "Filter_Recipient_Mapping_URE$cmd", "refresh", "addFilterFieldDocId", "1012", "addFilterFieldNewFieldName", "foo").Text;
			// The change fields rename the field whose old name is empty to Store name in the same
			// post that gives F0 the Region profile.
			page = Post(b, url, page, "Filter_Recipient_Mapping_URE$cmd", "refresh", "EntRecMapComboTfR1012F0", "Region",
				"changeFilterFieldDocId", "1012", "changeFilterFieldOldFieldName", "", "changeFilterFieldNewFieldName", "Store name").Text;
			page = Post(b, url, page, "Filter_Recipient_Mapping_URE$cmd", "refresh", "addFilterFieldDocId", "1012", "addFilterFieldNewFieldName", "foo",
				"changeFilterFieldDocId", "1012", "changeFilterFieldOldFieldName", "", "changeFilterFieldNewFieldName", "Department").Text;
			Assert.Contains("InfoView/done.aspx?result=done", Post(b, url, page, "DynRecMapComboTfR1012F1", "Country", "hiddenSubmit", "OK").Header("Location"));

			page = b.Get(url).Text;
			Assert.Equal("Country", Options(page, "changeGlobalTargetComboBoxR1012FCountry")[0]);
			Assert.Contains("id=\"changeFilterFieldComboBoxR1012FStore name\" value=\"Store name\"", page);
			Assert.Equal("Region", Options(page, "EntRecMapComboTfR1012F0")[0]);
			Assert.Equal("Country", Options(page, "DynRecMapComboTfR1012F1")[0]);
			// No profile was posted for field 1, so its combo shows Not specified first.
			Assert.Equal("Not specified", Options(page, "EntRecMapComboTfR1012F1")[0]);
		}

		[Fact]
		public void DocumentsWithoutSavedTargetsOpen()
		{
			// Quarterly Sales Pack: the same documents, none with a saved profile target yet
			Browser b = new Browser().LogOn("Administrator", "Admin123");
			// Swapping the objId in the 1030 link opens publication 1036 with the same other
			// parameters.
			Assert.Contains("Headcount", b.Get(Link(b, "personalization.aspx").Replace("=1030&", "=1036&")).Text);
			Assert.Contains("Sales Summary", b.Get(Link(b, "personalizationshared.aspx").Replace("=1030&", "=1036&")).Text);
		}
	}
}
