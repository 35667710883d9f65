/*
 * Runs a page where a user views and edits Web Intelligence viewing preferences, either on its own
 * or as one step of a multi-step action sequence. Page_Load sets up the enterprise session, the
 * user's rights and a preferences bean, and caches the rights and the bean in session state per
 * application kind. It then branches on a cmd parameter, which is remembered across requests, to
 * load preferences from the user profile, browse universes, save or cancel. Saving writes profile
 * strings through savePreferences, then either saves the user object or keeps its pending delta in
 * a temporary DeltaStore so later steps can reapply it. PopulateStaticItems binds the bean onto
 * the radio buttons and checkboxes, and hidden fields carry state to the next post.
 */
using System;
using System.Text;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CrystalDecisions.Enterprise;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.Enterprise.WebUtil.components.clientaction;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.AnalyticalReporting.Shared;
using User = CrystalDecisions.Enterprise.Desktop.User;

namespace BusinessObjects.AnalyticalReporting.PlatformActions
{
    public class User_WebiViewPreferences : CheckSessionAction
    {
		/// <summary>
		/// Profile key whose value is an ampersand-delimited key=value string; the default universe
		/// setting is kept inside it rather than under its own key.
		/// </summary>
		protected static string UserProfile_DESKTOP_SETTINGS = "desktopsettings";
		protected string styleSheetLink = "";
		/// <summary>
		/// Name/value pairs gathered during Page_Load and rendered at its end into hiddenFields, so
		/// the next post carries context, help URL, view state and the bean.
		/// </summary>
		protected Hashtable hiddenParams = new Hashtable();
		protected ActionResourceSet rSet = null;
		protected string drillEnabled="layoutCell";
		protected bool drillTrueOrFalse=true;
		/// <summary>
		/// Rights of the current user, shared through session state under appKind plus
		/// RightsPrefs.sessionAttributeName and dropped after a save or cancel so the next request
		/// rebuilds it.
		/// </summary>
		protected RightsPrefs arrp = null;
        private EnterpriseSession session = null; // SSO
        protected string hiddenFields = string.Empty;
		private bool m_isPostBack = false;
		
		/// <summary>
		/// Preferences bean kept in session under appKind + "webiPreferenceBean", so values typed
		/// on the main form survive a round trip through the universe list.
		/// </summary>
		protected User_WebiPreferencesUtils prefForm;
		/// <summary>
		/// contextPath is the current action's own path; rpContextPath is the full path built from
		/// the request, and the server prefix is whatever precedes contextPath in it.
		/// </summary>
		protected string contextPath = "";
		protected string rpContextPath = "";

		protected RadioButton viewhtml, viewpdf;
		protected RadioButton useUCL;
		protected RadioButton useDCL;
		protected RadioButton userFriendly, data;
		protected RadioButtonList drillSession;
		protected RadioButtonList reportPanel;
		protected RadioButton unvConnection;
		protected RadioButton reportPanelJava, reportPanelOffline;
		protected CheckBox drillPrompt, drillSync, hideDrillBar;
		protected RadioButton duplicate, existing;

		private string prevcmd;

		private void Page_Load(object sender, System.EventArgs e)
		{
            // appKind prefixes every session key this page uses, so several application kinds can
            // hold separate rights and beans in one session.
            string appKind = Request[ActionHelper.APP_KIND_PARAM];

            session = ActionHelper.GetEnterpriseSession(Request); // SSO

            System.Globalization.CultureInfo locale = ActionHelper.GetLocale(Request, session);
            rSet = Utility.GetResourceSet(locale);

			if(Page.IsPostBack)
				m_isPostBack = true;
			else
				m_isPostBack = false;

			// initialize infostore as the current user
            InfoStore store = base.GetInfoStore(Request, Response);

            // Gets the WebIntelligence application objects matching the parent filter plus the
            // current user's own object; RightsPrefs derives rights and the user object from this
            // set.
            InfoObjects objectsOfInterestFromSettings = store.Query("SELECT STATIC FROM CI_APPOBJECTS, CI_SYSTEMOBJECTS WHERE (SI_PARENTID = 99 AND SI_KIND in ('WebIntelligence')) OR (SI_ID='" + session.UserInfo.UserId + "')"); // SSO
            
            arrp = (RightsPrefs)System.Web.HttpContext.Current.Session[appKind + RightsPrefs.sessionAttributeName];

            // Builds the rights object only on the first request; on later requests it is reused
            // and just given the freshly queried objects.
            if (arrp == null)
            {
                arrp = new RightsPrefs(session, store, objectsOfInterestFromSettings);  // SSO
                Session[appKind + RightsPrefs.sessionAttributeName] = arrp;
            }
            else
            {
                arrp.setAppObjects(objectsOfInterestFromSettings);
            }

			System.Globalization.CultureInfo clientLocale = base.ProductLocale;

            InfoObject userObj = arrp.getUserObj();

            ITraversalLogic traversal = TraversalLogic.GetInstance();
            // int.Parse throws if the temp object id parameter is missing or not numeric, so every
            // request must carry it.
            InfoObjects tempObjectFromParameters = traversal.GetInfoObjects(store, new int[] { int.Parse(Request[ActionHelper.TEMPOBJID_PARAM]) }, Utility.TEMPOBJ_PROPS);
            
            
            InfoObject actionTempObject = null;
            // The first result is read at index 1; when nothing matches, actionTempObject stays
            // null and the sequence is built from request parameters instead.
            if (tempObjectFromParameters.Count > 0)
                actionTempObject = tempObjectFromParameters[1];

			string cmd = Request[ActionHelper.CMD_PARAM];
			// A request without cmd falls back to the last command stored in session, which the ok
			// and cancel paths and savePreferences remove again.
			if(cmd!=null)
				Session["prevcmd"] = cmd;
			if(cmd==null && Session["prevcmd"]!=null)
				cmd = Session["prevcmd"].ToString();

			ActionSequence seq = null;
			DeltaStore deltaStore = null;
            if (actionTempObject != null)
			{
                // Coming back into an existing sequence: any delta stored by an earlier step is
                // applied to the user object so unsaved changes show up here.
                deltaStore = (DeltaStore)actionTempObject;
                deltaStore.SetupProperties();
                string existingDelta = deltaStore.GetStoredDelta(actionTempObject.CUID);
                if (existingDelta != null)
                    userObj.ApplyDelta(existingDelta);
                seq = new ActionSequence(deltaStore, int.Parse(ActionHelper.GetParameter(Request, actionTempObject, ActionHelper.ACTION_ID_PARAM)), ActionHelper.GetParameter(Request, actionTempObject, ActionHelper.CONTEXT_PARAM));
			}
			else
			{
				seq = new ActionSequence(
                    int.Parse(ActionHelper.GetParameter(Request, actionTempObject, ActionHelper.ACTION_ID_PARAM)),
					ActionHelper.GetParameter(Request, actionTempObject, ActionHelper.CONTEXT_PARAM),
					ActionHelper.GetParameter(Request, actionTempObject, ActionHelper.APP_KIND_PARAM),
					store,
                    ActionHelper.ParseObjIds(ActionHelper.GetParameter(Request, actionTempObject, ActionHelper.OBJID_PARAM)),
                    clientLocale);
                // A multi-action sequence or a single-page context needs somewhere to keep state
                // between requests, so a DeltaStore temp object is created in the session folder,
                // titled "temp" plus its id, given the sequence and saved.
                if (!seq.IsSingleAction() || "singlepage".Equals(seq.Context))
                {
                    PluginInfo plugininfo = store.PluginManager.GetPluginInfo("CrystalEnterprise.DeltaStore");
                    actionTempObject = tempObjectFromParameters.Add(plugininfo);
                    deltaStore = (DeltaStore)(actionTempObject);
                    deltaStore.ParentID = store.SessionFolderID;
                    deltaStore.Title = "temp" + deltaStore.ID;
                    seq.Store(deltaStore, store);
                    deltaStore.Save();
                }
			}
			contextPath = seq.CurrentAction().ContextPath;
			rpContextPath = ActionHelper.GetContextPath(Request, contextPath);
			// The server prefix is everything in rpContextPath before contextPath; for
			// rpContextPath "S/ctx" and contextPath "/ctx" it is "S". If contextPath is absent,
			// IndexOf gives -1 and Substring throws.
			string serverURL = rpContextPath.Substring(0,rpContextPath.IndexOf(contextPath));
			styleSheetLink = serverURL+ Request[ActionHelper.APP_SERVICE_URL_PARAM]+"?service=skinning&resource=stylesheet";
			hiddenParams.Add("contextPath",rpContextPath);
			hiddenParams.Add(ActionHelper.CONTEXT_PARAM,seq.Context);
			hiddenParams.Add("helpURL", seq.CurrentAction().HelpUrl);

			appKind = Request[ActionHelper.APP_KIND_PARAM];
			prefForm = (User_WebiPreferencesUtils) Session[appKind+"webiPreferenceBean"];
                if (prefForm == null)
                {
                    prefForm = new User_WebiPreferencesUtils(Request, actionTempObject);
                    Session[appKind + "webiPreferenceBean"] = prefForm;
                }

			// "unvlist" keeps what the user typed, loads the universe list and switches the page
			// off the main content to show that list.
			if("unvlist".Equals(cmd))
			{
				prefForm.updateMainContentFromParameters(Request);
				Utility.listUniverses(Request, store, session);
				// The list is copied out of the static Utility.unvlist array into the bean so it
				// travels with this session's bean.
				prefForm.unvlist = new UniverseItem[Utility.unvlist.Length];
				for(int i=0;i<Utility.unvlist.Length;i++)
					prefForm.unvlist[i]=Utility.unvlist[i];
				prefForm.webiMainContent = false;
				Session[appKind+"webiPreferenceBean"] = prefForm;
			}
			else if ("unvlist_ok".Equals(cmd))
			{
				prefForm.updateDefaultUnvFromParameters(Request);
				prefForm.webiMainContent = true;					
				hiddenParams.Add("webiMainContent","true");
				Session[appKind+"webiPreferenceBean"] = prefForm;
			}
			else if ("unvlist_cancel".Equals(cmd))
			{
				prefForm.updateMainContentFromParameters(Request);
				prefForm.webiMainContent = true;
				hiddenParams.Add("webiMainContent","true");
				Session[appKind+"webiPreferenceBean"] = prefForm;
			}
			else if ("ok".Equals(cmd))
			{
				this.Session.Remove("prevcmd");
				prefForm.updateMainContentFromParameters(Request);
				// Without a DeltaStore the save goes straight to the user object, so the
				// SI_UPDATE_TS value must match the timestamp the page was shown with; any
				// difference throws and nothing is saved.
				if ( deltaStore == null  )
				{
					// Not from desktop, verify that the preferences have not changed since the page was shown
					long updateTime = (long)userObj.Properties[PropertyIds.SI_UPDATE_TS].Value;
					long requestTime = long.Parse(Request[ActionHelper.TIMESTAMP_PARAM]);
					if(updateTime!=requestTime)
						throw new Exception();
				}
				savePreferences(userObj, prefForm, arrp, Request);
				// Last step outside a single-page context: commit the user object, discard the
				// temp store and report "done". Otherwise the changes stay pending as a delta.
				if(seq.NextAction() == null && ! "singlepage".Equals( seq.Context ) )
				{
					userObj.Save();
					if(deltaStore!=null)
						deltaStore.DeleteNow();
                    ActionHelper.OnDoneOrCancelCallback(Response, contextPath, "done", Request[ActionHelper.ACTION_ID_PARAM]);
				}
				else
				{
					// The user object's delta is stored under its CUID; the next step reads it
					// back through GetStoredDelta and ApplyDelta.
					string delta = userObj.Delta;
					deltaStore.SetDeltaParams(userObj.CUID,delta);
					deltaStore.Save();
					if(seq.NextAction() != null)
					{
						string originalUrl = rpContextPath + seq.NextAction().ContextPath + seq.NextAction().Url;
                        string url = ActionHelper.CreateActionUrl(Request, originalUrl, Request[ActionHelper.ACTION_ID_PARAM], "");
						BusinessObjects.Enterprise.WebUtil.ClientUtils.RedirectToUrl(Response,url,0);
					}
					else if ( "singlepage".Equals( seq.Context ) )
						ActionHelper.CallParentSubmitNext(Response);
				}
			}
			else if("cancel".Equals(cmd))
			{
				if(deltaStore!=null)
					deltaStore.DeleteNow();
				this.Session.Remove(appKind+"webiPreferenceBean");
				this.Session.Remove(appKind+RightsPrefs.sessionAttributeName);
				this.Session.Remove("prevcmd");
				
                ActionHelper.OnDoneOrCancelCallback(Response, contextPath, "cancel", Request[ActionHelper.ACTION_ID_PARAM]);
			}
			else if(cmd==null || "".Equals(cmd))
			{
				// initialize bean for first time
				initPreferences(userObj, Request, prefForm);
				prefForm.webiMainContent = true;
				hiddenParams.Add("webiMainContent","true");
				Session[appKind+"webiPreferenceBean"] = prefForm;
			}
			
			// Runs after every branch, including ok and cancel after their callbacks, so the
			// controls always reflect the current bean.
			PopulateStaticItems();
			hiddenParams.Add("prefForm",prefForm);
			
			hiddenFields = ActionHelper.RenderParameters(Request, hiddenParams);
		} // end Page_Load()
		
		/// <summary>
		/// Writes the bean's values into profile strings on the enterprise session; the settings
		/// are written to the profile here, and saving the user object is left to the caller.
		/// </summary>
		private void savePreferences(InfoObject infoObject, User_WebiPreferencesUtils prefForm, RightsPrefs rightsPrefs, HttpRequest request)
		{
            User user = (User)infoObject;
			// save as the current user
			
			string wizProperty = null;

            // get the old property string and parse
            try
            {
                // The stored desktop settings get a defaultuniv pair appended; if reading the
                // profile throws an SDKException, the string is just "defaultuniv=none".
                wizProperty = session.UserInfo.GetProfileString(UserProfile_DESKTOP_SETTINGS); // SSO
                wizProperty = wizProperty + "&defaultuniv=" + prefForm.M_DefaultUnvConn;
            }
            catch (BusinessObjects.Enterprise.Exception.SDKException)
            {
                wizProperty = "defaultuniv=none";
            }
			
			// create a new preferences string overwritting the default universe value.
			
			Hashtable map = Utility.parsePreferencesString(wizProperty);
			// Whatever default universe was parsed is replaced with the bean's value. Its '='
			// signs become ':' so the value cannot split a key=value pair; initPreferences turns
			// them back.
			map.Remove(PreferenceConstants.WEBI_DEFAULT_UNIVERSE);

			map[PreferenceConstants.WEBI_DEFAULT_UNIVERSE] = prefForm.M_DefaultUnvConn.Replace('=',':');
			wizProperty = createPreferencesString(map);

			// now save the new preferences
            session.UserInfo.SetProfileString(UserProfile_DESKTOP_SETTINGS, wizProperty); // SSO

            session.UserInfo.SetProfileString(PreferenceConstants.WEBI_VIEWMODE, prefForm.M_ViewMode); // SSO

			// The report panel is written only if at least one of the three panel rights is
			// granted; otherwise the stored value is left as it was.
			if ( rightsPrefs.isWebiHtmlReportPanelAllowed() 
					|| rightsPrefs.isWebiJavaReportPanelAllowed() 
					||  rightsPrefs.isWebiQueryHTMLPanelAllowed())
                session.UserInfo.SetProfileString(PreferenceConstants.WEBI_REPORTPANEL, prefForm.M_ReportPanel); // SSO

			if ( rightsPrefs.isWebiDrillModeAllowed() )
			{
				session.UserInfo.SetProfileString(PreferenceConstants.WEBI_STARTNEWDRILL, prefForm.M_DrillSession); // SSO
				session.UserInfo.SetProfileString(PreferenceConstants.WEBI_PROMPTDRILL, (prefForm.M_DrillPrompt ? PreferenceConstants.WEBI_YES : PreferenceConstants.WEBI_NO) ); // SSO
				session.UserInfo.SetProfileString(PreferenceConstants.WEBI_DRILLSYNC, (prefForm.M_DrillSync ? PreferenceConstants.WEBI_YES : PreferenceConstants.WEBI_NO) ); // SSO
				// The profile stores whether the drill bar is shown, so the bean's hide flag is
				// inverted: hidden is written as WEBI_NO.
				session.UserInfo.SetProfileString(PreferenceConstants.WEBI_DRILLBAR, (!prefForm.M_HideDrillBar ? PreferenceConstants.WEBI_YES : PreferenceConstants.WEBI_NO ) ); // SSO
			}
			
			session.UserInfo.SetProfileString(PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED, prefForm.M_SaveAsXLSOptimized); // SSO
			session.UserInfo.SetProfileString(PreferenceConstants.WEBI_USE_UCL, prefForm.M_UseUCL); // SSO

            string appKind = request[ActionHelper.APP_KIND_PARAM];
            // Dropping the cached rights forces Page_Load to build a new RightsPrefs on the next
            // request.
            this.Session.Remove(appKind + RightsPrefs.sessionAttributeName); // Ignore. It will initialize next time
            this.Session.Remove("prevcmd");

			// user.Save() is issued in caller
		}
		
		/// <summary>
		/// Loads the profile into the bean; each profile value overrides the bean's current value
		/// only when it is non-null and non-empty.
		/// </summary>
		private void initPreferences(InfoObject infoObject, HttpRequest request, User_WebiPreferencesUtils prefForm)
		{
            User user = (User)infoObject;
			
			// init as the current user
            InfoStore store = base.GetInfoStore(request, Response);
			
			Utility.createClientPropertyBag(user,store);
			
			string wizProperty = session.UserInfo.GetProfileString(UserProfile_DESKTOP_SETTINGS); // SSO

			Hashtable map = Utility.parsePreferencesString(wizProperty);

			string val = session.UserInfo.GetProfileString(PreferenceConstants.WEBI_VIEWMODE); // SSO
			if ( val != null && !"".Equals(val) )
				prefForm.M_ViewMode = val;

			val = session.UserInfo.GetProfileString(PreferenceConstants.WEBI_REPORTPANEL); // SSO
			if ( val!=null && !"".Equals(val) )
				prefForm.M_ReportPanel = val;

			val = session.UserInfo.GetProfileString(PreferenceConstants.WEBI_STARTNEWDRILL); // SSO
			if ( val!=null && !"".Equals(val) )
				prefForm.M_DrillSession = val;

			val = session.UserInfo.GetProfileString(PreferenceConstants.WEBI_PROMPTDRILL); // SSO
			if ( val!=null && !"".Equals(val) )
				prefForm.M_DrillPrompt = ( PreferenceConstants.WEBI_YES.Equals(val) );

			val = session.UserInfo.GetProfileString(PreferenceConstants.WEBI_DRILLSYNC); // SSO
			if ( val!=null && !"".Equals(val) )
				prefForm.M_DrillSync = ( PreferenceConstants.WEBI_YES.Equals(val) );

			val = session.UserInfo.GetProfileString(PreferenceConstants.WEBI_DRILLBAR); // SSO
			if ( val!=null && !"".Equals(val) )
				prefForm.M_HideDrillBar = ( !PreferenceConstants.WEBI_YES.Equals(val) );

			val = session.UserInfo.GetProfileString(PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED); // SSO
			if ( val!=null && !"".Equals(val) )
				prefForm.M_SaveAsXLSOptimized = val;

			val = session.UserInfo.GetProfileString(PreferenceConstants.WEBI_USE_UCL); // SSO
			
			if ( val!=null && !"".Equals(val) )
				prefForm.M_UseUCL = val;


			string defaultUniverse = (string) map[PreferenceConstants.WEBI_DEFAULT_UNIVERSE];
			// The title shown defaults to the localized "none" text and is replaced only when a
			// stored universe is found.
			string unvTitle = rSet.GetString("preferences.default.universe.none");

			if ( defaultUniverse!=null && !PreferenceConstants.WEBI_DEFAULT_UNIVERSE_DEFAULT.Equals(defaultUniverse)  )
			{
				// Undoes the ':' encoding from the save. For a stored "a:x;b:y" this gives
				// "a=x;b=y", the first token is "a=x", and since the first '=' lies in that token,
				// the substring is "x", the CUID that is looked up.
				defaultUniverse = defaultUniverse.Replace(':','=');
                Tokenizer tokens = new Tokenizer(defaultUniverse, ";");
				string unvCuid = tokens.NextToken().Substring(defaultUniverse.IndexOf( '=' ) + 1);
				ITraversalLogic traversal = TraversalLogic.GetInstance();
				// The CUID goes inside a quoted literal in the query, so the title is looked up
				// only when it holds no single quote; otherwise the "none" title stays.
				if (unvCuid.IndexOf('\'') < 0)
				{
					BusinessObjects.Enterprise.WebUtil.clientaction.Query tmpQuery = new BusinessObjects.Enterprise.WebUtil.clientaction.Query("SI_NAME", "CI_APPOBJECTS", "SI_CUID='" + unvCuid + "'", null);
					InfoObjects tmp = traversal.GetInfoObjects(store, tmpQuery);
					if (tmp.Count > 0)
					{
						unvTitle = tmp[1].Title;
					}
				}
			}
			// The connection value kept in the bean is in the '=' form, or null when nothing was
			// stored.
			prefForm.M_DefaultUnvConn = defaultUniverse;
			prefForm.M_DefaultUnvName = unvTitle;
		}
		
		// puts preference string in the map into an string
		// delimited by ampersand - to be stored in the database
		private string createPreferencesString(Hashtable map)
		{
			// A null or empty map gives an empty string. For the pairs a=1 and b=2 the result is
			// "a=1&b=2" or "b=2&a=1", since pairs follow Hashtable enumeration order, not
			// insertion order.
			string wizProperty="";
			// put the preferences string back in database
			if ( map != null && map.Count > 0 )
			{
				StringBuilder sb = new StringBuilder();
				foreach(string key in map.Keys)
				{
					if ( sb.Length != 0 )
						sb.Append("&");
					sb.Append(key);
					sb.Append("=");
					sb.Append((string)map[key]);
				}
				wizProperty = sb.ToString();
			}
			return wizProperty;
		}
			
		protected void PopulateStaticItems()
		{
			// On first load the labels, value attributes, enabled flags and checked states are all
			// set; on postback only the checked states are set again from the bean.
			if (m_isPostBack == false)
			{
				// View mode items
				this.viewhtml.Text = this.rSet.GetString("preferences.viewmode.html");
				this.viewhtml.Attributes.Add("value", PreferenceConstants.WEBI_VIEWMODE_HTML);
				this.viewpdf.Text  = this.rSet.GetString("preferences.viewmode.pdf");
				this.viewpdf.Attributes.Add("value", PreferenceConstants.WEBI_VIEWMODE_PDF);
				
				// Each radio pair tests one specific constant and picks the other option for
				// anything else; a view mode that is not PDF, even an unknown value, selects HTML.
				if(prefForm.M_ViewMode.Equals(PreferenceConstants.WEBI_VIEWMODE_PDF))
					this.viewpdf.Checked=true;
				else
					this.viewhtml.Checked=true;

				//UCL Vs DCL
				this.useDCL.Text = this.rSet.GetString("preferences.useUCL.DCL");
				this.useDCL.Attributes.Add("value", PreferenceConstants.WEBI_FALSE);
				
                this.useUCL.Text  = this.rSet.GetString("preferences.useUCL.UCL");
                this.useUCL.Attributes.Add("value", PreferenceConstants.WEBI_TRUE);
				
				if(prefForm.M_UseUCL.Equals(PreferenceConstants.WEBI_FALSE))
					this.useDCL.Checked=true;
				else
					this.useUCL.Checked=true;

				// Report panel items
				this.reportPanelJava.Text=this.rSet.GetString("preferences.reportpanel.java");
				this.reportPanelJava.Attributes.Add("value", PreferenceConstants.WEBI_REPORTPANEL_JAVA);
				this.reportPanelOffline.Text=this.rSet.GetString("preferences.reportpanel.richClient");
				this.reportPanelOffline.Attributes.Add("value", PreferenceConstants.WEBI_REPORTPANEL_RICHCLIENT);
				
				if(prefForm.M_ReportPanel.Equals(PreferenceConstants.WEBI_REPORTPANEL_RICHCLIENT))
					this.reportPanelOffline.Checked=true;
				else
					this.reportPanelJava.Checked=true;

				// drill settings items
				this.drillPrompt.Text=this.rSet.GetString("preferences.drill.general.prompt");
				this.drillSync.Text=this.rSet.GetString("preferences.drill.general.sync");
				this.hideDrillBar.Text=this.rSet.GetString("preferences.drill.general.toolbar");
				
				// Without the drill right, all drill checkboxes and the drill-session radio
				// buttons are shown disabled; savePreferences also skips writing drill settings in
				// that case.
				if ( arrp.isWebiDrillModeAllowed() )
				{
					this.drillPrompt.Enabled=true;
					this.drillSync.Enabled=true;
					this.hideDrillBar.Enabled=true;
				}
				else
				{
					this.drillPrompt.Enabled=false;
					this.drillSync.Enabled=false;
					this.hideDrillBar.Enabled=false;
				}

				if(prefForm.M_DrillPrompt)
					drillPrompt.Checked=true;
				if(prefForm.M_DrillSync)
					drillSync.Checked=true;
				if(prefForm.M_HideDrillBar)
					hideDrillBar.Checked=true;

				//Start new drill session items
				this.duplicate.Text=this.rSet.GetString("preferences.drillsession.duplicate");
				this.duplicate.Attributes.Add("value", PreferenceConstants.WEBI_STARTNEWDRILL_DUPLICATE);
				this.existing.Text=this.rSet.GetString("preferences.drillsession.existing");
				this.existing.Attributes.Add("value", PreferenceConstants.WEBI_STARTNEWDRILL_EXISTING);

				if ( arrp.isWebiDrillModeAllowed() )
				{
					this.duplicate.Enabled=true;
					this.existing.Enabled=true;
				}
				else
				{
					this.duplicate.Enabled=false;
					this.existing.Enabled=false;
				}

				if(prefForm.M_DrillSession.Equals(PreferenceConstants.WEBI_STARTNEWDRILL_DUPLICATE))
					duplicate.Checked=true;
				else
					existing.Checked=true;


				//Excel Format export items
				userFriendly.Text=this.rSet.GetString("preferences.excelformat.WYSIWYG");
				// The user-friendly option carries the default value and the data option carries
				// the optimized value; the bean selects data only when it holds exactly the
				// optimized value.
				userFriendly.Attributes.Add("value", PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED_DEFAULT);
				data.Text=this.rSet.GetString("preferences.excelformat.data");
				data.Attributes.Add("value", PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED);

				if(prefForm.M_SaveAsXLSOptimized.Equals(PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED))
					data.Checked=true;
				else
					userFriendly.Checked=true;
			}
			else
			{
				// set up the preferences form from cached bean
				if(prefForm.M_ViewMode.Equals(PreferenceConstants.WEBI_VIEWMODE_PDF))
					this.viewpdf.Checked=true;
				else
					this.viewhtml.Checked=true;
				
				if(prefForm.M_UseUCL.Equals(PreferenceConstants.WEBI_FALSE))
					this.useDCL.Checked=true;
				else
					this.useUCL.Checked=true;

				if(prefForm.M_ReportPanel.Equals(PreferenceConstants.WEBI_REPORTPANEL_RICHCLIENT))
					this.reportPanelOffline.Checked=true;
				else
					this.reportPanelJava.Checked=true;

				if(prefForm.M_DrillPrompt)
					drillPrompt.Checked=true;
				if(prefForm.M_DrillSync)
					drillSync.Checked=true;
				if(prefForm.M_HideDrillBar)
					hideDrillBar.Checked=true;

				if(prefForm.M_DrillSession.Equals(PreferenceConstants.WEBI_STARTNEWDRILL_DUPLICATE))
					duplicate.Checked=true;
				else
					existing.Checked=true;

				if(prefForm.M_SaveAsXLSOptimized.Equals(PreferenceConstants.WEBI_SAVE_AS_XLS_OPTIMIZED))
					data.Checked=true;
				else
					userFriendly.Checked=true;
			}
		}
		
		protected void updateAfterUniverseBrowse()
		{
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs first so that Page_Load is attached before the base class
			// raises its init processing.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
    }
}
