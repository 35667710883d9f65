/*
 * Starts a new document on page load. It fetches or builds the per-application rights object in
 * the session and picks the universe connection: the rights default, replaced by a non-empty
 * "selectedcuid" request value. It builds an action sequence from a temporary local store, or from
 * the action id parameter, and stores context values in the session. It fills the locale into the
 * help URL and switches to an allowed report panel. It then transfers to the universe list, to the
 * applet page after gotoApplet fills the session, or redirects to the offline launcher.
 */
using System;
using CrystalDecisions.Enterprise;
using CrystalDecisions.Enterprise.Desktop;
using BusinessObjects.AnalyticalReporting.Shared;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.Enterprise.Desktop;

using System.Text;
using System.Web;
using BusinessObjects.ReportEngine;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.AnalyticalReporting.tools;
using System.Web.SessionState;

namespace BusinessObjects.AnalyticalReporting.PlatformActions
{
    /// <summary>
    /// WebiCreateAction starts the creation of a new Web Intelligence document.
    /// It displays the Universe selection screen if no universe connection is selected,
    /// else it opens the report panel allowed for the user.
    /// </summary>
    public class WebiCreateAction : BusinessObjects.Enterprise.WebUtil.components.clientaction.CheckSessionAction
    {


        private readonly static String WEBI_MODIFY_CUID = "AcQjD9S0usdBsBMqaVu68pI"; //CUID of Webi Default Query template

        private readonly static String QUERYHTML_HELPURL = "html_query/html/default.htm";
        private readonly static String HTML_HELPURL = "accessible/html/default.htm";
        /// <summary>
        /// JAVA_HELPURL is the suffix appended to the help URL for both the Java panel and the rich
        /// client panel below.
        /// </summary>
        private readonly static String JAVA_HELPURL = "java/html/default.htm";

        private void Page_Load(object sender, System.EventArgs e)
        {
            // appKind prefixes the session key of the RightsPrefs object, so each application kind
            // keeps its own copy; the Java and rich client branches remove that key before
            // leaving, so a later request builds it again.
            string appKind = Request[ActionHelper.APP_KIND_PARAM];
            string args = "";

            // get session attributes
            RightsPrefs rights = (RightsPrefs)System.Web.HttpContext.Current.Session[appKind + RightsPrefs.sessionAttributeName];

            EnterpriseSession enterpriseSession = base.GetEnterpriseSession(Request, Response);
            // The enterprise session is put in the session under "CE_ENTERPRISESESSION" because
            // webi_applet reads it from there when the applet page loads.
            System.Web.HttpContext.Current.Session.Add("CE_ENTERPRISESESSION", base.GetEnterpriseSession(Request, Response));
            InfoStore boInfoStore = base.GetInfoStore(Request, Response);
            // A rights object is built only when none is stored under this key, and it is reused
            // by later requests until removed.
            if (rights == null)
            {
                rights = new RightsPrefs(enterpriseSession, boInfoStore);
                System.Web.HttpContext.Current.Session.Add(appKind + RightsPrefs.sessionAttributeName, rights);
            }

            // selectedConn may stay null here; a null connection later sends a non-rich-client
            // user to the universe list.
            String selectedConn = rights.getDefaultUnvConn();
            String selectedCUID = Request["selectedcuid"];
            if (selectedCUID != null && selectedCUID.Length > 0)
            {
                selectedConn = selectedCUID;
            }

            ITraversalLogic logic = TraversalLogic.GetInstance();

            /********  Get InfoObjects for Temp object if exists. ********/
            InfoObjects infoObjs = null;
            // A non-empty temporary object id selects the modify path; Int32.Parse throws if the
            // value is not a number.
            if (Request[ActionHelper.TEMPOBJID_PARAM] != null && !"".Equals(Request[ActionHelper.TEMPOBJID_PARAM])) // Modify
            {
                infoObjs = logic.GetInfoObjects(boInfoStore, new int[] { Int32.Parse(Request[ActionHelper.TEMPOBJID_PARAM]) }, Utility.TEMPOBJ_PROPS);
            }

            /********  Find the Webi Action ********/
            DeltaStore delta = null;

            if (infoObjs != null && infoObjs.Count > 0)
            {
                // The item at index 1 of the fetched collection is cast to DeltaStore; an object
                // of another type makes the cast throw.
                delta = (DeltaStore)infoObjs[1];
            }
            string getActionQuery = "SELECT SI_APPLIED_PROPERTIES FROM CI_APPOBJECTS WHERE SI_CUID='" + WEBI_MODIFY_CUID + "'";

            ActionSequence actSeq = null;
            // If the action is to edit a local store use the edit action to continue
            if (delta != null)
            {
                // With a local store the action id is looked up through the delta; otherwise the
                // sequence is built from the id, app kind, info store and locale. In both cases
                // int.Parse throws when the id is missing or not numeric.
                actSeq = new ActionSequence(delta, int.Parse(ActionHelper.GetParameter(Request, delta, ActionHelper.ACTION_ID_PARAM)), "standalone");
            }
            else
            {
                actSeq = new ActionSequence(int.Parse(ActionHelper.GetParameter(Request, null, ActionHelper.ACTION_ID_PARAM)), "standalone", Request[ActionHelper.APP_KIND_PARAM], boInfoStore, null, base.ProductLocale);
            }

            String contextPath = actSeq.CurrentAction().ContextPath;
            String lastContextPath = ActionHelper.GetContextPath(Request, contextPath);//the fully qualified enterprise war location

            // These session values are read by the pages reached through the transfers below.
            System.Web.HttpContext.Current.Session.Add("contextPath", lastContextPath);
            System.Web.HttpContext.Current.Session.Add(ActionHelper.CONTEXT_PARAM, actSeq.Context);

            //objectName is  for help page name 
            System.Web.HttpContext.Current.Session.Add("objectName", Utility.GetString("config.description.webi.new", this.ProductLocale));

            //actionName is used when we do Refresh on Java Page and we get back to New doc
            System.Web.HttpContext.Current.Session.Add("actionName", actSeq.CurrentAction().DisplayName);

            string helpURL = actSeq.CurrentAction().HelpUrl;
            StringBuilder helpStr = new StringBuilder(helpURL);
            // args collects the same four values as a query string of name=value pairs joined by
            // "&".
            args += "contextPath=" + lastContextPath;
            args += "&" + ActionHelper.CONTEXT_PARAM + "=" + actSeq.Context;
            args += "&objectName=" + Utility.GetString("config.description.webi.new", this.ProductLocale);
            args += "&actionName=" + actSeq.CurrentAction().DisplayName;

            //we need to check whether the new version of help is available in the locale specified.
            //if not we rollback to the closest available locale
            //-----------------------------------------------------------------
            string currentLocale = Utility.getSupportedLanguage(this.ProductLocale, 2);

            // Replaces the first %...% placeholder, percent signs included, with the supported
            // locale. Example: "help/%LOCALE%/" gives startIndex 5 and endIndex 12, so the
            // substring of length 12+1-5=8 is "%LOCALE%", and the result is "help/en/" for locale
            // "en". A '%' at index 0 or 1 is ignored, and StringBuilder.Replace swaps every
            // occurrence of that substring.
            int startIndex = helpURL.IndexOf("%");
            if (startIndex > 1)
            {
                int endIndex = helpURL.IndexOf("%", startIndex + 1);
                if (endIndex > 2)
                {
                    helpStr.Replace(helpStr.ToString(startIndex, endIndex + 1 - startIndex), currentLocale);
                }
            }
            //-----------------------------------------------------------------

            #region Check Panel before loading RE
            /********  Universe Check ********/
            //Check which panel need to be opened (RichClient,DHTML or Java)
            string reportpanel = rights.getPrefWebiReportPanel();

            // The universe list is shown only when the panel is not the rich client and no
            // connection was found. Server.Transfer ends execution of this page, so the else
            // branch never runs in that case.
            if (!PreferenceConstants.WEBI_REPORTPANEL_RICHCLIENT.Equals(reportpanel) && selectedConn == null)
            {
                Utility.listUniverses(Request, boInfoStore, enterpriseSession);
                Server.Transfer(ActionHelper.GetContextPath(Request, Request.ApplicationPath) + Utility.FindForward("listuniv", false));
            }
            else
            {
                // && binds tighter than ||, so each line pairs one denied right with the matching
                // preferred panel. Example: HTML is preferred but denied and Query HTML is
                // allowed, so the panel becomes Query HTML. If no panel right is granted,
                // reportpanel keeps its value.
                if (!rights.isWebiHtmlReportPanelAllowed() && reportpanel.Equals(PreferenceConstants.WEBI_REPORTPANEL_HTML) ||
                    !rights.isWebiJavaReportPanelAllowed() && reportpanel.Equals(PreferenceConstants.WEBI_REPORTPANEL_JAVA) ||
                    !rights.isWebiQueryHTMLPanelAllowed() && reportpanel.Equals(PreferenceConstants.WEBI_REPORTPANEL_QUERYHTML) ||
                    !rights.isWebiOfflineApplicationAllowed() && reportpanel.Equals(PreferenceConstants.WEBI_REPORTPANEL_RICHCLIENT))
                {
                    if (rights.isWebiQueryHTMLPanelAllowed())
                        reportpanel = PreferenceConstants.WEBI_REPORTPANEL_QUERYHTML;
                    else if (rights.isWebiJavaReportPanelAllowed() || rights.isWebiHtmlReportPanelAllowed())
                    {
                        // When Java or HTML is allowed, the Java panel is chosen unless the
                        // preference is the rich client and offline use is allowed.
                        if (!reportpanel.Equals(PreferenceConstants.WEBI_REPORTPANEL_RICHCLIENT))
                            reportpanel = PreferenceConstants.WEBI_REPORTPANEL_JAVA;
                        else if (rights.isWebiOfflineApplicationAllowed())
                            reportpanel = PreferenceConstants.WEBI_REPORTPANEL_RICHCLIENT;
                        else
                            reportpanel = PreferenceConstants.WEBI_REPORTPANEL_JAVA;

                    }
                    else if (rights.isWebiOfflineApplicationAllowed())
                        reportpanel = PreferenceConstants.WEBI_REPORTPANEL_RICHCLIENT;
                }


                string locale = ProductLocale.Name.Replace("-", "_");
                // Only the Java and rich client panels are handled here; for the Query HTML or
                // HTML panel the method ends without a transfer or redirect.
                if (PreferenceConstants.WEBI_REPORTPANEL_JAVA.Equals(reportpanel))
                {
                    helpStr = helpStr.Append(JAVA_HELPURL);
                    System.Web.HttpContext.Current.Session.Add("helpURL", helpStr.ToString());
                    // gotoApplet must run before the transfer, because the applet page reads the
                    // AppletItem it stores in the session.
                    gotoApplet(Request, Response, selectedConn);
                    System.Web.HttpContext.Current.Session.Add("lang", this.ProductLocale.ToString());
                    System.Web.HttpContext.Current.Session.Remove(appKind + RightsPrefs.sessionAttributeName);
                    Server.Transfer(ActionHelper.GetContextPath(Request, Request.ApplicationPath) + Utility.FindForward("popapplet", false));
                }
                else if (PreferenceConstants.WEBI_REPORTPANEL_RICHCLIENT.Equals(reportpanel))
                {
                    helpStr = helpStr.Append(JAVA_HELPURL);
                    System.Web.HttpContext.Current.Session.Add("helpURL", helpStr.ToString());

                    //Get BaseURL from URL
                    String strBaseUrl = Request["urlBase"];

                    /*
                     * If urlBase is null, keep the action URL in the Session and
                     * transfer to the page that retrieves the base URL.
                     */
                    if (strBaseUrl == null)
                    {
                        // The action URL is saved so the base-URL page can post back to it; the
                        // transfer ends this request, so the lines below run only once urlBase is
                        // present.
                        this.Session["postBackUrl"] = actSeq.CurrentAction().Url;
                        Server.Transfer(ActionHelper.GetContextPath(Request, Request.ApplicationPath) + Utility.FindForward("getUrlBase", false));
                    }

                    String strDocType = "wid";
                    // Example: object id 42 and base URL B give
                    // "?nDocId=42&sDocExt=wid&urlBase=B&sOpenMode=C", followed by "&loc=" and the
                    // loc parameter.
                    string strUrl = "?" + "nDocId=" + Request[ActionHelper.OBJID_PARAM] + "&" +
                        "sDocExt=" + strDocType + "&" +
                        "urlBase=" + strBaseUrl + "&" +
                        "sOpenMode=" + "C";
                    strUrl += "&loc=" + Request["loc"];
                    System.Web.HttpContext.Current.Session.Remove(appKind + RightsPrefs.sessionAttributeName);
                    // Passing false to Response.Redirect sends the redirect without ending the
                    // response, so the method returns normally.
                    Response.Redirect(ActionHelper.GetContextPath(Request, Request.ApplicationPath) + "/PlatformActions/Webi_Common/LaunchWebIOfflineApplication.aspx" + strUrl, false);
                }
            }

            #endregion
        }


        /// <summary>
        /// Creates a server instance on the report engine and splits its comma-separated key: the
        /// first part becomes WiSession, and the whole key becomes CdzSession. It stores these and
        /// the chosen connection in the session as an AppletItem, along with the JRE plugin and
        /// applet settings read from the "ARAppletSetting" config section.
        /// </summary>
        public void gotoApplet(HttpRequest request, HttpResponse response, String selectedConn)
        {
            ReportEngines res = Utility.getReportEngines(request, GetEnterpriseSession(request, response));
            IReportEngine reService = Utility.getReportEngine(request, res, CeProgID.WEBI);
            String serverInstanceUniqueKey = reService.CreateServerInstance();

            string[] appArray = serverInstanceUniqueKey.Split(',');

            AppletItem appletParam = new AppletItem();
            appletParam.WiSession = appArray[0];
            appletParam.CdzSession = serverInstanceUniqueKey;
            appletParam.Conn = selectedConn;
            System.Web.SessionState.HttpSessionState session = System.Web.HttpContext.Current.Session;
            session.Add(Utility.APPLET_PARAMS, appletParam);
            session.Add(Utility.JRE_PLUGIN_PATH, Utility.GetConfigSetting("ARAppletSetting", Utility.JRE_PLUGIN_PATH));
            session.Add(Utility.JRE_PLUGIN_VERSION, Utility.GetConfigSetting("ARAppletSetting", Utility.JRE_PLUGIN_VERSION));
            session.Add(Utility.JRE_PLUGIN_MIMETYPE, Utility.GetConfigSetting("ARAppletSetting", Utility.JRE_PLUGIN_MIMETYPE));
            session.Add(Utility.APPLET_VER, Utility.GetConfigSetting("ARAppletSetting", Utility.APPLET_VER));
        }
        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent attaches Page_Load to the Load event before the base OnInit runs.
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
