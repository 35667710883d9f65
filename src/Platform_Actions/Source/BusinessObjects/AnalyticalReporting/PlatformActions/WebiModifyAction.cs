/*
 * Handles a request to modify a Web Intelligence document. Page_Load reads the request, caches
 * RightsPrefs in session, loads or creates the action sequence (kept in a DeltaStore when it has
 * several actions), and builds queryParam with the context path and action name. It then localizes
 * the help URL and picks a report panel from the user's preference, limited by their rights. For
 * the rich-client panel it redirects to the offline launcher. For the Java panel it first calls
 * gotoApplet, which puts an AppletItem and JRE settings into session, then redirects to the applet
 * page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;

using BusinessObjects.AnalyticalReporting.Shared;
using WebUtil = BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.Enterprise.WebUtil.components.clientaction;
using BusinessObjects.AnalyticalReporting.tools;
using CrystalDecisions.Enterprise;




namespace BusinessObjects.AnalyticalReporting.PlatformActions 
{
	/// <summary>
	/// The class handles Webi Document Modification Platform Actions for the Report Application Server.
	/// </summary>
	/// 

	public class WebiModifyAction : CheckSessionAction
	{
        /// <summary>
        /// Document CUID, used only in the query text built in Page_Load; the value is opaque here.
        /// </summary>
        public static string WEBI_MODIFY_CUID = "AcQjD9S0usdBsBMqaVu68pI";
        public static string QUERYHTML_HELPURL = "html_report/html/default.htm";
        public static string HTML_HELPURL = "accessible/html/default.htm";
        public static string JAVA_HELPURL = "java/html/default.htm";

        /// <summary>
        /// Accumulates the query string for the redirects in Page_Load; it starts empty, so the
        /// first pair is added without a leading '&amp;'.
        /// </summary>
        public String queryParam = "";

        /// <summary>
        /// Used by gotoApplet to get the ReportEngines for the current session.
        /// </summary>
        public Utils objUtils = new Utils();


        private void Page_Load(object sender, System.EventArgs e)
        {
           // Product id; it prefixes the session key under which RightsPrefs is cached.
           string strProductId = Request[ActionHelper.APP_KIND_PARAM];
           string sEntry = Request["sEntry"];
           String objID = Request[ActionHelper.OBJID_PARAM];

           // A request needs at least a document id or a storage token (sEntry); with neither,
           // nothing can be opened.
           if (objID == null && sEntry == null)
                throw new Exception("Invalid Request Parameters!");

           // Null on the first request for this product in this session; filled in below.
           RightsPrefs rightsPrefs = (RightsPrefs) HttpContext.Current.Session[strProductId + RightsPrefs.sessionAttributeName];

           EnterpriseSession es = GetEnterpriseSession(Request , Response);
           HttpContext.Current.Session.Add("CE_ENTERPRISESESSION", GetEnterpriseSession (Request , Response ) ); 
           InfoStore iStore = GetInfoStore(Request, Response);

           if (rightsPrefs == null)
           {
               // Built once per session per product and reused on later requests through the
               // session key.
               rightsPrefs = new RightsPrefs(es, iStore);
               HttpContext.Current.Session.Add(strProductId + RightsPrefs.sessionAttributeName, rightsPrefs);
           }


           // Shared traversal helper used for every InfoStore lookup in this page and in
           // gotoApplet.
           ITraversalLogic aTraversalLogic = TraversalLogic.GetInstance();

            InfoObjects infoTempObjs = null;
            if (Request[ActionHelper.TEMPOBJID_PARAM] != null && !"".Equals(Request[ActionHelper.TEMPOBJID_PARAM]))
            {
                // int.Parse throws if the temp id is not numeric; an empty value skips the lookup.
                infoTempObjs = aTraversalLogic.GetInfoObjects(iStore, new int[] { int.Parse(Request[ActionHelper.TEMPOBJID_PARAM]) }, Utility.TEMPOBJ_PROPS);
            }
            InfoObject infoTempObj = null;
            DeltaStore deltaStore = null;
            if (infoTempObjs != null && infoTempObjs.Count > 0)
            {
                // InfoObjects collections index from 1, so [1] is the first and only result.
                infoTempObj = infoTempObjs[1];
                deltaStore = (DeltaStore)infoTempObj;
            }

            /**  get the title */
            String headerTitle = "";
            // The literal text "null" is treated like a missing id, meaning a new document.
            if (objID == null || "null".Equals(objID))
                headerTitle = Utility.GetString("config.description.webi.new", ProductLocale);
            else
            {
                // The id is parsed from what GetParameter returns for the request and deltaStore,
                // which is null when no temp object was loaded.
                int docID = Int32.Parse(ActionHelper.GetParameter(Request, deltaStore, ActionHelper.OBJID_PARAM));

                InfoObjects infoObjs = aTraversalLogic.GetInfoObjects(iStore, new int[] { docID }, Utility.WEBI_PROPS);
                // With no matching object the request fails only when there is no storage token;
                // with a token the title stays empty.
                if (infoObjs.Count > 0)
                {
                    InfoObject infoObj = infoObjs[1];
                    headerTitle = infoObj.Title;
                }
                else if (sEntry == null || "".Equals(sEntry))
                    throw new Exception("Invalid Object ID");
            }
            // Session.Add overwrites any earlier value for the same key, so the title always
            // reflects this request.
            HttpContext.Current.Session.Add("headerTitle", headerTitle);


            /** get the ActionSequence object */
            string previewActionQuery = "SELECT SI_APPLIED_PROPERTIES FROM CI_APPOBJECTS WHERE SI_CUID='" + WEBI_MODIFY_CUID + "'";
            // Set in one of two ways: from request parameters, or restored from an existing delta
            // store.
            ActionSequence actionSequence = null;

            // No temp object was passed in, so the sequence is built from the request's action id,
            // context, product kind and object ids.
            if (infoTempObj == null)
            {   //this will happen if we did not create a temp object
                //This should happen when we are dealing with docs with one document action
                
                actionSequence = new ActionSequence(int.Parse(ActionHelper.GetParameter(Request, infoTempObj, ActionHelper.ACTION_ID_PARAM)),
                ActionHelper.GetParameter(Request, infoTempObj, ActionHelper.CONTEXT_PARAM),
                Request[ActionHelper.APP_KIND_PARAM],
                iStore,
                ActionHelper.ParseObjIds(ActionHelper.GetParameter(Request, infoTempObj, ActionHelper.OBJID_PARAM)),
                ProductLocale);

                // A sequence with several actions is stored in a new DeltaStore in the session
                // folder, titled "temp" plus its id, and saved.
                if (!actionSequence.IsSingleAction())
                {
                    PluginInfo deltaStorePluginInfo = iStore.PluginManager.GetPluginInfo("CrystalEnterprise.DeltaStore");
                    infoTempObjs = (infoTempObjs == null) ? iStore.NewInfoObjectCollection() : infoTempObjs;
                    infoTempObj = infoTempObjs.Add(deltaStorePluginInfo);
                    deltaStore = (DeltaStore)infoTempObj;
                    deltaStore.ParentID = iStore.SessionFolderID;
                    deltaStore.Title = "temp" + deltaStore.ID;
                    actionSequence.Store(deltaStore, iStore);
                    deltaStore.Save();
                }
            }
            else
                actionSequence = new ActionSequence(deltaStore, int.Parse(ActionHelper.GetParameter(Request, infoTempObj, ActionHelper.ACTION_ID_PARAM)), ActionHelper.GetParameter(Request, infoTempObj, ActionHelper.CONTEXT_PARAM));

            /** Build the deltaStore and actionseqeunce info to query parameter */


            String actionPath = actionSequence.CurrentAction().ContextPath;

            // Resolves the current action's path against this request; the result goes both into
            // session and into queryParam.
            String contextPath = ActionHelper.GetContextPath(Request, actionPath);

            HttpContext.Current.Session.Add("contextPath", contextPath);
            queryParam = queryParam + "contextPath=" + contextPath;
            queryParam = queryParam + "&" + ActionHelper.CONTEXT_PARAM + "=" + actionSequence.Context;
            queryParam = queryParam + "&actionName=" + actionSequence.CurrentAction().DisplayName;


            
            /* get help url  */
            String helpUrl = actionSequence.CurrentAction().HelpUrl;
            // Copy of the help URL whose %...% token is swapped for the supported language code.
            StringBuilder replacedHelpUrl = new StringBuilder(helpUrl);
            String replacedWord = Utility.getSupportedLanguage(ProductLocale, 2);
            int begin = helpUrl.IndexOf('%');
            // Only a '%' at index 2 or later is handled. For "ab/%L%/", begin=3 and end=5, so
            // "%L%" (end-begin+1 = 3 chars) is replaced.
            if (begin > 1)
            {
                int end = helpUrl.IndexOf('%', begin + 1);
                if (end > 2)
                {
                    // StringBuilder.Replace swaps every occurrence of that token text, not only
                    // the first.
                    replacedHelpUrl.Replace(replacedHelpUrl.ToString(begin, end - begin + 1), replacedWord);
                }
            }

            String locale_lang = ProductLocale.TwoLetterISOLanguageName;
            // Chinese needs a script-specific tag: Windows name CHS gives zh_CN, and any other zh
            // locale gives zh_TW.
            if (locale_lang.Equals("zh"))
            {
                if (ProductLocale.ThreeLetterWindowsLanguageName.Equals("CHS"))
                    locale_lang = "zh_CN";
                else
                    locale_lang = "zh_TW";
            }

            String prefView = rightsPrefs.getPrefWebiReportPanel();

            // && binds tighter than ||, so each line pairs one panel with its right. The block
            // runs only when the preferred panel is one the user may not use.
            if (!rightsPrefs.isWebiHtmlReportPanelAllowed() && prefView.Equals(PreferenceConstants.WEBI_REPORTPANEL_HTML) ||
                   !rightsPrefs.isWebiJavaReportPanelAllowed() && prefView.Equals(PreferenceConstants.WEBI_REPORTPANEL_JAVA) ||
                   !rightsPrefs.isWebiQueryHTMLPanelAllowed() && prefView.Equals(PreferenceConstants.WEBI_REPORTPANEL_QUERYHTML) ||
                   !rightsPrefs.isWebiOfflineApplicationAllowed() && prefView.Equals(PreferenceConstants.WEBI_REPORTPANEL_RICHCLIENT))
            {
                // Fallback order: query HTML first, then Java when Java or HTML is allowed, then
                // the offline rich client. If none are allowed, prefView keeps its value.
                if (rightsPrefs.isWebiQueryHTMLPanelAllowed())
                    prefView = PreferenceConstants.WEBI_REPORTPANEL_QUERYHTML;
                else if (rightsPrefs.isWebiJavaReportPanelAllowed() || rightsPrefs.isWebiHtmlReportPanelAllowed())
                {
                    // A non-rich-client preference falls back to Java.
                    if (!prefView.Equals(PreferenceConstants.WEBI_REPORTPANEL_RICHCLIENT))
                        prefView = PreferenceConstants.WEBI_REPORTPANEL_JAVA;
                    else if (rightsPrefs.isWebiOfflineApplicationAllowed())
                        prefView = PreferenceConstants.WEBI_REPORTPANEL_RICHCLIENT;
                    else
                        prefView = PreferenceConstants.WEBI_REPORTPANEL_JAVA;
                }
                else if (rightsPrefs.isWebiOfflineApplicationAllowed())
                    prefView = PreferenceConstants.WEBI_REPORTPANEL_RICHCLIENT;
            }

            // Only the exact text "true" marks a new query-by-SQL document; it becomes
            // AppletItem.IsNewDocument.
            String bSearchQuery = Request["bSearchQuery"];
            bool newDoc = false;
            if (bSearchQuery != null && "true".Equals(bSearchQuery))
                newDoc = true;


            // Compared against the view-mode constant, while the fallback above assigns
            // report-panel constants.
            if (PreferenceConstants.WEBI_VIEWMODE_RICHCLIENT.Equals(prefView))
            {
                // Appended after the localized base URL, so the result is the base plus the Java
                // help page.
                replacedHelpUrl = replacedHelpUrl.Append(JAVA_HELPURL);
                queryParam = queryParam + "&helpURL=" + replacedHelpUrl.ToString();


                /**  If there is no urlBase yet, remember the current action url as postBackUrl
                 * and forward the call to the getUrlBase page.
                 */
                String urlBase = Request["urlBase"];

                // Without urlBase, the action URL is saved as postBackUrl and Server.Transfer
                // passes the request to the url-base page; that call does not return here.
                if (urlBase == null)
                {
                    Session["postBackUrl"] = actionSequence.CurrentAction().Url;   //getting ready to come back here
                    Server.Transfer(ActionHelper.GetContextPath(Request, Request.ApplicationPath) + Utility.FindForward("getUrlBase", false));
                }

                // Parameters for the offline launcher. A null objID or loc adds an empty value.
                String docExt = "wid";
                queryParam = queryParam + "&" + "nDocId=" + objID;
                queryParam = queryParam + "&" + "sDocExt=" + docExt;
                queryParam = queryParam + "&urlBase=" + urlBase;
                queryParam = queryParam + "&loc=" + Request["loc"];

                // Passing false does not end the response, so execution continues to the Java
                // check below.
                Response.Redirect(ActionHelper.GetContextPath(Request, Request.ApplicationPath) +
                    "/PlatformActions/Webi_Common/LaunchWebIOfflineApplication.aspx?" + queryParam, false);
            }
            // Skipped after the rich-client branch, since prefView can equal only one panel
            // constant.
            if (PreferenceConstants.WEBI_REPORTPANEL_JAVA.Equals(prefView))
            {
                replacedHelpUrl = replacedHelpUrl.Append(JAVA_HELPURL);
                queryParam = queryParam + "&helpURL=" + replacedHelpUrl.ToString();

                
                // Must run before the redirect so the session already holds the applet parameters
                // when the response is sent.
                gotoApplet(Request, Response, sEntry, objID, newDoc);

                queryParam = queryParam + "&lang=" + locale_lang;
                queryParam = queryParam + "&sEntry=" + sEntry;


                // FindForward's result is joined straight to queryParam, with no separator added
                // here.
                Response.Redirect(ActionHelper.GetContextPath(Request, Request.ApplicationPath) +
                    Utility.FindForward("popapplet", true) + queryParam);
            }


        } //end load



        /**
         *  Redirect to applet 
         * @param request
         * @param response
         * @throws Exception
         */
        protected void gotoApplet(HttpRequest request, HttpResponse response, String strEntry, String objID, bool bSearchQuery)
        {
            // Engines are obtained for this session; they serve both the storage-token lookup and
            // creation of a new server instance.
            BusinessObjects.ReportEngine.ReportEngines reportEngines = objUtils.GetReportEngines(request, HttpContext.Current.Session, GetEnterpriseSession(request, response));
            String serverInstance = null;

            /**
             * use sEntry first 
             */
            if (strEntry != null && !"".Equals(strEntry))
            {
                // A non-empty storage token is tried first, to reuse an open document instance.
                BusinessObjects.ReportEngine.IDocumentInstance docInstance = reportEngines.getDocumentFromStorageToken(strEntry);
                // Only a live instance is used. It supplies the repository id, which replaces
                // objID, and its server instance; otherwise a new instance is created below.
                if (docInstance.KeepAlive())
                {
                    objID = docInstance.GetProperties()["docrepoid"];
                    serverInstance = docInstance.ServerInstance;
                }
            }

            /**
             * find a web intelligence document report engine
             */
            if (serverInstance == null)
            {
                // Gets the Web Intelligence engine for this request.
                BusinessObjects.ReportEngine.IReportEngine documentEngine =
                    Utility.getReportEngine(request, reportEngines, WebUtil.CeProgID.WEBI);

                /**
                 * create the cdz server
                 */
                serverInstance = (objID == null || "null".Equals(objID)) ? documentEngine.CreateServerInstance() : documentEngine.CreateServerInstance(int.Parse(objID));
            }


            /**
             * get wi server
             */
            System.Collections.ArrayList session = Utility.split(serverInstance, ",");

            // The first comma-separated part of the instance string is WiSession, and the full
            // string is CdzSession.
            AppletItem item = new AppletItem();
            item.WiSession = (string)session[0];
            item.CdzSession = serverInstance;
            item.DocID = objID;
            // Carries the query-by-SQL flag from Page_Load's bSearchQuery parameter.
            item.IsNewDocument = bSearchQuery;      // true only when we are doing new("Query by SQL") doc

            /* Determine the universe to modify. */
            ITraversalLogic aTraversalLogic = TraversalLogic.GetInstance();
            // Used only for the universe lookup below.
            InfoStore iStore = GetInfoStore(request, response);
            
            /* Get the actual WebI report for modify */
            InfoObject infoRepObj = null;
            // && stops early, so int.Parse runs only on a real id. A non-numeric id throws here,
            // outside the try block.
            if (objID != null && !"null".Equals(objID) && int.Parse(objID) > 0)
            {
                try
                {
                    // Only SI_UNIVERSE is requested; the result is cast to Webi to read its
                    // universe ids.
                    infoRepObj = aTraversalLogic.GetInfoObject(iStore, int.Parse(objID), "SI_UNIVERSE");   
                    if (infoRepObj != null)
                    {
                        // Only the first universe, [1] in this 1-based collection, is used as the
                        // connection.
                        ObjectRelativeIDs objIDs = ((Webi)infoRepObj).Universes;
                        if (objIDs != null && objIDs.Count > 0)
                        {
                            // The universe is reloaded with SI_CUID and SI_SHORTNAME so
                            // BuildUniverseIdString can compose its id string.
                            String universeID = objIDs[1].ToString();
                            infoRepObj = aTraversalLogic.GetInfoObject(iStore, int.Parse(universeID), "SI_CUID, SI_SHORTNAME");
                            if (infoRepObj != null)
                            {
                                String objCUID = "";
                                ((Universe)infoRepObj).BuildUniverseIdString(ref objCUID);

                                /* Determine whether universe is not a personal universe */
                                if (!objCUID.StartsWith("'C") && !objCUID.StartsWith("'G"))
                                    objCUID = "'CiID:" + universeID + "'";
                                
                                // A string that does not start with 'C or 'G is replaced by the
                                // numeric form; universe 42 gives "'CiID:42'".
                                item.Conn = objCUID;
                            }
                        }
                    }
                }
                catch (Exception e)  
                {
                    /* Ignore this because the default will be taken as current (Old StarGroup) if this fails */
                }
            }
            // AppletItem is placed in session; any failure in the universe lookup above leaves its
            // Conn unset.
            HttpContext.Current.Session.Add(Utility.APPLET_PARAMS, item);

            // These four JRE and applet settings are copied from the ARAppletSetting configuration
            // section into session on each call.
            HttpContext.Current.Session.Add(Utility.JRE_PLUGIN_PATH, Utility.GetConfigSetting("ARAppletSetting", Utility.JRE_PLUGIN_PATH));
            HttpContext.Current.Session.Add(Utility.JRE_PLUGIN_VERSION, Utility.GetConfigSetting("ARAppletSetting", Utility.JRE_PLUGIN_VERSION));
            HttpContext.Current.Session.Add(Utility.JRE_PLUGIN_MIMETYPE, Utility.GetConfigSetting("ARAppletSetting", Utility.JRE_PLUGIN_MIMETYPE));
            HttpContext.Current.Session.Add(Utility.APPLET_VER, Utility.GetConfigSetting("ARAppletSetting", Utility.APPLET_VER));
        } // end of gotoApplet
        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent runs before base.OnInit so the Load handler is attached before the
        /// Load event fires.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
		
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new EventHandler(Page_Load);
        }
        #endregion
	}
}
