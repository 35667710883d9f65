/*
 * Sends the full client plugin's default picture as the response image. Page_Load reads the
 * enterprise session stored under "EnterpriseSession". If a session is there, DrawDeskiIcon takes
 * the first "desktop" plugin of that kind, copies its picture into bytes and writes them as JPEG.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using CrystalDecisions.Enterprise;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.cache;
using BusinessObjects.Enterprise.WebUtil.io;
using BusinessObjects.Webcontrols.util;
using BusinessObjects.Components.Explorer.Model.Impl;


namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider
{
	public class GetDeskiIcon : System.Web.UI.Page
	{
		private EnterpriseSession enterprise = null;

		private void Page_Load(object sender, System.EventArgs e)
		{
			enterprise = Session["EnterpriseSession"] as EnterpriseSession;
			// Without a session nothing is written.
			if (enterprise != null) 
				DrawDeskiIcon(Request, Response);
		}

		public void DrawDeskiIcon(System.Web.HttpRequest request, System.Web.HttpResponse response)
		{
			CrystalDecisions.Enterprise.Plugins plugins = enterprise.PluginManager.GetPlugins("desktop");
			object pic = null;
			for (int i = 1; i <= plugins.Count; i++) 
			{
				if (plugins[i].Kind.Equals(InfoStore.CeKind.FullClient))
				{
					pic = plugins[i].DefaultPicture;
					break;
				}
			}
			// If no desktop plugin has that kind, this returns before the response is cleared, so
			// nothing is written.
			if (pic == null)
				return;
			System.Array arr = (System.Array) pic;
			response.Clear();
			response.ContentType = "image/jpeg";
			byte[] arr2 = new byte[arr.Length];
			// Indices 1..Length go to slots 0..Length-1, so the picture array must start at index
			// 1. Three elements read at 1, 2, 3 land at 0, 1, 2.
			for (int j = 1; j <= arr.Length; j++) 
			{
				arr2[j - 1] = (byte) arr.GetValue(j);
			}
			response.BinaryWrite(arr2);
			response.End();
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
