// Stand-in for the BusinessObjects Enterprise platform: the client-action framework's helpers and page bases.
using System;
using System.Globalization;
using System.Web;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.WebUtil.clientaction
{
	/// <summary>Parameters that the host passes to a client action, and helpers over them.</summary>
	public partial class ActionHelper
	{
		public const string OBJID_PARAM = "objId", ACTION_ID_PARAM = "actId", CONTEXT_PARAM = "context", APP_KIND_PARAM = "appKind",
			APP_SERVICE_URL_PARAM = "service", TEMPOBJID_PARAM = "tempObjId", CMD_PARAM = "cmd", TIMESTAMP_PARAM = "ts",
			LOCALE_PARAM = "lang", PVL_PARAM = "pvl", USER_PREF_PARAM = "userPref", NEWINFOOBJECT_KIND_PARAM = "newKind",
			NEWINFOOBJECT_DELTA_PARAM = "newDelta", APP_CONTEXT_DATA = "appContextData", ACTION_PARAMETERS = "actionParameters",
			CONTAINERID_PARAM = "containerId", ERROR_SERVICE = "error";

		/// <summary>The key of the enterprise session in the HTTP session.</summary>
		public const string SESSION_KEY = "EnterpriseSession";

		/// <summary>The host's logon page, relative to the application.</summary>
		public const string LOGON_PAGE = "~/InfoView/logon.aspx";

		public static EnterpriseSession GetEnterpriseSession(HttpRequest request)
		{
			HttpContext ctx = HttpContext.Current;
			return ctx == null || ctx.Session == null ? null : ctx.Session[SESSION_KEY] as EnterpriseSession;
		}

		/// <summary>The locale of the request: the lang parameter, else the user's, else English.</summary>
		public static CultureInfo GetLocale(HttpRequest request, EnterpriseSession session)
		{
			string lang = request == null ? null : request[LOCALE_PARAM];
			try
			{
				if (!string.IsNullOrEmpty(lang)) return CultureInfo.GetCultureInfo(lang.Replace('_', '-'));
				if (session != null) return session.UserInfo.Locale;
			}
			catch (ArgumentException) { }
			return CultureInfo.GetCultureInfo("en-US");
		}

		/// <summary>Sends the browser to the error service with the exception's message.</summary>
		public static void HandleException(System.Exception ex, HttpRequest request, HttpResponse response, string errorUrl)
		{
			if (ex is System.Threading.ThreadAbortException) return;
			string url = errorUrl == null || errorUrl.StartsWith("?") ? VirtualPathUtility.ToAbsolute("~/InfoView/service.aspx") + errorUrl : errorUrl;
			response.Redirect(url + (url.IndexOf('?') >= 0 ? "&" : "?") + "message=" + HttpUtility.UrlEncode(ex.Message), false);
		}
	}
}

namespace BusinessObjects.Enterprise.WebUtil.components.clientaction
{
	using BusinessObjects.Enterprise.WebUtil.clientaction;

	/// <summary>A page that needs a logged-on user: without a session it sends the browser to the logon page.</summary>
	public partial class CheckSessionAction : System.Web.UI.Page
	{
		protected override void OnInit(EventArgs e)
		{
			if (ActionHelper.GetEnterpriseSession(Request) == null)
			{
				Response.Redirect(VirtualPathUtility.ToAbsolute(ActionHelper.LOGON_PAGE) + "?return=" + HttpUtility.UrlEncode(Request.RawUrl), false);
				Context.ApplicationInstance.CompleteRequest();
				Response.SuppressContent = true;
				Response.End();
				return;
			}
			base.OnInit(e);
		}

		public EnterpriseSession GetEnterpriseSession() { return ActionHelper.GetEnterpriseSession(Request); }
		public InfoStore GetInfoStore() { EnterpriseSession es = GetEnterpriseSession(); return es == null ? null : es.InfoStore; }
		public CultureInfo Locale { get { return ActionHelper.GetLocale(Request, GetEnterpriseSession()); } }
		public CultureInfo ProductLocale { get { return Locale; } }
	}
}
