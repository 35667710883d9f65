/*
 * Shows and saves a user's document view mode (HTML, PDF or full client) as one step of an action
 * sequence. Page_Load finds the target user, applies any delta held in a temporary delta store and
 * builds the sequence, then acts on the cmd parameter. On "ok" it saves the mode and either
 * commits or stores the delta and moves on. On "cancel" it deletes the store, and with no cmd it
 * loads the current mode. PopulateStaticItems then builds the radio list from M_ViewMode, so the
 * mode must be settled before it runs.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Resources ;
using System.Web;
using System.Web.UI.WebControls;
using BusinessObjects.AnalyticalReporting.Shared;
using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.CELIB;
using CrystalDecisions.Enterprise;
using CrystalDecisions.Enterprise.Desktop;

namespace BusinessObjects.AnalyticalReporting.PlatformActions
{
	public class User_DeskiPreferences : BusinessObjects.Enterprise.WebUtil.components.clientaction.ClientActionPage
	{
		private static readonly String RESOURCE_BUNDLE = "BusinessObjects.AnalyticalReporting.ARResources" ;
		protected string hiddenFields = String.Empty;
		/// <summary>
		/// Name/value pairs that RenderParameters turns into hidden form fields at the end of
		/// Page_Load.
		/// </summary>
		protected Hashtable hiddenParams = new Hashtable();
		protected string styleSheetLink = "";
		//add for dot net
		protected String UserProfile_DESKTOP_SETTINGS = "desktopsettings";
		protected RadioButtonList viewmode;
		/// <summary>
		/// Defaults to HTML; replaced by the viewmode parameter or the profile value before the
		/// radio list is built.
		/// </summary>
		private String m_viewMode = PreferenceConstants.DI_VIEWMODE_HTML;
		protected CrystalDecisions.Enterprise.EnterpriseSession es;

		// added to handle the action when submit and cancel meet
		// on pressing enter button
		protected System.Web.UI.WebControls.Button hiddenSubmit;
		protected System.Web.UI.WebControls.Button hiddenCancel;
		private bool m_isPostBack = false;
		protected System.Web.UI.HtmlControls.HtmlInputHidden cmd;
		/// <summary>
		/// Filled in Page_Load before PopulateStaticItems reads its strings.
		/// </summary>
		public ActionResourceSet rSet = null;
		protected string helpMsg;

		public string ViewMode {
			get { return viewmode.SelectedValue; }
			set { viewmode.SelectedValue = value; }
		}

		public string M_ViewMode {
			get { return m_viewMode; }
			set { m_viewMode = value; }
		}

		private void Page_Load(object sender, System.EventArgs e) {
			// Keeps the part before "/AnalyticalReporting", e.g. "/app/AnalyticalReporting/x"
			// gives "/app"; without that segment IndexOf returns -1 and Substring throws.
			String contextPath = GetContextPath().Substring(0, GetContextPath().IndexOf("/AnalyticalReporting"));

			es = ActionHelper.GetEnterpriseSession(Request);
			styleSheetLink = contextPath + Request[ActionHelper.APP_SERVICE_URL_PARAM] + "?service=skinning&resource=stylesheet";

            // PopulateStaticItems adds the radio items only when this is false, so they are not
            // added again on a postback.
            if (Page.IsPostBack)
                m_isPostBack = true;
            else
                m_isPostBack = false;                
				
			DeltaStore dsObj = null;
			
			ITraversalLogic traversal = TraversalLogic.GetInstance();
			InfoStore infoStore = getInfoStore(Request);
			
			// int.Parse throws if the temp object id is missing or not numeric.
			int tmpObjId = int.Parse(Request[ActionHelper.TEMPOBJID_PARAM]);
			InfoObjects infoObjs = traversal.GetInfoObjects(infoStore, new int[] {tmpObjId}, Utility.TEMPOBJ_PROPS);
			// Null when the query finds nothing, which sends control to the branch that builds a
			// fresh action sequence.
			InfoObject tmpInfoObj = infoObjs.Count > 0 ? infoObjs[1] : null;
			
			int userId = 0;
			String userIdStr = ActionHelper.GetParameter(Request, tmpInfoObj, ActionHelper.OBJID_PARAM);
			// An empty value or the literal string "null" counts as absent, and the logged-on
			// user's id is used instead.
			if (userIdStr != null && !"".Equals(userIdStr) && !"null".Equals(userIdStr))
				userId = int.Parse(userIdStr);
			else
				userId = es.UserInfo.UserId;
			
			Query userQuery = new Query(Utility.USER_PROPS,
									"CI_APPOBJECTS, CI_SYSTEMOBJECTS, CI_INFOOBJECTS",
									"SI_ID='" + userId +"'", null);
									
			InfoObjects userInfoObjs = traversal.GetInfoObjects(infoStore, userQuery);
			InfoObject userInfoObj = userInfoObjs[1];
			if (userInfoObjs.Count == 0) throw new Exception();
			
			ActionSequence actionSequence = null;
			// A delta store from an earlier step exists, so its saved edits for this user are
			// applied before the sequence resumes from it.
			if (tmpInfoObj != null) {
				dsObj = (DeltaStore)tmpInfoObj;
				dsObj.SetupProperties();
			
				String delta = dsObj.GetStoredDelta(userInfoObj.CUID);
				if (delta != null) userInfoObj.ApplyDelta(delta);
			
				actionSequence = new ActionSequence(dsObj,
							int.Parse(ActionHelper.GetParameter(Request, tmpInfoObj, ActionHelper.ACTION_ID_PARAM)),
							ActionHelper.GetParameter(Request, tmpInfoObj, ActionHelper.CONTEXT_PARAM));
			}
			else {
				actionSequence = new ActionSequence(int.Parse(ActionHelper.GetParameter(Request, tmpInfoObj, ActionHelper.ACTION_ID_PARAM)),
							ActionHelper.GetParameter(Request, tmpInfoObj, ActionHelper.CONTEXT_PARAM),
							infoStore,
							ActionHelper.ParseObjIds(ActionHelper.GetParameter(Request, tmpInfoObj, ActionHelper.OBJID_PARAM)),
							ActionHelper.GetLocale(Request, es));
							
				// A new temporary delta store is saved in the session folder only for multi-action
				// sequences or the "singlepage" context. Otherwise the user's update timestamp
				// goes into a hidden field for the check on "ok".
				if (!actionSequence.IsSingleAction() || "singlepage".Equals(actionSequence.Context)) {
					PluginInfo plugin = infoStore.PluginManager.GetPluginInfo("CrystalEnterprise.DeltaStore");
					tmpInfoObj = infoObjs.Add(plugin);
					dsObj = (DeltaStore)tmpInfoObj;
					dsObj.ParentID = infoStore.SessionFolderID;
					dsObj.Title = "temp" + dsObj.ID;
		             	 	    
					actionSequence.Store(dsObj, infoStore);
					dsObj.Save();
				}
				else {
					long updateTS = (long)userInfoObj.Properties[PropertyIds.SI_UPDATE_TS].Value;
					hiddenParams.Add(ActionHelper.TIMESTAMP_PARAM, updateTS.ToString());
				}
			}
			
			String actionPath = actionSequence.CurrentAction().ContextPath;
			contextPath = ActionHelper.GetContextPath(Request, actionPath);
			String vpath = contextPath.Substring(0, contextPath.IndexOf(actionPath));
			// assumes action context path is consistent with action url
			
			// add hidden fields
			hiddenParams.Add("contextPath", contextPath);
			hiddenParams.Add(ActionHelper.CONTEXT_PARAM, actionSequence.Context);
			hiddenParams.Add("helpURL", actionSequence.CurrentAction().HelpUrl);
			
			// get the cmd and viewmode parameter from the request

			String cmd = ActionHelper.GetParameter(Request, dsObj, "cmd");
			
			String viewModeParam = ActionHelper.GetParameter(Request, dsObj, "viewmode");
			if (viewModeParam != null && !"".Equals(viewModeParam))
				M_ViewMode = viewModeParam;				

			// get the locale
			CultureInfo locale = null;
            if(es == null)
				es = ActionHelper.GetEnterpriseSession(Request);
			locale = ActionHelper.GetLocale(Request, es);
			// populate the resource strings
			rSet = Utility.GetResourceSet(locale);
			// check if its onOK
			
			if ("ok".Equals(cmd)) {
				// check time stamp if it were not a delta store					
				if (dsObj == null) {
					// With no delta store, the timestamp posted back must equal the stored one.
					// Any change made since the form was rendered makes this throw, and long.Parse
					// throws if the field is missing.
					long updateTS = (long)userInfoObj.Properties[PropertyIds.SI_UPDATE_TS].Value;
					long clientTS = long.Parse(Request[ActionHelper.TIMESTAMP_PARAM]);
					if (updateTS != clientTS) throw new Exception();
				}

				// save the preferences to the object
				savePreferences(userInfoObj, Request);
				
				// Last step outside "singlepage": commit the user objects, drop the temporary
				// store and report "done".
				if (actionSequence.NextAction() == null && !"singlepage".Equals(actionSequence.Context)) {
					// submit done and rebind
					infoStore.Commit(userInfoObjs);
					if (dsObj != null) dsObj.DeleteNow();
					ActionHelper.OnDoneOrCancelCallback(Response, actionPath, "done", Request[ActionHelper.ACTION_ID_PARAM]);
				}
				else {
					// redirect to the specific URL - it could be another
					// action or external url action
					
					String delta = userInfoObj.Delta;
					// Edits are kept in the delta store rather than committed, so later actions
					// can apply them.
					dsObj.SetDeltaParams(userInfoObj.CUID, delta);
					dsObj.Save();
					
					if (actionSequence.NextAction() != null) {
						String nextActionUrl = ActionHelper.CreateActionUrl(Request,
												 contextPath + actionSequence.NextAction().ContextPath + actionSequence.NextAction().Url,
												 Request[ActionHelper.ACTION_ID_PARAM],
												 "");
						// The next action's URL is contextPath plus that action's ContextPath and
						// Url. With no next action the parent is asked to submit.
						ClientUtils.RedirectToUrl(Response, nextActionUrl, 0);
					}
					else
						ActionHelper.CallParentSubmitNext(Response);
				}
			}
			else if ("cancel".Equals(cmd)) {
				// commit nothing and redirect to previous page
				if (dsObj != null) dsObj.DeleteNow();
				ActionHelper.OnDoneOrCancelCallback(Response, actionPath, "cancel", Request[ActionHelper.ACTION_ID_PARAM]);
			}
			else if (cmd == null || "".Equals(cmd)) {
				// First display: loads the stored view mode into M_ViewMode.
				initPreferences(userInfoObj, Request);
			}

			PopulateStaticItems();
			// Runs last so every hidden parameter added above, including the timestamp, is
			// rendered.
			hiddenFields = ActionHelper.RenderParameters(Request, hiddenParams);
		}

		/// <summary>
		/// Reads the view mode from the logged-on session's profile, not from the user object
		/// passed in, and only overwrites the default when it is non-empty.
		/// </summary>
		private void initPreferences(InfoObject infoObject, HttpRequest request) {
			User user = (User)infoObject;
			InfoStore infoStore = getInfoStore(request);
			Utility.createClientPropertyBag(user, infoStore);

			// override with the current user object's properties as default
            
			String userViewMode = es.UserInfo.GetProfileString(PreferenceConstants.DI_VIEWMODE);
			if (userViewMode != null && !"".Equals(userViewMode))
				M_ViewMode = userViewMode;								
		}

		/// <summary>
		/// Writes M_ViewMode into the user's profile; it reaches the repository only through the
		/// commit or delta in Page_Load. It also removes the session entry keyed by app kind plus
		/// the rights attribute name, and a null app kind leaves just the attribute name as the
		/// key.
		/// </summary>
		private void savePreferences(InfoObject infoObject, HttpRequest request) {
            User user = (User)infoObject;

            user.SetProfileString(PreferenceConstants.DI_VIEWMODE, M_ViewMode);
            string appkind = request[ActionHelper.APP_KIND_PARAM];
            Session.Remove(appkind + RightsPrefs.sessionAttributeName);
		}

		/// <summary>
		/// Each label is the localized name followed by grey help text. A mode other than full
		/// client or PDF selects HTML.
		/// </summary>
		private void PopulateStaticItems() {
			if (!m_isPostBack) {
				ListItem htmlItem = new ListItem();
				htmlItem.Text = rSet.GetString("preferences.viewmode.html") +
									"<span style='color:#909090'>" +
									rSet.GetString("preferences.viewmode.html.help") +
									"</span>";
				htmlItem.Value = PreferenceConstants.DI_VIEWMODE_HTML;
				viewmode.Items.Add(htmlItem);
				
				ListItem pdfItem = new ListItem();
				pdfItem.Text = rSet.GetString("preferences.viewmode.pdf") +
										   "<span style='color:#909090'>" +
										   rSet.GetString("preferences.viewmode.pdf.help") +
										   "</span>";
				pdfItem.Value = PreferenceConstants.DI_VIEWMODE_PDF;
				viewmode.Items.Add(pdfItem);
				
				ListItem infoviewItem = new ListItem();
				infoviewItem.Text = rSet.GetString("preferences.viewmode.FullClient") +
										   "<span style='color:#909090'>" +
										   rSet.GetString("preferences.viewmode.FullClient.help") +
										   "</span>";
				infoviewItem.Value = PreferenceConstants.DI_VIEWMODE_BUSOBJ;
				viewmode.Items.Add(infoviewItem);
				// Setting SelectedValue needs M_ViewMode to match one of the three values added
				// above.
				ViewMode = M_ViewMode;
				if (ViewMode.Equals(PreferenceConstants.DI_VIEWMODE_BUSOBJ)) {
					infoviewItem.Selected = true;
					helpMsg = rSet.GetString("preference.viewmode.FullClient.help");
				}
				else if (ViewMode.Equals(PreferenceConstants.DI_VIEWMODE_PDF)) {
					pdfItem.Selected = true;
					helpMsg = rSet.GetString("preference.viewmode.pdf.help");
				}
				else {
					htmlItem.Selected = true;
					helpMsg = rSet.GetString("preference.viewmode.html.help");
				}
			}
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Page_Load is attached before base.OnInit so it runs on the page's Load event.
		/// </summary>
		override protected void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Designer support - do not modify
		/// </summary>
		private void InitializeComponent() {    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
