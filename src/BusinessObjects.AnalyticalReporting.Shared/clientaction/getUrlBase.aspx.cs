/*
 * Builds the URL of a postback page from the application's context path, a page name kept in
 * session state and selected request parameters, and picks the UI language and resource set.
 * OnInit hooks Page_Load to the Load event, and Page_Load leaves its results in protected fields
 * for the page to read. Any exception is swallowed, so fields keep whatever values were set before
 * the failure.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CrystalDecisions.Enterprise; 
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.AnalyticalReporting.tools;
using System.Globalization;
using System.Resources;

namespace BusinessObjects.AnalyticalReporting.Shared
{
    /// <summary>
    /// Summary description for getUrlBase.
    /// </summary>
    public class getUrlBase : BusinessObjects.Enterprise.WebUtil.components.clientaction.CheckSessionAction
    {
        protected string contextPath = "";
        protected string strViewerContextPath = "";
        protected string rpContextPath = "";
        protected string cmd = "";
        protected string strLanguage = "";
        protected string urlString = "";
        protected StringBuilder url = null;
        /// <summary>
        /// Localized strings for the chosen locale, or null until Page_Load gets that far.
        /// </summary>
        public ActionResourceSet bundle = null;

        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // A request key is copied when it appears anywhere inside this string, so both
                // "objIds" and "pref" match.
                String parameters = "cafWebSesInitappKindservicelocpvlctxactIdobjIdscontainerIdpref";
                Utils utils = new Utils();

                contextPath = Request.ApplicationPath;
                cmd = Request[ActionHelper.CMD_PARAM];
                rpContextPath = ActionHelper.GetContextPath(Request, contextPath);

                strViewerContextPath = rpContextPath + "/Viewer";
                if (rpContextPath == null)
                    rpContextPath = "";

                string pathPostfix = "";
                if (rpContextPath.Length > 0)
                    pathPostfix = rpContextPath.Substring(0, rpContextPath.IndexOf(contextPath));

                EnterpriseSession enterpriseSession = ActionHelper.GetEnterpriseSession(Request);
                CultureInfo locale = ActionHelper.GetLocale(Request, enterpriseSession);
                // Falls back to "en" when the resolved language is not installed.
                strLanguage = Utility.getSupportedLanguage(Locale, Utility.LANGUAGES_DHTMLLIB_FORMAT);
                if (!utils.IsInstalledLanguage(strLanguage))
                    strLanguage = "en";
                // For English, the locale is replaced by a plain "en" culture before loading
                // resources.
                if ("en".Equals(strLanguage))
                    locale = new CultureInfo(strLanguage);
                bundle = Utility.GetResourceSet(locale);

                // Each copied parameter begins with "&", so a result looks like
                // "/app/page.aspx?&objIds=5".
                url = new StringBuilder(rpContextPath + Session["postBackUrl"] + "?");
                IEnumerator keys = Request.Params.AllKeys.GetEnumerator();

                while (keys.MoveNext())
                {
                    String key = (String)keys.Current;
                    // The key and value are URL-encoded so that reserved characters survive in the
                    // query string.
                    if (key != null && parameters.IndexOf(key) >= 0)
                        url.Append("&" + HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(Request.Params[key]));
                }

                urlString = url.ToString();
                HttpContext.Current.ApplicationInstance.CompleteRequest();
            }
            catch (System.Exception)
            {
            }
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Designer.
            //
            InitializeComponent();
            // InitializeComponent runs first so that the Load handler is attached before the base
            // class raises page events.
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
