/*
 * Fills the protected fields used when the applet page is rendered. It joins trimmed request
 * parameters into a timeout query string and reads the context path and enterprise session that
 * WebiCreateAction stored. It takes a server instance from a storage token when "sEntry" is given,
 * or creates one, and splits it into the WI and CDZ session values. It then takes the connection
 * from the request or the session's AppletItem and encodes it. Last, it works out the applet
 * language and builds the jar archive list with a matching list of versions.
 */
using System;
using System.Collections;
using Microsoft.SqlServer.Server;
using System.Text;
using CrystalDecisions.Enterprise;
using CrystalDecisions.Enterprise.Desktop;
using BusinessObjects.ReportEngine;
using BusinessObjects.AnalyticalReporting.tools;
using BusinessObjects.AnalyticalReporting.Shared;
using System.ComponentModel;
using System.Web.UI;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using CrystalDecisions.Enterprise.Utils;
using System.Security.Principal;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.ReportEngine.Report;


namespace BusinessObjects.AnalyticalReporting.PlatformActions
{
    /// <summary>
    /// Summary description for webi_applet.
    /// </summary>
    public class webi_applet : BusinessObjects.Enterprise.WebUtil.components.clientaction.CheckSessionAction
    {
        private System.ComponentModel.IContainer components;
        protected string WISession, CDZSession, docID, lang, appletVer, strEntry;
        protected string UnivConn = "", NewDoc = "";
        public Utils objUtils = new Utils();
        /// <summary>
        /// Starts with the base jar; Page_Load appends locale jars, and appletVer later gets one
        /// version entry per jar.
        /// </summary>
        protected StringBuilder cache_archive = new StringBuilder("ThinCadenza.jar");
        protected string rpContextPath = "", timeoutParameters = "", serviceParam = "";

        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Literal beforeUnloadLiteral;

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Six parameters (object id, action id, context, app context data, locale, PVL) become
            // name=value pairs joined by "&", each value passed through
            // Utility.TrimRequestParameter.
            timeoutParameters =ActionHelper.OBJID_PARAM
                            + "=" + Utility.TrimRequestParameter(Request.Params[ActionHelper.OBJID_PARAM])
                        + "&" + ActionHelper.ACTION_ID_PARAM
                            + "=" + Utility.TrimRequestParameter(Request.Params[ActionHelper.ACTION_ID_PARAM])
                        + "&" + ActionHelper.CONTEXT_PARAM
                            + "=" + Utility.TrimRequestParameter(Request.Params[ActionHelper.CONTEXT_PARAM])
                        + "&" + ActionHelper.APP_CONTEXT_DATA
                            + "=" + Utility.TrimRequestParameter(Request.Params[ActionHelper.APP_CONTEXT_DATA])
                        + "&" + ActionHelper.LOCALE_PARAM
                            + "=" + Utility.TrimRequestParameter(Request.Params[ActionHelper.LOCALE_PARAM])
                        + "&" + ActionHelper.PVL_PARAM
                            + "=" + Utility.TrimRequestParameter(Request.Params[ActionHelper.PVL_PARAM]);
            serviceParam = Utility.TrimRequestParameter(Request.Params["service"]);

            // Both values are null if the session lacks them, for example when this page is
            // reached without the create action.
            rpContextPath = (String)Session["contextPath"];
            EnterpriseSession boSession = (EnterpriseSession)Session["CE_ENTERPRISESESSION"];
            ReportEngines res = objUtils.GetReportEngines(Request, HttpContext.Current.Session, boSession);
            string sWI = null;
            IReportEngine reService = res.getService(ReportEngineType.WI_REPORT_ENGINE);
            AppletItem appletParams = (AppletItem)HttpContext.Current.Session[Utility.APPLET_PARAMS];
            // docID, strEntry and NewDoc default to "" so the Equals calls below cannot meet null.
            docID = appletParams == null ? null : appletParams.DocID;
            if (docID == null)
                docID = "";
            strEntry = Request["sEntry"];
            if (strEntry == null)
                strEntry = "";
            NewDoc = Request["NewDoc"];
            if (NewDoc == null)
                NewDoc = "";

            // With a storage token, the stored document's server instance is reused; otherwise a
            // new one is created. Exceptions are swallowed in both cases, leaving sWI null,
            // WISession and CDZSession unset.
            if (!strEntry.Equals(""))
            {
                try
                {
                    IDocumentInstance repInstance = res.getDocumentFromStorageToken(strEntry);
                    sWI = repInstance.ServerInstance;
                }
                catch (Exception ex)
                {
                    //No documment instance associated with this report. This the case if the report is being opened for the first time
                }
            }
            else
            {
                try
                {
                    sWI = reService.CreateServerInstance();
                }
                catch (Exception ex)
                {
                }
            }


            if (sWI != null)
            {
                // Same split as gotoApplet: the first comma-separated item is the WI session and
                // the whole string is the CDZ session.
                ArrayList serverInstanceList = Utility.split(sWI, ",");
                //This should not be empty as the return from createServerInstance will have minimum two items WebiSession and Cdz session
                if (serverInstanceList.Count > 0)
                    WISession = (string)(serverInstanceList[0]);
                CDZSession = sWI;
            }
            AppletItem appitems = (AppletItem)HttpContext.Current.Session[Utility.APPLET_PARAMS];
            // A non-empty selectedcuid wins over the connection kept in the AppletItem; if neither
            // exists UnivConn stays "".
            if (Request["selectedcuid"] != null && !Request["selectedcuid"].Equals(""))
                UnivConn = Request["selectedcuid"];
            else if(appitems != null)
                UnivConn = appitems.Conn;

            // The value is JavaScript-encoded first, then HTML-encoded.
            if (UnivConn != null)
                UnivConn = HttpUtility.HtmlEncode(BusinessObjects.Enterprise.WebUtil.Encoder.EncodeJS(UnivConn));

            if (Request["lang"] == null || Request["lang"].Equals(""))
                lang = ProductLocale.TwoLetterISOLanguageName;
            else
                lang = Request["lang"];
            // Only an exact "zh" is split: the Windows name "CHS" gives zh_CN, and any other gives
            // zh_TW.
            if (lang.Equals("zh")) //for zh, we have to identify CHS/CHT
            {
                if (ProductLocale.ThreeLetterWindowsLanguageName.Equals("CHS"))
                    lang = "zh_CN";
                else
                    lang = "zh_TW";
            }

            // Example: lang "zh_CN" has '_' at index 2, so ThinCadenza_zh.jar and then
            // ThinCadenza_zh_CN.jar are added, for 3 archives. lang "en" adds only
            // ThinCadenza_en.jar, for 2.
            int n_CacheArchives = 1;
            string applet_locale = null;
            string applet_locale_specific;
            string currentLang = lang;
            int indexOfSeparator = currentLang.IndexOf('_');
            if (indexOfSeparator > 0)
            {
                applet_locale_specific = ("ThinCadenza_" + currentLang.Substring(0, indexOfSeparator)) + ".jar";
                if (applet_locale == null)
                {
                    n_CacheArchives++;
                    cache_archive.Append(", ").Append(applet_locale_specific);
                }
            }

            applet_locale_specific = "ThinCadenza_" + currentLang + ".jar";
            if (applet_locale == null)
            {
                n_CacheArchives++;
                cache_archive.Append(", ").Append(applet_locale_specific);
            }
            appletVer = Utility.GetConfigSetting("WebDesktopSettings", "appletVer");
            StringBuilder sb = new StringBuilder("");
            // Repeats the configured version once per archive, comma-separated; version V with 3
            // archives gives "V, V, V".
            for (int i = 1; i <= n_CacheArchives; i++)
            {
                sb.Append(appletVer);
                if (i < n_CacheArchives)
                    sb.Append(", ");
            }
            appletVer = sb.ToString();
        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent creates the components container and attaches Page_Load before the
        /// base OnInit runs.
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
            this.components = new System.ComponentModel.Container();
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
