// Stand-in for the BusinessObjects Enterprise platform: the part of the BI portal (InfoView) that hosts the client
// actions: a plain logon page, the application service (error page and skin), and a start page that lists the
// repository's folders and objects with a link to each client action that applies to an object's kind.
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.SessionState;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using CrystalDecisions.Enterprise;

namespace CrystalDecisions.Enterprise.Host
{
	/// <summary>Shared page writing of the host's handlers.</summary>
	public abstract class HostHandler : IHttpHandler, IRequiresSessionState
	{
		public const string START_PAGE = "~/InfoView/start.aspx", SERVICE_PAGE = "~/InfoView/service.aspx";

		public bool IsReusable { get { return false; } }
		public abstract void ProcessRequest(HttpContext context);

		protected static string H(string s) { return HttpUtility.HtmlEncode(s ?? ""); }
		protected static string Url(string appRelative) { return VirtualPathUtility.ToAbsolute(appRelative); }

		protected static void Write(HttpContext context, string title, string body)
		{
			context.Response.ContentType = "text/html; charset=utf-8";
			context.Response.Write("<html><head><title>" + H(title) + "</title><link rel=\"stylesheet\" href=\"" + Url(SERVICE_PAGE) + "?service=skin\"/></head><body><h1>" + H(title) + "</h1>" + body + "</body></html>");
		}
	}

	/// <summary>InfoView/logon.aspx: logs a repository user on and keeps the session in the HTTP session.</summary>
	public class LogonHandler : HostHandler
	{
		public override void ProcessRequest(HttpContext context)
		{
			HttpRequest req = context.Request;
			string ret = req["return"];
			string message = "";
			if (req.HttpMethod == "POST")
			{
				try
				{
					EnterpriseSession es = new SessionMgr().Logon(req.Form["user"], req.Form["password"], req.Form["cms"], "secEnterprise");
					context.Session[ActionHelper.SESSION_KEY] = es;
					context.Session["CE_ENTERPRISESESSION"] = es;
					context.Response.Redirect(string.IsNullOrEmpty(ret) || !ret.StartsWith("/") ? Url(START_PAGE) : ret, false);
					return;
				}
				catch (BusinessObjects.Enterprise.Exception.SDKException ex)
				{
					message = "<p class=\"error\">" + H(ex.Message) + "</p>";
				}
			}
			Write(context, "Log On to InfoView", message +
				"<form method=\"post\" action=\"" + Url("~/InfoView/logon.aspx") + "\"><input type=\"hidden\" name=\"return\" value=\"" + H(ret) + "\"/>" +
				"<p>User name: <input name=\"user\"/></p><p>Password: <input type=\"password\" name=\"password\"/></p>" +
				"<p><input type=\"submit\" value=\"Log On\"/></p></form>");
		}
	}

	/// <summary>InfoView/service.aspx: the application service that client actions get as their service parameter:
	/// service=error shows a message, service=skin gives the stylesheet, and its images.</summary>
	public class ServiceHandler : HostHandler
	{
		public override void ProcessRequest(HttpContext context)
		{
			string service = context.Request["service"];
			if ("skinning".Equals(service) && "img".Equals(context.Request["resource"]))
			{
				// every image of the skin is a blank one-pixel picture
				context.Response.ContentType = "image/gif";
				context.Response.BinaryWrite(Convert.FromBase64String("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7"));
				return;
			}
			if ("skin".Equals(service) || "skinning".Equals(service))
			{
				context.Response.ContentType = "text/css";
				context.Response.Write("body{font-family:Tahoma,Arial,sans-serif;font-size:12px} .error{color:#b00} table{border-collapse:collapse} td,th{border:1px solid #ccc;padding:2px 6px}");
				return;
			}
			if (ActionHelper.ERROR_SERVICE.Equals(service))
			{
				context.Response.StatusCode = 500;
				Write(context, "Error", "<p class=\"error\">" + H(context.Request["message"]) + "</p><p><a href=\"" + Url(START_PAGE) + "\">InfoView</a></p>");
				return;
			}
			context.Response.StatusCode = 404;
			Write(context, "Unknown service", "<p>" + H(service) + "</p>");
		}
	}

	/// <summary>InfoView/done.aspx: the end of a client action or sequence (result=done|cancel). When the schedule
	/// sequence is done, the host schedules the object: a new pending instance of it, with its schedule and processing
	/// settings, under the object.</summary>
	public class DoneHandler : HostHandler
	{
		public const string SCHEDULE_CONTEXT = "schedule";

		public override void ProcessRequest(HttpContext context)
		{
			EnterpriseSession es = context.Session[ActionHelper.SESSION_KEY] as EnterpriseSession;
			string result = context.Request["result"];
			string message = "cancel".Equals(result) ? "Cancelled." : "Done.";
			int id;
			if (es != null && "done".Equals(result) && SCHEDULE_CONTEXT.Equals(context.Request[ActionHelper.CONTEXT_PARAM]) && int.TryParse(context.Request[ActionHelper.OBJID_PARAM], out id))
			{
				InfoObjects objs = es.InfoStore.Query("SELECT * FROM CI_INFOOBJECTS WHERE SI_ID=" + id);
				if (objs.Count > 0)
					message = "Scheduled: " + H(objs[1].Title) + " (instance " + Schedule(es, objs[1]) + ").";
			}
			context.Response.ContentType = "text/html; charset=utf-8";
			context.Response.Write("<html><head><script type=\"text/javascript\">if (parent && parent != window && parent.onClientActionDone) parent.onClientActionDone(\""
				+ BusinessObjects.Enterprise.WebUtil.Encoder.EncodeJS(result) + "\");</script></head><body><p id=\"result\">" + message
				+ "</p><p><a href=\"" + Url(START_PAGE) + "\">InfoView</a></p></body></html>");
		}

		/// <summary>A new pending instance of the object, owned by the user; returns its id.</summary>
		public static int Schedule(EnterpriseSession es, InfoObject obj)
		{
			Properties p = Repository.Current.GetProperties(obj.ID);
			p.Delete("SI_ID");
			p.Delete("SI_CUID");
			p.Delete("SI_CREATION_TIME");
			p.Delete("SI_LAST_SUCCESSFUL_INSTANCE_ID");
			p.Add("SI_PARENTID", obj.ID);
			p.Add("SI_INSTANCE", true);
			p.Add("SI_SCHEDULE_STATUS", 9);
			p.Add("SI_OWNERID", es.UserInfo.UserId);
			p.Add("SI_OWNER", es.UserInfo.UserName);
			p.Add("SI_NEXTRUNTIME", DateTime.UtcNow);
			return Repository.Current.Save(p, "CI_INFOOBJECTS");
		}
	}

	/// <summary>InfoView/start.aspx: the folders, the objects of one folder (folder parameter, Public Folders by default)
	/// and the client actions (CI_APPOBJECTS, kind ClientAction) that apply to each object's kind, to the folder's and to the user's own object.</summary>
	public class StartHandler : HostHandler
	{
		public const int PUBLIC_FOLDERS = 23;

		public override void ProcessRequest(HttpContext context)
		{
			EnterpriseSession es = context.Session[ActionHelper.SESSION_KEY] as EnterpriseSession;
			if (es == null)
			{
				context.Response.Redirect(Url(ActionHelper.LOGON_PAGE) + "?return=" + HttpUtility.UrlEncode(context.Request.RawUrl), false);
				return;
			}
			InfoStore store = es.InfoStore;
			int folder;
			if (!int.TryParse(context.Request["folder"], out folder)) folder = PUBLIC_FOLDERS;
			string service = Url(SERVICE_PAGE);
			StringBuilder sb = new StringBuilder();
			sb.Append("<p>Logged on as " + H(es.UserInfo.UserName) + " | <a href=\"" + Url("~/PlatformApplicationActions/Cleanup.aspx") + "?appKind=InfoView\">Log off</a></p>");

			sb.Append("<h2>Folders</h2><ul>");
			int favorites = es.UserInfo.GetPersonalObjectId("FavoritesFolder"), inbox = es.UserInfo.GetPersonalObjectId("Inbox");
			foreach (InfoObject f in Objects(store, "SELECT * FROM CI_INFOOBJECTS WHERE (SI_KIND='Folder' AND (SI_PARENTID=0 OR SI_PARENTID=" + folder + ")) OR SI_ID IN (" + favorites + ", " + inbox + ") ORDER BY SI_NAME"))
				sb.Append("<li><a href=\"?folder=" + f.ID + "\">" + H(f.Title) + "</a></li>");
			sb.Append("</ul>");

			InfoObjects actions = store.Query("SELECT * FROM CI_APPOBJECTS WHERE SI_KIND='ClientAction' ORDER BY SI_NAME");
			InfoObjects sequences = store.Query("SELECT * FROM CI_APPOBJECTS WHERE SI_KIND='ClientActionSequence' ORDER BY SI_NAME");
			InfoObjects user = store.Query("SELECT * FROM CI_SYSTEMOBJECTS WHERE SI_ID=" + es.UserInfo.UserId);
			sb.Append("<p>Your settings: ");
			foreach (InfoObject a in actions)
				if (user.Count > 0 && AppliesTo(a, user[1].Kind))
					sb.Append("<a class=\"action\" href=\"" + H(ActionUrl(a, user[1], folder, service, "")) + "\">" + H(a.Title) + "</a> ");
			sb.Append("</p>");
			InfoObjects current = store.Query("SELECT * FROM CI_INFOOBJECTS WHERE SI_ID=" + folder);
			sb.Append("<h2>" + H(current.Count > 0 ? current[1].Title : "") + "</h2><p>");
			// actions on the folder itself, such as creating a new document in it
			foreach (InfoObject a in actions)
				if (current.Count > 0 && AppliesTo(a, current[1].Kind))
					sb.Append("<a class=\"action\" href=\"" + H(ActionUrl(a, current[1], folder, service, "")) + "\">" + H(a.Title) + "</a> ");
			sb.Append("</p><table><tr><th>Name</th><th>Kind</th><th>Actions</th></tr>");
			foreach (InfoObject o in Objects(store, "SELECT * FROM CI_INFOOBJECTS WHERE SI_PARENTID=" + folder + " AND SI_KIND != 'Folder' AND SI_INSTANCE != true ORDER BY SI_NAME"))
			{
				sb.Append("<tr><td>" + H(o.Title) + "</td><td>" + H(o.Kind) + "</td><td>");
				foreach (InfoObject a in actions)
					if (AppliesTo(a, o.Kind))
						sb.Append("<a class=\"action\" href=\"" + H(ActionUrl(a, o, folder, service, "")) + "\">" + H(a.Title) + "</a> ");
				foreach (InfoObject seq in sequences)
				{
					string first = Convert.ToString(seq.Properties.GetValue("SI_ACTIONS") ?? "").Split(',')[0].Trim();
					if (!AppliesTo(seq, o.Kind) || first.Length == 0) continue;
					InfoObjects a = store.Query("SELECT * FROM CI_APPOBJECTS WHERE SI_KIND='ClientAction' AND SI_ID=" + first);
					if (a.Count > 0)
						sb.Append("<a class=\"sequence\" href=\"" + H(ActionUrl(a[1], o, folder, service, seq.Title)) + "\">" + H(Convert.ToString(seq.Properties.GetValue("SI_DISPLAY_NAME") ?? seq.Title)) + "</a> ");
				}
				sb.Append("</td></tr>");
			}
			sb.Append("</table>");
			Write(context, "InfoView", sb.ToString());
		}

		private static IEnumerable<InfoObject> Objects(InfoStore store, string query)
		{
			foreach (InfoObject o in store.Query(query)) yield return o;
		}

		/// <summary>Whether the client action lists the kind in SI_ACTION_KINDS (comma separated).</summary>
		public static bool AppliesTo(InfoObject action, string kind)
		{
			foreach (string k in Convert.ToString(action.Properties.GetValue("SI_ACTION_KINDS") ?? "").Split(','))
				if (string.Equals(k.Trim(), kind, StringComparison.OrdinalIgnoreCase)) return true;
			return false;
		}

		/// <summary>The action's URL under its context path, with the parameters that the host passes: the object, the
		/// action's id, the sequence's context and temporary object (none yet: 0), the folder, the application and its service.</summary>
		public static string ActionUrl(InfoObject action, InfoObject obj, int container, string service, string context)
		{
			string url = Convert.ToString(action.Properties.GetValue("SI_CONTEXT_PATH")) + Convert.ToString(action.Properties.GetValue("SI_URL"));
			return url + (url.IndexOf('?') >= 0 ? "&" : "?") + ActionHelper.OBJID_PARAM + "=" + obj.ID + "&id=" + obj.ID + "&" + ActionHelper.ACTION_ID_PARAM + "=" + action.ID
				+ "&" + ActionHelper.CONTEXT_PARAM + "=" + HttpUtility.UrlEncode(context) + "&" + ActionHelper.TEMPOBJID_PARAM + "=0"
				+ "&" + ActionHelper.CONTAINERID_PARAM + "=" + container + "&" + ActionHelper.APP_KIND_PARAM + "=InfoView&" + ActionHelper.APP_SERVICE_URL_PARAM + "=" + HttpUtility.UrlEncode(service);
		}
	}
}
