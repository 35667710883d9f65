/*
 * Resolves a document from the request or from a temporary delta store and runs two batched
 * queries, one for the document and one for a modify action, whose URL, id and type go into the
 * session. It then rebuilds or creates an ActionSequence and places the context path, a localized
 * help URL, and the object and action names in HttpContext.Items. Finally it picks a viewer:
 * viewWebi for Webi documents and inbox entries, viewFormatInstance otherwise. Both store a view
 * URL in the session and call Server.Transfer to the "webi_view" forward. OnInit wires Page_Load
 * to the Load event.
 */
using System;
using System.Collections;
using System.Web.UI;
using BusinessObjects.AnalyticalReporting.Shared;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using CrystalDecisions.Enterprise;
using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.Enterprise.Framework;
using BusinessObjects.Enterprise.WebUtil;
using Encoder = BusinessObjects.Enterprise.WebUtil.Encoder;
using System.Globalization;
using System.Web;
using System.Text;
using BusinessObjects.Enterprise.Infostore;

namespace BusinessObjects.AnalyticalReporting.PlatformActions
{
    /// <summary>
    /// Summary description for WebiViewAction.
    /// </summary>
    public class WebiViewAction : BusinessObjects.Enterprise.WebUtil.components.clientaction.CheckSessionAction
    {
        /// <summary>
        /// CUID of the application object whose SI_APPLIED_PROPERTIES the second batched query
        /// reads; that object's ContextPath, Url, ID and Type become the session's modify entries.
        /// </summary>
        private static string WEBI_MODIFY_CUID = "AcQjD9S0usdBsBMqaVu68pI";
        /// <summary>
        /// viewFormatInstance appends this to the /AnalyticalReporting context path.
        /// </summary>
        public static string VIEW_CONTENT = "/PlatformActions/Shared/viewContent.aspx";

        public string viewUrl;

        /// <summary>
        /// Property list passed to GetLastInstance when the latest-instance lookup is on.
        /// </summary>
        protected static string PROPS = "SI_PROGID, SI_FILES, SI_LAST_SUCCESSFUL_INSTANCE_ID, " +
            "SI_PARENTID, SI_MARKED_AS_READ " ;
        /// <summary>
        /// Request parameter that, when non-empty, overrides the user's preferred Webi view mode in
        /// viewWebi.
        /// </summary>
        private static string OPENDOC_OUTPUT_FORMAT = "sOutputFormat";

        private void Page_Load(object sender, System.EventArgs e)
        {
            ITraversalLogic traversalLogic = TraversalLogic.GetInstance();

            InfoObjects objs = null;
            InfoStore infoStore = base.GetInfoStore(Request, Response);
            // The temporary object id is optional; int.Parse throws on a non-numeric value instead
            // of falling back.
            if (Request[ActionHelper.TEMPOBJID_PARAM] != null
                    && !"".Equals(Request[ActionHelper.TEMPOBJID_PARAM]))
                objs = traversalLogic.GetInfoObjects(infoStore,
                    new int[] { int.Parse(Request[ActionHelper.TEMPOBJID_PARAM]) },
                    Utility.TEMPOBJ_PROPS);

            InfoObject tmpObj = null;
            DeltaStore deltaStore = null; //from Hob currently
            if (objs != null && objs.Count > 0)
            {
                // The first object of the collection is read at index 1, after the Count > 0
                // guard.
                tmpObj = objs[1];
                deltaStore = (DeltaStore)tmpObj;
            }

            // The object id may come from the request or from the delta store, which is null when
            // no temporary object was given.
            int id = int.Parse(ActionHelper.GetParameter(Request, deltaStore, ActionHelper.OBJID_PARAM));

            //Second query is modify action
            string webiQuery = "SELECT " + Utility.WEBI_PROPS
                + " FROM CI_INFOOBJECTS, CI_APPOBJECTS "
                + "WHERE SI_ID IN ( " +id + " )";

            string modifyQuery = "SELECT SI_APPLIED_PROPERTIES FROM CI_APPOBJECTS WHERE SI_CUID='" + WEBI_MODIFY_CUID + "'"; //for future search by Name, change here
            string[] queries = { webiQuery, modifyQuery };

            //Query
            System.Collections.ArrayList datas = traversalLogic.batchQueryInfoObjects(infoStore, queries);

            // Both result sets are needed; with fewer, the request aborts with the id in the
            // message.
            if (datas.Count < 2)
                throw new Exception("invalid object id" + id);

            InfoObjects docs = (InfoObjects)datas[0];
            InfoObjects modifyActions = (InfoObjects)datas[1];
            // The document is read at index 1, the first record of the first result set.
            InfoObject doc = docs[1];  //There should be only one record

            //-------------------------------------------
            bool isNew = false;

            Property prop = null;

            //try to see whether or not this is a new object created for modify or update.
            try
            {
                // Reading an absent property can throw, so a failure is treated the same as a
                // missing property.
                prop = doc.Properties["SI_AUTOSAVE_ORIGINAL_DOCID"];
            }
            catch (Exception)
            {
                //do nothing 
            }

            // A value of "-1" marks a newly created object; isNew later adds "&isNew=true" to the
            // viewer URL.
            if (prop != null && "-1".Equals(prop.ToString()))
            {
                isNew = true;
            }

            //------------------------------------------------

            ClientAction action = (ClientAction)modifyActions[1];
            // The modify URL joins the action's context path and URL; modifyActionSet is added
            // with a null value.
            Session.Add("modifyUrl", action.ContextPath + action.Url);
            Session.Add("modifyId", System.Convert.ToString(action.ID));
            Session.Add("modifyType", action.Type);
            Session.Add("modifyActionSet", null);

            ActionSequence actSeq = null;
            CultureInfo locale = base.ProductLocale;
            // An existing temporary delta store restores a sequence already in progress; without
            // one, a new sequence is built from request parameters.
            if (tmpObj != null)
            {
                //Get temp deltastore
                deltaStore = (DeltaStore)tmpObj;

                // A delta stored under the document's CUID is applied to the document before it is
                // viewed.
                string deltaStr = deltaStore.GetStoredDelta(doc.CUID);
                if(deltaStr != null)
                    doc.ApplyDelta(deltaStr);
                actSeq = new ActionSequence(deltaStore, int.Parse(ActionHelper.GetParameter(Request, tmpObj, ActionHelper.ACTION_ID_PARAM))
                    , ActionHelper.GetParameter(Request, tmpObj, ActionHelper.CONTEXT_PARAM));
            }
            else
            {
                // The object ids are parsed from OBJID_PARAM, which may list more than one id.
                actSeq = new ActionSequence(int.Parse(ActionHelper.GetParameter(Request, tmpObj, ActionHelper.ACTION_ID_PARAM))
                    , ActionHelper.GetParameter(Request, tmpObj, ActionHelper.CONTEXT_PARAM)
                    , ActionHelper.GetParameter(Request, tmpObj, ActionHelper.APP_KIND_PARAM)
                    , infoStore, ActionHelper.ParseObjIds(ActionHelper.GetParameter(Request, tmpObj, ActionHelper.OBJID_PARAM))
                    , locale);
                //Create temp DeltaStore if needed
                if (!actSeq.IsSingleAction())
                {
                    // Only multi-action sequences are persisted: a DeltaStore object is created in
                    // the session folder, the sequence is stored in it, and it is saved so later
                    // steps can find it through the temporary object id.
                    PluginInfo pluginInfo = infoStore.PluginManager.GetPluginInfo("CrystalEnterprise.DeltaStore");
                    objs = objs == null ? infoStore.NewInfoObjectCollection() : objs;
                    tmpObj = objs.Add(pluginInfo);
                    deltaStore = (DeltaStore)tmpObj;
                    deltaStore.ParentID = infoStore.SessionFolderID;
                    // The title is built from the ID that the object has before Save is called.
                    deltaStore.Title = "temp" + deltaStore.ID;
                    actSeq.Store(deltaStore, infoStore);
                    deltaStore.Save();
                }
            }

            //Extract parameter for webi gui
            string serverType = actSeq.CurrentAction().ContextPath;
            // The viewer's context path comes from the current action's ContextPath.
            string rpContextPath = ActionHelper.GetContextPath(Request, serverType);
            HttpContext.Current.Items.Add("contextPath", rpContextPath);

            HttpContext.Current.Items.Add(ActionHelper.CONTEXT_PARAM, actSeq.Context);

            //HelpUrl
            string helpURL = actSeq.CurrentAction().HelpUrl;
            StringBuilder helpURLBuf = new StringBuilder(helpURL);
            string targetLocale = Utility.getSupportedLanguage(locale, 2);
            // Replaces the first %...% span with the target language. For "/help/%L%/x", start is
            // 6 and end is 8, so "%L%" (length 3) is replaced, giving "/help/en/x" when the
            // language is "en". A '%' at index 0 or 1, or a missing closing '%', leaves the URL as
            // it is.
            int start = helpURL.IndexOf("%");
            if (start > 1)
            {
                //This is a standard help URL
                int end = helpURL.IndexOf("%", start + 1);
                if (end > 2)
                    helpURLBuf.Replace(helpURLBuf.ToString(start, end + 1 - start), targetLocale, start, end + 1 - start);
            }
            HttpContext.Current.Items.Add("helpURL", helpURLBuf.ToString());

            HttpContext.Current.Items.Add("objectName", doc.Title);
            HttpContext.Current.Items.Add("actionName", actSeq.CurrentAction().DisplayName);

            // -- inbox --
            String sEntry = null;
            // The id is looked up in order: "id", then OBJID_PARAM, then "sEntry". sEntry is read
            // only when both ids are empty, and an exception is thrown if all three are missing.
            String objIdStr = Request["id"];
            if (objIdStr == null || "".Equals(objIdStr))
            {
                objIdStr = Request[ActionHelper.OBJID_PARAM];
                if (objIdStr == null || "".Equals(objIdStr))
                {
                    sEntry = Request["sEntry"];
                    if (sEntry == null || "".Equals(sEntry))
                        throw new Exception("Invalid Argument");
                }
            }

            ISessionMgr sessionMgr = Factory.GetSessionMgr();
            // Stores the enterprise session under CE_ENTERPRISESESSION for the viewer pages.
            HttpContext.Current.Session.Add("CE_ENTERPRISESESSION", GetEnterpriseSession(Request, Response));

            // Inbox refresh path: no object id is passed, only the entry.
            if (sEntry != null)
                //**************************************************
                //User is refreshing a document from an idt in inbox
                //**************************************************

                viewWebi(Request, Response, null, sEntry, rpContextPath, actSeq, isNew);

            else
            {
                //*******************************************
                //User is viewing a document from the explorer 
                //*******************************************

                //mark as read inbox objects that are viewed for the first time
                InfoObject parent;
                try
                {
                    // A parent lookup that throws is treated as having no parent.
                    parent = doc.Parent;
                }
                catch (Exception)
                {
                    parent = null;
                }
                // Marks the document read only if it sits in an inbox, is still unread, and the
                // user has the EDIT right; the whole docs collection is committed.
                if (parent != null && !doc.MarkedAsRead && InfoStore.CeKind.INBOX.Equals(parent.Kind)
                    && doc.SecurityInfo.CheckRight(InfoStore.CeSecurityID.Right.EDIT))
                {
                    doc.MarkedAsRead = true;
                    infoStore.Commit(docs);
                }

                //Check the flag
                if (viewLastInstance())
                {
                    traversalLogic     = TraversalLogic.GetInstance();
                    // When a last instance exists, it replaces the document and its id, so the
                    // viewer opens the instance instead.
                    InfoObject cont    = traversalLogic.GetLastInstance(doc, PROPS, infoStore);

                    if (cont != null)
                    {
                        doc = cont;
                        objIdStr = doc.ID.ToString();
                    }
                }

                // SI_PROGID selects the viewer: the WEBI program id goes to viewWebi, anything
                // else to viewFormatInstance with the current document.
                if (objIdStr != null)

                    if (CeProgID.WEBI.Equals(doc.Properties[CePropertyID.idToName(CePropertyID.SI_PROGID)].Value.ToString()))
                        viewWebi(Request, Response, objIdStr, null, rpContextPath, actSeq, isNew);
                    else
                        viewFormatInstance(Request, Response, doc, actSeq);
            }

        }

        /// <summary>
        /// Builds the viewDocument.aspx URL from the id or entry, the other request parameters, the
        /// view mode and the language. It saves the URL in the session and transfers to the
        /// "webi_view" forward.
        /// </summary>
        protected void viewWebi(HttpRequest request, HttpResponse response, string objIdStr, string sEntry,
            string rpContextPath, ActionSequence actionSeq, bool isNew)
        {
            string key = request[ActionHelper.APP_KIND_PARAM];

            StringBuilder viewUrl = new StringBuilder(ActionHelper.GetContextPath(base.Request, base.Request.ApplicationPath) + "/Viewer/viewDocument.aspx?");

            //Session info should be passed over to ensure the object info user which activex import to create view
            //session object is stored in conjuction with application - KID. If user open document2 from doc1 then
            //open doc1 again doc2 will be lost. Therefore, session object is stored in conjuction with kind
            RightsPrefs rightsPrefs = (RightsPrefs)HttpContext.Current.Session[key +
                RightsPrefs.sessionAttributeName];
            // RightsPrefs is created once for each application kind and then reused from the
            // session.
            if (rightsPrefs == null)
            {
                rightsPrefs = new RightsPrefs(base.GetEnterpriseSession(base.Request, base.Response)
                    , base.GetInfoStore(base.Request, base.Response));
                HttpContext.Current.Session.Add(key + RightsPrefs
                    .sessionAttributeName, rightsPrefs);
            }

            String viewMode = base.Request.Params[OPENDOC_OUTPUT_FORMAT];
            // Precedence: sOutputFormat from the request, then the user's preference. Interactive
            // mode falls back to the default when the rights do not allow it.
            if (viewMode == null || "".Equals(viewMode))
            {
                viewMode = rightsPrefs.getPrefWebiViewMode();
            }
            if (PreferenceConstants.WEBI_VIEWMODE_INTERACTIVE.Equals(viewMode) &&
                !rightsPrefs.isWebiInteractiveViewingAllowed())
            {
                viewMode = PreferenceConstants.WEBI_VIEWMODE_DEFAULT;
            }

            //locale
            CultureInfo locale = base.ProductLocale;
            String language = locale.TwoLetterISOLanguageName;
            // Chinese keeps its region, so "zh-CN" becomes "zh_CN"; other languages use only the
            // two-letter code.
            if (language.Equals("zh"))
                language = locale.Name.Replace("-", "_");

            // Page_Load passes exactly one of objIdStr and sEntry as non-null.
            if (objIdStr != null)
            {
                viewUrl.Append("id=" + objIdStr);
            }
            else
            {
                viewUrl.Append("sEntry=" + sEntry);
            }

            // Merges query string and form parameter names. Each non-empty name except "id" is
            // copied URL-encoded with the value from request[param], since "id" has already been
            // written first.
            IEnumerator paramEnu = Utility.GetParameterNames(request
                .QueryString.GetEnumerator(), request.Form.GetEnumerator()
                );
            while (paramEnu.MoveNext())
            {
                String param = (String)paramEnu.Current;
                String value = request[param] ;
                if (param != null && !"".Equals(param) &&
                    !"id".Equals(param))
                {
                    viewUrl.Append("&" + Encoder.EncodeURL(param) + "=" + Encoder.EncodeURL(value));
                }
            }

            //Append view mode
            viewUrl.Append("&kind=Webi&iventrystore=" + Utility.IV_ENTRY_STORE
                               + "&ViewType=" + viewMode
                               + "&entSession=" + Utility.SESSION_ENTERPRISESESSION
                               + "&lang=" + language);

            // If this is a new sWIV document, we need to seed the CMS entry in our THHP session

            if (isNew)
                viewUrl.Append("&isNew=true");

            // Server.Transfer keeps the original request, so the built URL reaches the forward
            // target through the session.
            this.Session[Utility.SESSION_VIEWURL] = viewUrl.ToString();

            //This will let the original request not lose its param so as to be used in viewDocument.jsp
            string viewURL = this.Session[Utility.SESSION_VIEWURL].ToString();

            // Transfers to the "webi_view" forward under the application path instead of sending a
            // client redirect.
            base.Server.Transfer(ActionHelper.GetContextPath(base.Request, base.Request.ApplicationPath)
                + Utility.FindForward("webi_view", false));
        }

        protected void viewFormatInstance(HttpRequest request, HttpResponse response, InfoObject obj, ActionSequence sequence)
        {
            // Points to viewContent.aspx for this object; CreateActionUrl adds the current
            // action's id. The URL is stored under the same session key and uses the same forward
            // as viewWebi.
            String viewUrl = ActionHelper.GetContextPath(request, "/AnalyticalReporting") + VIEW_CONTENT + "?id=" + obj.ID;
            viewUrl = ActionHelper.CreateActionUrl(request, viewUrl, ("" + sequence.CurrentAction().ID)
                , null);

            this.Session[Utility.SESSION_VIEWURL] = viewUrl;
            base.Server.Transfer(ActionHelper.GetContextPath(base.Request, base.Request.ApplicationPath)
                + Utility.FindForward("webi_view", false));
        }

        protected bool viewLastInstance()
        {
            // Defaults to true. It returns false only when the last comma-separated value of
            // bypassLatestInstance is "true" in any case, so "false,true" returns false and
            // "true,false" returns true.
            string param = Request["bypassLatestInstance"];
            if (param == null)
                return true;

            string[] allValues = param.Split(new char[] { ',' });
            if (allValues == null || allValues.Length == 0)
                return true;

            string value = allValues[allValues.Length - 1];
            if (value == null)
                return true;

            return !("true".Equals(value.ToLower()));
        }

        #region Web Form Designer generated code
        /// <summary>
        /// Page_Load is attached before base.OnInit runs, so the Load event reaches it.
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
