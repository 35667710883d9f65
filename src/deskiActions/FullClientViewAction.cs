using System;
using System.Security;
using System.Text;
using System.Web;
using System.Web.SessionState;

using WebUtil = BusinessObjects.Enterprise.WebUtil;

using CrystalDecisions.Enterprise;
using BusinessObjects.AnalyticalReporting.Shared;
using BusinessObjects.Enterprise.Desktop;


namespace BusinessObjects.AnalyticalReporting.PlatformActions{
	using T=System.Diagnostics.Trace;
	public class FullClientViewAction : WebUtil.components.clientaction.CheckSessionAction{
		
		public string viewUrl;
		public string queryParam = "";
		/// <summary>
		/// view a Full Client Viewer document.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e){
			ITraversalLogic traversalObj = TraversalLogic.GetInstance();
		
			InfoObjects iObjs = null;
			InfoStore iStore = GetInfoStore(Request,Response);

			InfoObject iObj=null;
			DeltaStore deltaStore = null;
			if(Request[WebUtil.clientaction.ActionHelper.TEMPOBJID_PARAM] != null && !"".Equals(Request[WebUtil.clientaction.ActionHelper.TEMPOBJID_PARAM])){
				iObjs = traversalObj.GetInfoObjects(iStore, new int[]{int.Parse(Request[WebUtil.clientaction.ActionHelper.TEMPOBJID_PARAM])}, Utility.TEMPOBJ_PROPS);
			}

			if(iObjs !=null && iObjs.Count > 0){
				// This collection is indexed from 1, so [1] is the first returned object and is
				// read only after Count > 0.
				iObj = iObjs[1];
				deltaStore = (DeltaStore) iObj;
			}

			// deltaStore is still null here when no temp object id was passed.
			int objId = int.Parse(WebUtil.clientaction.ActionHelper.GetParameter (Request, deltaStore, WebUtil.clientaction.ActionHelper.OBJID_PARAM));

			InfoObjects iObjects = traversalObj.GetInfoObjects (iStore, new int[] { objId }, Utility.DESKI_PROPS);
			// Throwing here guarantees obj below always refers to a found object.
			if(iObjects.Count == 0) throw new Exception ("invalid object id" +objId);
			InfoObject obj = iObjects[1];


			string sAction = Request[WebUtil.clientaction.ActionHelper.CMD_PARAM];
			// Now get the sequence of operations to apply			
			WebUtil.clientaction.ActionSequence sequence = null;
			if(iObj != null){
				deltaStore = (DeltaStore)iObj;
				// Any delta stored under this object's CUID is applied before the object's title
				// and properties are read below.
				string delta = deltaStore.GetStoredDelta(obj.CUID);
				if(delta != null)
					obj.ApplyDelta(delta);

				sequence = new WebUtil.clientaction.ActionSequence (deltaStore,
					int.Parse (WebUtil.clientaction.ActionHelper.GetParameter (Request, iObj, WebUtil.clientaction.ActionHelper.ACTION_ID_PARAM)),
					WebUtil.clientaction.ActionHelper.GetParameter (Request,iObj,WebUtil.clientaction.ActionHelper.CONTEXT_PARAM));
			}else{
				sequence = new WebUtil.clientaction.ActionSequence (
					int.Parse (WebUtil.clientaction.ActionHelper.GetParameter (Request, iObj, WebUtil.clientaction.ActionHelper.ACTION_ID_PARAM))
					,WebUtil.clientaction.ActionHelper.GetParameter (Request,iObj,WebUtil.clientaction.ActionHelper.CONTEXT_PARAM)
					,iStore
					,WebUtil.clientaction.ActionHelper.ParseObjIds(WebUtil.clientaction.ActionHelper.GetParameter(Request, iObj, WebUtil.clientaction.ActionHelper.OBJID_PARAM))
					,ProductLocale);

				// Create a temporary delta store in which to store the deltas
				if (!sequence.IsSingleAction()){
					// Only a multi-step sequence gets a delta store. It reuses the collection from
					// the temp lookup when there is one.
					CrystalDecisions.Enterprise.PluginInfo plugInfo = iStore.PluginManager.GetPluginInfo("CrystalEnterprise.DeltaStore");
					iObjs = (iObjs == null) ? iStore.NewInfoObjectCollection() : iObjs;
					iObj = iObjs.Add(plugInfo);
					deltaStore = (DeltaStore)iObj;


					// The store lives in the session folder, and its title is built from the ID it
					// already has before Save.
					deltaStore.ParentID = iStore.SessionFolderID;
					deltaStore.Title = "temp" + deltaStore.ID;
					// The sequence is stored into the delta store before Save, so the saved object
					// holds it.
					sequence.Store(deltaStore, iStore);
					deltaStore.Save();
				}
			}
	
			String url = sequence.CurrentAction().ContextPath;
			string urlPath = WebUtil.clientaction.ActionHelper.GetContextPath(Request, url);
			// This requires url to occur inside urlPath; otherwise IndexOf gives -1 and Substring
			// throws.
			string sPath = urlPath.Substring(0, urlPath.IndexOf(url));
			string title = obj.Title;
			int index = title.IndexOf(':');
			// The title is cut at the first colon: "Sales:Q1" becomes "Sales". With no colon, or a
			// colon at position 0, the whole title is kept.
			title = title.Substring(0, index > 0 ? index : title.Length);
			// This is for compatibility with object picker (for scheduling)
			queryParam = queryParam + "contextPath=" + urlPath;
			queryParam = this.queryParam + "&" + WebUtil.clientaction.ActionHelper.CONTEXT_PARAM + "=" + sequence.Context;
			queryParam = queryParam + "&helpURL=" + sequence.CurrentAction().HelpUrl;
			
			//Add this Items so they will be present in the Session
			//and available later in the Session.cs
			Context.Items.Add("contextPath", urlPath);
			Context.Items.Add(WebUtil.clientaction.ActionHelper.CONTEXT_PARAM, sequence.Context);
			Context.Items.Add("objectTitle", obj.Title);
			Context.Items.Add("actionName", sequence.CurrentAction().DisplayName);

			//get objId and sEntry from Request.
			//these two request values will be used to find the parent folder.
			string objIdStr = Request[WebUtil.clientaction.ActionHelper.OBJID_PARAM];
			string sEntry = Request["sEntry"];		
			 
			InfoObject ioPar; 
			try{
				// A failing parent lookup counts as no parent, which skips the inbox marking.
				ioPar = obj.Parent;
			}catch{
				ioPar = null;
			}
			// A document opened from the inbox is marked as read
			if(ioPar!=null && 
				!obj.MarkedAsRead &&
				CrystalDecisions.Enterprise.InfoStore.CeKind.INBOX.Equals(ioPar.Kind) &&
				obj.SecurityInfo.CheckRight(CrystalDecisions.Enterprise.InfoStore.CeSecurityID.Right.EDIT)){

				obj.MarkedAsRead = true;
				// The whole collection from the DESKI_PROPS query is committed, and it contains
				// obj.
				iStore.Commit(iObjects);
			}

			// make sure object is right
			if (viewLastInstance()){
				// Mark-as-read runs on the requested object before obj may be replaced by its
				// latest instance. objIdStr follows the replacement, so the viewer gets the
				// instance id.
				ITraversalLogic traversalObj2 = TraversalLogic.GetInstance();
				InfoObject latestInstanceIo = traversalObj2.GetLastInstance(obj, PROPS, iStore);
				if (latestInstanceIo != null) {
					obj = latestInstanceIo;
					objIdStr = obj.ID.ToString();
				}
			}
		
			string objTitle = obj.Title;
			// Only full-client documents go to viewFullClient; every other prog id is shown
			// through viewFormatInstance.
			if(WebUtil.CeProgID.FullClient.Equals(obj.Properties[BusinessObjects.Enterprise.Infostore.CePropertyID.idToName(BusinessObjects.Enterprise.Infostore.CePropertyID.SI_PROGID)].Value.ToString())){
				viewFullClient(Request, Response, objIdStr, sEntry, (string) obj.Properties["SI_NAME"].Value, int.Parse(obj.Properties["SI_ID"].Value.ToString()), sequence );				
			}else{
				viewFormatInstance(Request, Response, obj, sequence);
			}
		}


		static protected string PROPS = "SI_PROGID, SI_FILES, SI_LAST_SUCCESSFUL_INSTANCE_ID, SI_PARENTID, SI_MARKED_AS_READ, SI_NAME, SI_ID, SI_LOC_NAMES, SI_LOC_ORIGINAL_LOCALE";

		static string FULL_CLIENT_MODIFY_CUID = "AXHj0T770fhGoaEsMWsnVWk";

		public static string VIEW_CONTENT = "/PlatformActions/Shared/viewContent.aspx";
		// parameter to open a DeskI Doc. This part must match the same
		// in viewDocument.jsp
		static string SRC_PARAM = "src";
		static string SRC_OPENDOC = "opendoc";

		// This is the passing param name to indicate view format document.
		// It must match to the same param defined in "Deski_Common/LaunchDeskIApplication.aspx"
		static string OPENDOC_OUTPUT_FORMAT = "sOutputFormat";

		protected void viewFullClient(HttpRequest request, HttpResponse response, string objIdStr, string sEntry, string sDocName, int sDocId, WebUtil.clientaction.ActionSequence actionSeq) {

			string app_kind = request[WebUtil.clientaction.ActionHelper.APP_KIND_PARAM];
			CrystalDecisions.Enterprise.EnterpriseSession entSession = WebUtil.clientaction.ActionHelper.GetEnterpriseSession(request);
			CrystalDecisions.Enterprise.InfoStore iStore = GetInfoStore(request,response);
			// Preferences are cached in the session under a key prefixed with the app kind. They
			// are rebuilt when the session no longer holds them.
			RightsPrefs userPrefs = (RightsPrefs)System.Web.HttpContext.Current.Session[app_kind + RightsPrefs.sessionAttributeName];
			if (userPrefs == null){  // Bugfix for crash when session expires.
				userPrefs = new RightsPrefs(entSession, iStore);
				this.Session[app_kind + RightsPrefs.sessionAttributeName] = userPrefs;
			}
			
			string viewMode = "";
			// First check if the viewMode is passed through parameters.
			viewMode = Request.Params[OPENDOC_OUTPUT_FORMAT];
			// A format passed in the request overrides the saved preference.
			if (viewMode == null || "".Equals(viewMode)){
				// If we didnt get it through parameters, get the global preference value for view mode.
				viewMode = userPrefs.getPrefDeskiViewMode();
			}

			if ( viewMode.Equals(PreferenceConstants.DI_VIEWMODE_BUSOBJ) ){
				// Without urlBase the request is transferred away to obtain it. Server.Transfer
				// ends this request, so the code below does not run on that pass. postBackUrl
				// tells the target where to come back to.
				if (request["urlBase"] == null){
					queryParam += "&ctx=singlepage";
					this.Session["postBackUrl"] = actionSeq.CurrentAction().Url;

					Server.Transfer(WebUtil.clientaction.ActionHelper.GetContextPath(Request, Request.ApplicationPath) + Utility.FindForward("getUrlBase", false));
				}
				string sDocExt = "rep";
				//fix for issue 55718 - Nvarchar shall be used here in charset
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes(sDocName);
				string sDocNameUTF8 = System.Text.Encoding.UTF8.GetString(bytes);
				System.Web.HttpContext.Current.Session.Add("sDocName",sDocNameUTF8);
				queryParam += "&nDocId=" + sDocId;
				System.Web.HttpContext.Current.Items.Add("nDocId", sDocId);
				System.Web.HttpContext.Current.Items.Add("sDocName", sDocNameUTF8);
				queryParam += "&sDocExt=" + sDocExt;
				System.Web.HttpContext.Current.Items.Add("sDocExt", sDocExt);
				queryParam += "&sUrlBase=" + HttpUtility.UrlEncode(Request["urlBase"]);
				queryParam += "&loc=" + HttpUtility.UrlEncode(Request["loc"]);

				//send enterprise session object
				System.Web.HttpContext.Current.Session.Add("CE_ENTERPRISESESSION",GetEnterpriseSession(Request, Response));

				// Now we have everything to view this document using BusObjv.
				Response.Redirect(WebUtil.clientaction.ActionHelper.GetContextPath(Request, Request.ApplicationPath) + "/PlatformActions/Deski_Common/LaunchDeskIApplication.aspx?" + queryParam, false);
				// Redirect with false does not end the request, so this return is what keeps the
				// full-client path from running.
				return;
			}
			
			// Full Client View Action
			string url = WebUtil.clientaction.ActionHelper.GetContextPath(request, actionSeq.CurrentAction().ContextPath) + "/Viewer/viewDocument.aspx?";


			// Make sure the language is supported at servlet
			string lang = Utility.getSupportedLanguage(ProductLocale, 1);
			// Chinese needs a region suffix, for example "zh_TW".
			if (lang.Equals("zh")){
				lang = lang + "_" + new System.Globalization.RegionInfo(ProductLocale.LCID).TwoLetterISORegionName;
			}

			// An id from the request takes precedence over sEntry. Only one of them goes into the
			// viewer URL.
			if(objIdStr != null)
				url = url + "id=" + objIdStr;
			else 
				url = url + "sEntry=" + sEntry;
			
			url = url + "&kind=FullClient&iventrystore=" + Utility.IV_ENTRY_STORE + "&ViewType=" + viewMode + "&" + "entSession=" + Utility.SESSION_ENTERPRISESESSION + "&lang=" + lang;
			// We might have parameters as well. Add those to the URL
			string queryString = request.QueryString.ToString();
			if (queryString != null){
				// Prefixing "&" lets an "id=" pair at the very start match as well. The match
				// index in the prefixed string equals the index of "id" in queryString. For
				// "a=1&id=5&b=2" it is 4, so Substring(0, 3) keeps "a=1".
				int idParamStart = ("&" + queryString).IndexOf ("&id=");
				if (idParamStart > -1) {
					// The search starts past "id=", so it finds the "&" that ends the id pair. In
					// the example that "&" is at 8 and "&b=2" is kept. A result of -1 means id is
					// the last pair.
					int idParamEnd = queryString.IndexOf ("&", idParamStart + 3);
					if (idParamEnd == -1) {
						if (idParamStart != 0)
							url = url + "&" + queryString.Substring (0, idParamStart - 1);
					} else {
						if (idParamStart != 0)
							url = url + "&" + queryString.Substring (0, idParamStart - 1) + queryString.Substring (idParamEnd);
						else
							url += queryString.Substring (idParamEnd);
					}
				} else
					url = url + "&" + request.QueryString;
			}
			//pass entSession to the booklet viewer
			this.Session["CE_ENTERPRISESESSION"] = entSession;

			//set sessions associated with the modify link that will be rendered in calling program
			WebUtil.clientaction.ClientAction ca=(WebUtil.clientaction.ClientAction)iStore.Query("select SI_APPLIED_PROPERTIES "+
				" from CI_APPOBJECTS where SI_CUID='" + FULL_CLIENT_MODIFY_CUID + "'")[1];
			// The query result is indexed from 1, and the modify action with this CUID is expected
			// to exist.
			System.Web.HttpContext.Current.Session.Add("modifyUrl", ca.ContextPath + ca.Url);
			System.Web.HttpContext.Current.Session.Add("modifyId", ca.ID);
			System.Web.HttpContext.Current.Session.Add("modifyType", ca.Type);
			
			this.Session[Utility.SESSION_VIEWURL] = url;
			Server.Transfer (WebUtil.clientaction.ActionHelper.GetContextPath(Request, Request.ApplicationPath) + Utility.FindForward("deski_view", false));
		}

		
		
		/// <summary>
		/// View the format instance (e.g. view this in the appropriate Report viewer server)
		/// </summary>
		protected void viewFormatInstance(HttpRequest request, HttpResponse response, InfoObject obj, WebUtil.clientaction.ActionSequence sequence) {
			string url = WebUtil.clientaction.ActionHelper.GetContextPath(request, "/AnalyticalReporting") + VIEW_CONTENT + "?id=" + obj.ID;
			url = WebUtil.clientaction.ActionHelper.CreateActionUrl(request, url, "" + sequence.CurrentAction().ID, null);

			this.Session[Utility.SESSION_VIEWURL] = url;
			Server.Transfer (WebUtil.clientaction.ActionHelper.GetContextPath(Request, Request.ApplicationPath) + Utility.FindForward("deski_view", false));
		}
	
		
		/// <summary>
		/// This method uses the parameter 'bypassLatestInstance' to
		/// figure out if the latest instance of a given report should be
		/// opened.
		/// If the parameter is missing, true is returned. Otherwise
		/// false is returned only when the last comma separated value
		/// of the parameter is "true".
		/// </summary>
		/// <returns></returns>
		protected bool viewLastInstance(){
			// A missing parameter means the latest instance is opened.
			if (Request["bypassLatestInstance"] == null){
				return true;
			} 
			string bypassParam = Request["bypassLatestInstance"];
			char[] separator ={','};
			string[] arr = bypassParam.Split(separator);
			if (arr == null || arr.Length == 0)
			{
				return true;
			}
			// Only the last comma-separated value counts, compared case-insensitively.
			// "false,True" bypasses the latest instance, while "true,no" does not.
			string byPass = arr[arr.Length - 1];
			if (byPass == null){
				return true;
			}
			return !"true".Equals(byPass.ToLower());
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e){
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
		private void InitializeComponent(){
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

	}
}
