/*
 * Ends the user's server session. If an Enterprise session is stored, it first closes any stored
 * ReportEngines and ignores failures. It then removes every session entry, abandons the session,
 * and writes a minimal HTML confirmation.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using CrystalDecisions.Enterprise;

using BusinessObjects.Enterprise.WebUtil.clientaction;

using BusinessObjects.AnalyticalReporting.Shared;
using BusinessObjects.ReportEngine;

namespace BusinessObjects.AnalyticalReporting.PlatformActions
{

    public class Cleanup : Page
    {
        private EnterpriseSession session;

        private void Page_Load(object sender, System.EventArgs e)
        {
            // The app kind is read from the request and passed to deleteAppParameters.
            String appKind = Request.Params.Get(ActionHelper.APP_KIND_PARAM);

            if (Session != null)
            {
                EnterpriseSession esession =
                    (EnterpriseSession)Session[Utility.SESSION_ENTERPRISESESSION];
                if (esession != null)
                {
                    ReportEngines reportEngines =
                        (ReportEngines)Session[Utility.REPORT_ENGINES];
                    if (reportEngines != null)
                    {
                        try
                        {
                            // Close failures are swallowed, so the session is still cleared and
                            // abandoned.
                            reportEngines.Close();
                        }
                        catch (Exception) { }
                    }
                }
                deleteAppParameters(appKind);
                Session.Abandon();
            }

            done(Response);
        }

        private void deleteAppParameters(String appKind)
        {
            // A new enumerator is taken after each removal, because changing the collection
            // invalidates the old one; the loop ends when the session is empty.
            for (IEnumerator i = Session.GetEnumerator(); i.MoveNext(); i = Session.GetEnumerator())
            {
                System.String key = i.Current.ToString();
                Session.Remove(key);
            }
        }

        private void done(HttpResponse response)
        {
            // Clear discards any buffered output so that only this page is sent, and Flush pushes
            // it to the client.
            response.Clear();
            response.ContentType = "text/html;charset=UTF-8";

            response.Write("<html>");
            response.Write("<head>");
            response.Write("</head>");
            response.Write("<body> AR cleaned up </body>");
            response.Write("</html>");

            response.Flush();
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

    }
}
