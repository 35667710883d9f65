// Stand-in for the BusinessObjects Enterprise platform: the host's properties dialog of an object (InfoView's
// publication properties), the parent of the client actions shown as its tabs. It keeps the changes of the tabs in a
// delta store until the tab submits (dataProviderSubmit), then commits them to the object.
using System;
using System.Text;
using System.Web;
using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using CrystalDecisions.Enterprise;

namespace CrystalDecisions.Enterprise.Host
{
	/// <summary>InfoView/properties.aspx, opened as a client action (objId, actId ...): the dialog's client action lists
	/// its tabs in SI_ACTIONS (ids of client actions). A GET makes a delta store for the object and shows each tab in a
	/// frame, with the host's parameters and the delta store's id (tempObjId). A tab calls parent.dataProviderSubmit(tempObjId)
	/// when it has kept its changes there: the dialog posts the id back, and the POST applies the changes kept for the
	/// object to it, commits it and deletes the delta store.</summary>
	public class PropertiesHandler : HostHandler
	{
		/// <summary>The context of the tabs' sequence.</summary>
		public const string CONTEXT = "properties";

		public override void ProcessRequest(HttpContext context)
		{
			HttpRequest req = context.Request;
			EnterpriseSession es = context.Session[ActionHelper.SESSION_KEY] as EnterpriseSession;
			if (es == null)
			{
				context.Response.Redirect(Url(ActionHelper.LOGON_PAGE) + "?return=" + HttpUtility.UrlEncode(req.RawUrl), false);
				return;
			}
			InfoStore store = es.InfoStore;
			int objId, actId;
			int.TryParse(req[ActionHelper.OBJID_PARAM], out objId);
			int.TryParse(req[ActionHelper.ACTION_ID_PARAM], out actId);
			InfoObjects objs = store.Query("SELECT * FROM CI_INFOOBJECTS WHERE SI_ID=" + objId);
			InfoObjects dialogs = store.Query("SELECT * FROM CI_APPOBJECTS WHERE SI_KIND='ClientAction' AND SI_ID=" + actId);
			if (objs.Count == 0 || dialogs.Count == 0)
			{
				context.Response.StatusCode = 404;
				Write(context, "Properties", "<p class=\"error\">No object " + objId + " or dialog " + actId + ".</p>");
				return;
			}
			InfoObject obj = objs[1];
			string back = "<p><a href=\"" + Url(START_PAGE) + "?folder=" + obj.ParentID + "\">InfoView</a></p>";
			if (req.HttpMethod == "POST")
			{
				Write(context, "Properties: " + obj.Title, "<p id=\"result\">" + H(Commit(store, obj, req.Form[ActionHelper.TEMPOBJID_PARAM])) + "</p>" + back);
				return;
			}

			string[] tabs = Convert.ToString(dialogs[1].Properties.GetValue(ActionSequence.ACTIONS) ?? "").Split(',');
			int first;
			int.TryParse(tabs[0].Trim(), out first);
			InfoObjects temp = store.NewInfoObjectCollection();
			DeltaStore deltaStore = (DeltaStore)temp.Add(store.PluginManager.GetPluginInfo("CrystalEnterprise.DeltaStore"));
			deltaStore.ParentID = store.SessionFolderID;
			deltaStore.Title = "temp" + deltaStore.ID;
			new ActionSequence(first, CONTEXT, req[ActionHelper.APP_KIND_PARAM], store, new int[] { objId }, null).Store(deltaStore, store);
			store.Commit(temp);

			StringBuilder sb = new StringBuilder();
			sb.Append("<script type=\"text/javascript\">function dataProviderSubmit(tempObjId) { var f = document.getElementById('dialog'); f.")
				.Append(ActionHelper.TEMPOBJID_PARAM).Append(".value = tempObjId; f.submit(); }</script>");
			sb.Append("<form id=\"dialog\" method=\"post\" action=\"").Append(H(req.RawUrl)).Append("\"><input type=\"hidden\" name=\"")
				.Append(ActionHelper.TEMPOBJID_PARAM).Append("\" value=\"").Append(deltaStore.ID).Append("\"/></form>");
			foreach (string tab in tabs)
			{
				InfoObjects actions = store.Query("SELECT * FROM CI_APPOBJECTS WHERE SI_KIND='ClientAction' AND SI_ID=" + tab.Trim());
				if (actions.Count == 0)
					continue;
				ClientAction action = (ClientAction)actions[1];
				string src = ActionHelper.CreateActionUrl(req, ActionHelper.GetContextPath(req, action.ContextPath) + action.Url, action.ID.ToString(), null);
				sb.Append("<h2>").Append(H(action.Title)).Append("</h2><iframe class=\"tab\" width=\"100%\" height=\"600\" src=\"").Append(H(src)).Append("\"></iframe>");
			}
			Write(context, "Properties: " + obj.Title, sb.ToString() + back);
		}

		/// <summary>Applies the changes that the delta store keeps for the object, commits the object and deletes the store.</summary>
		private static string Commit(InfoStore store, InfoObject obj, string tempObjId)
		{
			int id;
			int.TryParse(tempObjId, out id);
			InfoObjects temp = store.Query("SELECT " + ActionHelper.TEMPOBJ_PROPS + " FROM CI_INFOOBJECTS WHERE SI_ID=" + id);
			DeltaStore deltaStore = temp.Count == 0 ? null : temp[1] as DeltaStore;
			if (deltaStore == null)
				return "Nothing to save.";
			string delta = deltaStore.GetStoredDelta(obj.CUID);
			if (delta != null)
			{
				obj.ApplyDelta(delta);
				obj.Save();
			}
			deltaStore.DeleteNow();
			return delta == null ? "Nothing to save." : "Saved: " + obj.Title + ".";
		}
	}
}
