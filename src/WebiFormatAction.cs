/*
 * Lets the user choose output formats (Web Intelligence, Excel, PDF, MHTML) for each document in a
 * publication, and keeps those choices in a FormatBean across requests. Page_Load finds the
 * publication, either new in a delta store temp object or loaded by ID. It builds the bean from
 * the publication's documents or restores it from session, then applies the posted checkbox state.
 * It then branches on okOrCancel: schedule writes the choices into the publication's processing
 * info and either commits or hands off to the next action, cancel discards the temp object, and
 * any other value reloads the saved choices. Format positions 0 to 3 carry the same meaning in
 * SetFormats, UpdateBeanFromRequest, InitBeanFromCMS and SetFormatsInProcessingInfo, and must stay
 * aligned.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Resources;
using System.Collections;
using System.Globalization;

using CrystalDecisions.Enterprise;

using BusinessObjects.Enterprise.WebUtil.components.clientaction;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.Enterprise.Exception;

using InfoObjects = CrystalDecisions.Enterprise.InfoObjects;
using InfoObject = CrystalDecisions.Enterprise.InfoObject;

using Tools = BusinessObjects.AnalyticalReporting.tools;
using Shared = BusinessObjects.AnalyticalReporting.Shared;

using ReportEngine = BusinessObjects.ReportEngine;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Webi_Format
{
    /// <summary>
    /// Page class whose Page_Load is attached to the Load event by InitializeComponent, which
    /// OnInit calls.
    /// </summary>
    public class WebiFormatAction : CheckSessionAction
    {

        // supporting objects
        protected Tools.Utils objUtils;

        // common gui controls
        protected Label oneReportLabel;
        protected Label allReportsLabel;

        // beans
        protected FormatBean bean;

        protected string hiddenFields = string.Empty;
        protected Hashtable hiddenParams = new Hashtable();
        protected ActionResourceSet rSet = null;
        protected string styleSheetLink = "";

        /// <summary>
        /// contextPath starts as the application path and is later replaced by the current action's
        /// context path; the other paths below are derived from it in Page_Load.
        /// </summary>
        public string contextPath = "";
        public string rpContextPath = "";
        public string strViewerContextPath = "";
        public string rpContext = "";
        public string warFilePath = "";

        public string cmd = "";

        public string strLanguage = "";

        public Hashtable hiddenInputToRender = new Hashtable();
        public string strBean = "bean";

        /// <summary>
        /// Set to true once a schedule request has been processed.
        /// </summary>
        private bool resetBean = false;

        private void Page_Load(System.Object sender, System.EventArgs e)
        {
            objUtils = new Tools.Utils();

            // The locale comes from the request and session and selects the resource set used for
            // every label and format name on the page.
            EnterpriseSession session = ActionHelper.GetEnterpriseSession(Request);
            CultureInfo locale = ActionHelper.GetLocale(Request, session);
            rSet = Shared.Utility.GetResourceSet(locale);

            // If the supported language for the locale is not installed, the page falls back to
            // English.
            strLanguage = Shared.Utility.getSupportedLanguage(locale, 1);
            if (!objUtils.IsInstalledLanguage(strLanguage))
                strLanguage = "en";

            contextPath = Request.ApplicationPath;

            cmd = Request[ActionHelper.CMD_PARAM];

            oneReportLabel.Text = rSet.GetString("schedule.destination.onereport");
            allReportsLabel.Text = rSet.GetString("schedule.destination.allreports");

            DeltaStore dstor = null;
            InfoObject infoObj = null;
            InfoObject tempObj = null;
            Shared.ITraversalLogic trv = Shared.TraversalLogic.GetInstance();
            InfoStore istore = GetInfoStore(Request, Response);

            // A missing temp object ID becomes "0"; a non-numeric value makes int.Parse throw
            // before any lookup.
            InfoObjects temporaryObjects = trv.GetInfoObjects(istore, new int[] { int.Parse(Request[ActionHelper.TEMPOBJID_PARAM] ?? "0") }, Shared.Utility.TEMPOBJ_PROPS);

            tempObj = null;
            dstor = null;
            if (temporaryObjects.Count > 0)
            {
                // These collections are indexed from 1, so [1] is the first and only expected
                // match.
                tempObj = temporaryObjects[1];
                dstor = (DeltaStore)tempObj;
            }

            bool isNewPub = false;
            InfoObjects objs = null;

            // An empty or absent object ID means the publication has not been saved yet, so it is
            // rebuilt from the objects held in the delta store.
            string objId = ActionHelper.GetParameter(Request, dstor, ActionHelper.OBJID_PARAM);
            if (objId == null || objId.Equals(""))
            {
                isNewPub = true;
                objs = this.GetNewInfoObjectsFromDelta(dstor, InfoStore.CeKind.PUBLICATION);
                infoObj = objs[1];
            }
            else
            {
                const string SQL_FIELDS =
                     "SI_ID, SI_CUID, SI_NAME, SI_PUBLICATION_DOCUMENTS, SI_PUBLICATIONS, SI_PROCESSINFO, " +
                     "SI_COMPONENT, SI_PARENTID, SI_INSTANCE, SI_SCHEDULE_STATUS, SI_OWNERID, SI_PROGID, " +
                     "SI_PROGID_MACHINE, SI_UPDATE_TS, SI_LOC_NAMES, SI_LOC_ORIGINAL_LOCALE ";

                int numericObjId;
                // The ID is parsed to an int before it goes into the query, so only a numeric
                // value reaches the SI_ID condition; non-numeric text throws
                // InvalidObjectIDException, as does an ID with no match.
                if (!int.TryParse(objId, out numericObjId))
                    throw new SDKException.InvalidObjectIDException(objId);

                Query q = new Query(SQL_FIELDS, "CI_APPOBJECTS, CI_SYSTEMOBJECTS, CI_INFOOBJECTS", "SI_ID='" + numericObjId + "'", null);
                objs = trv.GetInfoObjects(istore, q);
                if (objs.Count == 0)
                {
                    throw new SDKException.InvalidObjectIDException(objId);
                }
                infoObj = objs[1];
            }

            ActionSequence actSeq = null;
            // With an existing temp object, any delta stored under the publication's CUID is
            // applied, so edits made by earlier actions in the sequence are visible here.
            if (tempObj != null)
            {
                dstor = (DeltaStore)tempObj;
                dstor.SetupProperties();

                string delta = dstor.GetStoredDelta(infoObj.CUID);
                if (delta != null)
                    infoObj.ApplyDelta(delta);
                actSeq = new ActionSequence(dstor, int.Parse(ActionHelper.GetParameter(Request, tempObj, ActionHelper.ACTION_ID_PARAM)),
                    ActionHelper.GetParameter(Request, tempObj, ActionHelper.CONTEXT_PARAM));
            }
            else
            {
                // Without a temp object, the action sequence is built from request parameters and
                // the parsed object IDs.
                actSeq = new ActionSequence(int.Parse(ActionHelper.GetParameter(Request, tempObj, ActionHelper.ACTION_ID_PARAM)),
                    ActionHelper.GetParameter(Request, tempObj, ActionHelper.CONTEXT_PARAM), Request[ActionHelper.APP_KIND_PARAM],
                    istore, ActionHelper.ParseObjIds(ActionHelper.GetParameter(Request, tempObj, ActionHelper.OBJID_PARAM)), locale);

                // A temp delta store is created when the sequence has more than one action or runs
                // in the single-page context, so changes can be carried between actions; it lives
                // in the session folder, titled for example "temp512" for ID 512.
                if (!actSeq.IsSingleAction() || "singlepage".Equals(actSeq.Context))
                {
                    CrystalDecisions.Enterprise.PluginInfo plugInfo = istore.PluginManager.GetPluginInfo("CrystalEnterprise.DeltaStore");
                    tempObj = temporaryObjects.Add(plugInfo);
                    dstor = (DeltaStore)tempObj;

                    dstor.SetupProperties();
                    tempObj.ParentID = istore.SessionFolderID;
                    tempObj.Title = "temp" + tempObj.ID;
                    actSeq.Store(dstor, istore);
                    tempObj.Save();
                }
                else
                {
                    // For a lone action, the publication's update timestamp is kept in the
                    // session.
                    long ts = (long)infoObj.Properties[BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_UPDATE_TS].Value;
                    HttpContext.Current.Session[ActionHelper.TIMESTAMP_PARAM] = ts.ToString();
                }
            }

            // With rpContextPath "/base/ctx" and contextPath "/ctx", the viewer path is
            // "/base/ctx/Viewer", warFilePath is "/base" (text before the last '/'), and rpContext
            // is "/base" (text before contextPath); Substring throws if contextPath does not occur
            // in rpContextPath.
            contextPath = actSeq.CurrentAction().ContextPath;
            rpContextPath = ActionHelper.GetContextPath(Request, contextPath);
            strViewerContextPath = rpContextPath + "/Viewer";
            warFilePath = rpContextPath.Substring(0, rpContextPath.LastIndexOf('/'));
            rpContext = rpContextPath.Substring(0, rpContextPath.IndexOf(contextPath));
            HttpContext.Current.Session["contextPath"] = rpContextPath;
            HttpContext.Current.Session[ActionHelper.CONTEXT_PARAM] = actSeq.Context;
            HttpContext.Current.Session["helpURL"] = actSeq.CurrentAction().HelpUrl;

            bean = new FormatBean();

            string getBeanFromSession = ActionHelper.GetParameter(Request, tempObj, "getBeanFromSession");

            // The session bean is reused only when one exists and getBeanFromSession is exactly
            // "true"; otherwise it is rebuilt from the publication.
            if (HttpContext.Current.Session["bean"] != null && getBeanFromSession != null && getBeanFromSession.Equals("true"))
            {
                bean = (FormatBean)HttpContext.Current.Session["bean"];
            }
            else
            {
                ArrayList docs = new ArrayList();

                // The cast requires infoObj to be a Publication, or it throws.
                Publication pub = (Publication)infoObj;
                CrystalDecisions.Enterprise.ObjectRelativeIDs docIDs = pub.Documents;
                IEnumerator docIDsEnum = docIDs.GetEnumerator();
                // Every document ID is gathered, and the first one becomes the current document.
                int[] docIDCol = new int[docIDs.Count];
                int i = 0;
                int id;
                while (docIDsEnum.MoveNext())
                {
                    id = (int)docIDsEnum.Current;
                    if (i == 0)
                        bean.Current_docID = id;
                    docIDCol[i++] = id;
                }
                // If none of the IDs resolves to an object, OriginalObjectChangedException is
                // thrown.
                InfoObjects col = trv.GetInfoObjects(istore, docIDCol, "SI_ID, SI_CUID, SI_NAME");
                if (col.Count == 0)
                {
                    throw new OriginalObjectChangedException();
                }

                // A single Web Intelligence report engine is obtained once and reused to open each
                // document below.
                ReportEngine.ReportEngines engs = Shared.Utility.getReportEngines(Request, GetEnterpriseSession(Request, Response));
                ReportEngine.IReportEngine ReportEng = Shared.Utility.getReportEngine(Request, engs, CeProgID.WEBI);
                
                // Indexes run from 1 to Count to match the 1-based collection.
                for (int ids = 1; ids <= col.Count; ids++)
                {
                    InfoObject doc = col[ids];
                    if (doc != null)
                    {
                        int docID = doc.ID;
                        string docTitle = doc.Title;

                        FormatBean.DocumentWrapper docWrap = null;
                        InfoObjects infoobjs = istore.NewInfoObjectCollection();
                        // A fresh Webi object in its own collection serves as a holder for this
                        // document's processing info and format choices; it is not saved here.
                        BusinessObjects.Enterprise.Desktop.Webi newDoc = (BusinessObjects.Enterprise.Desktop.Webi)infoobjs.Add(InfoStore.CeKind.WEBI);
                        
                        // Only Web Intelligence documents get report lists and format options;
                        // other kinds are wrapped as static, with no reports.
                        if (InfoStore.CeKind.WEBI.Equals(doc.Kind))
                        {
                            // get the processing info from the publication object
                            CrystalDecisions.Enterprise.Properties pubProcProps = pub.GetDocumentProcessingInfo(docID);
                            CrystalDecisions.Enterprise.Properties docProcProps = null;
                            // Processing info comes from the publication when it has some for this
                            // document; otherwise it is queried from the store by document ID.
                            if (pubProcProps == null)
                            {
                                // get the processing info from the infostore
                                string strProcQuery = "SELECT " + Shared.Utility.DESKI_PROPS + " FROM CI_APPOBJECTS, CI_SYSTEMOBJECTS, CI_INFOOBJECTS" +
                                   " WHERE SI_ID=" + docID;
                                Query procQry = new Query(strProcQuery);
                                InfoObjects procObjs = trv.GetInfoObjects(GetInfoStore(Request, Response), procQry);
                                InfoObject procObj = null;
                                if (procObjs.Count > 0)
                                    procObj = procObjs[1];
                                docProcProps = procObj.Properties;
                            }

                            // Each property is copied into the holder's processing info, so later
                            // format edits work on a copy.
                            IEnumerator pubEnum = (pubProcProps != null ? pubProcProps.GetEnumerator() : docProcProps.GetEnumerator());

                            while (pubEnum.MoveNext())
                            {
                                CrystalDecisions.Enterprise.Property prop = (CrystalDecisions.Enterprise.Property)pubEnum.Current;
                                newDoc.ProcessingInfo.Properties.Add(prop.Name, prop.Value);
                            }


                            // The document is opened only to read its report IDs and names, then
                            // closed at once.
                            ReportEngine.IDocumentInstance di = ReportEng.OpenDocument(docID);
                            docWrap = new FormatBean.DocumentWrapper(docID, newDoc, docTitle, GetReportsFromDoc(di), false);
                            di.CloseDocument();
                            di = null;

                            // Each Webi document starts with the four default format options.
                            SetFormats(true, docWrap, rSet, isNewPub);
                        }
                        else
                            docWrap = new FormatBean.DocumentWrapper(docID, newDoc, docTitle, null, true);

                        docs.Add(docWrap);
                    }
                }
                // The Webi tab is current by default.
                bean.CurrentFormat = InfoStore.CeKind.WEBI;
                bean.Documents = docs;
            }

            // Retrieve parameters from the Request,
            UpdateBeanFromRequest(dstor, bean, objs, Request);

            string okOrCancel = ActionHelper.GetParameter(Request, tempObj, "okOrCancel");
            // For "ok", only the session writes at the end of this method run.
            if ("ok".Equals(okOrCancel))
            {
                /* DO NOTHING !!! */
            }
            else if ("schedule".Equals(okOrCancel))
            {
                SetFormatsInProcessingInfo(bean, infoObj);

                // The timestamp is compared only when no temp object exists; a mismatch with the
                // posted value throws and stops the schedule, and a missing posted value makes
                // long.Parse throw.
                if (tempObj == null)
                {
                    // If tempObj is required by a following action, there is no need to check timestamp.
                    long ts = (long)infoObj.Properties[BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_UPDATE_TS].Value;
                    long ts1 = long.Parse(Request[ActionHelper.TIMESTAMP_PARAM]);
                    if (ts != ts1)
                        throw new Exception();
                }

                HttpContext.Current.Session.Remove("bean");

                // All changes except for temporary objects' saving could be committed until the last action is finished.
                if (actSeq.NextAction() == null && !"singlepage".Equals(actSeq.Context))
                {
                    istore.Commit(objs);
                    if (tempObj != null)
                        tempObj.DeleteNow();
                    ActionHelper.OnDoneOrCancelCallback(Response, contextPath, "done", Request[ActionHelper.ACTION_ID_PARAM]);
                }
                else
                {
                    // If necessary store infoObj to delta
                    UpdateDelta(infoObj, dstor, isNewPub);

                    // temporary save objects.
                    istore.Commit(temporaryObjects);

                    if (actSeq.NextAction() != null)
                    {
                        // The next action's URL joins rpContext, that action's context path and
                        // its URL, with the action ID passed separately.
                        string destStr = ActionHelper.CreateActionUrl(Request, rpContext + actSeq.NextAction().ContextPath + actSeq.NextAction().Url, "" + actSeq.NextAction().ID, null);
                        ClientUtils.RedirectToUrl(Response, destStr, 0);
                    }
                    else if ("singlepage".Equals(actSeq.Context))
                        ActionHelper.CallParentSubmitNext(Response);
                }
                resetBean = true;
            }
            else if ("cancel".Equals(okOrCancel))
            {
                HttpContext.Current.Session.Remove("bean");
                if (tempObj != null)
                    tempObj.DeleteNow();
                ActionHelper.OnDoneOrCancelCallback(Response, contextPath, "cancel", Request[ActionHelper.ACTION_ID_PARAM]);
            }
            else
            {
                // Any other okOrCancel value, such as on first load, reloads the format choices
                // stored in each document's processing info.
                InitBeanFromCMS(bean);
            }

            // These writes run on every branch, including after schedule or cancel removed the
            // bean, so the next request can find the bean and temp object.
            HttpContext.Current.Session["hasExternalViewer"] = "true";
            HttpContext.Current.Session[ActionHelper.CONTEXT_PARAM] = ActionHelper.GetParameter(Request, tempObj, ActionHelper.CONTEXT_PARAM);
            HttpContext.Current.Session["tempObj"] = tempObj;
            HttpContext.Current.Session["bean"] = bean;
        }

        /// <summary>
        /// Each option's position is also its format code: SetFormat and GetFormat in the other
        /// methods use that number, so position 1 must stay Excel and so on. For a new publication
        /// only position 0 (Webi) starts selected; otherwise all four start cleared.
        /// </summary>
        protected void SetFormats(bool isPublication, FormatBean.DocumentWrapper docWrap, ActionResourceSet rSet, bool isNewPub)
        {
            FormatBean.FormatOption[] o = new FormatBean.FormatOption[4];
            o[0] = new FormatBean.FormatOption(0, InfoStore.CeKind.WEBI, rSet.GetString("schedule.format.webi"));
            o[0].IsSelected = isNewPub;
            o[1] = new FormatBean.FormatOption(1, InfoStore.CeKind.EXCEL, rSet.GetString("schedule.format.excel"));
            o[2] = new FormatBean.FormatOption(2, InfoStore.CeKind.PDF, rSet.GetString("schedule.format.pdf"));
            o[3] = new FormatBean.FormatOption(3, "MHTML", rSet.GetString("schedule.format.mhtml"));
            docWrap.SelectedFormats = o;
        }

        /// <summary>
        /// Acts only when chgDocId is posted, meaning the user switched documents. It first saves
        /// the current document's checkboxes and selected report, and only then changes the current
        /// document, so the state of the document being left is not lost.
        /// </summary>
        protected void UpdateBeanFromRequest(DeltaStore dstor, FormatBean bean, InfoObjects objs, HttpRequest Request)
        {
            try
            {
                // New DocumentID
                string chgDocId = ActionHelper.GetParameter(Request, dstor, "chgDocId");
                if (chgDocId != null && !chgDocId.Equals(""))
                {
                    // save format changes from Request if not static documents.
                    FormatBean.DocumentWrapper curDoc = bean.GetCurrentDoc();

                    if (!curDoc.IsStatic)
                    {
                        int curFormatIndex;
                        // The loop stops at the position whose FormatID equals the bean's current
                        // format, and that position receives the posted report choice.
                        for (curFormatIndex = 0; curFormatIndex < curDoc.SelectedFormats.Length; curFormatIndex++)
                        {
                            if (curDoc.SelectedFormats[curFormatIndex].FormatID.Equals(bean.CurrentFormat))
                                break;
                        }

                        String selID = ActionHelper.GetParameter(Request, dstor, "selectedReportId");
                        // An empty report selection is stored as null, so
                        // SetFormatsInProcessingInfo adds no report for it.
                        if ("".Equals(selID))
                            selID = null;
                        curDoc.SelectedFormats[curFormatIndex].SelectedReportID = selID;

                        string chkWebi = ActionHelper.GetParameter(Request, dstor, InfoStore.CeKind.WEBI);
                        // An absent checkbox parameter leaves the saved state as it is; any value
                        // other than "true" clears it. The other three checkboxes follow the same
                        // rule.
                        if (chkWebi != null)
                        {
                            bool isSelected = chkWebi.Equals("true") ? true : false;
                            curDoc.SelectedFormats[0].IsSelected = isSelected;
                        }

                        string chkExcel = ActionHelper.GetParameter(Request, dstor, InfoStore.CeKind.EXCEL);
                        if (chkExcel != null)
                        {
                            bool isSelected = chkExcel.Equals("true") ? true : false;
                            curDoc.SelectedFormats[1].IsSelected = isSelected;
                        }

                        string chkPdf = ActionHelper.GetParameter(Request, dstor, InfoStore.CeKind.PDF);
                        if (chkPdf != null)
                        {
                            bool isSelected = chkPdf.Equals("true") ? true : false;
                            curDoc.SelectedFormats[2].IsSelected = isSelected;
                        }

                        string chkMhtml = ActionHelper.GetParameter(Request, dstor, "MHTML");
                        if (chkMhtml != null)
                        {
                            bool isSelected = chkMhtml.Equals("true") ? true : false;
                            curDoc.SelectedFormats[3].IsSelected = isSelected;
                        }
                    }

                    // A non-numeric chgDocId makes int.Parse throw after the previous document has
                    // already been updated.
                    int val = int.Parse(chgDocId);
                    bean.Current_docID = val;

                    // For a static document the current format stays unchanged, since static
                    // documents have no format options.
                    if (!bean.IsCurrentDocStatic)
                    {
                        //refresh the UI based on the newly chosen doc
                        string selFormat = ActionHelper.GetParameter(Request, dstor, "selectedFormat");
                        bean.CurrentFormat = selFormat;
                    }
                }
            }
            catch (SDKException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// For each document, every stored FormatInfo marks its format position as selected, and
        /// the first selected report ID under that format becomes the selection. If formats are
        /// stored but none of them is position 0, Webi is cleared. For example, stored PDF only
        /// selects position 2 and clears position 0. With no stored formats, the defaults from
        /// SetFormats remain.
        /// </summary>
        protected void InitBeanFromCMS(FormatBean bean)
        {
            try
            {
                // iterate through all infoObjects and set "old" format selections
                IEnumerator i = bean.Documents.GetEnumerator();

                while (i.MoveNext())
                {
                    FormatBean.DocumentWrapper currDocWrapper = (FormatBean.DocumentWrapper)i.Current;
                    BusinessObjects.Enterprise.Desktop.Webi currDoc = Shared.Utility.GetWebiProcInfo(currDocWrapper.Doc);
                    FormatInfos formats = currDoc.FormatInfos;
                    bool hasWebi = false;
                    IEnumerator iFormats = formats.GetEnumerator();
                    while (iFormats.MoveNext())
                    {
                        FormatInfo currFormatInfo = (FormatInfo)iFormats.Current;
                        int currFormat = currFormatInfo.GetFormat(currDocWrapper.Doc.Kind);
                        if (currFormat == 0)
                            hasWebi = true;
                        if (!currDocWrapper.SelectedFormats[currFormat].IsSelected)
                            currDocWrapper.SelectedFormats[currFormat].IsSelected = true;
                        // set the selected report
                        IEnumerator iReports = currFormatInfo.GetSelectedDocumentObjects().GetEnumerator();
                        if (iReports.MoveNext())
                        {
                            string selRpID = ((CrystalDecisions.Enterprise.DocumentObject)iReports.Current).ID;
                            currDocWrapper.SelectedFormats[currFormat].SelectedReportID = selRpID;
                        }
                    }
                    if (!hasWebi && formats.Count != 0)
                        currDocWrapper.SelectedFormats[0].IsSelected = false;

                }
            }
            catch (SDKException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Uses only the first document in the bean; each selected position sets the object's Webi
        /// format option in turn, so the last selected one wins (positions 1 and 2 selected leave
        /// the format from position 2). Returns at once if the bean has no documents.
        /// </summary>
        public void SetFormatInProcessingInfo(FormatBean bean, InfoObject obj)
        {
            try
            {
                IEnumerator i = bean.Documents.GetEnumerator();

                if (!i.MoveNext())
                    return;
                FormatBean.DocumentWrapper currDocWrapper = (FormatBean.DocumentWrapper)i.Current;

                for (int formatIndex = 0; formatIndex < currDocWrapper.SelectedFormats.Length; formatIndex++)
                {
                    if (currDocWrapper.SelectedFormats[formatIndex].IsSelected)
                    {
                        BusinessObjects.Enterprise.Desktop.Webi currDoc = Shared.Utility.GetWebiProcInfo(obj);
                        currDoc.WebiFormatOptions.Format = (CeWebiFormat)currDocWrapper.SelectedFormats[formatIndex].Format;
                    }
                }
            }
            catch (SDKException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// For each document ID in the publication, static documents are skipped. The publication's
        /// processing info for that document is merged into the holder's copy. All old FormatInfos
        /// are removed, one FormatInfo is added per selected position using that position as the
        /// format code, and the result is written back with SetDocumentProcessingInfo.
        /// </summary>
        public void SetFormatsInProcessingInfo(FormatBean bean, InfoObject obj)
        {
            try
            {
                Publication pub = (Publication)obj;

                // iterate through all infoObjects and set the new format selections
                ObjectRelativeIDs docIDs = pub.Documents;
                IEnumerator docIDsEnum = docIDs.GetEnumerator();
                while (docIDsEnum.MoveNext())
                {
                    int docID = (int)docIDsEnum.Current;
                    FormatBean.DocumentWrapper currDocWrapper = bean.GetDocFromID(docID);
                    if (currDocWrapper.IsStatic)
                        continue;

                    BusinessObjects.Enterprise.Desktop.Webi currDoc = Shared.Utility.GetWebiProcInfo(currDocWrapper.Doc);
                    // get the processing info from the publication object
                    CrystalDecisions.Enterprise.Properties pubProcProps = pub.GetDocumentProcessingInfo(docID);
                    CrystalDecisions.Enterprise.Properties docProcProps = currDocWrapper.Doc.ProcessingInfo.Properties;

                    if (pubProcProps != null)
                        AddProperties(docProcProps, pubProcProps);

                    FormatInfos formats = currDoc.FormatInfos;

                    // clean out previous format info.
                    while (formats.Count > 0)
                        formats.Delete(1);

                    for (int formatIndex = 0; formatIndex < currDocWrapper.SelectedFormats.Length; formatIndex++)
                    {
                        if (currDocWrapper.SelectedFormats[formatIndex].IsSelected)
                        {
                            // set the FormatInfo
                            FormatInfo currFormatInfo = formats.Add();
                            currFormatInfo.SetSourceDocumentKind(currDocWrapper.Doc.Kind);
                            currFormatInfo.SetFormat(currDocWrapper.Doc.Kind, formatIndex);

                            // set the selected report
                            string selRpID = currDocWrapper.SelectedFormats[formatIndex].SelectedReportID;
                            // A report is attached only when one was chosen; a null or empty ID
                            // leaves the format covering the whole document.
                            if (selRpID != null && !"".Equals(selRpID))
                                currFormatInfo.GetSelectedDocumentObjects().Add().ID = selRpID;
                        }
                    }
                    pub.SetDocumentProcessingInfo(currDocWrapper.DocID, currDocWrapper.Doc.Kind, currDocWrapper.Doc.ProcessingInfo.Properties);
                }
            }
            catch (SDKException e)
            {
                throw e;
            }
        }


        /// <summary>
        /// Recursively copies properties into propertiesBag. A property whose flags differ from the
        /// container flag is added as a new bag, and its child properties are copied into that bag.
        /// One whose flags equal the container flag is copied by name and value.
        /// </summary>
        public static void AddProperties(CrystalDecisions.Enterprise.Properties propertiesBag, CrystalDecisions.Enterprise.Properties properties)
        {
            IEnumerator iProps = properties.GetEnumerator();
            while (iProps.MoveNext())
            {
                CrystalDecisions.Enterprise.Property currProp = (CrystalDecisions.Enterprise.Property)iProps.Current;
                if (currProp.Flags != CrystalDecisions.Enterprise.CePropFlags.cePropFlagContainer)
                {
                    CrystalDecisions.Enterprise.Property bagProp = propertiesBag.Add(currProp.Name, "", CrystalDecisions.Enterprise.CePropFlags.cePropFlagBag);
                    AddProperties(bagProp.Properties, currProp.Properties);
                }
                else
                {
                    propertiesBag.Add(currProp.Name, currProp.Value);
                }
            }
        }

        /// <summary>
        /// Builds one holder per report, ID and name, in report order from index 0; a document with
        /// no reports yields an empty array.
        /// </summary>
        private static FormatBean.ReportHolder[] GetReportsFromDoc(ReportEngine.IDocumentInstance di)
        {
            ReportEngine.IReports reps = di.Reports;
            int repLength = reps.Count;
            FormatBean.ReportHolder[] holders = new FormatBean.ReportHolder[repLength];
            for (int j = 0; j < repLength; j++)
            {
                ReportEngine.IReport rep = reps[j];
                holders[j] = new FormatBean.ReportHolder(rep.ID, rep.Name);
            }
            return holders;
        }

        /// <summary>
        /// A new object is stored whole through SetNewInfoObjectsToDelta, since there is no saved
        /// version to diff against; an existing one stores only its delta under its CUID, which is
        /// what GetStoredDelta reads back in Page_Load.
        /// </summary>
        private void UpdateDelta(InfoObject infoObject, DeltaStore deltaStore, bool isNewObject)
        {
            try
            {
                //if the objects is new, do not store the delta
                if (isNewObject)
                {
                    this.SetNewInfoObjectsToDelta(infoObject, deltaStore);
                    return;
                }

                string delta = infoObject.Delta;
                deltaStore.SetDeltaParams(infoObject.CUID, delta);
            }
            catch (SDKException sdkexception)
            {
                throw sdkexception;
            }
        }

        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs first so the Load handler is registered before the base
            // initialization.
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }

}
