// Stand-in for the BusinessObjects Enterprise platform: the part of the BI portal (InfoView) that opens the client
// actions that a page invokes on objects (the toolbar buttons and cell links of the Explorer control).
using System;
using System.Web;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using CrystalDecisions.Enterprise;

namespace CrystalDecisions.Enterprise.Host
{
	/// <summary>InfoView/caf.aspx: opens a client action (action: its CUID or name) on an object (objId) as the start page's
	/// links do: the action of that CUID or name that applies to the object's kind, else one that names no kinds (an action
	/// of the pages' toolbars, such as the status of an instance). The page's containerId and service go on.</summary>
	public class CafHandler : HostHandler
	{
		public override void ProcessRequest(HttpContext context)
		{
			EnterpriseSession es = context.Session[ActionHelper.SESSION_KEY] as EnterpriseSession;
			if (es == null)
			{
				context.Response.Redirect(Url(ActionHelper.LOGON_PAGE) + "?return=" + HttpUtility.UrlEncode(context.Request.RawUrl), false);
				return;
			}
			string name = (context.Request["action"] ?? "").Replace("'", "''");
			int objId, container;
			int.TryParse(context.Request[ActionHelper.OBJID_PARAM], out objId);
			int.TryParse(context.Request[ActionHelper.CONTAINERID_PARAM], out container);
			InfoObjects objects = es.InfoStore.Query("SELECT SI_ID, SI_KIND FROM CI_INFOOBJECTS WHERE SI_ID=" + objId);
			InfoObject match = null, general = null;
			if (objects.Count > 0)
				foreach (InfoObject a in es.InfoStore.Query("SELECT * FROM CI_APPOBJECTS WHERE SI_KIND='ClientAction' AND (SI_CUID='" + name + "' OR SI_NAME='" + name + "') ORDER BY SI_ID"))
				{
					if (StartHandler.AppliesTo(a, objects[1].Kind))
					{
						match = a;
						break;
					}
					if (general == null && a.Properties.GetValue("SI_ACTION_KINDS") == null)
						general = a;
				}
			match = match ?? general;
			if (match == null)
			{
				context.Response.StatusCode = 404;
				Write(context, "No client action", "<p>" + H(context.Request["action"]) + " does not apply to object " + objId + ".</p>");
				return;
			}
			string service = context.Request[ActionHelper.APP_SERVICE_URL_PARAM] ?? Url(SERVICE_PAGE);
			context.Response.Redirect(StartHandler.ActionUrl(match, objects[1], container, service, ""), false);
		}
	}
}
