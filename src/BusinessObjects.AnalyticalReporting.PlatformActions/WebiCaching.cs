/*
 * Edits which output formats (HTML, PDF, XLS) and which content locales are pre-cached for one
 * document object. Page_Load loads the object by id, plus an optional temporary delta-store object
 * that carries pending edits and parameters across a multi-step action sequence. It then branches
 * on the command parameter. An empty command or continueSubmit reads the stored
 * SI_PRECACHE_OUTPUTS bag into a WebiCachingUtils model. submit rebuilds that bag from the model,
 * then either commits the object or parks its delta in the temporary store and moves on. cancel
 * discards the store. The model is rebuilt from request or store parameters on each load, and
 * PopulateStaticItems copies its flags into the checkboxes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using CrystalDecisions.Enterprise;
using CrystalDecisions.Enterprise.Utils.UtcConverter;
using BusinessObjects.AnalyticalReporting.Shared;
using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.Enterprise.WebUtil.components.clientaction;
using System.Collections.Generic;

namespace BusinessObjects.AnalyticalReporting.PlatformActions
{
    public class WebiCaching : CheckSessionAction
    {
        protected WebiCachingUtils cachingForm = null;
        protected EnterpriseSession session = null;
        protected string contextPath = "";
        protected string rpContextPath = "";
        protected string warFilePath = "";
        protected string rpContext = "";
        protected string helpUrl = "";
        protected string styleSheetLink = "";
        /// <summary>
        /// Collects parameters that RenderParameters turns into the hiddenFields markup at the end
        /// of Page_Load.
        /// </summary>
        protected Hashtable hiddenParams = new Hashtable();
        protected ActionResourceSet rSet = null;
        protected string hiddenFields = "";
        protected bool isPostBack = false;
        protected HtmlInputCheckBox xlsBox;
        protected HtmlInputCheckBox htmlBox;
        protected HtmlInputCheckBox pdfBox;
        
        protected ListBox availableLocalesListBox;
        protected ListBox selectedLocalesListBox;
        
        protected Button hiddenSubmit;
        protected Button hiddenCancel;

        
        /// <summary>
        /// The order of steps matters. The temp store's delta must be applied to infoObject before
        /// any branch reads or saves it. The context paths must be set before the redirect and
        /// callbacks use them, and cachingForm must exist before either Init or Save touches it.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            CrystalDecisions.Enterprise.InfoStore infoStore = null;
            CrystalDecisions.Enterprise.InfoObject temp = null;
            InfoObject infoObject = null;
            DeltaStore tempStore = null;

            ITraversalLogic logic = TraversalLogic.GetInstance();

            session = GetEnterpriseSession(Request, Response);

            System.Globalization.CultureInfo locale = ActionHelper.GetLocale(Request, session);
            this.rSet = Utility.GetResourceSet(locale);

            infoStore = GetInfoStore(Request, Response);

            // A missing temp id defaults to "0", while a non-numeric one makes int.Parse throw.
            // The lookup result decides between the two sequence set-ups below.
            InfoObjects tempObjects = logic.GetInfoObjects(infoStore,
                                                           new int[] { int.Parse(Request[ActionHelper.TEMPOBJID_PARAM] ?? "0") },
                                                           Utility.TEMPOBJ_PROPS);
            if (tempObjects.Count > 0)
                temp = tempObjects[1];

            int objId;
            if (!int.TryParse(Request[ActionHelper.OBJID_PARAM], out objId))
                throw new Exception("invalid object id");

            // objId has already been parsed as an int, so the query literal can only hold a
            // number.
            Query query = new Query(Utility.WEBI_PROPS, "CI_APPOBJECTS, CI_SYSTEMOBJECTS, CI_INFOOBJECTS",
                                    "SI_ID='" + objId + "'", null);
            InfoObjects infoObjects = logic.GetInfoObjects(infoStore, query);
            if (infoObjects.Count > 0)
                infoObject = infoObjects[1];
            else
                throw new Exception("invalid object id");

            string inCommand = Request[ActionHelper.CMD_PARAM];
            // The command key goes into the hidden fields with an empty value, so the re-rendered
            // form does not repeat the last command.
            hiddenParams.Add(ActionHelper.CMD_PARAM, "");
            ActionSequence actionSequence = null;

            if (temp != null)
            {
                // When a temp store came with the request, the delta it saved for this object's
                // CUID is applied first, so the page shows and saves the state left by earlier
                // steps. The sequence is then restored from the same store.
                tempStore = (DeltaStore)temp;
                tempStore.SetupProperties();
                string delta = tempStore.GetStoredDelta(infoObject.CUID);
                if (delta != null)
                    infoObject.ApplyDelta(delta);

                actionSequence = new ActionSequence(tempStore,
                                                    int.Parse(ActionHelper.GetParameter(Request, temp, ActionHelper.ACTION_ID_PARAM)),
                                                    ActionHelper.GetParameter(Request, temp, ActionHelper.CONTEXT_PARAM));
            }
            else
            {
                // temp is null on this path, so GetParameter can only draw on the request.
                actionSequence = new ActionSequence(int.Parse(ActionHelper.GetParameter(Request, temp, ActionHelper.ACTION_ID_PARAM)),
                                                    ActionHelper.GetParameter(Request, temp, ActionHelper.CONTEXT_PARAM),
                                                    Request[ActionHelper.APP_KIND_PARAM],
                                                    infoStore,
                                                    ActionHelper.ParseObjIds(ActionHelper.GetParameter(Request, temp, ActionHelper.OBJID_PARAM)),
                                                    ActionHelper.GetLocale(Request, GetEnterpriseSession(Request, Response)));

                // A temp store is created only for multi-step sequences or the singlepage context.
                // It goes in the session folder, takes a title such as "temp1234" for ID 1234, and
                // holds the sequence, and it is saved before use. A lone action instead records
                // the object's SI_UPDATE_TS in session state.
                if (!actionSequence.IsSingleAction() || "singlepage".Equals(actionSequence.Context))
                {
                    PluginInfo tempStoreInfo = infoStore.PluginManager.GetPluginInfo("CrystalEnterprise.DeltaStore");
                    temp = tempObjects.Add(tempStoreInfo);

                    tempStore = (DeltaStore)temp;
                    tempStore.ParentID = infoStore.SessionFolderID;
                    tempStore.Title = "temp" + tempStore.ID;
                    actionSequence.Store(tempStore, infoStore);
                    tempStore.Save();
                }
                else
                {
                    Session[ActionHelper.TIMESTAMP_PARAM] = infoObject.Properties["SI_UPDATE_TS"].Value.ToString();
                }
            }

            contextPath = actionSequence.CurrentAction().ContextPath;

            rpContextPath = ActionHelper.GetContextPath(Request, contextPath);

            // contextPath must occur inside rpContextPath. For example, with rpContextPath
            // "/AR/PlatformActions/" and contextPath "/PlatformActions/", rpContext is "/AR" and
            // warFilePath is "/AR/PlatformActions". If the context path is absent, IndexOf gives
            // -1 and Substring throws.
            rpContext = rpContextPath.Substring(0, rpContextPath.IndexOf(contextPath));
            warFilePath = rpContextPath.Substring(0, rpContextPath.LastIndexOf('/'));

            // The caller-supplied service URL is HTML-encoded before it is placed into the
            // stylesheet link.
            styleSheetLink = warFilePath + Server.HtmlEncode(Request[ActionHelper.APP_SERVICE_URL_PARAM]) + "?service=skinning&resource=stylesheet";

            Session["contextPath"] = rpContextPath;
            Session[ActionHelper.CONTEXT_PARAM] = actionSequence.Context;
            Session["helpURL"] = actionSequence.CurrentAction().HelpUrl;

            this.helpUrl = actionSequence.CurrentAction().HelpUrl;

            if (cachingForm == null)
            {
                // A page instance serves one request, so the model is built here each time: from
                // posted values on submit, or from stored parameters when a temp store exists.
                cachingForm = new WebiCachingUtils(Request, temp);
            }

            if ("submit".Equals(inCommand)) // form submission
            {
                // check to ensure that there is not another update
                if (tempStore == null)
                {
                    long luTs = (long)infoObject.Properties["SI_UPDATE_TS"].Value;
                    long luNewTs = long.Parse(Request[ActionHelper.TIMESTAMP_PARAM]);
                    if (luTs != luNewTs)
                        throw new Exception("original object has changed");
                }

                // This changes infoObject only in memory. The branch below decides whether it is
                // committed straight away or kept as a delta.
                SaveCachingOptions(infoObject, cachingForm);

                // This is the last step of a normal sequence. The object is committed, the temp
                // store deleted, and the parent told that the action is done.
                if (actionSequence.NextAction() == null &&
                    !"singlepage".Equals(actionSequence.Context))
                {
                    infoStore.Commit(infoObjects);
                    if (tempStore != null)
                        tempStore.DeleteNow();

                    ActionHelper.OnDoneOrCancelCallback(Response, contextPath, "done",
                                                      Request[ActionHelper.ACTION_ID_PARAM]);
                }
                else
                {
                    // When more steps follow, or in the singlepage context, the object stays
                    // uncommitted. Its delta is stored in the temp store under its CUID and only
                    // the temp objects are committed.
                    String newDelta = infoObject.Delta;
                    tempStore.SetDeltaParams(infoObject.CUID, newDelta);
                    infoStore.Commit(tempObjects);

                    if (actionSequence.NextAction() != null)
                    {
                        // The next action's URL combines the outer context prefix with that
                        // action's own context path and page.
                        string redirectUrl = ActionHelper.CreateActionUrl(Request,
                            rpContext + actionSequence.NextAction().ContextPath + actionSequence.NextAction().Url,
                             "" + actionSequence.NextAction().ID, null);

                        ClientUtils.RedirectToUrl(Response, redirectUrl, 0);
                    }
                    else if ("singlepage".Equals(actionSequence.Context))
                    {
                        ActionHelper.CallParentSubmitNext(Response);
                    }
                }
            }
            else if ("cancel".Equals(inCommand))
            {
                // Cancel throws away the temp store and its pending deltas; the document object is
                // never committed on this path.
                if (tempStore != null)
                    tempStore.DeleteNow();

                ActionHelper.OnDoneOrCancelCallback(Response, contextPath, "cancel",
                                                  Request[ActionHelper.ACTION_ID_PARAM]);
            }
            else if (inCommand == null || inCommand.Equals("") || "continueSubmit".Equals(inCommand))
            {
                // On first display or continueSubmit, the stored options fill the model, which is
                // also kept in session state under "cachingForm".
                InitCachingOptions(infoObject, Request, cachingForm);
                Session["cachingForm"] = cachingForm;
            }

            // This runs after every branch, so the checkboxes always reflect the model as loaded
            // or submitted.
            PopulateStaticItems();

            hiddenFields = ActionHelper.RenderParameters(Request, hiddenParams);
        }

        /// <summary>
        /// SI_PRECACHE_OUTPUTS is a bag holding SI_TOTAL and children "1".."n". Each child has
        /// SI_OUTPUT_TYPE and an SI_LOCALES bag, which in turn holds its own SI_TOTAL and numbered
        /// locale ids.
        /// </summary>
        private void InitCachingOptions(InfoObject infoObject, HttpRequest request, WebiCachingUtils cachingForm)
        {
            Hashtable CurrentPrecachedLocaleIds = new Hashtable(); // List of currently precached locale Ids

            // Extract currently precached locale ids.
            CrystalDecisions.Enterprise.Property preCacheOutputsProp = null;
            int numTasks = 0;
            // If the bag or its total is missing, the exception is swallowed, numTasks stays 0,
            // the loop is skipped and no format is ticked.
            try
            {
                preCacheOutputsProp = 
                    infoObject.ProcessingInfo.Properties["SI_PRECACHE_OUTPUTS"];
                numTasks = (int)preCacheOutputsProp.Properties["SI_TOTAL"].Value;
            }
            catch (Exception e) { }

            for (int i = 1; i <= numTasks; i++)
            {
                CrystalDecisions.Enterprise.Property preCacheTaskProp = 
                    preCacheOutputsProp.Properties[i.ToString()];
                CrystalDecisions.Enterprise.Property localeIdsProp = 
                    preCacheTaskProp.Properties["SI_LOCALES"];
                
                // Tasks whose locale list is empty are skipped, so their format stays unticked.
                if (Int32.Parse(localeIdsProp.Properties["SI_TOTAL"].Value.ToString()) > 0)
                {
                    // Task has non-zero locales, so is a pre-cache caching option
                    int preCacheOption = 
                        Int32.Parse(preCacheTaskProp.Properties["SI_OUTPUT_TYPE"].Value.ToString());
                    // Output types other than these three are left out of the model.
                    switch (preCacheOption)
                    {
                        case (int)CePrecacheOutputType.ceHTML:
                            cachingForm.PreCacheHtml = true;
                            break;
                        case (int)CePrecacheOutputType.XLS:
                            cachingForm.PreCacheXls = true;
                            break;
                        case (int)CePrecacheOutputType.PDF:
                            cachingForm.PreCachePdf = true;
                            break;
                    }

                    // The locale ids are merged across all tasks without duplicates. For example,
                    // HTML with {7, 9} and PDF with {7} give the set {7, 9}.
                    for (int j = 1; 
                        j <= 
                        Int32.Parse(localeIdsProp.Properties["SI_TOTAL"].Value.ToString()); 
                        j++)
                    {
                        if (!CurrentPrecachedLocaleIds.ContainsKey(localeIdsProp.Properties[j.ToString()].Value))
                            CurrentPrecachedLocaleIds.Add(localeIdsProp.Properties[j.ToString()].Value, true);
                    }
                }
            }

            // This expects an application object of that kind to exist. If GetAppObj returns null,
            // reading ContentLocales throws.
            WebIntelligence apObj = 
                (WebIntelligence)GetAppObj("WebIntelligence", "SI_ID", request);

            Array contentLocales = (Array) apObj.ContentLocales;

            // Set available locales.

            // Get user's preferred locale.
            System.Globalization.CultureInfo userLocale = 
                ActionHelper.GetLocale(Request, session);
            // The user's culture LCID is used as the locale in which the content locale names are
            // returned.
            CeLocale userPreferredCeLocale = (CeLocale) userLocale.LCID;

            Array contentLocaleNames = 
                (Array) apObj.GetContentLocaleNames(userPreferredCeLocale);

            IList availableLocaleIds = new ArrayList(contentLocales.Length);
            IList availableLocaleNames = new ArrayList(contentLocales.Length);
            String selectedLocaleIds = "";
            // The loop reads indices 1..Length, so it expects the returned arrays to be 1-based.
            // The id and name lists are filled in step and stay parallel.
            for (int i=1; i <= contentLocales.Length; i++)
            {
                // The ids that are both offered and already pre-cached are joined with ';'. For
                // example, offered [7, 8, 9] with cached {7, 9} gives "7;9".
                if (CurrentPrecachedLocaleIds.Count > 0 && 
                    CurrentPrecachedLocaleIds.ContainsKey(contentLocales.GetValue(i)))
                {
                    if (!selectedLocaleIds.Equals(""))
                    {
                        selectedLocaleIds += ";";
                    }
                    selectedLocaleIds += contentLocales.GetValue(i);
                }
                availableLocaleIds.Add(contentLocales.GetValue(i));
                availableLocaleNames.Add(contentLocaleNames.GetValue(i));
            }

            cachingForm.AvailableLocIds = availableLocaleIds;
            cachingForm.AvailableLocNames = availableLocaleNames;
            cachingForm.SelectedLocaleIds = selectedLocaleIds;
        }

        /// <summary>
        /// The bag is rebuilt from scratch: all old numbered entries are deleted and one entry is
        /// added for each ticked format. Entries are added in the order HTML, PDF, XLS, so ticking
        /// HTML and XLS gives "1"=HTML and "2"=XLS.
        /// </summary>
        private void SaveCachingOptions(InfoObject infoObject, WebiCachingUtils cachingForm)
        {
            CrystalDecisions.Enterprise.Property preCacheOutputsProp = null;
            
            // Currently, there is no mechanism to know if a property has been changed
            // explicitly. The only approach is to reset all properties and create
            // new ones. We are doing the same here and thats why we are creating
            // a parent property group each time we update caching options.
            try
            {
                // The existing bag is reused, or a new one is added if it is absent or the lookup
                // throws.
                preCacheOutputsProp = 
                    infoObject.ProcessingInfo.Properties["SI_PRECACHE_OUTPUTS"] ?? infoObject.ProcessingInfo.Properties.Add("SI_PRECACHE_OUTPUTS", "", CePropFlags.cePropFlagBag);
            }
            catch (Exception e)
            {
                preCacheOutputsProp = 
                    infoObject.ProcessingInfo.Properties.Add("SI_PRECACHE_OUTPUTS",
                    "", CePropFlags.cePropFlagBag);
            }
           
            try
            {
                // The cast only tests whether SI_TOTAL exists and is an int; the catch then adds
                // it with 0.
                int val = (int) preCacheOutputsProp.Properties["SI_TOTAL"].Value;
            }
            catch (Exception e)
            {
                preCacheOutputsProp.Properties.Add("SI_TOTAL", 0);
            }

            // Clear previously created properties
            for (int count = 
                     (int) preCacheOutputsProp.Properties["SI_TOTAL"].Value; 
                 count > 0; 
                 count--)
            {
                preCacheOutputsProp.Properties.Delete(count.ToString());
            }
            preCacheOutputsProp.Properties["SI_TOTAL"].Value = "0";

            // Save HTML pre-caching sub-property
            if (cachingForm.PreCacheHtml)
            {
                // Each format takes the next number: the total is read, raised by one and written
                // back, and the new entry is keyed by that number.
                int numTasks = (int)preCacheOutputsProp.Properties["SI_TOTAL"].Value;
                numTasks++;
                preCacheOutputsProp.Properties["SI_TOTAL"].Value = numTasks.ToString();
                Properties props = 
                    preCacheOutputsProp.Properties.Add(numTasks.ToString(), "", 
                        CePropFlags.cePropFlagBag).Properties;
                Properties localeProps = props.Add("SI_LOCALES", 
                    "", CePropFlags.cePropFlagBag).Properties;
                String localeIds = cachingForm.SelectedLocaleIds;
                // SelectedLocaleIds must not be null, or Split throws. "7;9" gives two locales,
                // while an empty string gives one empty id and SI_TOTAL "1".
                String[] selectedLocaleIds = localeIds.Split(';');

                ArrayList selectedLocaleIdList = new ArrayList();
                foreach (String s in selectedLocaleIds)
                    selectedLocaleIdList.Add(s);

                IList locales = new ArrayList();
                for (int count=0; count < selectedLocaleIdList.Count; count++)
                {
                    locales.Add(selectedLocaleIdList[count]);
                }

                localeProps.Add("SI_TOTAL", locales.Count.ToString());
                for (int count = 1; 
                    count <= locales.Count; 
                    count++)
                {
                    // Locale keys start at 1 to match the numbering that InitCachingOptions reads
                    // back.
                    localeProps.Add(count.ToString(), locales[count-1]);
                }
                props.Add("SI_OUTPUT_TYPE", 
                    CePrecacheOutputType.ceHTML); 
                // isCached is optional flag so we do not set its value
            }
            
            // Save PDF pre-caching sub-property
            if (cachingForm.PreCachePdf)
            {
                // Same layout as the HTML entry, with every ticked format getting the same
                // selected locale list.
                int numTasks = (int)preCacheOutputsProp.Properties["SI_TOTAL"].Value;
                numTasks++;
                preCacheOutputsProp.Properties["SI_TOTAL"].Value = numTasks.ToString();
                Properties props = 
                    preCacheOutputsProp.Properties.Add(numTasks.ToString(), "", 
                        CePropFlags.cePropFlagBag).Properties;
                Properties localeProps = props.Add("SI_LOCALES", 
                                            "", CePropFlags.cePropFlagBag).Properties;
                String localeIds = cachingForm.SelectedLocaleIds;
                String[] selectedLocaleIds = localeIds.Split(';');

                ArrayList selectedLocaleIdList = new ArrayList();
                foreach (String s in selectedLocaleIds)
                    selectedLocaleIdList.Add(s);

                IList locales = new ArrayList();
                for (int count=0; count < selectedLocaleIdList.Count; count++)
                {
                    locales.Add(selectedLocaleIdList[count]);
                }

                localeProps.Add("SI_TOTAL", locales.Count.ToString());
                for (int count = 1; 
                    count <= locales.Count; 
                    count++)
                {
                    localeProps.Add(count.ToString(), locales[count-1]);
                }
                // The output type written here is the value InitCachingOptions later maps back to
                // PreCachePdf.
                props.Add("SI_OUTPUT_TYPE", CePrecacheOutputType.PDF); 
                // isCached is optional flag so we do not set its value
            }
            
            // Save XLS pre-caching sub-property
            if (cachingForm.PreCacheXls)
            {
                // XLS is added last, so its key is one more than the number of formats ticked
                // before it.
                int numTasks = (int)preCacheOutputsProp.Properties["SI_TOTAL"].Value;
                numTasks++;
                preCacheOutputsProp.Properties["SI_TOTAL"].Value = numTasks.ToString();
                Properties props = 
                    preCacheOutputsProp.Properties.Add(numTasks.ToString(), "", 
                        CePropFlags.cePropFlagBag).Properties;
                Properties localeProps = props.Add("SI_LOCALES", 
                    "", CePropFlags.cePropFlagBag).Properties;
                String localeIds = cachingForm.SelectedLocaleIds;
                String[] selectedLocaleIds = localeIds.Split(';');

                ArrayList selectedLocaleIdList = new ArrayList();
                foreach (String s in selectedLocaleIds)
                    selectedLocaleIdList.Add(s);

                IList locales = new ArrayList();
                for (int count=0; count < selectedLocaleIdList.Count; count++)
                {
                    locales.Add(selectedLocaleIdList[count]);
                }

                localeProps.Add("SI_TOTAL", locales.Count.ToString());
                for (int count = 1; 
                    count <= locales.Count; 
                    count++)
                {
                    localeProps.Add(count.ToString(), locales[count-1]);
                }
                // The output type written here is the value InitCachingOptions later maps back to
                // PreCacheXls.
                props.Add("SI_OUTPUT_TYPE", CePrecacheOutputType.XLS); 
                // isCached is optional flag so we do not set its value
            }
        }

        /// <summary>
        /// Copies the model's three flags onto the checkboxes, so the rendered form matches what
        /// was loaded or submitted.
        /// </summary>
        private void PopulateStaticItems()
        {
            if (!isPostBack)
            {
                xlsBox.Checked = cachingForm.PreCacheXls;
                pdfBox.Checked = cachingForm.PreCachePdf;
                htmlBox.Checked = cachingForm.PreCacheHtml;
            }
            else { 
                xlsBox.Checked = cachingForm.PreCacheXls;
                pdfBox.Checked = cachingForm.PreCachePdf; 
                htmlBox.Checked = cachingForm.PreCacheHtml;
            }
        }

        /// <summary>
        /// Returns the first application object whose SI_KIND equals kind, fetching only the
        /// requested properties, or null when none matches.
        /// </summary>
        protected InfoObject GetAppObj(string kind, string selectProperties, HttpRequest request)
        {
            BusinessObjects.AnalyticalReporting.Shared.ITraversalLogic logic = 
                BusinessObjects.AnalyticalReporting.Shared.TraversalLogic.GetInstance();
            Query query = new Query(selectProperties, "CI_APPOBJECTS",
                                                          "SI_KIND='" + kind + "'", "");

            InfoObjects objects = logic.GetInfoObjects(GetInfoStore(request, Response), query);

            if (objects.Count > 0)
                return objects[1];
            else
                return null;
        }

        #region Web Form Designer generated code
        /// <summary>
        /// Load is wired to Page_Load before base.OnInit runs.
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


    /// <summary>
    /// Plain form model that carries the three format flags, the parallel lists of offered locale
    /// ids and names, and the ';'-joined selected ids between the page and its save and load steps.
    /// </summary>
    public class WebiCachingUtils
    {
        public bool PreCacheXls
        {
            get{ return preCacheXls; }
            set{ preCacheXls = value; }
        }

        public bool PreCacheHtml
        {
            get{ return preCacheHtml; }
            set{ preCacheHtml = value; }
        }

        public bool PreCachePdf
        {
            get{ return preCachePdf; }
            set{ preCachePdf = value; }
        }

        public IList AvailableLocIds
        {
            get{ return availableLocIds; }
            set{ availableLocIds = value; }
        }

        public IList AvailableLocNames
        {
            get{ return availableLocNames; }
            set{ availableLocNames = value; }
        }

        public string SelectedLocaleIds
        {
            get{ return selectedLocaleIds; }
            set{ selectedLocaleIds = value; }
        }

        private bool preCacheXls = false;
        private bool preCacheHtml = false;
        private bool preCachePdf = false;

        private IList availableLocIds = null;
        private IList availableLocNames = null;
        private string selectedLocaleIds = null;

        public WebiCachingUtils()
        {
        }

        /// <summary>
        /// The model is filled from request or temp-store parameters. A flag is set only when the
        /// value is exactly "true" (case-sensitive), so "True" or a missing value gives false.
        /// SelectedLocaleIds stays null when its parameter is absent.
        /// </summary>
        public WebiCachingUtils(HttpRequest request, InfoObject temp)
        {
            string isPreCacheXls  = null;
            string isPreCacheHtml = null;
            string isPreCachePdf  = null;

            isPreCacheXls = ActionHelper.GetParameter(request,temp,"isPreCacheXls");
            if ((isPreCacheXls != null) && "true".Equals(isPreCacheXls))
                this.PreCacheXls = true;
            else
                this.PreCacheXls = false;
            
            isPreCacheHtml = ActionHelper.GetParameter(request, temp, "isPreCacheHtml");
            if ((isPreCacheHtml != null) && "true".Equals(isPreCacheHtml))
                this.PreCacheHtml = true;
            else
                this.PreCacheHtml = false;
            
            isPreCachePdf = ActionHelper.GetParameter(request, temp, "isPreCachePdf");
            if ((isPreCachePdf != null) && "true".Equals(isPreCachePdf))
                this.PreCachePdf = true;
            else
                this.PreCachePdf = false;

            this.SelectedLocaleIds = ActionHelper.GetParameter(request, temp, "selectedLocaleIds");
        }
    }
}
