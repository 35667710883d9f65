/*
 * Answers with a launch file for the desktop client: content type application/zabo_fc, a filename
 * built from the session's document name, and a body of "[v3.0]" followed by Base64 of a key=value
 * text with [Portal], [Document] and [HTTPSessionConfiguration] sections. Values come from the
 * enterprise session stored in ASP.NET session under "CE_ENTERPRISESESSION", and from the
 * request's query string, context items, headers, server variables and URL. Most request-derived
 * values pass through checkValue, which blanks any value holding CR or LF so it cannot break the
 * line-based format.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Text;
using System.Web.Security;
using System.Web.Util;
using System.Web.UI;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using BusinessObjects.Enterprise.WebUtil.components.clientaction;
using BusinessObjects.Enterprise.WebUtil.clientaction;

namespace AnalyticalReporting.PlatformActions.FullClient_Common
{
    /// <summary>
    /// Summary description for LaunchDeskIApplication.
    /// </summary>
    public class LaunchDeskIApplication : CheckSessionAction
    {
        private void Page_Load(object sender, System.EventArgs e)
		{
			// A missing or empty document name becomes "dummyName"; the name is Base64-encoded
			// (UTF-8) and used in both the filename and DocumentName.
			String strDocName = (String)Session["sDocName"];
			if(strDocName == null || strDocName.Equals(""))
				strDocName = "dummyName";		
			strDocName = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(strDocName));
		
			String strAuthTypeToken = getAuthTypeToken(Request);
			String strAuthorizationToken = getAuthorizationToken(Request);

			// Clearing buffered content and headers leaves the launch file as the only output.
			this.Response.ClearContent();
			this.Response.ClearHeaders();
			String nl = "\n"; // new line
			this.Response.ContentType = "application/zabo_fc";

			String urlBase = getUrlBase(Request);
			this.Response.AppendHeader("Content-Disposition","inline; filename="+strDocName+".zabo_fc");
			String content = "";

			// SessionID and the user name are Base64-encoded; the other values are written as
			// returned, and the getParam values are blank if they contain line breaks.
			content+= "[Portal]" + nl + "ServerRootURL=" + urlBase +  nl
				+ "CookieName=CE_LogonToken" + nl
				+ "SessionID=" + encode(getSerializedSession(Request, Response)) + nl
				+ "DefaultToken=" + getDefaultToken(Request, Response) + nl
				+ "AllCookies=" + getAllCookies(Request) + nl
				+ "[Document]" + nl +"RepositoryType=<@deprecated>" + nl +"RepositoryPath=<@deprecated>"+nl+"DocumentId="+ getParam(Request,"nDocId") +nl
				+ "DocumentName=" + strDocName + nl
				+ "DocumentExt=" + getParam(Request,"sDocExt") + nl 
				+ "OpeningMode=E" + nl
				+ "[HTTPSessionConfiguration]" + nl
				+ "connection.active.http.authorization=" + strAuthorizationToken + nl
				+"connection.common.mode=HTTP_MODE" + nl
				+"connection.common.last_authmode=" + getClusterAuthType(Request, Response) + nl
				+"connection.common.last_user=" + encode(getUserName(Request, Response)) + nl 
				+"connection.common.config_name=" + getClusterName(Request, Response) + nl
				+"connection.http.web_authmode=" + getAuthTypeToken(Request) + nl
				+"connection.http.urlbase=" + urlBase +  nl 
				+"connection.http.url=" + getWstkUrl(Request) + nl
				+"connection.http.provider=WSTK_HTTP_Tunneling" + nl
				+"connection.active.http.remote_host="+ getRemoteHost(Request) + nl
				+"connection.http.sso_provider="+ getSsoProvider(Request)+ nl
				+"connection.http.locale="+ getSessionLocale(Request);
			// Only the version marker is plain text; the whole content follows as one Base64
			// string.
			Response.Output.Write("[v3.0]");
			byte[] arr = System.Text.Encoding.UTF8.GetBytes(content);
			Response.Output.Write(System.Convert.ToBase64String(arr, 0, arr.Length));
		}

		private String getSerializedSession(HttpRequest request, HttpResponse response)
		{
            // Throws NullReferenceException if the session holds nothing under this key; the same
            // holds for the other session accessors below.
            return ((CrystalDecisions.Enterprise.EnterpriseSession)System.Web.HttpContext.Current.Session["CE_ENTERPRISESESSION"]).SerializedSession;
		}

		private String getDefaultToken(HttpRequest request, HttpResponse response)
		{
            return ((CrystalDecisions.Enterprise.EnterpriseSession)System.Web.HttpContext.Current.Session["CE_ENTERPRISESESSION"]).LogonTokenMgr.DefaultToken;
		}

		private String getSessionLocale(HttpRequest request)
		{
			// Chinese locales swap the dash for an underscore, e.g. "zh-CN" becomes "zh_CN", while
			// "en-US" stays as is; an empty culture name returns "".
			String sSessionLocale =  ActionHelper.GetLocale(request,ActionHelper.GetEnterpriseSession(request)).Name;
            string strlang = ActionHelper.GetLocale(request, ActionHelper.GetEnterpriseSession(request)).TwoLetterISOLanguageName;
			
			if(!"".Equals(sSessionLocale))
			{
				if (strlang.Equals("zh"))
					sSessionLocale = sSessionLocale.Replace("-","_");
				return sSessionLocale;
			}
			else
				return "";
		}

		private String getClusterName(HttpRequest request, HttpResponse response){

			try
			{
                string sCMSName = ((CrystalDecisions.Enterprise.EnterpriseSession)System.Web.HttpContext.Current.Session["CE_ENTERPRISESESSION"]).CMSName;
                string sClusterName = ((CrystalDecisions.Enterprise.EnterpriseSession)System.Web.HttpContext.Current.Session["CE_ENTERPRISESESSION"]).ClusterName;
				String retStr = "";

				// A name like "@cms1" becomes "cms1" only when the CMS name is "cms1", otherwise
				// "@cms1" is kept; a non-empty name without "@", or just "@", yields the CMS name;
				// an empty name yields "", as does any exception.
				if (sClusterName.Length != 0)
					if (sClusterName.StartsWith("@") && sClusterName.Length > 1)
					{
						retStr = sClusterName.Substring(1);

						if( !retStr.Equals(sCMSName))
							retStr = sClusterName;
					}
					else
						retStr = sCMSName;

				return retStr;
			}
			catch( Exception e )
			{
				String sError = e.StackTrace;
			}
			return "";
		}

		private String getUserName(HttpRequest request, HttpResponse response)
		{
            return ((CrystalDecisions.Enterprise.EnterpriseSession)System.Web.HttpContext.Current.Session["CE_ENTERPRISESESSION"]).UserInfo.UserName;
		}
		private String getClusterAuthType(HttpRequest request, HttpResponse response)
		{
            return ((CrystalDecisions.Enterprise.EnterpriseSession)System.Web.HttpContext.Current.Session["CE_ENTERPRISESESSION"]).UserInfo.AuthenMethod;
		}
		private String checkValue(String val)
		{
			return val == null || val.IndexOfAny(new char[] { '\r', '\n' }) >= 0 ? "" : val;
		}
		private String getParam(HttpRequest request, String name)
		{
			// The query string is tried first, then HttpContext.Items; a missing item throws on
			// ToString, which is caught, leaving "".
			String val = checkValue(request.QueryString[name]);
			try{
				if(val.Equals(""))
				{
					val = checkValue(System.Web.HttpContext.Current.Items[name].ToString());
				}
			}catch(Exception){}
			return val;
		}
		private String getHeader(HttpRequest request, String name)
		{
			return checkValue(request.Headers[name]);
		}
		private bool isHeader(HttpRequest request, String name)
		{
			String h = getHeader(request, name);
			return h != null && h.Length > 0;
		}
		/// <summary>
		/// The scheme is uppercased and cut at the first space, e.g. "Negotiate abc" gives
		/// "NEGOTIATE"; missing gives "".
		/// </summary>
		private String getAuthTypeToken(HttpRequest request)
		{
			String val = checkValue(request.ServerVariables["AUTH_TYPE"]);
			if(val != null && val.Length > 0) {
				val = val.ToUpper();
				int idx = val.IndexOf(' ');
				if(idx != -1)
					val = val.Substring(0, idx);
			} else {
				val = "";
			}
			return val;
		}
		private String getRemoteUserToken(HttpRequest request)
		{
			String val = checkValue(request.ServerVariables["REMOTE_USER"]);
			if(val != null && !(val.Equals("")))
				val = val.Substring(val.IndexOf('\\') + 1, val.Length - (val.IndexOf('\\') + 1));
			else
				val = "";
			return val;		
		}
		/// <summary>
		/// For NTLM or NEGOTIATE the remote user name (without domain) is sent; for no scheme or
		/// any other scheme the raw Authorization header is sent.
		/// </summary>
		private String getAuthorizationToken(HttpRequest request)
		{
			String authtype = getAuthTypeToken(request);
			String authorization = "";
			if( authtype == null || authtype.Equals(""))
				authorization = getHeader(request, "Authorization");
			else if( authtype.Equals("NTLM") || authtype.Equals("NEGOTIATE"))
			{
				authorization = getRemoteUserToken(request);
			}
			else
			{
				authorization = getHeader(request, "Authorization");
			}
			return checkValue(authorization);
		}
		private String getAllCookies(HttpRequest request)
		{
			return checkValue (getHeader(request, "Cookie"));
		}
		private String getWstkUrl(HttpRequest request)
		{
			return getUrlBase(request) + "/WSTKBridgeAdapter/WSTKBridge.asp";
		}
		private String getUrlBase(HttpRequest request)
		{
			String reqURL = request.Url.AbsoluteUri;
			int pos = reqURL.IndexOf("/AnalyticalReporting");
			if(pos == -1)
				pos = reqURL.IndexOf("/InfoViewApp");
			if( pos > -1) {
				reqURL = reqURL.Substring(0, pos);
			}
			reqURL += "/AnalyticalReporting";
			return reqURL;
		}
		private String getSsoProvider(HttpRequest request)
		{
			// The same fixed provider string is returned if any of four spellings of the
			// session-spec header is non-empty; otherwise "".
			if(isHeader(request, "sm-serversessionspec"))
				return "siteminder";
			else if(isHeader(request, "sm_serversessionspec"))
				return "siteminder";
			else if(isHeader(request, "HTTP_SM_SERVERSESSIONSPEC"))
				return "siteminder";
			else if(isHeader(request, "HTTP_SMSERVERSESSIONSPEC"))
				return "siteminder";
			else
				return "";
		}
		private String getRemoteHost(HttpRequest request)
		{
			// Request.Params also searches server variables, where HTTP_HOST is found.
			return checkValue(request.Params["HTTP_HOST"]);
		}
		private String encode(String str)
		{
			// A null string makes GetBytes throw ArgumentNullException.
			byte[] arr = System.Text.Encoding.UTF8.GetBytes(str);
			return System.Convert.ToBase64String(arr, 0, arr.Length);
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
