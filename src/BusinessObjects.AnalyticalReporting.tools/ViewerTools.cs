using System;

namespace BusinessObjects.AnalyticalReporting.tools
{
	/// <summary>
	/// Helpers of the viewer pages.
	/// </summary>
	public class ViewerTools
	{
		/// <summary>
		/// Escapes backslashes and quotes so that the string can stand inside a quoted JavaScript string.
		/// </summary>
		public static string EscapeQuotes(string s)
		{
			if (s == null)
				return "";
			return s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "\\'");
		}
	}
}
