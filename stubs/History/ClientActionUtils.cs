// Stand-in for the BusinessObjects Enterprise platform: what the date-time control of the client actions asks of
// the platform (the path of the application's scripts, the date pattern for the calendar's script, the user's
// culture), and the platform's English locale.
using System;
using System.Globalization;
using System.Text;
using System.Web;

namespace BusinessObjects.Enterprise.WebUtil.clientaction
{
	public class Utilities
	{
		/// <summary>What leads, after "..", from the folder of the current page to the root of the application, ending
		/// with '/': the pages write "..{0}Calendar/calendar.js".</summary>
		public static string GetApplicationPath()
		{
			HttpRequest request = HttpContext.Current.Request;
			string page = VirtualPathUtility.ToAppRelative(request.FilePath);
			int depth = page.Split('/').Length - 2;
			StringBuilder sb = new StringBuilder("/");
			for (int i = 1; i < depth; i++)
				sb.Append("../");
			return sb.ToString();
		}

		/// <summary>A script that gives the calendar's script the date pattern (.NET form, e.g. M/d/yyyy), the names of
		/// the months and the short names of the days of the locale.</summary>
		public static string FormatJsDate(string pattern, CultureInfo locale)
		{
			DateTimeFormatInfo f = locale.DateTimeFormat;
			StringBuilder sb = new StringBuilder("<script type=\"text/javascript\">\nvar L_DATE_PATTERN=\"")
				.Append(HttpUtility.JavaScriptStringEncode(pattern)).Append("\";\nvar L_MONTHS=[");
			for (int i = 0; i < 12; i++)
				sb.Append(i > 0 ? "," : "").Append('"').Append(HttpUtility.JavaScriptStringEncode(f.MonthNames[i])).Append('"');
			sb.Append("];\nvar L_DAYS=[");
			for (int i = 0; i < 7; i++)
				sb.Append(i > 0 ? "," : "").Append('"').Append(HttpUtility.JavaScriptStringEncode(f.AbbreviatedDayNames[i])).Append('"');
			return sb.Append("];\n</script>\n").ToString();
		}
	}

	/// <summary>The InfoView page the client actions run in.</summary>
	public class InfoViewPage
	{
		/// <summary>The culture of the user of the request (the lang parameter, else the user's locale).</summary>
		public static CultureInfo UserCulture
		{
			get
			{
				HttpRequest request = HttpContext.Current.Request;
				return ActionHelper.GetLocale(request, ActionHelper.GetEnterpriseSession(request));
			}
		}
	}
}

namespace BusinessObjects.CELIB.Conversion
{
	public class LocaleConversion
	{
		public static readonly CultureInfo ENGLISH = CultureInfo.GetCultureInfo("en-US");
	}
}
