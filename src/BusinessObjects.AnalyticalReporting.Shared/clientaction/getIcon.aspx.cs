using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CrystalDecisions.Enterprise;
using BusinessObjects.Enterprise.WebUtil.clientaction;

namespace BusinessObjects.AnalyticalReporting.Shared
{
	/// <summary>
	/// Summary description for getIcon.
	/// </summary>
	public class getIcon : BusinessObjects.Enterprise.WebUtil.components.clientaction.CheckSessionAction
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			try
			{
				string progID = Request["progID"];
				if(progID == null)
					throw new System.Exception("Internal Error: Missing progID parameter.");
				EnterpriseSession enterpriseSession = ActionHelper.GetEnterpriseSession(Request);
				PluginInfo pluginInfo = enterpriseSession.PluginManager.GetPluginInfo(progID);

				object picture = pluginInfo.DefaultPicture;
				if(picture != null)
				{
					System.Array arrayObj = (System.Array) picture;
					Response.Clear();
					Response.ContentType = "image/jpeg";
					byte[] imageBytes = new byte[arrayObj.Length];
					for (int i = 1; i <= arrayObj.Length; i++)
						imageBytes[i - 1] = (byte) arrayObj.GetValue(i);
					Response.BinaryWrite(imageBytes);
					Response.End();
				}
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
