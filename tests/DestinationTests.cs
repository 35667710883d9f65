/*
 * Drives the destination step of the schedule sequence for Web Intelligence and Desktop
 * Intelligence documents, opened with the query the host uses. It then reopens the step on the
 * document, and for Webi on the new instance, to check that format and destination options were
 * stored. Post imitates a browser: it sends the hidden fields and only the checked radio buttons
 * and boxes scraped from the last reply, then lays explicit name=value pairs over them. Schedule
 * makes the three posts the page expects, in order: choose the format, switch to one destination,
 * then submit the options with okOrCancel=schedule and follow the redirect to the done page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace AnalyticalReporting.Tests
{
	/// <summary>The destination step of the schedule sequence, opened as the host opens it, on Webi and DeskI documents.</summary>
	public class DestinationTests
	{
		private const string Webi = "PlatformActions/WebI_Destination/WebiDestinationFormatAction.aspx", Deski = "PlatformActions/DeskI_Destination/DeskiDestinationFormatAction.aspx";

		private static Reply Open(Browser b, string page, int objId, int actId)
		{
			// objId and id carry the same object; context=schedule, tempObjId, containerId,
			// appKind and the encoded service path complete the query the step reads.
			return b.Get(page + "?objId=" + objId + "&id=" + objId + "&actId=" + actId + "&context=schedule&tempObjId=0&containerId=500&appKind=InfoView&service=%2FAnalyticalReporting%2FInfoView%2Fservice.aspx");
		}

		/// <summary>Posts the page's form as a browser would (hidden fields, checked boxes and radio buttons) with the given name=value pairs over it.</summary>
		private static Reply Post(Browser b, string page, Reply shown, params string[] fields)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			// Group 3 is the optional value attribute and group 5 the checked flag. A hidden input
			// is always sent, a radio or box only when checked, and a checked one with no value is
			// sent as 'on'.
			foreach (Match m in Regex.Matches(shown.Text, "<input type=\"(hidden|radio|checkbox)\" name=\"([^\"]*)\"( value=\"([^\"]*)\")?( checked)?"))
				if (m.Groups[1].Value == "hidden" || m.Groups[5].Success)
					form[HttpUtility.HtmlDecode(m.Groups[2].Value)] = m.Groups[3].Success ? HttpUtility.HtmlDecode(m.Groups[4].Value) : "on";
			// Each field is split at its first '=', so a value may itself contain '='; everything
			// after the first sign is the value.
			foreach (string f in fields)
				form[f.Substring(0, f.IndexOf('='))] = f.Substring(f.IndexOf('=') + 1);
			return b.Post(page, string.Join("&", form.Select(kv => HttpUtility.UrlEncode(kv.Key) + "=" + HttpUtility.UrlEncode(kv.Value))));
		}

		/// <summary>Chooses the format, then the destination alone, then finishes with its options; returns the host's done page.</summary>
		private static string Schedule(Browser b, string page, int objId, int actId, string format, string dest, params string[] options)
		{
			return Schedule(b, page, Open(b, page, objId, actId), format, dest, options);
		}

		internal static string Schedule(Browser b, string page, Reply shown, string format, string dest, params string[] options)
		{
			// Every format option on the page becomes Name=true or Name=false, so only the
			// requested one is on. For example, with options Webi and Pdf and format Pdf, the post
			// carries Webi=false and Pdf=true.
			string[] formats = Regex.Matches(shown.Text, "name=\"selectedFormat\" value=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value + (m.Groups[1].Value == format ? "=true" : "=false")).ToArray();
			shown = Post(b, page, shown, formats.Concat(new[] { "selectedFormat=" + format, "cmdMultiFormat=chgDoc" }).ToArray());
			// Every known destination is posted, the chosen one as 'on' and the rest empty, so
			// exactly one is switched on; the legend check confirms the switch before the options
			// are sent.
			shown = Post(b, page, shown, Dests.Select(d => d + "=" + (d == dest ? "on" : "")).Concat(new[] { "cmdMultiFormat=chgDest" }).ToArray());
			Assert.Contains("<legend>" + dest + "</legend>", shown.Text);
			// The caller's options come after the fixed pairs and override anything scraped; the
			// reply has to be a 302 before its Location is followed.
			Reply done = Post(b, page, shown, new[] { "isDefaultOption=false", "okOrCancel=schedule" }.Concat(options).ToArray());
			Assert.Equal(302, done.Status);
			return b.Get(done.Header("Location")).Text;
		}

		/// <summary>
		/// Destinations that the chgDest post toggles; each is sent explicitly, so their order does
		/// not matter.
		/// </summary>
		private static readonly string[] Dests = { "CrystalEnterprise.Managed", "CrystalEnterprise.DiskUnmanaged", "CrystalEnterprise.Ftp", "CrystalEnterprise.Smtp" };

		[Fact]
		public void WebiDestinationsAreKeptOnTheObjectAndItsInstance()
		{
			Browser b = new Browser().LogOn("Administrator", "Admin123");
			string done = Schedule(b, Webi, 1001, 5006, "Pdf", "CrystalEnterprise.Smtp", "smtpTo=ann@example.com; bob@example.com", "smtpSubject=Sales %SI_NAME%", "smtpUseAttachmentChk=on", "smtpFileType=specified", "smtpFilename=sales_%SI_ID%.%EXT%");
			// The instance id is read from the done page's text; the object and that instance must
			// both show the saved mail settings and the Pdf format.
			int instance = int.Parse(Regex.Match(done, @"Scheduled: Sales Summary \(instance (\d+)\)").Groups[1].Value);
			foreach (int id in new[] { 1001, instance })
			{
				string again = Open(b, Webi, id, 5006).Text;
				Assert.Contains("name=\"smtpTo\" value=\"ann@example.com; bob@example.com\"", again);
				Assert.Contains("name=\"smtpFilename\" value=\"sales_%SI_ID%.%EXT%\"", again);
				Assert.Contains("value=\"Pdf\" checked", again);
			}

			// the inbox of a searched user and a group
			Reply inbox = Post(b, Webi, Open(b, Webi, 1001, 5006), "CrystalEnterprise.Smtp=", "CrystalEnterprise.Managed=on", "cmdMultiFormat=chgDest");
			// doSearch filters the user list by the typed substring; only the matching user may be
			// listed.
			Reply found = Post(b, Webi, inbox, "isDefaultOption=false", "inboxFilter=smi", "okOrCancel=doSearch");
			Assert.Contains("value=\"101\"/>jsmith", found.Text);
			Assert.DoesNotContain(">rbrown<", found.Text);
			Assert.Equal(302, Post(b, Webi, found, "inboxSelectedInboxes=101", "inboxSelectedGroups=2", "okOrCancel=schedule").Status);

			// cancel leaves the inbox destination as it was
			Reply cancel = Post(b, Webi, Post(b, Webi, Open(b, Webi, 1001, 5006), "CrystalEnterprise.Managed=", "CrystalEnterprise.DiskUnmanaged=on", "cmdMultiFormat=chgDest"), "isDefaultOption=false", "diskDirectory=/tmp", "okOrCancel=cancel");
			Assert.Contains("result=cancel", cancel.Header("Location"));
			string kept = Open(b, Webi, 1001, 5006).Text;
			Assert.Contains("<legend>CrystalEnterprise.Managed</legend>", kept);
			Assert.Contains("value=\"101\" checked=\"checked\"/>jsmith", kept);
			Assert.Contains("value=\"2\" checked=\"checked\"/>Administrators", kept);
		}

		[Fact]
		public void DeskiDestinationsToDiskAndFtpAreKeptOnTheObject()
		{
			Browser b = new Browser().LogOn("Administrator", "Admin123");
			// The disk password is stored but shown back masked, as checked below.
			Assert.Contains("Scheduled: Revenue by Region", Schedule(b, Deski, 1010, 5007, "Rtf", "CrystalEnterprise.DiskUnmanaged", "diskDirectory=/reports/out", "diskFileType=specified", "diskFilename=%SI_NAME%.%EXT%", "diskUser=svc", "diskPassword=secret"));
			string disk = Open(b, Deski, 1010, 5007).Text;
			Assert.Contains("name=\"diskDirectory\" value=\"/reports/out\"", disk);
			Assert.Contains("name=\"diskFilename\" value=\"%SI_NAME%.%EXT%\"", disk);
			Assert.Contains("name=\"diskPassword\" value=\"********\"", disk);
			Assert.Contains("value=\"Rtf\" checked", disk);

			Schedule(b, Deski, 1010, 5007, "Excel", "CrystalEnterprise.Ftp", "ftpHost=ftp.example.org", "ftpPort=2121", "ftpUser=up", "ftpPassword=pw", "ftpDirectory=in", "ftpFileType=default");
			string ftp = Open(b, Deski, 1010, 5007).Text;
			Assert.Contains("name=\"ftpHost\" value=\"ftp.example.org\"", ftp);
			Assert.Contains("name=\"ftpPort\" value=\"2121\"", ftp);
			Assert.Contains("name=\"ftpDirectory\" value=\"in\"", ftp);
			Assert.Contains("value=\"Excel\" checked", ftp);
		}

		[Fact]
		public void DeskiDestinationIsScheduledWhenAnotherStepHasDroppedItsStateFromTheSession()
		{
			Browser b = new Browser().LogOn("Administrator", "Admin123");
			// The page is fetched before the other step is cancelled, so Schedule starts from a
			// reply whose server-side state is already gone.
			Reply shown = Open(b, Deski, 1010, 5007);
			// the formats step of the publication, cancelled meanwhile, drops the state that the destination step kept
			Post(b, "PlatformActions/Webi_Format/WebiFormatAction.aspx", Open(b, "PlatformActions/Webi_Format/WebiFormatAction.aspx", 1030, 5004), "okOrCancel=cancel");
			Assert.Contains("Scheduled: Revenue by Region", Schedule(b, Deski, shown, "Pdf", "CrystalEnterprise.Ftp", "ftpHost=ftp.example.net", "ftpDirectory=out"));
			Assert.Contains("name=\"ftpHost\" value=\"ftp.example.net\"", Open(b, Deski, 1010, 5007).Text);
		}

		[Fact]
		public void DeskiDestinationOfAnObjectScheduledToTheDefaultLocationOpens()
		{
			// Headcount's one destination has no name: the default location
			Reply shown = Open(new Browser().LogOn("Administrator", "Admin123"), Deski, 1012, 5007);
			// Even though the stored destination has no name, the page must answer 200 and still
			// render the destination choices.
			Assert.Equal(200, shown.Status);
			Assert.Contains("name=\"CrystalEnterprise.Ftp\"", shown.Text);
		}
	}
}
