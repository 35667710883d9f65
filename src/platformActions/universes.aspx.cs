/*
 * Code-behind for a page that, when loaded, builds the URL strings for its images and the universe
 * icon from the session's context path and the request, and fills a table of hidden inputs. These
 * values are kept in public fields. OnInit attaches Page_Load to the Load event before the base
 * initialisation runs.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Globalization;
using CrystalDecisions.Enterprise;
using CrystalDecisions.Enterprise.Desktop;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.AnalyticalReporting.Shared;

namespace BusinessObjects.AnalyticalReporting.PlatformActions
{
    /// <summary>
    /// Summary description for universes.
    /// </summary>
    public class universes : BusinessObjects.Enterprise.WebUtil.components.clientaction.CheckSessionAction
    {
        public string contextPath, warFilePath, imgUrl;
        public string universeIconUrl;
        public Hashtable hiddenInputToRender;
        public string sepImageUrl;
        public string unvImageUrl;

        private void Page_Load(object sender, System.EventArgs e)
        {
            EnterpriseSession enterpriseSession = ActionHelper.GetEnterpriseSession(Request);
            System.Globalization.CultureInfo localeToUse = ActionHelper.GetLocale(Request, enterpriseSession);

            contextPath = (string)System.Web.HttpContext.Current.Session["contextPath"];
            // Cuts the context path back to just before its last slash, so "/app/sub" gives
            // "/app".
            warFilePath = contextPath.Substring(0, contextPath.LastIndexOf('/'));
            imgUrl = warFilePath + Request[ActionHelper.APP_SERVICE_URL_PARAM] + "?service=skinning&resource=img&img=";
            // The serialized enterprise session is URL-encoded so it can travel in the query
            // string, and appKind is copied through from the current request unchanged.
            universeIconUrl = contextPath + "/PlatformActions/Shared/getIcon.aspx?progID=CrystalEnterprise.Universe&ses=" +
                Shared_Publication_Personalization.Encoder.EncodeURLNew(enterpriseSession.SerializedSession) + "&appKind=" + Request["appKind"];
            sepImageUrl = imgUrl + "img.list.heading.separator";
            unvImageUrl = imgUrl + "img.universe.universe";//universe thumbnail icon

            hiddenInputToRender = new Hashtable();
            // The hidden-input table starts with the command parameter as its only key, with an
            // empty value.
            hiddenInputToRender.Add(ActionHelper.CMD_PARAM, "");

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
