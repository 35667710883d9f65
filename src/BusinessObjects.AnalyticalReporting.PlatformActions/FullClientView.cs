using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using BusinessObjects.Enterprise.WebUtil.clientaction;

namespace BusinessObjects.AnalyticalReporting.PlatformActions {
	/// <summary>
	/// serviceURL and timeoutParameters are protected so the page markup can read them.
	/// </summary>
	public class FullClientView : System.Web.UI.Page {
		protected String serviceURL = "";
		protected String timeoutParameters = "";
		
		private void Page_Load(object sender, System.EventArgs e) {
			// This is null when the service parameter is absent.
			serviceURL = Request.Params.Get("service");
			
			// Builds a query string from six request parameters, with values copied as received. A
			// missing parameter becomes an empty value, so the string still has all six names,
			// e.g. "name=&".
			timeoutParameters = ActionHelper.OBJID_PARAM + "=" + Request.Params.Get(ActionHelper.OBJID_PARAM) + "&" +
				ActionHelper.ACTION_ID_PARAM + "=" + Request.Params.Get(ActionHelper.ACTION_ID_PARAM) + "&" +
				ActionHelper.CONTEXT_PARAM + "=" + Request.Params.Get(ActionHelper.CONTEXT_PARAM) + "&" +
				ActionHelper.APP_CONTEXT_DATA + "=" + Request.Params.Get(ActionHelper.APP_CONTEXT_DATA) + "&" +
				ActionHelper.LOCALE_PARAM + "=" + Request.Params.Get(ActionHelper.LOCALE_PARAM) + "&" +
				ActionHelper.PVL_PARAM + "=" + Request.Params.Get(ActionHelper.PVL_PARAM);
		}
		
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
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
