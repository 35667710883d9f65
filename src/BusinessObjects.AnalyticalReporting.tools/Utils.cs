using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Web;
using System.Web.SessionState;
using CrystalDecisions.Enterprise;
using BusinessObjects.ReportEngine;
using BusinessObjects.AnalyticalReporting.Shared;

namespace BusinessObjects.AnalyticalReporting.tools
{
	/// <summary>
	/// Helpers of the actions for languages and report engines.
	/// </summary>
	public class Utils
	{
		/// <summary>
		/// Tells whether the actions' resources are installed for a language: the neutral resources are English,
		/// other languages need their satellite resources.
		/// </summary>
		/// <param name="language">a language as Utility.getSupportedLanguage returns it (en, fr, zh_CN ...)</param>
		public bool IsInstalledLanguage(string language)
		{
			if (language == null || language.Length == 0)
				return false;
			if (language.Equals("en"))
				return true;
			try
			{
				CultureInfo culture = new CultureInfo(language.Replace('_', '-'));
				ResourceManager rm = new ResourceManager(Utility.AR_RESOURCE_FILENAME, Assembly.GetExecutingAssembly());
				return rm.GetResourceSet(culture, true, false) != null;
			}
			catch (ArgumentException)
			{
				return false;
			}
			catch (MissingManifestResourceException)
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the report engines of the enterprise session, kept in the HTTP session.
		/// </summary>
		public ReportEngines GetReportEngines(HttpRequest request, HttpSessionState session, EnterpriseSession entSession)
		{
			return Utility.getReportEngines(request, entSession);
		}
	}
}
