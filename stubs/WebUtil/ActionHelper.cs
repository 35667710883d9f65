// Stand-in for the BusinessObjects Enterprise platform: the client-action framework's helpers and page bases.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;
using BusinessObjects.Enterprise.Desktop;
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

		/// <summary>The parameters that the host passes and that go on from one step of a sequence to the next.</summary>
		public static readonly string[] PASSED_PARAMS = { OBJID_PARAM, ACTION_ID_PARAM, TEMPOBJID_PARAM, CONTEXT_PARAM, APP_KIND_PARAM, APP_SERVICE_URL_PARAM,
			LOCALE_PARAM, PVL_PARAM, USER_PREF_PARAM, CONTAINERID_PARAM, NEWINFOOBJECT_KIND_PARAM };

		/// <summary>The properties of a temporary object (DeltaStore).</summary>
		public const string TEMPOBJ_PROPS = "SI_NAME, SI_CUID, SI_ID, SI_ACTION_SEQUENCE_PARAMETERS, SI_CUID2DELTA_MAP, SI_WEB_REQUEST_PARAMETERS";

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

		/// <summary>A parameter of the request, else the one kept in the sequence's temporary object.</summary>
		public static string GetParameter(HttpRequest request, InfoObject tempObject, string name)
		{
			string v = request == null ? null : request[name];
			if (!string.IsNullOrEmpty(v) || tempObject == null) return v;
			Property p = tempObject.Properties[DeltaStore.SEQUENCE_PARAMETERS];
			object stored = p == null ? null : p.Properties.GetValue(name);
			return stored == null ? v : Convert.ToString(stored);
		}

		/// <summary>The path under which a context (an application's path) is served: the path itself, or the request's application.</summary>
		public static string GetContextPath(HttpRequest request, string contextPath)
		{
			if (string.IsNullOrEmpty(contextPath)) return request.ApplicationPath;
			return contextPath.StartsWith("/") || contextPath.Contains("://") ? contextPath : request.ApplicationPath.TrimEnd('/') + "/" + contextPath;
		}

		/// <summary>Object ids written as a comma-separated list.</summary>
		public static int[] ParseObjIds(string ids)
		{
			List<int> list = new List<int>();
			foreach (string s in (ids ?? "").Split(','))
			{
				int id;
				if (int.TryParse(s.Trim(), out id)) list.Add(id);
			}
			return list.ToArray();
		}

		/// <summary>The URL of a step of a sequence: the action id, the sequence's temporary object and the parameters the host passed.</summary>
		public static string CreateActionUrl(HttpRequest request, string url, string actionId, string extraParams)
		{
			StringBuilder sb = new StringBuilder(url);
			sb.Append(url.IndexOf('?') >= 0 ? '&' : '?');
			sb.Append(ACTION_ID_PARAM + "=" + HttpUtility.UrlEncode(actionId ?? request[ACTION_ID_PARAM] ?? ""));
			object temp = HttpContext.Current == null ? null : HttpContext.Current.Items[TEMPOBJID_PARAM];
			sb.Append("&" + TEMPOBJID_PARAM + "=" + HttpUtility.UrlEncode(temp != null ? temp.ToString() : request[TEMPOBJID_PARAM] ?? "0"));
			foreach (string name in PASSED_PARAMS)
				if (name != ACTION_ID_PARAM && name != TEMPOBJID_PARAM && request[name] != null && url.IndexOf(name + "=") < 0)
					sb.Append("&" + name + "=" + HttpUtility.UrlEncode(request[name]));
			if (!string.IsNullOrEmpty(extraParams)) sb.Append("&" + extraParams.TrimStart('&'));
			return sb.ToString();
		}

		/// <summary>Hidden inputs for the parameters that the host passed, then for the given ones (which win).</summary>
		public static string RenderParameters(HttpRequest request, Hashtable parameters)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string name in PASSED_PARAMS)
			{
				string v = name == TEMPOBJID_PARAM && HttpContext.Current != null && HttpContext.Current.Items[TEMPOBJID_PARAM] != null ? HttpContext.Current.Items[TEMPOBJID_PARAM].ToString() : request[name];
				if (v != null && (parameters == null || !parameters.ContainsKey(name)))
					sb.Append("<input type=\"hidden\" name=\"" + name + "\" value=\"" + HttpUtility.HtmlAttributeEncode(v) + "\"/>\n");
			}
			if (parameters != null)
				foreach (DictionaryEntry e in parameters)
					sb.Append("<input type=\"hidden\" name=\"" + HttpUtility.HtmlAttributeEncode(Convert.ToString(e.Key)) + "\" value=\"" + HttpUtility.HtmlAttributeEncode(Convert.ToString(e.Value)) + "\"/>\n");
			return sb.ToString();
		}

		/// <summary>Ends a sequence: hands the result to the host's done page (InfoView/done.aspx), which schedules the
		/// object when the sequence was the schedule dialog, then tells the parent window or goes back to the start page.</summary>
		public static void OnDoneOrCancelCallback(HttpResponse response, string contextPath, string doneOrCancel, string actionId)
		{
			HttpRequest request = HttpContext.Current.Request;
			string url = VirtualPathUtility.ToAbsolute("~/InfoView/done.aspx") + "?result=" + HttpUtility.UrlEncode(doneOrCancel) + "&" + ACTION_ID_PARAM + "=" + HttpUtility.UrlEncode(actionId)
				+ "&" + OBJID_PARAM + "=" + HttpUtility.UrlEncode(request[OBJID_PARAM] ?? "") + "&" + CONTEXT_PARAM + "=" + HttpUtility.UrlEncode(request[CONTEXT_PARAM] ?? "");
			response.Redirect(url, true);
		}

		/// <summary>Tells the parent page (a single-page sequence) to submit its next step.</summary>
		public static void CallParentSubmitNext(HttpResponse response)
		{
			response.Clear();
			response.Write("<html><head><script type=\"text/javascript\">if (parent.submitNext) { parent.submitNext(); }</script></head><body></body></html>");
			response.End();
		}

		/// <summary>The locale for viewing documents: the pvl parameter, else the locale of the request.</summary>
		public static CultureInfo GetPreferredViewingLocale(HttpRequest request, EnterpriseSession session)
		{
			string pvl = request == null ? null : request[PVL_PARAM];
			try
			{
				if (!string.IsNullOrEmpty(pvl)) return CultureInfo.GetCultureInfo(pvl.Replace('_', '-'));
			}
			catch (ArgumentException) { }
			return GetLocale(request, session);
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
				Response.End();
				return;
			}
			base.OnInit(e);
		}

		public EnterpriseSession GetEnterpriseSession() { return ActionHelper.GetEnterpriseSession(Request); }
		public EnterpriseSession GetEnterpriseSession(HttpRequest request) { return ActionHelper.GetEnterpriseSession(request); }
		public EnterpriseSession GetEnterpriseSession(HttpRequest request, HttpResponse response) { return ActionHelper.GetEnterpriseSession(request); }
		public InfoStore GetInfoStore() { return GetInfoStore(GetEnterpriseSession()); }
		public InfoStore GetInfoStore(EnterpriseSession session) { return session == null ? null : session.InfoStore; }
		public InfoStore GetInfoStore(HttpRequest request, HttpResponse response) { return GetInfoStore(GetEnterpriseSession(request)); }
		public CultureInfo Locale { get { return ActionHelper.GetLocale(Request, GetEnterpriseSession()); } }
		public CultureInfo ProductLocale { get { return Locale; } }
	}
}
