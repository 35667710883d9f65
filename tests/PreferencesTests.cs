/*
 * Drives the preference pages through a Browser logged on as one user. Open scrapes the start page
 * for the link whose text is the action name, keeps it in the link field and loads it, and Submit
 * posts the page's form back to that same link. Because Submit always targets the last opened
 * link, tests that keep two pages open save and restore link by hand. The tests reopen a page
 * after each submit and read the stored values from the inputs marked checked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace AnalyticalReporting.Tests
{
	/// <summary>Web Intelligence and Desktop Intelligence preferences, opened from the start page for the logged-on user.</summary>
	public class PreferencesTests
	{
		/// <summary>
		/// URL of the most recently opened action: Open sets it and Submit posts to it, so it is
		/// the only state carried between calls.
		/// </summary>
		private string link;

		/// <summary>Opens the action from the user's settings on the start page.</summary>
		private string Open(Browser b, string action)
		{
			string start = b.Get("InfoView/start.aspx").Text;
			// The href is HTML-encoded in the markup (for example &amp; between parameters), so it
			// is decoded before being requested; when no anchor matches, Groups[1].Value is an
			// empty string.
			link = HttpUtility.HtmlDecode(Regex.Match(start, "href=\"([^\"]*)\">" + action + "</a>").Groups[1].Value);
			return b.Get(link).Text;
		}

		/// <summary>Posts the page's form back (to the opened link) with its hidden fields, the given fields winning.</summary>
		private string Submit(Browser b, string page, string fields)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			// Only hidden inputs whose name comes before value in the tag are picked up; a
			// repeated name keeps the last value because the indexer overwrites.
			foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]*)\"[^>]*value=\"([^\"]*)\""))
				form[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value);
			// Each pair is split at its first '=', so a value may contain '=' but not '&';
			// "cmd=ok&viewMode=P" sets cmd to ok and viewMode to P, overriding any hidden field of
			// the same name.
			foreach (string pair in fields.Split('&'))
				form[pair.Split('=')[0]] = pair.Substring(pair.IndexOf('=') + 1);
			// Values are URL-encoded but keys are sent as they are.
			return b.Post(link, string.Join("&", form.Select(kv => kv.Key + "=" + HttpUtility.UrlEncode(kv.Value)))).Text;
		}

		/// <summary>
		/// True when an input with this name carries checked later in the same tag, and, for a
		/// non-null value, has that value between name and checked; null matches any value, as for
		/// the drillPrompt and drillSync checkboxes.
		/// </summary>
		private static bool Checked(string page, string name, string value)
		{
			return Regex.IsMatch(page, "<input[^>]*name=\"" + name + "\"" + (value == null ? "" : "[^>]*value=\"" + Regex.Escape(value) + "\"") + "[^>]*checked", RegexOptions.IgnoreCase);
		}

		[Fact]
		public void WebiPreferencesShowStoreCancelAndPickADefaultUniverse()
		{
			Browser b = new Browser().LogOn("Administrator", "Admin123");
			string page = Open(b, "Web Intelligence Preferences");
			// The values expected before anything is saved for this user.
			Assert.True(Checked(page, "viewMode", "H") && Checked(page, "reportPanel", "J") && Checked(page, "drillSession", "existing"));
			Assert.Contains("No default universe", page);

			Assert.Contains("done", Submit(b, page, "cmd=ok&viewMode=P&reportPanel=R&useUCL=false&drillSession=duplicate&drillPrompt=on"));
			page = Open(b, "Web Intelligence Preferences");
			Assert.True(Checked(page, "viewMode", "P") && Checked(page, "reportPanel", "R") && Checked(page, "useUCL", "false"));
			// drillSync was not posted, so it is expected unchecked after the save.
			Assert.True(Checked(page, "drillSession", "duplicate") && Checked(page, "drillPrompt", null) && !Checked(page, "drillSync", null));

			Assert.Contains("cancel", Submit(b, page, "cmd=cancel&viewMode=H"));
			page = Open(b, "Web Intelligence Preferences");
			// The cancelled viewMode=H is not stored; P from the earlier save remains.
			Assert.True(Checked(page, "viewMode", "P"));

			string list = Submit(b, page, "cmd=unvlist");
			// The connection value of the eFashion entry is read from the universe list so it can
			// be sent back with the choice.
			string efashion = Regex.Match(list, "value=\"([^\"]*)\" onclick=\"[^\"]*\" title=\"eFashion\"").Groups[1].Value;
			Assert.Contains("Island Resorts Marketing", list);
			// unvlist_ok returns the preferences page with the chosen universe, which is stored
			// only by the cmd=ok that follows.
			page = Submit(b, list, "cmd=unvlist_ok&defaultunvName=eFashion&defaultunvConnection=" + HttpUtility.HtmlDecode(efashion));
			Assert.Contains("eFashion", page);
			Assert.Contains("done", Submit(b, page, "cmd=ok"));
			page = Open(b, "Web Intelligence Preferences");
			Assert.Contains("eFashion", page);
			// Saving the universe keeps the viewMode stored earlier.
			Assert.True(Checked(page, "viewMode", "P"));
		}

		[Fact]
		public void DeskiPreferencesStoreTheViewMode()
		{
			Browser b = new Browser().LogOn("Administrator", "Admin123");
			string page = Open(b, "Desktop Intelligence Preferences");
			Assert.True(Checked(page, "viewmode", "H"));
			Assert.Contains("done", Submit(b, page, "cmd=ok&viewmode=B"));
			Assert.True(Checked(Open(b, "Desktop Intelligence Preferences"), "viewmode", "B"));
		}

		[Fact]
		public void PreferencesChangedMeanwhileAreNotOverwritten()
		{
			Browser b = new Browser().LogOn("jsmith", "jsmith1");
			// deskiLink is kept because opening the Web Intelligence page overwrites link.
			string deski = Open(b, "Desktop Intelligence Preferences"), deskiLink = link;
			// the user object is saved by the other preferences page while this one is open
			string webi = Open(b, "Web Intelligence Preferences");
			Assert.Contains("result=done", Submit(b, webi, "cmd=ok&viewMode=H"));
			link = deskiLink;
			// The Desktop Intelligence page was loaded before the other save, so its post is
			// expected not to report result=done.
			Assert.DoesNotContain("result=done", Submit(b, deski, "cmd=ok&viewmode=H"));

			webi = Open(b, "Web Intelligence Preferences");
			string webiLink = link;
			// The same check in the other order: the Desktop page saves first and the older Web
			// Intelligence page is refused.
			Assert.Contains("result=done", Submit(b, Open(b, "Desktop Intelligence Preferences"), "cmd=ok&viewmode=H"));
			link = webiLink;
			Assert.DoesNotContain("result=done", Submit(b, webi, "cmd=ok&viewMode=H"));
			Assert.True(Checked(Open(b, "Web Intelligence Preferences"), "viewMode", "H"));
		}

		[Fact]
		public void PreferencesInASinglePageSequenceGoToTheParent()
		{
			Browser b = new Browser().LogOn("mlee", "mlee1");
			foreach (string action in new[] { "Web Intelligence Preferences", "Desktop Intelligence Preferences" })
			{
				// opened alone in a page of its own, the action hands its changes to the parent page
				Open(b, action);
				// An empty context parameter is replaced by singlepage; if the link has no
				// "context=&", Replace leaves it unchanged.
				link = link.Replace("context=&", "context=singlepage&");
				// The rewritten link is loaded again so the posted form carries the single-page
				// page's hidden fields.
				Assert.Contains("parent.submitNext", Submit(b, b.Get(link).Text, "cmd=ok"));
			}
		}
	}
}
