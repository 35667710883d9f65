/*
 * Checks the host-facing basics: the stored-file view streams a file or redirects to the error
 * service, the icon pages return plug-in pictures, and the cleanup page ends the session. Expected
 * bytes are read from the data folder next to the web root, so each response body is compared byte
 * for byte with the file on disk.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace AnalyticalReporting.Tests
{
	/// <summary>The host's start, the stored-file view, the plug-in icons and the clean-up at logoff.</summary>
	public class FoundationTests
	{
		private static byte[] DataFile(string name) { return File.ReadAllBytes(Path.Combine(Browser.WebRoot, "..", "stubs", "data", name)); }

		[Fact]
		public void ViewContentStreamsTheStoredFileOrSendsToTheErrorService()
		{
			Browser b = new Browser().LogOn("jsmith", "jsmith1");
			string start = b.Get("InfoView/start.aspx").Text;
			string link = System.Web.HttpUtility.HtmlDecode(Regex.Match(start, "href=\"([^\"]*viewContent.aspx\\?objId=1020[^\"]*)\"").Groups[1].Value);
			Reply pdf = b.Get(link);
			Assert.Equal(200, pdf.Status);
			Assert.Equal("application/pdf", pdf.Header("Content-Type"));
			Assert.Equal(DataFile("files/annual_report.pdf"), pdf.Body);

			// An id with no object must answer 302 to the service with service=error rather than
			// an error status.
			Reply missing = b.Get("PlatformActions/Shared/viewContent.aspx?id=999999&service=%2fAnalyticalReporting%2fInfoView%2fservice.aspx");
			Assert.Equal(302, missing.Status);
			Assert.Contains("InfoView/service.aspx?service=error", missing.Header("Location"));
		}

		[Fact]
		public void IconPagesGiveThePluginPicture()
		{
			Browser b = new Browser().LogOn("jsmith", "jsmith1");
			Reply icon = b.Get("PlatformActions/Shared/getIcon.aspx?progID=CrystalEnterprise.Webi");
			Assert.Equal("image/jpeg", icon.Header("Content-Type"));
			Assert.Equal(DataFile("images/webi.jpg"), icon.Body);
			Assert.Equal(DataFile("images/fullclient.jpg"), b.Get("PlatformActions/Shared_DataProvider/GetDeskiIcon.aspx").Body);
			Assert.Equal(DataFile("images/crystalreport.jpg"), b.Get("PlatformActions/Shared_DataProvider/GetIcon.aspx?progID=CrystalEnterprise.Report").Body);
		}

		[Fact]
		public void CleanupEndsTheSession()
		{
			Browser b = new Browser().LogOn("jsmith", "jsmith1");
			Assert.Equal(200, b.Get("PlatformActions/Shared/getIcon.aspx?progID=CrystalEnterprise.Webi").Status);
			Assert.Contains("AR cleaned up", b.Get("PlatformApplicationActions/Cleanup.aspx?appKind=InfoView").Text);
			Reply after = b.Get("PlatformActions/Shared/getIcon.aspx?progID=CrystalEnterprise.Webi");
			// After cleanup the same request is redirected to the logon page, so the session no
			// longer counts as logged on.
			Assert.Equal(302, after.Status);
			Assert.Contains("InfoView/logon.aspx", after.Header("Location"));
		}
	}
}
