using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using CrystalDecisions.Enterprise;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.AnalyticalReporting.Shared;
using BusinessObjects.Enterprise.WebUtil.components.clientaction;
using BusinessObjects.Components.Explorer.UI;

namespace BusinessObjects.AnalyticalReporting.PlatformActions
{
	/// <summary>
	/// Resolves the document, and any stored action sequence, and redirects to the desktop launch
	/// page.
	/// </summary>
	public class FullClientModifyAction : CheckSessionAction
	{
		public String queryParam = "";
		
		private void Page_Load(object sender, System.EventArgs e) {
			ITraversalLogic traversalLogic = TraversalLogic.GetInstance();
			InfoObjects infoObjects = null;
			InfoStore infoStore = GetInfoStore(Request, Response);
							
			// A temporary object ID is read only when it is present and not empty.
			if (Request[ActionHelper.TEMPOBJID_PARAM] != null && !"".Equals(Request[ActionHelper.TEMPOBJID_PARAM])) {
				infoObjects = traversalLogic.GetInfoObjects (infoStore, new int[1] {
																					   int.Parse(Request[ActionHelper.TEMPOBJID_PARAM])},
															   Utility.TEMPOBJ_PROPS );
			}

			InfoObject infoObject = null;
			DeltaStore deltaStore = null;
			if (infoObjects != null && infoObjects.Count > 0)
			{
				// The collection index starts at 1, so this is its first and only element.
				infoObject = infoObjects[1];
				deltaStore = (DeltaStore) infoObject;
			}
			
			// The object ID comes from the stored DeltaStore when one was loaded, otherwise from
			// the request; int.Parse throws if the value is missing or not numeric.
			int objId = int.Parse(ActionHelper.GetParameter(Request, deltaStore, ActionHelper.OBJID_PARAM));
			infoObjects = traversalLogic.GetInfoObjects (infoStore, new int[1] {
																				   objId },
															Utility.DESKI_PROPS );

			if (infoObjects.Count == 0)
				throw new Exception("Invalid Object ID");

			InfoObject deskiObject = infoObjects[1];

			String cmd = Request[ActionHelper.CMD_PARAM];
			ActionSequence actionSequence = null;
			
			if (infoObject != null) {
				deltaStore = (DeltaStore) infoObject;
				// Pending changes saved for this document are applied before its properties are
				// read below.
				String delta = deltaStore.GetStoredDelta (deskiObject.CUID);
				if (delta != null)
					deskiObject.ApplyDelta (delta);
				actionSequence = new ActionSequence(deltaStore, int.Parse(ActionHelper.GetParameter(Request, infoObject, ActionHelper.ACTION_ID_PARAM)), ActionHelper.GetParameter(Request, infoObject, ActionHelper.CONTEXT_PARAM));
			}else{
				actionSequence = new ActionSequence(int.Parse(ActionHelper.GetParameter(Request, infoObject, ActionHelper.ACTION_ID_PARAM)), ActionHelper.GetParameter(Request, infoObject, ActionHelper.CONTEXT_PARAM), infoStore, ActionHelper.ParseObjIds(ActionHelper.GetParameter(Request, infoObject, ActionHelper.OBJID_PARAM)), ProductLocale);
				// A multi-step sequence is persisted in a new DeltaStore in the session folder so
				// that later steps can reload it by its temporary object ID.
				if(!actionSequence.IsSingleAction()) {
					PluginInfo pInfo = infoStore.PluginManager.GetPluginInfo("CrystalEnterprise.DeltaStore");
					infoObjects = infoObjects == null ? infoStore.NewInfoObjectCollection() : infoObjects;
					infoObject = infoObjects.Add(pInfo);
					deltaStore = (DeltaStore) infoObject;
					deltaStore.ParentID = infoStore.SessionFolderID;
					deltaStore.Title = "temp" + deltaStore.ID;
					actionSequence.Store(deltaStore, infoStore);
					deltaStore.Save();
				}
			}

			String contextPath = actionSequence.CurrentAction().ContextPath;
			String smartContextPath = ActionHelper.GetContextPath(Request, contextPath);
			// contextPath must occur inside smartContextPath; IndexOf would return -1 and
			// Substring would throw.
			String urlBase = smartContextPath.Substring(0, smartContextPath.IndexOf(contextPath));

			String fullCMSName = deskiObject.Title;
			int index = fullCMSName.IndexOf(':');
			fullCMSName = fullCMSName.Substring(0, (index > 0) ? index : fullCMSName.Length);
			
			// Can't use A.request, B.post -> C.redirect, C.get to implement Actions because we need to clear out all
			// of the parameters except objID and context.  We have to store the POSTable url of the currentAction,
			// but it's post parameters somewhere since we need to store the original request parameters on the client
			// and we don't know how the app's going to POST it's parameters
			
			queryParam += "contextPath=" + smartContextPath;
			
			queryParam += "&" + ActionHelper.CONTEXT_PARAM + "=" + actionSequence.Context;
			queryParam += "&helpURL=" + actionSequence.CurrentAction().HelpUrl;
			String sEntry = Request["sEntry"];
			String nObjId = Request[ActionHelper.OBJID_PARAM];

			// First pass without urlBase: the client page works out the base URL and posts back to
			// the stored postBackUrl. Server.Transfer ends this request, so the code below runs
			// only on the second pass.
			if (Request["urlBase"] == null) {
				queryParam += "&ctx=" + "singlepage";
				
				// Can't use A.request, B.post -> C.redirect, C.get to implement Actions because we need to clear out all
				// of the parameters except objID and context.  We have to store the POSTable url of the currentAction,
				// but it's post parameters somewhere since we need to store the original request parameters on the client
				// and we don't know how the app's going to POST it's parameters
				Session["postBackUrl"] = actionSequence.CurrentAction().Url;
				Server.Transfer (ActionHelper.GetContextPath(Request, Request.ApplicationPath) + Utility.FindForward("getUrlBase", false) );
			}
			// Setup query parameters
			String docType = "rep";
			
			byte[] temp = System.Text.Encoding.UTF8.GetBytes((String)deskiObject.Properties["SI_NAME"].Value);
			String sDocName = System.Text.Encoding.UTF8.GetString(temp);
			HttpContext.Current.Session.Add("sDocName", sDocName);
			
			queryParam += "&nDocId=" + (int)deskiObject.Properties["SI_ID"].Value;
			// Items last for this request only, while the Session entries are kept for the launch
			// page.
			HttpContext.Current.Items.Add("nDocId", (int)deskiObject.Properties["SI_ID"].Value);
			HttpContext.Current.Items.Add("sDocName", sDocName);
			queryParam += "&sDocExt=" + docType;
			HttpContext.Current.Items.Add("sDocExt", docType); 
			queryParam += "&sUrlBase=" + Request["urlBase"];
			
			HttpContext.Current.Session.Add("CE_ENTERPRISESESSION", GetEnterpriseSession(Request, Response));
			
			queryParam += "&loc=" + Request["loc"];
			// Passing false keeps the response from ending here, so no ThreadAbortException is
			// raised.
			Response.Redirect(ActionHelper.GetContextPath(Request, Request.ApplicationPath) + "/PlatformActions/Deski_Common/LaunchDeskIApplication.aspx?"+queryParam, false);
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
