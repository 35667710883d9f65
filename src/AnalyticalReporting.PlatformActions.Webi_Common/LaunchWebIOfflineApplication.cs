/*
 * Builds a launch descriptor that a desktop client can open to carry on the current web session.
 * Page_Load gathers values from the logged-on session object kept in ASP.NET session state under
 * CE_ENTERPRISESESSION, and from the request's auth server variables, headers and query string. It
 * writes them as key=value lines in [Portal], [Document] and [HTTPSessionConfiguration] sections.
 * The whole text is UTF-8 encoded and then base64 encoded after a plain [v2.0] marker. The private
 * helpers each supply one value, and checkValue blanks any request string containing CR or LF so
 * that it cannot add lines.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using CrystalDecisions.Enterprise;
using CrystalDecisions.Enterprise.Desktop;
using System.Text;

namespace AnalyticalReporting.PlatformActions.Webi_Common
{
	public class LaunchWebIOfflineApplication : System.Web.UI.Page
	{
		/// <summary>
		/// Both auth values are read before the response is touched. ClearContent and ClearHeaders
		/// then drop anything already buffered, so the content type, disposition and body set below
		/// are the only output.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
        { 
            string authtype  = getAuthTypeToken(Request);
            string authToken = getAuthorizationToken(Request);

            Response.ClearContent();
            Response.ClearHeaders();

            // Entries are separated by a bare LF. The final locale entry gets no trailing
            // separator.
            string crlf = "\n";

            string docName = Request["sDocName"];
            // A missing or empty sDocName falls back to a placeholder, so the attachment filename
            // is never just the extension.
            if (docName == null || docName.Equals(""))
            {
                docName = "dummyName";
            }
            // Base64 limits the filename to A–Z, a–z, 0–9, '+', '/' and '='. For example "ab"
            // becomes "YWI=", giving the header filename YWI=.zabo_wi.
            docName= encode(docName);

            Response.ContentType = "application/zabo_wi";

            string openMode = checkValue(Request["sOpenMode"]);
            if (openMode == null || openMode.Equals(""))
            {
                openMode = "";
            }

            Response.AppendHeader("Content-Disposition", "inline; filename=" + docName + ".zabo_wi");
            // The same base is reused for ServerRootURL and connection.http.urlbase, and
            // getWstkUrl rebuilds it on its own.
            string urlBase = getUrlBase(Request);
            string data = "";

            data += "[Portal]" + crlf;
            data += "ServerRootURL=" + urlBase + crlf;
            data += "CookieName=CE_LogonToken" + crlf;
            // The serialized session is base64 encoded like the user name, while DefaultToken
            // below is written as returned.
            data += "SessionID=" + encode(getSerializedSession(Request, Response)) + crlf; 
            data += "DefaultToken=" + getDefaultToken(Request, Response) + crlf;

            // The raw Cookie header is copied through whole, or blanked if it contains a line
            // break.
            data += "AllCookies=" + getAllCookies(Request) + crlf;

            data += "[Document]" + crlf;
            data += "RepositoryType=<@deprecated>" + crlf;
            data += "RepositoryPath=<@deprecated>" + crlf;
            // getParam reads only the query string, so form-posted values for these keys are
            // ignored.
            data += "DocumentId=" + getParam(Request, "nDocId") + crlf;

            // This takes the raw sDocName query value, appended after a fixed literal, rather than
            // the base64 docName, which only feeds the filename.
            data += "DocumentName=ZHVtbXlOYW1l" +  getParam(Request, "sDocName") + crlf;
            data += "DocumentExt=" + getParam(Request, "sDocExt") + crlf;
            data += "OpeningMode=" + openMode + crlf;


            data += "[HTTPSessionConfiguration]" + crlf;
            // authToken is either the Authorization header or, for NTLM/Negotiate, the user part
            // of REMOTE_USER (see getAuthorizationToken).
            data += "connection.active.http.authorization=" + authToken + crlf;
            data += "connection.common.mode=HTTP_MODE" + crlf;
            data += "connection.common.last_authmode=" + getClusterAuthType(Request, Response) + crlf;
            data += "connection.common.last_user=" + encode(getUserName(Request, Response)) + crlf;
            data += "connection.common.config_name=" + getClusterName(Request, Response) + crlf;
            data += "connection.http.web_authmode=" + getAuthTypeToken(Request) + crlf;
            data += "connection.http.urlbase=" + urlBase + crlf;
            data += "connection.http.url=" + getWstkUrl(Request) + crlf;
            data += "connection.http.provider=WSTK_HTTP_Tunneling" + crlf;
            data += "connection.active.http.remote_host=" + getRemoteHost(Request) + crlf;
            data += "connection.http.sso_provider=" + getSsoProvider(Request) + crlf;
            data += "connection.http.locale=" + getSessionLocale(Request);


            // The six-character marker is written in clear text, and everything after it is one
            // base64 string, so a reader must strip the marker before decoding.
            Response.Output.Write("[v2.0]");
            byte[] toEncode = Encoding.UTF8.GetBytes(data);
            Response.Output.Write(Convert.ToBase64String(toEncode, 0,toEncode.Length));

        }
        
        /// This method returns the session serialized object
        private string getSerializedSession(HttpRequest request, HttpResponse response)
        {
            // Unlike getSessionLocale and getClusterName, this getter and the ones for the token,
            // user name and auth method have no guard. A missing session entry ends in a
            // NullReferenceException that aborts the whole page.
            return ((EnterpriseSession)HttpContext.Current.Session["CE_ENTERPRISESESSION"]).SerializedSession;
        }

        /// Return the default token
        private string getDefaultToken(HttpRequest request, HttpResponse response)
        {
            return ((EnterpriseSession)HttpContext.Current.Session["CE_ENTERPRISESESSION"]).LogonTokenMgr.DefaultToken;
        }

        private string getSessionLocale( HttpRequest request )
        {
            try
            {
                EnterpriseSession enterpriseSessionMT = (EnterpriseSession)HttpContext.Current.Session["CE_ENTERPRISESESSION"];
                // The code turns a specific culture into language plus region, so en-US gives
                // "en_US", while a neutral culture such as "fr" gives just "fr". A null locale, or
                // any exception from RegionInfo or the session lookup, yields "".
                System.Globalization.CultureInfo locale= ActionHelper.GetPreferredViewingLocale(request,enterpriseSessionMT);
                if (locale == null)
                    return "";

                string language  = locale.TwoLetterISOLanguageName;
                string country = locale.IsNeutralCulture ? "" : new System.Globalization.RegionInfo(locale.Name).TwoLetterISORegionName;
                
                return language + (country.Equals("") ? "" : "_" + country);
            }
            catch (Exception)
            {
                return "";
            }
        }

        private string getClusterName( HttpRequest request, HttpResponse response )
        {

            try
            {
                string CMSname = ((EnterpriseSession)HttpContext.Current.Session["CE_ENTERPRISESESSION"]).CMSName;
                string clusterName = ((EnterpriseSession)HttpContext.Current.Session["CE_ENTERPRISESESSION"]).ClusterName;

                string cluster = "";

                if (clusterName.Length != 0) 
                {
                    if (clusterName.StartsWith("@") && clusterName.Length > 1)
                    {
                        cluster = clusterName.Substring(1);

                        if (!cluster.Equals(CMSname)) {
                            cluster = clusterName;
                        }
                    }
                    else {
                        cluster = CMSname;
                    }
                }

                return cluster;
            }
            catch (Exception e) 
            {
                string s = e.StackTrace;
                return "";
            }
        }

        private string getUserName( HttpRequest request, HttpResponse response )
        {
            return ((EnterpriseSession)HttpContext.Current.Session["CE_ENTERPRISESESSION"]).UserInfo.UserName;
        }

        private string getClusterAuthType( HttpRequest request, HttpResponse response )
        {
            return ((EnterpriseSession)HttpContext.Current.Session["CE_ENTERPRISESESSION"]).UserInfo.AuthenMethod;
        }

        /// <summary>
        /// Null, or any value containing CR or LF, becomes ""; every other string is returned
        /// unchanged. The method therefore never returns null, which callers' null checks rely on
        /// only loosely.
        /// </summary>
        private string checkValue(string val)
        {
            return (val == null || val.IndexOfAny(new char[] { '\r', '\n' }) >= 0 ? "" : val);
        }

        private string getParam( HttpRequest request, string name )
        {
            return checkValue(request.QueryString[name]);
        }

        private string getHeader( HttpRequest request, string name )
        {
            return checkValue(request.Headers[name]);
        }

        /// <summary>
        /// Because getHeader maps missing headers to "", this is true only for a present header
        /// with a non-empty value that has no line break.
        /// </summary>
        private bool isHeader(HttpRequest request, string name)
        {
            string headervalue = getHeader(request, name);
            return (headervalue != null) && (headervalue.Length > 0);
        }

        /// <summary>
        /// The method keeps only the first word of AUTH_TYPE, upper-cased. For example "Negotiate
        /// xyz" gives "NEGOTIATE" and "Basic" gives "BASIC". An absent value gives "".
        /// </summary>
        private string getAuthTypeToken(HttpRequest request)
        {
            string authHeader = checkValue(request.ServerVariables["AUTH_TYPE"]);

            if (authHeader !=null && authHeader.Length > 0)
            {
                authHeader = authHeader.ToUpper();
                int index = authHeader.IndexOf(' ');
                if (index != -1)
                    authHeader = authHeader.Substring(0, index);
            }
            else
            {
                authHeader = "";
            }

            return authHeader;
        }
        
        // SPA86536: WEBI End Session Offline not clearing the "last_user" field
        private string getRemoteUserToken(HttpRequest request)
        {
        
            string authToken = checkValue(request.ServerVariables["REMOTE_USER"]);

            if (authToken != null && !authToken.Equals(""))
            {
                // remove the domain and the user id
                authToken = authToken.Substring(authToken.IndexOf('\\')+1,
                    authToken.Length - (authToken.IndexOf('\\')+1));
            }
            else
            {
                authToken = "";
            }

            return authToken;
        }

        /// <summary>
        /// NTLM and NEGOTIATE use the REMOTE_USER name instead of the Authorization header. Every
        /// other auth type, including none, copies that header.
        /// </summary>
        private string getAuthorizationToken(HttpRequest request)
        {
            string authTypes = getAuthTypeToken(request);
            string authToken = "";

            if (authTypes == null || authTypes.Equals(""))
            {
                authToken = getHeader(request, "Authorization");
            }
            else if (authTypes.Equals("NTLM") || authTypes.Equals("NEGOTIATE"))
            {
                authToken = getRemoteUserToken(request);
            }
			// SPA86536 end
            else
            {
                authToken = getHeader(request, "Authorization");
            }

            return checkValue(authToken);
        }

        private string getAllCookies(HttpRequest request)
        {
            return checkValue(getHeader(request, "Cookie"));
        }

        private string getWstkUrl(HttpRequest request)
        {
            return getUrlBase(request) + "/WSTKBridgeAdapter/WSTKBridge.asp";
        }

        private string getUrlBase(HttpRequest request)
        {
            string url = request.Url.AbsoluteUri;
            int index = url.IndexOf("/AnalyticalReporting");
            if (index == -1)
                index = url.IndexOf("/InfoViewApp");
            if (index > -1)
                url = url.Substring(0, index);
            url += "/AnalyticalReporting";
            return url;

        }

        private string getSsoProvider(HttpRequest request)
        {
            // The four header spellings are tried in turn. The first one present with a non-empty
            // value yields the fixed provider name; otherwise the result is "".
            if (isHeader(request, "sm-serversessionspec"))
                return "siteminder";
            else if (isHeader(request, "sm_serversessionspec"))
                return "siteminder";
            else if (isHeader(request, "HTTP_SM_SERVERSESSIONSPEC"))
                return "siteminder";
            else if (isHeader(request, "HTTP_SMSERVERSESSIONSPEC"))
                return "siteminder";
            else
                return "";
        }

        private string getRemoteHost(HttpRequest request)
        {
            // Params merges the query string, form, cookies and server variables, and HTTP_HOST is
            // looked up across that combined collection.
            return checkValue(request.Params.Get("HTTP_HOST"));
        }

        private string encode(string str)
        {
            // UTF-8 then base64, so non-ASCII names survive; a null argument makes GetBytes throw.
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            return Convert.ToBase64String(bytes, 0,bytes.Length);
        }

        #region Web Form Designer generated code
        /// <summary>
        /// Load is wired to Page_Load before base.OnInit runs, so the handler is in place when the
        /// page raises Load.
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
