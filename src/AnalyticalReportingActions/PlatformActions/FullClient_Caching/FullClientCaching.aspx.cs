/*
 * Shows and saves three pre-caching flags (Excel, HTML, PDF) on a report object as one step of a
 * client action sequence. Page_Load loads the target object by id and an optional temporary delta
 * object, then restores or creates the ActionSequence. It acts on the cmd parameter: submit copies
 * the flags from a FullClientCachingUtils onto the object and then either commits and finishes or
 * parks the change in the delta and moves on; cancel deletes the delta; otherwise the flags are
 * read from the object. FullClientCachingUtils carries the flags between the request, the delta
 * object and the checkboxes, which PopulateStaticItems fills at the end of every request.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Globalization;
using System.Resources;

using BusinessObjects.Enterprise.WebUtil.components.clientaction;

using CrystalDecisions.Enterprise;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.AnalyticalReporting.Shared;
using BusinessObjects.Enterprise.WebUtil;

namespace BusinessObjects.AnalyticalReporting.PlatformActions
{
    /// <summary>
    /// Summary description for FullClientCaching.
    /// </summary>
    public class FullClientCaching : ClientActionPage, IScheduleOrEditExistingObject
    {
        #region Declarations
        
        /// <summary>
        /// Built from the request or delta parameters before any command is handled, so on submit
        /// it holds the posted choices; on first display InitCachingOptions overwrites them with
        /// the object's stored values.
        /// </summary>
        protected FullClientCachingUtils cachingForm = null;
        protected string contextPath = "";
        protected string rpContextPath = "";
        protected string warFilePath = "";
        protected string rpContext = "";
        protected string helpUrl = "";
        protected string styleSheetLink = "";
        /// <summary>
        /// Extra parameters handed to RenderParameters at the end of Page_Load; cmd is always added
        /// with an empty value.
        /// </summary>
        protected Hashtable hiddenParams = new Hashtable();
        protected ActionResourceSet rSet = null;
        protected string hiddenFields = "";

        /// <summary>
        /// Copy of Page.IsPostBack that PopulateStaticItems reads to decide whether to set checkbox
        /// captions.
        /// </summary>
        protected bool isPostBack = false;

        protected System.Web.UI.WebControls.CheckBox xlsBox;
        protected System.Web.UI.WebControls.CheckBox htmlBox;
        protected System.Web.UI.WebControls.CheckBox pdfBox;
        #endregion

        private void Page_Load(object sender, System.EventArgs e)
        {
            CultureInfo locale = GetProductLocale(Request);

            rSet = Utility.GetResourceSet(locale);
            ITraversalLogic logic = TraversalLogic.GetInstance();

            InfoStore store = getInfoStore(Request);
            DeltaStore delta = null;
            InfoObject infoObject = null;

            if (this.Page.IsPostBack)
                isPostBack = true;
            else
                isPostBack = false;

            // Get the infoobject that contains delta properties (may not exist)
            InfoObjects objects = logic.GetInfoObjects(store, new int[] { int.Parse(Request[ActionHelper.TEMPOBJID_PARAM] ?? "0") }, Utility.TEMPOBJ_PROPS);

            // A missing temp id parameter queries id 0; the collection is read at index 1 as its
            // first item, the same way infoObjects[1] is read below.
            InfoObject temp = null;
            if (objects.Count > 0)
                temp = objects[1];

            // retrieve the infoobject itself
            int objId;
            // A missing or non-numeric id fails here, and the query below embeds only the parsed
            // integer; a query that finds nothing raises the same error.
            if (!int.TryParse(Request[ActionHelper.OBJID_PARAM], out objId))
                throw new System.Exception("invalid object id");
            Query query = new Query(Utility.DESKI_PROPS, "CI_APPOBJECTS, CI_SYSTEMOBJECTS, CI_INFOOBJECTS", "SI_ID='" + objId + "'", null);
            InfoObjects infoObjects = logic.GetInfoObjects(store, query);
            if (infoObjects.Count > 0)
                infoObject = infoObjects[1];
            else
                throw new System.Exception("invalid object id");

            String cmd = Request[ActionHelper.CMD_PARAM];
            this.hiddenParams.Add(ActionHelper.CMD_PARAM, "");

            ActionSequence sequence = null;

            // restore the action sequence, or create a new one (delta objects may not exist yet)
            if (temp != null)
            {
                // An existing delta means earlier steps ran: the sequence is rebuilt from it, and
                // any edits stored under this object's CUID are reapplied so this page sees the
                // not-yet-committed state.
                delta = (DeltaStore)temp;
                delta.SetupProperties();

                string deltaparams = delta.GetStoredDelta(infoObject.CUID);
                if (deltaparams != null)
                    infoObject.ApplyDelta(deltaparams);

                sequence = new ActionSequence(delta, int.Parse(ActionHelper.GetParameter(Request, temp, ActionHelper.ACTION_ID_PARAM)), ActionHelper.GetParameter(Request, temp, ActionHelper.CONTEXT_PARAM));
            }
            else
            {
                // No delta yet, so the sequence is built from request parameters, including the
                // object ids and the session locale.
                sequence = new ActionSequence(int.Parse(ActionHelper.GetParameter(Request, temp, ActionHelper.ACTION_ID_PARAM)),
                    ActionHelper.GetParameter(Request, temp, ActionHelper.CONTEXT_PARAM),
                    Request[ActionHelper.APP_KIND_PARAM],
                    store,
                    ActionHelper.ParseObjIds(ActionHelper.GetParameter(Request, temp, ActionHelper.OBJID_PARAM)),
                    ActionHelper.GetLocale(Request, GetEnterpriseSession()));

                // A delta object is created when the sequence has more than one action or the
                // context is "singlepage", so changes can be carried across pages before the final
                // commit; otherwise the object's SI_UPDATE_TS is kept in session instead.
                if ( !sequence.IsSingleAction() || "singlepage".Equals(sequence.Context) )
                {
                    PluginInfo pi = store.PluginManager.GetPluginInfo("CrystalEnterprise.DeltaStore");
                    // The new delta is placed in the session folder, titled "temp" plus its id,
                    // and saved at once so later requests can load it.
                    temp = objects.Add(pi);
                    delta = (DeltaStore)temp;
                    delta.ParentID = store.SessionFolderID;
                    delta.Title = "temp" + delta.ID;

                    // save the action sequence in the delta object
                    sequence.Store(delta, store);
                    delta.Save();
                }
                else 
                {
                    Session[ActionHelper.TIMESTAMP_PARAM] = infoObject.Properties["SI_UPDATE_TS"].Value.ToString();
                }
            }

            contextPath = sequence.CurrentAction().ContextPath;
            rpContextPath = ActionHelper.GetContextPath(Request, contextPath);
            // rpContext is the part of rpContextPath before contextPath, and warFilePath drops
            // everything from the last slash; e.g. "/app/ctx/" with contextPath "ctx/" gives
            // rpContext "/app/" and warFilePath "/app/ctx".
            rpContext     = rpContextPath.Substring(0, rpContextPath.IndexOf(contextPath));
            warFilePath   = rpContextPath.Substring(0, rpContextPath.LastIndexOf('/'));
            styleSheetLink= warFilePath + Request[ActionHelper.APP_SERVICE_URL_PARAM] + "?service=skinning&resource=stylesheet";
            Session["contextPath"] = rpContextPath;          
            Session[ActionHelper.CONTEXT_PARAM] = sequence.Context;
            Session["helpURL"] = sequence.CurrentAction().HelpUrl;

            helpUrl = sequence.CurrentAction().HelpUrl;
            // temp is null here when no delta exists.
            cachingForm = new FullClientCachingUtils(Request, delta);
            // perform the proper action
            if ("submit".Equals(cmd))
            {
                // Without a delta, the object's current SI_UPDATE_TS must equal the timestamp
                // posted with the form; a mismatch aborts the submit so changes saved since the
                // page was shown are not overwritten.
                if (delta == null)  // check for concurrent modifications
                {
                    long ts = (long)infoObject.Properties["SI_UPDATE_TS"].Value;
                    long sessionTS = System.Int64.Parse(Request[ActionHelper.TIMESTAMP_PARAM]);
                    if (ts != sessionTS)
                        throw new System.Exception("original object has changed");
                }

                // Changes only the in-memory object; nothing is persisted until a Commit below.
                SaveCachingOptions(infoObject, cachingForm);

                // No further action and not single-page: the object itself is committed and the
                // delta, if any, deleted before the done callback.
                if (sequence.NextAction() == null && !"singlepage".Equals(sequence.Context))
                {
                    store.Commit(infoObjects);
                    if (delta != null)
                        delta.DeleteNow();

                    ActionHelper.OnDoneOrCancelCallback(this.Response, contextPath, "done", Request[ActionHelper.ACTION_ID_PARAM]);
                }
                else
                {
                    // Otherwise the object's pending changes are serialized into the delta under
                    // its CUID and only the delta collection is committed, leaving the real object
                    // untouched until the last step.
                    string strDeltaInfoObject = infoObject.Delta;
                    delta.SetDeltaParams(infoObject.CUID, strDeltaInfoObject);

                    store.Commit(objects);

                    if (sequence.NextAction() != null)
                    {
                        // The next action's URL is its context path and page appended to
                        // rpContext, with its id passed along.
                        string nextAction = ActionHelper.CreateActionUrl(this.Request,rpContext + sequence.NextAction().ContextPath + sequence.NextAction().Url, "" + sequence.NextAction().ID, null);
                        ClientUtils.RedirectToUrl(this.Response, nextAction, 0);
                    }
                    else if ("singlepage".Equals(sequence.Context))
                    {
                        Update();
                    }
                }
            }
            else if ("cancel".Equals(cmd))
            {
                // Cancel throws away the parked changes; the target object was never committed by
                // this page.
                if (delta != null)
                    delta.DeleteNow();

                ActionHelper.OnDoneOrCancelCallback(this.Response, contextPath, "cancel", Request[ActionHelper.ACTION_ID_PARAM]);
            }
            else
            {
                // On first display or "continueSubmit" the flags come from the object (with any
                // delta applied), replacing the request values, and the form is kept in session.
                if (cmd == null || "".Equals(cmd) || "continueSubmit".Equals(cmd))
                {
                    InitCachingOptions(infoObject, Request, cachingForm);
                    Session["cachingForm"] = cachingForm;
                }
            }

            // Runs for every command, including after a redirect or callback was written.
            PopulateStaticItems();

            hiddenFields = ActionHelper.RenderParameters(Request, hiddenParams);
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

        /// <summary>
        /// The cast requires the loaded object to be a FullClient; any other kind raises
        /// InvalidCastException.
        /// </summary>
        private void InitCachingOptions(InfoObject infoObject, HttpRequest request, FullClientCachingUtils cachingForm)
        {
            FullClient fullClientObject = (FullClient)infoObject;
            cachingForm.PreCacheHtml = fullClientObject.PreCacheHTMLEnabled;
            cachingForm.PreCachePdf = fullClientObject.PreCachePDFEnabled;
            cachingForm.PreCacheXls = fullClientObject.PreCacheXLSEnabled;
        }

        /// <summary>
        /// Reverse of InitCachingOptions; only sets properties, the caller commits.
        /// </summary>
        private void SaveCachingOptions(InfoObject infoObject, FullClientCachingUtils cachingForm)
        {
            FullClient fullClientObject = (FullClient)infoObject;
            fullClientObject.PreCacheXLSEnabled = cachingForm.PreCacheXls;
            fullClientObject.PreCacheHTMLEnabled = cachingForm.PreCacheHtml;
            fullClientObject.PreCachePDFEnabled = cachingForm.PreCachePdf;
        }

        /// <summary>
        /// Captions come from the resource set only on the first request, while checked states are
        /// reassigned on every request so the values chosen in Page_Load replace whatever the
        /// posted checkboxes restored.
        /// </summary>
        private void PopulateStaticItems()
        {
            if (!isPostBack)
            {
                xlsBox.Text = rSet.GetString("schedule.precaching.excel");
                pdfBox.Text = rSet.GetString("schedule.precaching.pdf");
                htmlBox.Text = rSet.GetString("schedule.precaching.html");
                
                xlsBox.Checked = cachingForm.PreCacheXls;
                pdfBox.Checked = cachingForm.PreCachePdf;
                htmlBox.Checked = cachingForm.PreCacheHtml;
            }
            else
            {
                xlsBox.Checked = cachingForm.PreCacheXls;
                pdfBox.Checked = cachingForm.PreCachePdf;
                htmlBox.Checked = cachingForm.PreCacheHtml;
            }
        }

        #endregion
    }

    /// <summary>
    /// Plain holder for the three flags, all false by default.
    /// </summary>
    public class FullClientCachingUtils
    {
        #region Declarations

        private bool preCacheXls = false;

        private bool preCacheHtml = false;

        private bool preCachePdf = false;

        /// <summary>
        /// gets and sets Precacheing flag for Excel
        /// </summary>
        public bool PreCacheXls
        {
            get
            {
                return preCacheXls;
            }

            set
            {
                preCacheXls = value;
            }
        }

        /// <summary>
        /// gets and sets Precacheing flag for HTML
        /// </summary>
        public bool PreCacheHtml
        {
            get
            {
                return preCacheHtml;
            }

            set
            {
                preCacheHtml = value;
            }
        }

        /// <summary>
        /// gets and sets Precacheing flag for PDF
        /// </summary>
        public bool PreCachePdf
        {
            get
            {
                return preCachePdf;
            }

            set
            {
                preCachePdf = value;
            }
        }

        #endregion

        public FullClientCachingUtils()
        {            
        }

        /// <summary>
        /// Each flag becomes true only when its parameter equals exactly "true"; missing, "True" or
        /// "on" all give false.
        /// </summary>
        public FullClientCachingUtils(HttpRequest request, InfoObject temp)
        {
            string isChecked = null;

            isChecked = ActionHelper.GetParameter(request, temp, "isPreCacheXls");
            if (isChecked != null && "true".Equals(isChecked))
                this.PreCacheXls = true;
            else
                this.PreCacheXls = false;

            isChecked = ActionHelper.GetParameter(request, temp, "isPreCacheHtml");
            if (isChecked != null && "true".Equals(isChecked))
                this.PreCacheHtml = true;
            else
                this.PreCacheHtml = false;

            isChecked = ActionHelper.GetParameter(request, temp, "isPreCachePdf");
            if (isChecked != null && "true".Equals(isChecked))
                this.PreCachePdf = true;
            else
                this.PreCachePdf = false;
        }
    }
}
