/*
 * Handles an open-document request by picking which scheduled instance of a document to show, then
 * sending the browser to a viewer action. On page load, when sInstance asks for prompt matching,
 * getId decodes the query string and collects prompt names with setParamSetIfAny. It then gathers
 * each name's values with setUpPromptValues, queries the repository for instances and hands the
 * index-aligned name and value arrays to a matching helper. viewDocument then rebuilds the query
 * string around the chosen id and the viewer's action ID. It writes a page whose script replaces
 * the current location.
 */
using System;
using System.Web;
using System.Collections;
using System.Text;
using System.Globalization;
using System.Resources;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.Enterprise.WebUtil.components.clientaction;
using CrystalDecisions.Enterprise;
using BusinessObjects.AnalyticalReporting.PlatformActions;
using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.AnalyticalReporting.tools;
using System.Reflection;
using Encoder = BusinessObjects.Enterprise.WebUtil.Encoder;

namespace BusinessObjects.AnalyticalReporting.PlatformActions
{
	public class OpenDocParams : CheckSessionAction
	{
		private void Page_Load (object sender, EventArgs e)
		{

			// Only "param" or "Param" turn on prompt matching. Any other value leaves id as the
			// empty string, which is not "-1", so the document is still opened, with objId and id
			// pairs rewritten to empty in the redirect.
			string instanceParam = Request.Params ["sInstance"];
			string id = "";
            // Resources are looked up for the session's culture with parent-culture fallback
            // allowed, so the error text below is localized.
            ResourceManager rm = new ResourceManager("res.ARResources", System.Reflection.Assembly.GetExecutingAssembly());
			EnterpriseSession entSession = ActionHelper.GetEnterpriseSession (Request);
			CultureInfo cul = ActionHelper.GetLocale (Request, entSession);
			ActionResourceSet actionResource = new ActionResourceSet(rm.GetResourceSet(cul, true, true));

			if ("param".Equals (instanceParam) || "Param".Equals (instanceParam)) 
				id = getId (Request, Response, Request[ActionHelper.OBJID_PARAM]);

			string viewActionCuid = "";

			// Only "webi" and "deski" select a view action CUID; any other objType leaves the CUID
			// empty for the lookup below.
			string type = Request["objType"];

			if ("webi".Equals(type)) viewActionCuid = "AUpatZO59slHuOBDChdF1A8";
			else if ("deski".Equals(type)) viewActionCuid = "ARJvw61fuaJIlgRVwhGZBkE";

			IList ids = new ArrayList ();
			ids.Add (viewActionCuid);

			Hashtable actionInfos = ActionHelper.GetFirstActionInfoByCuids(ids, GetInfoStore(Request, Response));
			// The action info list is read by position: element 0 is the viewer URL and element 1
			// its action ID, both passed to viewDocument.
			ArrayList viewActionInfo = (ArrayList) actionInfos[viewActionCuid];
			
			// "-1" from getId means no instance could be chosen, so the localized no-instance
			// error goes to the error service instead of a redirect.
			if (!id.Equals ("-1")) 
				viewDocument (Request, Response, ActionHelper.GetContextPath(Request, "/AnalyticalReporting"), viewActionInfo[0] + "", viewActionInfo[1].ToString (), id);
			else {
				String noinstance = actionResource.GetString("opendoc.params.noinstance");
				ActionHelper.HandleException(new Exception (noinstance), Request, Response, Request[ActionHelper.APP_SERVICE_URL_PARAM] + "?service=" + ActionHelper.ERROR_SERVICE);
			}
		}

		/// <summary>
		/// Keeps the viewer URL up to and including its last '?' and appends the current query
		/// pairs. Empty values, sInstance and lsS/lsM prompt keys are dropped, objId and id take
		/// the resolved id, the action ID parameter takes actionID, and other pairs are
		/// URL-encoded. Example: with id 42, "id=7&amp;lsSYear=2020&amp;sInstance=Param&amp;x=1"
		/// becomes "...?id=42&amp;x=1".
		/// </summary>
		private void viewDocument (HttpRequest request, HttpResponse response, string rpContextPath, string url, string actionID, string id) {

			string redUrl = url;		
			int index = url.LastIndexOf ('?');
			if (index >= 0) redUrl = url.Substring (0, index + 1);

			StringBuilder urlAppend = new StringBuilder ();

			IEnumerator iter = request.QueryString.GetEnumerator ();
			while (iter.MoveNext ())
			{
				string key = iter.Current.ToString ();
				if (!"".Equals (request[key]))
				{
				if (key.Equals ("sInstance") || key.StartsWith ("lsS") || key.StartsWith ("lsM"))
				{
					continue;
				}
				if (key.Equals (ActionHelper.OBJID_PARAM) || key.Equals ("id")) urlAppend.Append (key + "=" + id + "&");
				else if (key.Equals (ActionHelper.ACTION_ID_PARAM)) urlAppend.Append (key + "=" + actionID + "&");
				else urlAppend.Append (Encoder.EncodeURL(key) + "=" + Encoder.EncodeURL(request[key]) + "&");
				}
			}
			
			// Trims the trailing '&' the loop leaves; with nothing appended the length is 0 and no
			// removal happens.
			if ((urlAppend.Length - 1) >= 0) urlAppend.Remove (urlAppend.Length - 1, 1);


			redUrl += urlAppend.ToString ();

			// Clear drops anything already buffered so the page holds only the redirect script.
			// location.replace navigates without leaving this page in the browser history, and the
			// URL passes through EscapeQuotes because it sits inside a double-quoted script
			// string.
			Response.Clear();
			Response.Write ("<html>");
			Response.Write ("<head>");
			Response.Write ("<script language=\"javascript\">");
			Response.Write (" window.location.replace(\"" + ViewerTools.EscapeQuotes (redUrl) + "\"); ");
			Response.Write ("</script>");
			Response.Write ("</head>");
			Response.Write ("<body></body>");
			Response.Write ("</html>");
			Response.Flush ();
		}

		/***************************************************
		 * constructs back the (passed in param)
		 ***************************************************/
		static string constructEncodedParamString (HttpRequest request)
		{
			// Walks request.Params, which spans query string, form, cookies and server variables,
			// skipping empty values and names in ActionHelper.ACTION_PARAMETERS; kept pairs are
			// URL-encoded, joined with '&', and the last '&' is trimmed.
			StringBuilder paramSb = new StringBuilder ();
			IEnumerator iter = request.Params.GetEnumerator();	
			while (iter.MoveNext()) 
			{
				string key = iter.Current.ToString();
				if (!"".Equals (request[key]) && 
					!ActionHelper.ACTION_PARAMETERS.Contains (key)) 
					paramSb.Append(Encoder.EncodeURL(key) + "=" + Encoder.EncodeURL( request[key]) + "&");
			}
			
			if ((paramSb.Length - 1) >= 0) paramSb.Remove (paramSb.Length - 1, 1);

			return paramSb.ToString ();
		}

		/*******************************************
		 * URL Decode UTF-8 string
		 *******************************************/
		private string URLDecodeUTF8 (string sToDecode)
		{
			// Decodes to raw bytes first so a multi-byte UTF-8 character spread over several %XX
			// escapes is joined before conversion. Each input character yields at most one byte,
			// so a buffer of the string's length suffices and j counts bytes used. Example:
			// "a%C3%A9+b" gives bytes 61 C3 A9 20 62, decoded as "aé b".
			try
			{
				byte [] bytes = new byte [sToDecode.Length];
				int j = 0;
				int i = 0;
				while (i < sToDecode.Length)
				{
					switch (sToDecode [i])
					{
						case '+':
							bytes [j++] = 32; i++;
							break;
						case '%':
							// A '%' needs two hex digits after it; a truncated or non-hex escape
							// throws and the whole string goes to Encoder.DecodeURL below.
							bytes [j++] = (byte) System.Int32.Parse(sToDecode.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber);
                            i += 3;
							break;
						default:
							bytes [j++] = (byte) sToDecode [i];
							i ++;
							break;
					}
				}
                return System.Text.Encoding.UTF8.GetString(bytes, 0, j);
			}
			catch (Exception)
			{
				Console.Out.WriteLine ("UnsupportedEncodingException on " + sToDecode);
				return Encoder.DecodeURL (sToDecode);
			}
		}

		/// <summary>
		/// Returns an array index-aligned with paramSet: slot i holds an IList of every value given
		/// for paramSet[i], found by rescanning the whole query string once per name. An empty
		/// paramSet returns null.
		/// </summary>
		private object [] setUpPromptValues (object [] paramSet, string sQueryString, HttpRequest request, HttpResponse response) {
			
			int numParams = paramSet.Length;
			if (numParams == 0) return null;
			object [] param_value = new object [numParams];
			try
			{
				for (int i = 0; i < numParams; i++) 	{
					string paramName = (string) paramSet [i];
					IList values = new ArrayList ();

					string fullStringValues = sQueryString;
					int index = -1;
					do {

						index = indexOfURLAnd (fullStringValues);

						string pValues = fullStringValues;
						if (index != -1 ) pValues = fullStringValues.Substring (0, index);

						int pos = pValues.IndexOf ("=");
						string gotValues = pValues.Substring (pos + 1);

						if (pValues.StartsWith (OpenDocConstants.PARAM_SINGLE_PROMPT))
						{
							// Prompt keys are read as a three-character prefix plus the name up to
							// '='. A segment without '=' gives pos -1 and a negative length, so
							// Substring throws and the handler reports it, returning the slots
							// filled so far.
							string gotParam = pValues.Substring (3, pos - 3);

							if (gotParam.CompareTo (paramName) == 0) values.Add (gotValues);
						}
						// Multiple-prompt values are split on ';'. Example: "A;B" adds "A" and
						// "B"; "A;B;" also adds "", because the last cut leaves an empty string.
						if (pValues.StartsWith (OpenDocConstants.PARAM_MULTIPLE_PROMPT))	{

							string gotParamMultiple = pValues.Substring (3, pos - 3);
							if (gotParamMultiple.CompareTo (paramName) == 0) {
								int sepindex = -1;
								string multiValues = gotValues;
								do
								{
									sepindex = multiValues.IndexOf (";");
									string value = multiValues;
									if (sepindex != -1) value = multiValues.Substring (0, sepindex);
									values.Add (value);

									// cut the string
									multiValues = multiValues.Substring (sepindex + 1);
								}
								while (sepindex != -1);
							}
						}
						
						// cut the string from the beginning up to the &
						fullStringValues = fullStringValues.Substring (index + 1);

					} while (index != -1);
					param_value [i]	= values;
				}
			}
			catch (Exception ex) 
			{
				ActionHelper.HandleException(ex, request, response, request[ActionHelper.APP_SERVICE_URL_PARAM]);
			}
			return param_value;
		}
		
		/// <summary>
		/// Returns the position of the first '&amp;' not directly after a '.', or -1, so ".&amp;"
		/// stays inside a value. Example: in "x=a.&amp;b&amp;y=c" the '&amp;' at 4 follows '.', the
		/// search resumes at 5 and returns 6. An '&amp;' at position 0 is returned as is.
		/// </summary>
		private int indexOfURLAnd (String sURLCommands) {		
			int index = -1;
			int fromIndex = 0;
			bool isThereAnd = false;
			do
			{
				isThereAnd = false;
				index = sURLCommands.IndexOf ("&", fromIndex);
				fromIndex = index + 1;
				if (index >= 1)
				{
					char leftChar = sURLCommands [index - 1];
					if (leftChar == '.') isThereAnd = true;
				}
			}
			while (isThereAnd);		

			return index;		
		}

		/// <summary>
		/// Collects the name from each segment with the single, multiple or range prefix. Range
		/// names enter the set, but setUpPromptValues takes values only for single and multiple
		/// prefixes, so a range-only name gets an empty list. A null query string gives an empty
		/// set.
		/// </summary>
		private Set setParamSetIfAny (string sQueryString, HttpRequest request, HttpResponse response) {
			Set paramSet = new Set ();

			try {
				if (sQueryString != null) {
					int index = -1;
					do
					{
						index = indexOfURLAnd (sQueryString);

						string paramValue = sQueryString;
						if (index != -1 ) paramValue = sQueryString.Substring (0, index);

						int pos = paramValue.IndexOf ("=");

						if (paramValue.StartsWith (OpenDocConstants.PARAM_SINGLE_PROMPT) ||	paramValue.StartsWith (OpenDocConstants.PARAM_MULTIPLE_PROMPT) ||	paramValue.StartsWith (OpenDocConstants.PARAM_RANGE_PROMPT))
						{
							string paramName = paramValue.Substring (3, pos - 3);
							paramSet.Add (paramName);
						}
						
						// cut the string from the beginning up to the &
						sQueryString = sQueryString.Substring (index + 1);

					} while (index != -1);
				}
			} catch (Exception e) {
				ActionHelper.HandleException (e, request, response, request[ActionHelper.APP_SERVICE_URL_PARAM]);
			}
			return paramSet;
		}

		/// <summary>
		/// Returns the chosen instance ID as text. It returns "-1" when the URL has no prompt
		/// names, sParam_id isn't an integer, the object isn't a Webi or FullClient document, or no
		/// instance matches.
		/// </summary>
		public string getId (HttpRequest request, HttpResponse response, string sParam_id) {
			int id = -1;
			// The query string is decoded as UTF-8 before parsing, so prompt names and values are
			// compared in decoded form.
			string queryString = URLDecodeUTF8 (request.QueryString.ToString ());
			Set paramSet = setParamSetIfAny (queryString, request, response);
			if (paramSet.Count == 0) return id.ToString ();

			int objId;
			if (!int.TryParse (sParam_id, out objId)) return id.ToString ();

			string sQuery = "select SI_NAME,SI_PARENTID,SI_PROGID,SI_KIND "
				+ " from CI_INFOOBJECTS where SI_ID = '" + objId + "'";
			InfoStore iStore = GetInfoStore(request, response);
			InfoObjects iObjs = iStore.Query (sQuery);
			long count = iObjs.Count;
			InfoObject iObj = null;
			// InfoObjects is indexed from 1, so [1] is the first result.
			if (count > 0) iObj = iObjs [1];

			if (iObj == null || (!"Webi".Equals (iObj.Kind) && !"FullClient".Equals (iObj.Kind))) return id.ToString ();
				
			// Instances under the document with the same ProgID come newest SI_ENDTIME first, so a
			// matcher that stops at its first match picks the most recent.
			sQuery = "Select SI_ID, SI_KIND, SI_PROCESSINFO from CI_INFOOBJECTS Where SI_PROGID = '" + iObj.ProgID + "' AND SI_PARENTID = '" + objId + "' AND SI_INSTANCE=1 AND SI_SCHEDULE_STATUS=1 ORDER BY SI_ENDTIME DESC";
			iObjs = iStore.Query (sQuery);
			count = iObjs.Count;
			
			if (count > 0) {
				if ("Webi".Equals (iObj.Kind)) {
					// The same paramArray feeds setUpPromptValues and the matcher, so name k and
					// value list k stay aligned.
					object [] paramArray = setToArray (paramSet);
					object [] urlValues = setUpPromptValues (paramArray, queryString, request, response);
					id = WebiOpenDoc.getWebiInfoObjectIDFromParamValue(iObjs, paramArray, urlValues); 
				} else {
					object [] paramArray = setToArray (paramSet);
					object [] urlValues = setUpPromptValues (paramArray, queryString, request, response);
					id = FullClientOpenDoc.getFullClientInfoObjectIDFromParamValue (iObjs, paramArray, urlValues);
				}
			} else {
				// With no instances under the document, a document whose parent is an
				// ObjectPackage is searched again by parent folder and title. The title is escaped
				// because it sits inside a quoted query literal.
				if (count == 0) {
					InfoObject iParent = iObj.Parent;
					string parentKind = iParent.Kind;
					string title = iObj.Title;
					if (parentKind.Equals ("ObjectPackage")) {
						iObjs = null;
						sQuery = "Select SI_ID, SI_PROCESSINFO from CI_INFOOBJECTS Where SI_PROGID = '" + iObj.ProgID + "' AND SI_PARENT_FOLDER='" + iParent.ID +"' AND SI_NAME='" + escapeQueryLiteral (title) + "' AND SI_INSTANCE=1 AND SI_SCHEDULE_STATUS=1 ORDER BY SI_ENDTIME DESC";
						iObjs = iStore.Query(sQuery);
						count = iObjs.Count;
						if (count > 0) {
							if ("Webi".Equals (iObj.Kind)) {
								object [] paramArray = setToArray (paramSet);
								object [] urlValues = setUpPromptValues (paramArray, queryString, request, response);
								id = WebiOpenDoc.getWebiInfoObjectIDFromParamValue(iObjs, paramArray, urlValues); 
							} else {
								object [] paramArray = setToArray (paramSet);
								object [] urlValues = setUpPromptValues (paramArray, queryString, request, response);
								id = FullClientOpenDoc.getFullClientInfoObjectIDFromParamValue (iObjs, paramArray, urlValues);
							}
						}
					}
				}
			}
			return id.ToString ();
		}

		/// <summary>
		/// Backslashes are doubled before quotes are escaped; the reverse order would double the
		/// backslash just added before each quote. Example: it's becomes it\'s.
		/// </summary>
		private static string escapeQueryLiteral (string value) {
			if (value == null) return "";
			return value.Replace ("\\", "\\\\").Replace ("'", "\\'");
		}

		/// <summary>
		/// Copies the set in enumeration order; that order is the index shared by the name array
		/// and setUpPromptValues' result.
		/// </summary>
		static object [] setToArray (Set paramSet) {
			IEnumerator iter = paramSet.GetEnumerator ();
			object [] paramArray = new object [paramSet.Count];
			int i = 0;
			while (iter.MoveNext ()) paramArray [i++] = iter.Current;

			return paramArray;
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Page_Load is attached to Load before base.OnInit runs.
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
