using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using CrystalDecisions.Enterprise;
using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.AnalyticalReporting.Shared;

using BusinessObjects.Enterprise.WebUtil.components.clientaction;
using BusinessObjects.Components.Explorer.UI;

namespace AnalyticalReporting.PlatformActions.FullClient_Create
{
	/// <summary>
	/// Page that launches the full client. A request without urlBase first goes to the getUrlBase
	/// forward, and a request that carries urlBase stores the enterprise session and redirects to
	/// the launch page.
	/// </summary>
	public class FullClientCreateAction : CheckSessionAction
	{

		private void Page_Load(object sender, System.EventArgs e) {
			try {
				// Server.Transfer ends the response, so the session and redirect steps below run
				// only when urlBase is present.
				if (Request["urlBase"] == null || Request["urlBase"].Equals ("")) {
					ITraversalLogic traversalLogic = TraversalLogic.GetInstance();
					InfoObjects infoObjects = null;
					InfoStore infoStore = GetInfoStore(Request, Response);
					// The temp object id is optional. When it is absent or empty, no delta store
					// is loaded.
					if (Request[ActionHelper.TEMPOBJID_PARAM] != null && !"".Equals(Request[ActionHelper.TEMPOBJID_PARAM]))
						infoObjects = traversalLogic.GetInfoObjects (infoStore, new int[] {
																										  int.Parse (Request[ActionHelper.TEMPOBJID_PARAM])},
							Utility.TEMPOBJ_PROPS );
					
					DeltaStore deltaStore = null;
					if (infoObjects != null && infoObjects.Count > 0)
						deltaStore = (DeltaStore) infoObjects[1];
					
					ActionSequence actionSequence = null;
					// With a delta store, the action id is read through it. Otherwise the sequence
					// is built from request parameters, the app kind and the product locale.
					if (deltaStore != null)
						actionSequence = new ActionSequence(deltaStore, int.Parse(ActionHelper.GetParameter(Request, deltaStore, ActionHelper.ACTION_ID_PARAM)), "standalone");
					else
						actionSequence = new ActionSequence(int.Parse(ActionHelper.GetParameter(Request, null, ActionHelper.ACTION_ID_PARAM)),
							"standalone", Request[ActionHelper.APP_KIND_PARAM], infoStore, null, ProductLocale);
					
					String contextPath = actionSequence.CurrentAction().ContextPath;
					String smartContextPath = ActionHelper.GetContextPath(Request, contextPath);
					
					String queryParam = "&";
					queryParam = queryParam + "contextPath=" + smartContextPath + "&";
					queryParam += "ctx=" + "singlepage";
					
					// Can't use A.request, B.post -> C.redirect, C.get to implement Actions because we need to clear out all
					// of the parameters except objID and context.  We have to store the POSTable url of the currentAction,
					// but it's post parameters somewhere since we need to store the original request parameters on the client
					// and we don't know how the app's going to POST it's parameters
					Session["postBackUrl"] = actionSequence.CurrentAction().Url;
					Server.Transfer (ActionHelper.GetContextPath(Request, Request.ApplicationPath) + Utility.FindForward("getUrlBase", false) );
				}
				// The launch page reads the enterprise session from this session key, so it must
				// be stored before redirecting.
				HttpContext.Current.Session.Add("CE_ENTERPRISESESSION", GetEnterpriseSession(Request, Response));
				String loc = Request["loc"];
				// Passing false for endResponse lets the request finish normally instead of
				// aborting the thread.
				Response.Redirect(ActionHelper.GetContextPath(Request, Request.ApplicationPath) + "/PlatformActions/Deski_Common/LaunchDeskIApplication.aspx?loc=" + loc, false); 
			}catch(Exception ex) {
				String str = ex.Message;
			}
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
