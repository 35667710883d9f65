using System;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.branding;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.Enterprise.WebUtil.components.clientaction;
using BusinessObjects.Enterprise.Sdk;
using CrystalDecisions.Enterprise;
using System.Web;
using BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider;

namespace BusinessObjects.AnalyticalReporting.Shared
{
	/// <summary>
	/// Entry point for content viewing.
	/// </summary>
	public class viewContent : CheckSessionAction
	{
		#region Page_Load
		private void Page_Load(object sender, System.EventArgs e)
		{
			try
			{
                // A missing id is raised as an error so it reaches the error-service redirect in
                // the catch below.
                string id = Request["id"];
                if (id == null)
                {
                    throw new BusinessObjects.Enterprise.Exception.SDKException.InvalidArgumentException();
                }

                EnterpriseSession es = ActionHelper.GetEnterpriseSession(Request);
                InfoStore iS = (InfoStore)es.GetService("InfoStore");
                // The id must parse as Int32. A non-numeric value throws FormatException, which
                // the same catch handles.
                InfoObject infoObject = TraversalLogic.GetInstance().GetInfoObject(iS, Convert.ToInt32(id), "SI_PROGID, SI_FILES");

                // Clears anything already buffered so that only what displayContent writes is
                // sent.
                Response.Clear();
                Utility.displayContent(Request, Response, infoObject);
			}
			catch(System.Exception appEx)
			{
				// Every failure is sent to the error service at the application URL taken from the
				// request.
				ActionHelper.HandleException(appEx, Request, Response, Request[ActionHelper.APP_SERVICE_URL_PARAM] + "?service=" + ActionHelper.ERROR_SERVICE);
			}
		}
		#endregion

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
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
