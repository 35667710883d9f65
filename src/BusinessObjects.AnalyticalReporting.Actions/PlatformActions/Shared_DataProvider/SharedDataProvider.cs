/*
 * Runs a web page that takes a publication's dynamic recipients from a report's data provider. The
 * user picks a Webi or FullClient document and one of its data providers, maps the id, full name
 * and email columns, and chooses which rows to include or exclude. Page_Load calls InitBean on
 * every request. InitBean rebuilds the page state from request parameters and ASP.NET session
 * entries, then builds parameters for four repository explorer controls, which LoadURE applies.
 * The Selected and Excluded refresh handlers change the session recipient tables, and the hidden
 * submit button calls Update, which writes everything into the publication, saves the delta store
 * and signals the parent frame.
 */
using BusinessObjects.AnalyticalReporting.DynamicRecipients.REDataProvider;
using BusinessObjects.AnalyticalReporting.Shared;
using BusinessObjects.Components.Explorer.Attributes;
using BusinessObjects.Components.Explorer.Model;
using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.Model.Sdk;
using BusinessObjects.Components.Explorer.UI;
using BusinessObjects.Components.Explorer.UI.Impl;
using BusinessObjects.Components.Explorer.UI.ToolBar;
using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.Enterprise.Exception;
using BusinessObjects.Enterprise.Webutil.util;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.Application.DAO.Context;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.Enterprise.WebUtil.components.clientaction;
using BusinessObjects.Enterprise.WebUtil.components.model;
using BusinessObjects.Enterprise.WebUtil.Webutil.components.clientaction.plugin;
using BusinessObjects.Explorer.DataBase;
using BusinessObjects.Publisher.DynamicRecipients;
using BusinessObjects.Publisher.DynamicRecipients.Internal;
using BusinessObjects.ReportEngine;
using BusinessObjects.WebControls.Explorer.Attributes;
using BusinessObjects.WebControls.Explorer.Components;
using BusinessObjects.WebControls.Explorer.Converters;
using BusinessObjects.WebControls.Explorer.Events;
using BusinessObjects.WebControls.Explorer.Model.Events;
using CrystalDecisions.Enterprise;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using InfoObject = CrystalDecisions.Enterprise.InfoObject;
using InfoObjects = CrystalDecisions.Enterprise.InfoObjects;
using InfoStore = CrystalDecisions.Enterprise.InfoStore;
using IDataProvider = BusinessObjects.Publisher.DynamicRecipients.IDataProvider;
using Encoder = BusinessObjects.Enterprise.WebUtil.Encoder;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider
{
    /// <summary>
    /// Page instance fields are rebuilt on each request by InitBean. What must survive between
    /// requests lives in the session under keys such as selectedRecipients, excludedRecipients,
    /// ResultSet, ReportColumns, reportId, reportName, reportDPName, reportKind and dp. A
    /// maintainer adding state that must outlive one request has to store and reload it the same
    /// way.
    /// </summary>
    [Serializable]
    public class SharedDataProvider : ClientActionPage
    {
        /// <summary>
        /// Select list returned by Properties and used by GetInfoObject when it queries an existing
        /// object by id. It includes the publication event handlers, dynamic recipient lists and
        /// profile value mappings that LoadObjectProperties reads and SetObjectProperties writes,
        /// so any new property those methods touch must appear here too.
        /// </summary>
        protected const string PROPERTIES = "SI_ID, SI_USERNAME, SI_PUBLICATION_DOCUMENTS, SI_PRINCIPALS, SI_EXCLUDED_PRINCIPALS, SI_PUBLICATION_PROFILES, SI_PROFILE_TARGETS, SI_CUID, SI_TYPE, SI_UPDATE_TS, SI_DYNAMIC_RECIPIENTS, SI_DYNAMIC_RECIPIENTS_PROFILE_VALUE_MAPPINGS, SI_PUBLICATION_EVENT_METHODPARAMS, SI_DYNAMIC_RECIPIENTS_RERUN, SI_EXCLUDED_DYNAMIC_RECIPIENTS, SI_PUBLICATION_EVENT_HANDLERS";

        //constants
        public const String SESSION_DATAPROVIDER = "_dataprovider";
        /// <summary>
        /// Name of the request parameter that URE_Selected_Refresh and URE_Excluded_Refresh read to
        /// decide whether rows are added or removed. InitBean also treats its absence as the sign
        /// that a changeColumn refresh is a real column change.
        /// </summary>
        public const String COMMAND_NAME = "command";
        /// <summary>
        /// Compared with the command parameter in URE_Selected_Refresh; when it matches, rows from
        /// the available selection are added to the selected recipients.
        /// </summary>
        public const String COMMAND_SELECTED_ADD = "addToSelected";
        /// <summary>
        /// When the command parameter equals this, URE_Selected_Refresh removes the rows listed in
        /// the selected selection parameter.
        /// </summary>
        public const String COMMAND_SELECTED_REMOVE = "removeFromSelected";
        /// <summary>
        /// When the command parameter equals this, URE_Excluded_Refresh adds rows, taking them from
        /// the available selection parameter, the same source used for selected adds.
        /// </summary>
        public const String COMMAND_EXCLUDED_ADD = "addToExclude";
        /// <summary>
        /// When the command parameter equals this, URE_Excluded_Refresh removes the rows listed in
        /// the excluded selection parameter.
        /// </summary>
        public const String COMMAND_EXCLUDED_REMOVE = "removeFromExclude";
        /// <summary>
        /// Request parameter with the rows checked in the available list. Rows are separated by
        /// tabs and fields by semicolons, with the recipient id first.
        /// </summary>
        public const String URE_SELECTION_AVAILABLE = "availableSelection";
        /// <summary>
        /// Request parameter with the rows chosen in the selected list, read only for removals from
        /// the selected recipients.
        /// </summary>
        public const String URE_SELECTION_SELECTED = "selectedSelection";
        /// <summary>
        /// Request parameter with the rows chosen in the excluded list, read only for removals from
        /// the excluded recipients.
        /// </summary>
        public const String URE_SELECTION_EXCLUDED = "excludedSelection";

        /// <summary>
        /// Read by IsFormSubmit, which compares the value with "true" after lowering both sides.
        /// </summary>
        public const String IS_FORM_SUBMIT_STRING = "isFormSubmit";
        /// <summary>
        /// Reference value for the flag parameters: rerun, initDP and showURE are compared with it
        /// exactly, while documentEnabled is lowered first.
        /// </summary>
        public const String TRUE_STRING = "true";
        /// <summary>
        /// Request parameter that selects rerun mode, where the rerun recipient list is edited
        /// instead of the included and excluded lists.
        /// </summary>
        public const String RERUN = "rerun";
        /// <summary>
        /// Request parameter carrying the data provider plugin class name. LoadObjectProperties
        /// compares it with the stored PluginClassName, and Page_Load copies it into reloadURL as
        /// the class parameter.
        /// </summary>
        public const String DATA_PROVIDER = "class";
        /// <summary>
        /// Session key set to an empty string only by the browse refresh branch.
        /// </summary>
        public const String REPORT_ID = "recipientsForm:reportId";
        /// <summary>
        /// Session key set to an empty string only by the browse refresh branch, alongside
        /// REPORT_ID and dpName.
        /// </summary>
        public const String REPORT_NAME = "recipientsForm:reportName";
        public const String VALID_REPORT_ID = "validReportId";
        /// <summary>
        /// Request parameter that OverrideRecipientColumns copies into RecipientIdColumn whenever
        /// it is present.
        /// </summary>
        public const String RECIPIENT_ID_COLUMN = "recipientIdColumn";
        public const String RECIPIENT_EMAIL_COLUMN = "recipientEmailColumn";
        public const String RECIPIENT_FULLNAME_COLUMN = "recipientFullNameColumn";
        /// <summary>
        /// Request parameter parsed with Boolean.Parse in the changeColumn and changeEntireList
        /// branches. It must be "true" or "false" in any letter case, or Parse throws.
        /// </summary>
        public const String USE_ENTIRE_LIST = "useEntireList";
        /// <summary>
        /// Request parameter naming the kind of refresh. InitBean acts on changeReport,
        /// changeColumn, changeEntireList and browse.
        /// </summary>
        public const String REFRESH = "refresh";
        public const String SHOW_URE = "showURE";
        /// <summary>
        /// Request parameter lowered and compared with "true" in InitBean. Page_Load writes it back
        /// into reloadURL.
        /// </summary>
        public const String DOCUMENT_ENABLED = "documentEnabled";
        public const String DOCUMENT_DP_NAME = "documentDPName";

        /// <summary>
        /// Hidden button whose server click calls Update. InitializeComponent wires it.
        /// </summary>
        protected HtmlInputButton hiddenSubmit;
        /// <summary>
        /// Explorer used to choose the source report. LoadURE configures it from
        /// selectReportUreParameters as single-selection.
        /// </summary>
        protected UniversalRepositoryExplorer UREPubSource;
        /// <summary>
        /// Explorer listing the result set rows with checkboxes. It is the only explorer with
        /// search, which is handled by URE_Available_CustomSearch.
        /// </summary>
        protected UniversalRepositoryExplorer URE_Available;
        /// <summary>
        /// Explorer showing selectedRecipients. Its Refresh event applies add and remove commands.
        /// </summary>
        protected UniversalRepositoryExplorer URE_Selected;
        /// <summary>
        /// Explorer showing excludedRecipients. Its Refresh event applies add and remove commands.
        /// </summary>
        protected UniversalRepositoryExplorer URE_Excluded;

        //(String : String) string containing the principal IDs.
        private Hashtable selectedRecipients = null;
        /// <summary>
        /// Same table object as Session["excludedRecipients"], so changes persist without another
        /// store. Keys are recipient ids; values are the id alone or "id - second column".
        /// SetObjectProperties nulls the session entry after saving, so the next InitBean starts
        /// with an empty table.
        /// </summary>
        private Hashtable excludedRecipients = null;
        /// <summary>
        /// Column list last built by InitAvailableURE and exposed as SearchListColumn. It is the
        /// same instance used for the available explorer's columns.
        /// </summary>
        private ColumnList searchListColumns = null;

        /// <summary>
        /// Root node of the selected explorer, set only when a result set is shown and individual
        /// recipients are being chosen.
        /// </summary>
        private RootNode selectedRootNode = null;

        // SelectItem list : columns in report
        private ArrayList reportColumns = null;

        //hold the recipients
        private IUREDataReader resultSet = null;
        /// <summary>
        /// Ids rejected during an add because they were already listed. Each refresh handler clears
        /// it at the start, and SelectedExcludedError turns it into a message.
        /// </summary>
        private IdList duplicateIdList = null;

        /// <summary>
        /// -1 means no report chosen. It comes from the reportId request parameter, the session, or
        /// the stored handler in LoadObjectProperties.
        /// </summary>
        private int reportId = -1;
        private String reportName = "";

        private String recipientIdColumn = null;
        private String recipientFullNameColumn = null;
        private String recipientEmailColumn = null;
        /// <summary>
        /// Plugin class name from the class request parameter. It is written to the handler's
        /// PluginClassName on save.
        /// </summary>
        private String dataProvider = null;
        private String reportError = null;
        /// <summary>
        /// Name of the report's data provider (source) whose rows become recipients. It is kept in
        /// the session as reportDPName.
        /// </summary>
        private String reportDPName = null;
        /// <summary>
        /// True when the rerun parameter is exactly "true". It switches LoadObjectProperties and
        /// SetObjectProperties to the rerun recipient list.
        /// </summary>
        private bool rerun = false;

        /// <summary>
        /// Turned on when a result set has been loaded after a report change; exposed through
        /// ShowCancel.
        /// </summary>
        private bool showCancel = false;
        /// <summary>
        /// When true, no individual recipients are chosen: the explorers show an empty root, and
        /// SetObjectProperties writes no included or excluded ids.
        /// </summary>
        private bool useEntireList = false;
        /// <summary>
        /// True while the report chooser is displayed. InitAvailableURE and InitSelectedExcludedURE
        /// then show empty lists.
        /// </summary>
        private bool showReportURE = true;
        private bool documentEnabled = true;
        /// <summary>
        /// True once the data provider names of a chosen report have been loaded. It is stored in
        /// the session as showListBoxDPName.
        /// </summary>
        private bool b_showListBoxDPName = false;
        /// <summary>
        /// Kind of the chosen report, set by GetReportInfo or restored from the session; IsDeski
        /// compares it with the FullClient kind.
        /// </summary>
        private string currentReportKind = "";
        /// <summary>
        /// Set when a result set is available or the column or entire-list options change; exposed
        /// through IsShowMapping.
        /// </summary>
        private bool showMapping = false;
        /// <summary>
        /// Resource set used by Page_Load for the script messages. Bundle holds the same kind of
        /// set and is used elsewhere.
        /// </summary>
        public ActionResourceSet resourceSet = null;
        protected CultureInfo locale = null;
        protected string tempObjectID = null;
        protected String lastUpdateTS = null;
        /// <summary>
        /// Must be set before InitBean runs, because InitChooseReportURE and the changeReport
        /// branch read strings from it.
        /// </summary>
        public ActionResourceSet Bundle = null;
        private UserPreferenceData userPrefs = null;
        /// <summary>
        /// Enterprise session taken from the request in InitBean and used for every info store
        /// query.
        /// </summary>
        private EnterpriseSession session = null;
        private string appKind = null;
        private CultureInfo loc = null;
        private CultureInfo pvl = null;
        private string helpURL = null;
        private string contextPath = null;
        /// <summary>
        /// Read from the user preference parameters at the end of InitBean and passed to every
        /// explorer as TreeChildrenThreshold.
        /// </summary>
        private int treeThreshold;
        private string appServiceURL = null;

        /// <summary>
        /// Parameters for the available explorer, built by InitAvailableURE only when InitBean goes
        /// past its early return.
        /// </summary>
        private UreParameters availableUreParameters = null;
        private UreParameters selectedUreParameters = null;
        private UreParameters excludedUreParameters = null;
        /// <summary>
        /// Parameters for the report chooser, built by InitChooseReportURE. InitBean calls it
        /// before its early return so that LoadURE always has them.
        /// </summary>
        private UreParameters selectReportUreParameters = null;
        /// <summary>
        /// Search types, one per result set column, filled by InitAvailableURE and assigned to the
        /// available explorer's search control.
        /// </summary>
        private IList customSearchTypes = null;
        /// <summary>
        /// Provider that reads recipients and source names. It comes from GetSharedDataProvider and
        /// is also kept in the session under "dp".
        /// </summary>
        private IDataProvider dp = null;
        /// <summary>
        /// DPNameWrapper entries for the chosen report's data providers. InitBean publishes the
        /// list in the session as dpNameList.
        /// </summary>
        private IList reportDPNames = null;

        //this will be the javascript string for verifying that the
        //a connection has been selected from the select connection
        //table
        protected String columnNotSelected = String.Empty;
        /// <summary>
        /// Script-encoded messages filled in Page_Load from resource strings, ready to embed in
        /// client-side script.
        /// </summary>
        protected String idColumnChange = String.Empty;
        protected String fullNameColumnChange = String.Empty;
        protected String emailColumnChange = String.Empty;
        /// <summary>
        /// Message shown when an email column value is not accepted, encoded for script like the
        /// others.
        /// </summary>
        protected String invalidEmail = String.Empty;

        //also set the variable invisible fields
        public String renderedString = String.Empty;

        //select html controls
        protected String strSelectRecipientIdColumn = String.Empty;
        /// <summary>
        /// Ready-made select markup for the full name column, built by CreateSelectControls.
        /// </summary>
        protected String strSelectRecipientFullNameColumn = String.Empty;
        protected String strSelectRecipientEmailColumn = String.Empty;
        /// <summary>
        /// Base URL of the icon page. Page_Load derives the FullClient and WEBI icon URLs from it
        /// by adding a progID parameter.
        /// </summary>
        protected String iconURL = String.Empty;
        protected String deskiIconURL = String.Empty;
        protected String webiIconURL = String.Empty;
        // URL for the refresh
        protected String reloadURL = String.Empty;
        protected String progressURL = String.Empty;
        protected String strApplicationURL = String.Empty;
        /// <summary>
        /// Context path resolved in Page_Load from the context path GetInfoObject read.
        /// strApplicationURL is built from it.
        /// </summary>
        protected String rpContextPath = String.Empty;

        // Hash variable to be put in request
        private Hashtable hiddenInputToRender = new Hashtable();

        public override String Properties
        {
            get
            {
                return PROPERTIES;
            }
        }

        /// <summary>
        /// Order matters in InitBean. Session tables, provider and chooser parameters are set
        /// first; the method returns early when there is no temp object id. Otherwise the refresh
        /// branch settles resultSet, useEntireList and showReportURE, and only then are the
        /// explorer parameters built and the report values written back to the session.
        /// </summary>
        protected override void InitBean(HttpRequest request)
        {
            // Check for session
            session = ActionHelper.GetEnterpriseSession(request);

            // NameValueCollection.Get joins repeated values with commas, so only the first is
            // kept. For example, "x,x" becomes "x".
            appServiceURL = Request.Params.Get(ActionHelper.APP_SERVICE_URL_PARAM);
            String[] appService = appServiceURL.Split(',');
            appServiceURL = appService[0];
            appKind = Request.Params.Get(ActionHelper.APP_KIND_PARAM);
            // AppKind returns the field assigned just above, so this keeps the first of any
            // comma-joined values.
            String[] appKindx = AppKind.Split(',');
            appKind = appKindx[0];

            loc = ActionHelper.GetLocale(request, session);
            pvl = ActionHelper.GetPreferredViewingLocale(request, session);

            // The same Hashtable objects are put back into the session, so handler edits later in
            // the request persist without another store.
            selectedRecipients = Session["selectedRecipients"] as Hashtable;
            excludedRecipients = Session["excludedRecipients"] as Hashtable;

            if (selectedRecipients == null)
                selectedRecipients = new Hashtable();
            if (excludedRecipients == null)
                excludedRecipients = new Hashtable();
            Session["selectedRecipients"] = selectedRecipients;
            Session["excludedRecipients"] = excludedRecipients;

            //list of ProviderNames
            reportDPNames = new System.Collections.ArrayList();

            //the duplicate id list
            duplicateIdList = new IdList("");

            userPrefs = UserPreference.GetUserPrefParameters(request);
            dataProvider = Request.Params.Get(DATA_PROVIDER);

            // Only the exact string "true" turns rerun on; a missing parameter gives false.
            rerun = TRUE_STRING.Equals(Request.Params.Get(RERUN));
            userPrefs = UserPreference.GetUserPrefParameters(request);

            // The provider is cached per appKind. It is also kept under "dp" so a later request
            // whose lookup fails can still reuse it.
            dp = GetSharedDataProvider(appKind, Session, dataProvider);
            if (dp != null)
                Session["dp"] = dp;
            if (Session["dp"] != null && dp == null)
                dp = (IDataProvider)Session["dp"];

            // Column names in the request override the mapped columns before anything reads them.
            OverrideRecipientColumns(Request.Params);

            // Built here so the report chooser has parameters even when the method returns at the
            // next check.
            InitChooseReportURE();

            //set the current resultSet if present in the session variable.
            resultSet = Session["ResultSet"] as IUREDataReader;
            //set the current reportColumns if present in the session variable.
            reportColumns = Session["ReportColumns"] as ArrayList;

            // Without a temp object id, nothing about the publication, report or recipients can be
            // loaded. The page then shows only the report chooser.
            if (Request.Params.Get(ActionHelper.TEMPOBJID_PARAM) == null)
                return;

            // initDP starts the dialog afresh for this temp object: the report choice, columns,
            // data provider name and both recipient tables are reset before the publication is
            // read again.
            bool initDP = TRUE_STRING.Equals(Request.Params.Get("initDP"));
            if (initDP)
            {
                //reset data provider for the input temp delta id
                dataProvider = Request.Params.Get(DATA_PROVIDER);
                rerun = TRUE_STRING.Equals(Request.Params.Get(RERUN));
                dp = GetSharedDataProvider(appKind, Session, dataProvider);

                reportId = -1;
                showCancel = false;
                recipientEmailColumn = "";
                recipientFullNameColumn = "";
                recipientIdColumn = "";
                reportDPName = "";
                Session.Remove("reportId");
                Session.Remove("reportName");
                Session.Remove("reportDPName");
                Session.Remove("reportKind");
                selectedRecipients.Clear();
                excludedRecipients.Clear();
                InitChooseReportURE();
            }

            // Lowering first accepts "True" from reloadURL, which is written with bool.ToString.
            documentEnabled = TRUE_STRING.Equals(Request.Params[DOCUMENT_ENABLED].ToLower());

            showReportURE = TRUE_STRING.Equals(Request.Params.Get(SHOW_URE));

            //If the report ID has been recently set via Back from another page (specifically Mapping Columns and DynamicRecipients.jsp now)
            //, the reportId could be recently updated and also the Session would have the associated reportName
            String tempReportId = Request.Params["reportId"];
            if (tempReportId == null && Session["reportId"] != null)
                tempReportId = Session["reportId"].ToString();

            if (tempReportId != null)
            {
                // Keeps the first of comma-joined repeated values, for example "512,512" gives
                // "512".
                String[] reportIdParam = tempReportId.Split(',');
                tempReportId = reportIdParam[0];
            }

            if (tempReportId != null && !"".Equals(tempReportId))
            {
                reportId = Convert.ToInt32(tempReportId);
                // "-1" clears the choice and returns before the refresh branches. The session
                // writes at the end are skipped too, so the old session values stay.
                if (tempReportId.Equals("-1"))
                {
                    reportName = "";
                    reportDPName = "";
                    return;
                }
            }

            // The request value wins. The session name is used only when the request has none, and
            // the report kind comes back with it.
            reportName = Request.Params["reportName"];

            // Once we have set a valid reportName in the session, we want to retain it when coming back from drill down pages e.g. webi document list or platform?objType=webidocuments
            if (reportName == null && Session["reportName"] != null)
            {
                reportName = Session["reportName"].ToString();
                currentReportKind = Convert.ToString(Session["reportKind"]);
            }

            // A report change or a fresh start reloads everything from the report: the
            // publication, its data provider names, the result set and the column list.
            if (initDP || "changeReport".Equals(Request.Params.Get(REFRESH)))
            {
                // GetDeltaStore throws when the temp object cannot be found, and that exception
                // leaves InitBean.
                InfoObject infoObject = GetInfoObject(request, GetDeltaStore(request));

                // using entire list has to be persisted in Query Options
                useEntireList = true;

                showReportURE = true;
                // On a fresh start, the stored handler and mappings may replace reportId, the
                // columns and useEntireList set just above.
                if (initDP)
                    LoadObjectProperties(infoObject);

                //set reportName to remove any possibility that it's not correctly set for this report
                GetReportInfo(ReportId);
                reportError = "";

                // A report change with no report id at all sets an error message instead of
                // loading data.
                if (tempReportId == null && !initDP)
                    reportError = Bundle.GetString("dataprovider.error.invalidReport");

                //populates the data provider names in the combo box if the user has selected a report
                if (tempReportId != null)
                {
                    // Loading provider names replaces reportDPNames. On failure it sets
                    // ReportError and leaves the list empty.
                    SetReportDPNames(reportId, dp, "", "", this.EnterpriseSession, dataProvider, this.ProductLocale);
                    b_showListBoxDPName = true;
                    showReportURE = false;
                }
                else
                    b_showListBoxDPName = false;

                // An explicit choice from the data provider list wins, but only with the
                // changedpName command.
                String existingDPName = Request.Params.Get("dpName");
                //no reportDPName has been set
                if (existingDPName != null && !existingDPName.Equals("") && "changedpName".Equals(Request.Params[COMMAND_NAME]))
                    ReportDPName = existingDPName;

                //work around to get the first name in the list from the DP
                if (ReportDPName == null && reportDPNames.Count > 0)
                    ReportDPName = ((DPNameWrapper)reportDPNames[0]).Name;

                if (reportDPName == null && Session["reportDPName"] != null)
                    reportDPName = Session["reportDPName"].ToString();

                try
                {
                    // GetRecipientResultSet returns null when ReportId is -1, so no result set is
                    // shown.
                    resultSet = GetRecipientResultSet(ReportDPName, ReportId, dp, "", "", this.EnterpriseSession, this.ProductLocale);
                }
                catch (Exception exception)
                {
                    // the report has no such data provider: show why, as for its provider names
                    ReportError = exception.Message;
                    resultSet = null;
                }
                // Stored even when null, so a failed load also clears the result set kept from
                // earlier requests.
                Session["ResultSet"] = resultSet;

                if (resultSet != null)
                {
                    // Remove the selected and excludedusers from session
                    // if user has changed report name both in mapping wiz and 
                    // in main wizard page if it's not when clicking cancel button
                    if (!initDP)
                    {
                        selectedRecipients.Clear();
                        excludedRecipients.Clear();

                        recipientEmailColumn = "";
                        recipientFullNameColumn = "";
                        recipientIdColumn = "";
                    }
                    showReportURE = false;
                    showCancel = true;
                    showMapping = true;
                }

                // set report columns
                // set the columns multi lingually setting the first item null
                if (reportColumns == null)
                    reportColumns = new ArrayList();
                // The blank first item lets each column list show "no column". SetReportColumns
                // then appends one item per result set column.
                reportColumns.Clear();
                reportColumns.Add(new SelectItem("", ""));
                SetReportColumns(Request.Params, reportColumns, resultSet);

                // Save into session
                Session["ReportColumns"] = reportColumns;
            }

            else if ("changeColumn".Equals(Request.Params.Get(REFRESH)))
            {
                // A command parameter means an explorer add or remove is in progress, and the
                // column change is not applied.
                if (Request.Params.Get(COMMAND_NAME) == null)
                {
                    OverrideRecipientColumns(Request.Params);

                    // repopulate the content of the recipient info object
                    // Check whether user has entered valid report or not
                    // If report name is invalid then error message
                    //    validReport will contain information about active report or not
                    SetRecipientMappings(null, GetInfoObject(request, GetDeltaStore(request)));

                    selectedRecipients.Clear();
                    excludedRecipients.Clear();
                    duplicateIdList.Clear();

                    String strEntireList = Request.Params.Get(USE_ENTIRE_LIST);
                    // Throws FormatException unless the parameter is "true" or "false"; a missing
                    // parameter throws ArgumentNullException.
                    bool useEntireList = Boolean.Parse(strEntireList);
                    this.useEntireList = useEntireList;
                    showReportURE = false;
                    showMapping = true;
                }
            }

            else if ("changeEntireList".Equals(Request.Params.Get(REFRESH)))
            {
                //flag
                String strEntireList = Request.Params[USE_ENTIRE_LIST];
                bool useEntireList = Boolean.Parse(strEntireList);
                this.useEntireList = useEntireList;
                showMapping = true;
                reportDPName = Request.Params["reportDPName"];
                if (reportDPName == null && Session["reportDPName"] != null)
                    reportDPName = Session["reportDPName"].ToString();
            }

            //redisplay the main page for repository folders report URE
            //used after the cancel button is pressed
            else if ("browse".Equals(Request.Params[REFRESH]))
            {
                showReportURE = true;
                reportId = -1;
                reportName = "";
                reportDPName = "";
                HttpContext.Current.Session.Add(REPORT_NAME, "");
                HttpContext.Current.Session.Add(REPORT_ID, "");
                HttpContext.Current.Session.Add("dpName", "");
            }

            // set the data provider names in the session
            HttpContext.Current.Session.Add("dpNameList", reportDPNames);

            HttpContext.Current.Session.Add("showListBoxDPName", b_showListBoxDPName);
            // Init available URE parameters
            InitChooseReportURE();
            InitAvailableURE();
            InitSelectedExcludedURE();


            // Load treeThreshold
            UserPreferenceData userPref = UserPreference.GetUserPrefParameters(request, ActionHelper.USER_PREF_PARAM);
            // int.Parse throws if the preference is not a whole number.
            treeThreshold = int.Parse(userPref.Max_Page_Objects_Ure_Tree);

            // Only meaningful values go back to the session: reportId when not -1, and names when
            // not null.
            if (reportId != -1)
                Session["reportId"] = reportId;
            if (reportName != null)
                Session["reportName"] = reportName;
            if (reportDPName != null)
                Session["reportDPName"] = reportDPName;
            if (currentReportKind != null && !currentReportKind.Equals(""))
                Session["reportKind"] = currentReportKind;
        }

        /// <summary>
        /// Returns the provider cached in the session under appKind plus "_dataprovider", creating
        /// a REDataProvider instance when there is none. If reading or casting the cached value
        /// throws, a new instance is created and overwrites the entry.
        /// </summary>
        private static IDataProvider GetSharedDataProvider(string appKind, System.Web.SessionState.HttpSessionState session, string dataProvider)
        {
            IDataProvider provider = null;
            try
            {
                provider = (IDataProvider)session[appKind + SESSION_DATAPROVIDER];
                if (provider == null)
                {
                    provider = DataProviderFactory.GetDataProvider("BusinessObjects.AnalyticalReporting.DynamicRecipients.REDataProvider",
                        "BusinessObjects.AnalyticalReporting.DynamicRecipients.REDataProvider.REDataProvider");
                    session[appKind + SESSION_DATAPROVIDER] = provider;
                }
            }
            catch (Exception)
            {
                provider = DataProviderFactory.GetDataProvider("BusinessObjects.AnalyticalReporting.DynamicRecipients.REDataProvider",
                        "BusinessObjects.AnalyticalReporting.DynamicRecipients.REDataProvider.REDataProvider");
                session[appKind + SESSION_DATAPROVIDER] = provider;
            }
            return provider;
        }

        /// <summary>
        /// Queries the report by id. It records its kind, and sets its title as reportName only
        /// when reportId is not -1 and no name is known yet.
        /// </summary>
        private void GetReportInfo(int reportId)
        {
            InfoStore iStore = ClientUtils.GetInfoStore(session);
            String tempTitle = "";

            if (iStore != null)
            {
                InfoObjects infoObjects = iStore.Query("SELECT SI_NAME FROM CI_INFOOBJECTS WHERE SI_ID = " + reportId);
                int resultCount = infoObjects.ResultCount;

                if (resultCount > 0)
                {
                    // Info object collections are indexed from 1, so this is the first result.
                    InfoObject infoObject = infoObjects[1];
                    string reportKind = infoObject.Kind;

                    currentReportKind = reportKind;
                    tempTitle = infoObject.Title;
                }
            }
            if (-1 != reportId && (reportName == null || "".Equals(reportName)))
                reportName = tempTitle;
        }

        /// <summary>
        /// Initialize the choose report URE's parameters
        /// </summary>
        private void InitChooseReportURE()
        {
            IList rootNodes = new ArrayList();

            ColumnInfo nameColumn = new ColumnInfo();
            nameColumn.Header = Bundle.GetString("dataprovider.choosereport.title");
            nameColumn.ShowKindIcon = true;
            nameColumn.DrillDownOnContainerKind = true;
            InstanceNameCustomColumn nameCustomColumn = new InstanceNameCustomColumn(nameColumn, ProductLocale);

            // Favorite folder data source

            RootNode favoriteFolderRootNode = new RootNode(session.UserInfo.GetPersonalObjectId("FavoritesFolder"), "FavoritesFolder", Bundle.GetString("common.folder.favorites"));
            rootNodes.Add(favoriteFolderRootNode);

            SelectReportDataSource favoriteFolderDataSource = new SelectReportDataSource();
            favoriteFolderRootNode.DataSource = favoriteFolderDataSource;
            favoriteFolderRootNode.SelectionController = new LocalSelectionController();
            // Container kinds are the nodes the user can drill into; include kinds are the nodes
            // listed. The favorites root also accepts its own folder kind as a container.
            favoriteFolderRootNode.ClearContainerKinds();
            favoriteFolderRootNode.AddContainerKind("Folder");
            favoriteFolderRootNode.AddContainerKind("FavoritesFolder");
            favoriteFolderRootNode.AddContainerKind("FullClient");
            favoriteFolderRootNode.AddContainerKind("Webi");
            favoriteFolderRootNode.ClearIncludeKinds();
            favoriteFolderRootNode.AddIncludeKind("Folder");
            favoriteFolderRootNode.AddIncludeKind("FullClient");
            favoriteFolderRootNode.AddIncludeKind("Webi");
            favoriteFolderRootNode.ListColumns.Clear();
            favoriteFolderRootNode.ListColumns.Add(nameCustomColumn);

            // Public folder data source
            RootNode folderRootNode = new RootNode(CrystalDecisions.Enterprise.InfoStore.CeSecurityID.Folder.ROOT, "Folder", Bundle.GetString("common.folder.public"));
            rootNodes.Add(folderRootNode);

            SelectReportDataSource folderDataSource = new SelectReportDataSource();
            folderRootNode.DataSource = folderDataSource;
            folderRootNode.SetStartLocation("-2");
            folderRootNode.SelectionController = new LocalSelectionController();
            folderRootNode.ClearContainerKinds();
            folderRootNode.AddContainerKind("Folder");
            folderRootNode.AddContainerKind("FullClient");
            folderRootNode.AddContainerKind("Webi");
            folderRootNode.ClearIncludeKinds();
            folderRootNode.AddIncludeKind("Folder");
            folderRootNode.AddIncludeKind("FullClient");
            folderRootNode.AddIncludeKind("Webi");
            folderRootNode.ListColumns.Clear();
            folderRootNode.ListColumns.Add(nameCustomColumn);

            ColumnList columnList = new ColumnList();
            columnList.Add(nameCustomColumn);

            // Toolbars are passed as a list of toolbar sets, each holding its controls; here one
            // set holds a search control.
            IList tbs = new ArrayList();
            IList toolBarIdList = new ArrayList();
            toolBarIdList.Add(tbs);
            SearchControl searchControl = new SearchControl();
            searchControl.SearchTypes = customSearchTypes;
            tbs.Add(searchControl);

            selectReportUreParameters = new UreParameters(rootNodes, ViewModeEnum.TreeList, toolBarIdList, columnList);
        }

        /// <summary>
        /// Initialize the available principals URE's parameters
        /// </summary>
        private void InitAvailableURE()
        {
            // Set listcolumns
            ColumnList listColumns = new ColumnList();
            customSearchTypes = new ArrayList();

            // One checkbox column, then one column and one search type per result set column. For
            // example, three report columns give four list columns and three search types.
            if (resultSet != null && !useEntireList && !showReportURE)
            {
                listColumns.Add(new CheckboxColumn());

                REResultSetMetaData metadata = ((REResultSet)resultSet).GetMetaData();
                ColumnInfo columnInfo;

                for (int i = 0; i < metadata.GetColumnCount(); i++)
                {
                    // Result set metadata numbers columns from 1, hence i + 1.
                    String name = metadata.GetColumnName(i + 1);
                    columnInfo = new ColumnInfo();

                    columnInfo.Header = name;
                    columnInfo.ShowKindIcon = false;

                    listColumns.Add(new ResultSetCustomColumn(columnInfo, name));
                    customSearchTypes.Add(new CSearchType(name, name, true));
                }
            }

            //do not remove as this is needed in case there is a need to do a search on the URE
            searchListColumns = new ColumnList();
            searchListColumns = listColumns;


            // Set rootNodes
            ArrayList rootNodes = new ArrayList();

            if (resultSet == null || useEntireList || showReportURE)
            {
                RootNode emptyRootNode = new RootNode(CrystalDecisions.Enterprise.InfoStore.CeSecurityID.Folder.ROOT);
                rootNodes.Add(emptyRootNode);
            }
            else
            {
                // The paging result receives the id, full name and email column names, id first,
                // plus ";" as separator. The refresh handlers split selection rows on that same
                // character and take the first field as the id.
                ArrayList columnNames = new ArrayList();

                columnNames.Add(RecipientIdColumn);
                columnNames.Add(RecipientFullNameColumn);
                columnNames.Add(RecipientEmailColumn);

                IPagingResult userResult = new DataBasePagingResult(resultSet, ItemsPerPage, null, null, columnNames, ";");
                BusinessObjects.Explorer.DataBase.DataBaseRootNode userGroupRootNode = new BusinessObjects.Explorer.DataBase.DataBaseRootNode(userResult, CommunicationMode);
                userGroupRootNode.SearchableController = new SearchableController();

                rootNodes.Add(userGroupRootNode);

                // Set table column
                userGroupRootNode.ListColumns.Clear();
                // Each list column is copied onto the root node so the rows show the same columns
                // as the explorer header.
                for (int i = 0; i < listColumns.Size(); i++)
                    userGroupRootNode.ListColumns.Add(listColumns.Get(i));
            }

            // Set toolbars
            IList toolBarIdSets = new ArrayList();
            IList toolBarIdList = new ArrayList();
            toolBarIdSets.Add(toolBarIdList);

            SearchControl searchControl = new SearchControl();
            searchControl.SearchTypes = customSearchTypes;
            toolBarIdList.Add(searchControl);

            // Set URE parameters
            availableUreParameters = new UreParameters(rootNodes, ViewModeEnum.List, toolBarIdSets, listColumns);
        }

        /// <summary>
        /// Initialize the selected principals URE's parameters
        /// </summary>
        private void InitSelectedExcludedURE()
        {
            // Set listcolumns
            ColumnList listColumns = new ColumnList();

            ColumnInfo nameColumnInfo = new ColumnInfo();
            nameColumnInfo.Header = Bundle.GetString("dataprovider.recipient.id");
            nameColumnInfo.ShowKindIcon = false;
            // The column reads the "text" field of each row of the paging result.
            ResultSetCustomColumn nameColumn = new ResultSetCustomColumn(nameColumnInfo, "text");
            listColumns.Add(nameColumn);

            // Set table column
            ArrayList columnNames = new ArrayList();
            columnNames.Add(nameColumn);

            // Set rootnodes
            ArrayList rootNodes = new ArrayList();

            if (resultSet == null || useEntireList || showReportURE)
            {
                RootNode emptyRootNode = new RootNode(CrystalDecisions.Enterprise.InfoStore.CeSecurityID.Folder.ROOT);
                rootNodes.Add(emptyRootNode);
            }
            else
            {
                // Pages directly over the selectedRecipients table, so entries added by
                // URE_Selected_Refresh show up after RefreshNode.
                IPagingResult userResult = new SelectedPagingResult(ItemsPerPage, selectedRecipients, columnNames);
                selectedRootNode = new BusinessObjects.Explorer.DataBase.DataBaseRootNode(userResult, CommunicationMode);

                selectedRootNode.ListColumns.Clear();
                for (int i = 0; i < listColumns.Size(); i++)
                    selectedRootNode.ListColumns.Add(listColumns.Get(i));

                rootNodes.Add(selectedRootNode);
            }

            // Set toolbars
            IList toolBarIdSets = new ArrayList();
            toolBarIdSets.Add(new ArrayList());

            // Set URE parameters
            selectedUreParameters = new UreParameters(rootNodes, ViewModeEnum.List, toolBarIdSets, listColumns);

            // The excluded explorer repeats the same pattern over excludedRecipients, sharing the
            // list columns.
            ArrayList rootNodesexcluded = new ArrayList();

            if (resultSet == null || useEntireList || showReportURE)
            {
                RootNode emptyRootNode = new RootNode(CrystalDecisions.Enterprise.InfoStore.CeSecurityID.Folder.ROOT);
                rootNodesexcluded.Add(emptyRootNode);
            }
            else
            {
                IPagingResult userResult = new SelectedPagingResult(ItemsPerPage, excludedRecipients, columnNames);
                BusinessObjects.Explorer.DataBase.DataBaseRootNode userGroupRootNode = new BusinessObjects.Explorer.DataBase.DataBaseRootNode(userResult, CommunicationMode);

                userGroupRootNode.ListColumns.Clear();
                for (int i = 0; i < listColumns.Size(); i++)
                    userGroupRootNode.ListColumns.Add(listColumns.Get(i));

                rootNodesexcluded.Add(userGroupRootNode);
            }

            // Set toolbars
            IList toolBarIdSetsexcluded = new ArrayList();
            toolBarIdSetsexcluded.Add(new ArrayList());

            // Set URE parameters
            excludedUreParameters = new UreParameters(rootNodesexcluded, ViewModeEnum.List, toolBarIdSetsexcluded, listColumns);
        }

        /// <summary>
        /// Overrides mapping column with query parameters if provided.
        /// </summary>
        /// <param name="Params"></param>
        private void OverrideRecipientColumns(NameValueCollection Params)
        {
            String tmp = Params.Get(RECIPIENT_ID_COLUMN);
            if (tmp != null)
                RecipientIdColumn = tmp;

            tmp = Params.Get(RECIPIENT_FULLNAME_COLUMN);
            if (tmp != null)
                RecipientFullNameColumn = tmp;

            tmp = Params.Get(RECIPIENT_EMAIL_COLUMN);
            if (tmp != null)
                RecipientEmailColumn = tmp;
        }

        /// <summary>
        /// Makes a provider context for the report. It adds a filter only when both column and
        /// keyword are non-empty, and returns null without asking the provider when the context's
        /// document id is -1. Exceptions go to the caller: InitBean turns them into ReportError,
        /// and the custom search turns them into a null result set.
        /// </summary>
        private static IUREDataReader GetRecipientResultSet(string reportDPName, int reportId, IDataProvider iDataProvider, String searchColumn, String searchKeyword, EnterpriseSession session, CultureInfo productLocale)
        {
            try
            {
                //create a filter from the search string
                RecipientFilter where = null;
                if (searchColumn != null && !"".Equals(searchColumn) && searchKeyword != null && !"".Equals(searchKeyword))
                    where = new RecipientFilter(searchColumn, searchKeyword);

                IDataProviderContext dataProviderContext = new DataProviderContext(reportId, session, where, productLocale);

                IUREDataReader resultSet = null;
                if (dataProviderContext.DocumentID != -1)
                {
                    // The source name selects which data provider of the report the rows come
                    // from.
                    dataProviderContext.SourceName = reportDPName;

                    resultSet = iDataProvider.GetRecipients(dataProviderContext);
                }
                return resultSet;
            }
            catch (SDKException exception)
            {
                throw exception;
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Replaces reportDPNames with one DPNameWrapper per source the provider reports. Any
        /// failure sets ReportError and leaves an empty list, so the name list box shows nothing.
        /// </summary>
        private void SetReportDPNames(int reportId, IDataProvider iDataProvider, String searchColumn, String searchKeyword, EnterpriseSession session, String dataProvider, CultureInfo productLocale)
        {
            //create a filter from the search string
            RecipientFilter where = null;
            if (searchColumn != null && !"".Equals(searchColumn) && searchKeyword != null && !"".Equals(searchKeyword))
                where = new RecipientFilter(searchColumn, searchKeyword);

            DataProviderContext dataProviderContext = new DataProviderContext(reportId, session, where, productLocale);

            try
            {
                IList dpnames = iDataProvider.GetSources(dataProviderContext);

                int dpCount = dpnames.Count;
                reportDPNames = new System.Collections.ArrayList(dpCount);

                for (int i = 0; i < dpCount; i++)
                {
                    BusinessObjects.ReportEngine.IDataProvider dp = (BusinessObjects.ReportEngine.IDataProvider)dpnames[i];
                    DPNameWrapper dpn = new DPNameWrapper(dp.Name);
                    reportDPNames.Add(dpn);
                }

            }
            catch (Exception exception)
            {
                ReportError = exception.Message;
                reportDPNames = new System.Collections.ArrayList(0); //empty array list
            }
        }

        /// <summary>
        /// Loads the temp object named by the first comma-separated value of the temp object id
        /// parameter. For example, "57,57" loads 57. With no id, an empty collection is used, so
        /// the method throws InvalidObjectIDException.
        /// </summary>
        private InfoObject GetDeltaStore(HttpRequest request)
        {
            int[] deltaStoreID = null;
            if (request.Params.Get(ActionHelper.TEMPOBJID_PARAM) != null && !"".Equals(request.Params.Get(ActionHelper.TEMPOBJID_PARAM)))
            {
                string index = request.Params.Get(ActionHelper.TEMPOBJID_PARAM);
                string[] indexParam = index.Split(',');
                deltaStoreID = new int[] { Convert.ToInt32(indexParam[0]) };
            }

            InfoStore Istore = ClientUtils.GetInfoStore(session);
            ITraversalLogic traversalLogic = TraversalLogic.GetInstance();
            InfoObjects infoObjects = (deltaStoreID == null) ?
            Istore.NewInfoObjectCollection() :
            traversalLogic.GetInfoObjects(Istore, deltaStoreID, ActionHelper.TEMPOBJ_PROPS);

            //Throw exception if nothing is found
            InfoObject infoObject = null;
            if (infoObjects.Count > 0)
                infoObject = infoObjects[1];
            else
                throw new SDKException.InvalidObjectIDException(request.Params.Get(ActionHelper.TEMPOBJID_PARAM));

            return infoObject;
        }

        /// <summary>
        /// Without an object id, takes the new publication held in the delta store. Otherwise
        /// queries the object by numeric id, rejecting any id that does not parse. The stored delta
        /// for the object's CUID is then applied on top. The client action object also supplies
        /// contextPath and helpURL.
        /// </summary>
        private InfoObject GetInfoObject(HttpRequest request, InfoObject deltaStore)
        {
            ITraversalLogic traversalLogic = TraversalLogic.GetInstance();
            InfoObject infoObject = null;
            InfoObjects infoObjects = null;

            String oId = ActionHelper.GetParameter(request, deltaStore, ActionHelper.OBJID_PARAM);

            if (oId == null || oId.Equals(""))
            {
                String newObjKind = request.Params.Get(ActionHelper.NEWINFOOBJECT_KIND_PARAM);

                newObjKind = CrystalDecisions.Enterprise.InfoStore.CeKind.Publication;

                infoObjects = this.GetNewInfoObjectsFromDelta((DeltaStore)deltaStore, newObjKind);
                infoObject = infoObjects[1];
            }
            else
            {
                String objId = ActionHelper.GetParameter(request, deltaStore, ActionHelper.OBJID_PARAM);
                int numericObjId;
                // Only an id that parses as an integer goes into the query text. For example,
                // "12a" throws before any query is run.
                if (!int.TryParse(objId, out numericObjId))
                    throw new SDKException.InvalidObjectIDException(objId);
                Query query = new Query(PROPERTIES, "CI_APPOBJECTS, CI_SYSTEMOBJECTS, CI_INFOOBJECTS", "SI_ID='" + numericObjId + "'", null);
                infoObjects = traversalLogic.GetInfoObjects(ClientUtils.GetInfoStore(session), query);

                if (infoObjects.Count > 0)
                    infoObject = infoObjects[1];
                else
                    throw new SDKException.InvalidObjectIDException(objId);
            }

            ((DeltaStore)deltaStore).SetupProperties();

            String deltaString = ((DeltaStore)deltaStore).GetStoredDelta(infoObject.CUID);
            if (deltaString != null)
            {
                // Edits kept in the delta store from earlier pages are applied over the stored
                // publication, so the page shows unsaved changes.
                infoObject.ApplyDelta(deltaString);
            }

            // Context path and help URL come from the client action object registered under this
            // name, when it exists.
            InfoObjects activeContextObjects = ClientUtils.GetInfoStore(session).Query("SELECT SI_APPLIED_PROPERTIES FROM CI_APPOBJECTS, CI_SYSTEMOBJECTS, CI_INFOOBJECTS WHERE SI_NAME='Publication_SharedDataProvider'");
            if (activeContextObjects.Count > 0)
            {
                ClientAction clientAction = (ClientAction)activeContextObjects[1];
                contextPath = clientAction.ContextPath;
                helpURL = clientAction.HelpUrl;
            }

            return infoObject;
        }

        /// <summary>
        /// Adds one item per result set column after the blank item. If the mapped id column is not
        /// among them, it defaults to the first column and clears the name and email mappings and
        /// both recipient tables. For example, columns [Id, Name, Mail] with id column "Login" give
        /// "Id".
        /// </summary>
        private void SetReportColumns(NameValueCollection Params, ArrayList reportColumns, IUREDataReader resultSet)
        {
            if (resultSet != null)
            {
                REResultSetMetaData resultMetaData = ((REResultSet)resultSet).GetMetaData();
                bool isFirst = false;
                if (resultMetaData != null)
                {
                    for (int i = 0; i < resultMetaData.GetColumnCount(); i++)
                    {
                        String tmp = resultMetaData.GetColumnName(i + 1);
                        reportColumns.Add(new SelectItem(tmp, tmp));
                        if (RecipientIdColumn != null && !"".Equals(RecipientIdColumn) && RecipientIdColumn.Equals(tmp))
                            isFirst = true;
                    }
                }
                //if not seleected already default the first column to be the one of the ids
                if (!isFirst)
                {
                    RecipientIdColumn = resultMetaData.GetColumnName(1);
                    RecipientFullNameColumn = "";
                    RecipientEmailColumn = "";

                    selectedRecipients.Clear();
                    excludedRecipients.Clear();
                }
            }
        }

        /// <summary>
        /// Writes the three mapped column names into the publication's profile value mappings,
        /// loading them from the publication when none are passed. It also ensures a per-document
        /// mapping exists for ReportId.
        /// </summary>
        private void SetRecipientMappings(PublicationDynaRecipientProfileValueMappings mappings, InfoObject infoObject)
        {
            if (mappings == null)
            {
                Publication publication = (Publication)infoObject;
                mappings = publication.GetDynamicRecipientsProfileValueMappings();
            }

            //Save ID column
            mappings.Name = RecipientIdColumn;

            //Save Full Name column
            mappings.FullName = RecipientFullNameColumn;

            //Save Email column
            mappings.EmailAddress = RecipientEmailColumn;

            //Setup the PerDoc Mappings
            DynamicRecipientPerDocProfileMappings perDocMappings = mappings.getPerDocProfileValueMappings();
            DynamicRecipientPerDocProfileMapping perDocMapping = perDocMappings.Find(ReportId);

            if (perDocMapping == null)
            {
                perDocMapping = perDocMappings.Add();
                perDocMapping.SourceDocumentID = this.ReportId;
            }
        }

        /// <summary>
        /// Reads the read-recipients event handler, creating it and one info entry when missing. If
        /// the stored plugin class differs from the requested one, everything tied to the old
        /// provider is wiped. Otherwise the column mappings and recipient ids are loaded into this
        /// page.
        /// </summary>
        private void LoadObjectProperties(InfoObject infoObject)
        {
            Publication pub = (Publication)infoObject;
            PublicationEventHandlers eventHandlers = pub.PublicationEventHandlers;
            PublicationEventHandler handler = null;
            try
            {
                // Any exception while looking up the handler is treated as no handler, so a new
                // one is added below.
                handler = eventHandlers.GetPublicationEventHandler(Convert.ToInt32(WebutilConstants.SI_ON_READ_RECIPIENTS));
            }
            catch (System.Exception)
            {
                handler = null;
            }
            PublicationEventHandlerInfo handlerInfo = null;
            if (handler == null)
            {
                handler = eventHandlers.AddPublicationEventHandler(Convert.ToInt32(WebutilConstants.SI_ON_READ_RECIPIENTS));
                handlerInfo = handler.Add();
            }
            else if (handler.Count > 0)
                handlerInfo = handler[1];
            else
                handlerInfo = handler.Add();

            int tmp = 0;
            try
            {
                // A stored document id of 0 means none, so the current ReportId stays.
                tmp = handlerInfo.DynamicDataDocumentID;
                if (tmp != 0)
                    this.ReportId = tmp;
            }
            catch (System.Exception)
            {
                tmp = 0;
            }

            string pluginClassName = String.Empty;
            try
            {
                pluginClassName = handlerInfo.PluginClassName;
            }
            catch (System.Exception)
            {
                pluginClassName = "";
            }

            String tmpDPName = "";
            try
            {
                tmpDPName = handlerInfo.SourceName;
            }
            catch
            {
                tmpDPName = "";
            }
            // Only a non-empty stored source name replaces the current data provider name.
            if (tmpDPName != null && tmpDPName != "")
                this.reportDPName = tmpDPName;

            //if different data providre than one currently stored : reset info stored !!
            if (!dataProvider.Equals(pluginClassName))
            {
                handlerInfo.PluginClassName = dataProvider;
                handlerInfo.GenericParamater = null;

                PublicationDynaRecipientProfileValueMappings mappings = pub.GetDynamicRecipientsProfileValueMappings();
                mappings.Name = null;
                mappings.FullName = null;
                mappings.EmailAddress = null;
                DynamicRecipientProviderColumns columns = mappings.getProviderColumns();
                if (columns.Count > 0)
                {
                    // Deletes from Count down to 1, so each index still names an item after
                    // earlier deletions.
                    for (int i = columns.Count; i >= 1; i--)
                        columns.Delete(i);
                }
                PublicationDynamicRecipientsReRun pubDynRecsReRun;
                pubDynRecsReRun = pub.GetExcludedDynamicRecipients();
                if (pubDynRecsReRun.Count > 0)
                {
                    for (int i = pubDynRecsReRun.Count; i >= 1; i--)
                        pubDynRecsReRun.Delete(i);
                }

                pubDynRecsReRun = pub.GetDynamicRecipients();
                if (pubDynRecsReRun.Count > 0)
                {
                    for (int i = pubDynRecsReRun.Count; i >= 1; i--)
                        pubDynRecsReRun.Delete(i);
                }
                pubDynRecsReRun = pub.GetDynamicRecipientsReRun();

                if (pubDynRecsReRun.Count > 0)
                {
                    for (int i = pubDynRecsReRun.Count; i >= 1; i--)
                        pubDynRecsReRun.Delete(i);
                }

                //use entire list by default has to be persisted in the query management !
                UseEntireList = true;

            }
            else
            {
                PublicationDynaRecipientProfileValueMappings mappings = pub.GetDynamicRecipientsProfileValueMappings();

                try
                {
                    RecipientIdColumn = mappings.Name;
                }
                catch (System.Exception)
                {
                    RecipientIdColumn = "";
                }

                try
                {
                    RecipientFullNameColumn = mappings.FullName;
                }
                catch (System.Exception)
                {
                    RecipientFullNameColumn = "";
                }

                try
                {
                    RecipientEmailColumn = mappings.EmailAddress;
                }
                catch (System.Exception)
                {
                    RecipientEmailColumn = "";
                }

                // Outside rerun, the included ids fill selectedRecipients and the excluded ids
                // fill excludedRecipients, skipping duplicates.
                if (IsRerun == false)
                {
                    PublicationDynamicRecipientsReRun pubDynRecs = pub.GetDynamicRecipients();
                    for (int i = 1; i <= pubDynRecs.Count; i++)
                    {
                        PublicationDynamicRecipient recipient = pubDynRecs[i];
                        String recipientKeyId = Convert.ToString(recipient.GetProfileValue(i.ToString()));
                        if (!selectedRecipients.ContainsKey(recipientKeyId))
                            selectedRecipients.Add(recipientKeyId, recipientKeyId);
                    }
                    // The entire list is used only when there are no included and no excluded
                    // recipients. For example, 0 included and 2 excluded gives false.
                    UseEntireList = (pubDynRecs.Count == 0);

                    pubDynRecs = pub.GetExcludedDynamicRecipients();
                    for (int i = 1; i <= pubDynRecs.Count; i++)
                    {
                        PublicationDynamicRecipient recipient = pubDynRecs[i];
                        String recipientKeyId = Convert.ToString(recipient.GetProfileValue(i.ToString()));
                        if (!excludedRecipients.ContainsKey(recipientKeyId))
                            excludedRecipients.Add(recipientKeyId, recipientKeyId);
                    }
                    //we're assuming they want to use entire list when no recipients are selected
                    if (UseEntireList)
                        UseEntireList = (pubDynRecs.Count == 0);
                }
                else
                {
                    // In rerun mode, only the rerun list is loaded into selectedRecipients. The
                    // entire list is used when it is empty.
                    PublicationDynamicRecipientsReRun pubDynRecsReRun = pub.GetDynamicRecipientsReRun();
                    for (int i = 1; i <= pubDynRecsReRun.Count; i++)
                    {
                        PublicationDynamicRecipient recipient = pubDynRecsReRun[i];
                        String recipientKeyId = Convert.ToString(recipient.GetProfileValue(i.ToString()));
                        selectedRecipients.Add(recipientKeyId, recipientKeyId);
                    }
                    UseEntireList = (pubDynRecsReRun.Count == 0);
                }
            }
        }

        /// <summary>
        /// True only when the isFormSubmit parameter equals "true" in any letter case; a missing
        /// parameter gives false.
        /// </summary>
        private bool IsFormSubmit(HttpRequest request)
        {
            if (request[IS_FORM_SUBMIT_STRING] != null)
                return TRUE_STRING.ToLower().Equals(request[IS_FORM_SUBMIT_STRING].ToLower());
            return false;
        }
        
        /// <summary>
        /// Publication changes are saved only when a result set is loaded. A new publication goes
        /// back into the delta store as a new object; an existing one gets an update timestamp and
        /// its delta is stored under its CUID. In every case the report keys and provider are
        /// dropped from the session and the parent is told. Errors become page errors, and the
        /// method always returns an empty string.
        /// </summary>
        public String Update()
        {
            try
            {
                HttpRequest request = Request;

                DeltaStore deltaStore;
                InfoObject infoObject;

                if (resultSet != null)
                {
                    deltaStore = (DeltaStore)GetDeltaStore(request);
                    infoObject = GetInfoObject(request, deltaStore);

                    SetObjectProperties(infoObject);

                    String oId = Request.Params.Get(ActionHelper.OBJID_PARAM);
                    if (oId == null || oId.Equals(""))
                    {
                        this.SetNewInfoObjectsToDelta(infoObject, deltaStore);
                        deltaStore.Save();
                    }
                    else
                    {
                        infoObject.Properties.Add(WebutilConstants.SI_UPDATE_TS, DateTime.Now);
                        string delta = infoObject.Delta;
                        deltaStore.SetDeltaParams(infoObject.CUID, delta);
                        deltaStore.Save();
                    }
                }

                HttpResponse response = Context.Response;

                Session.Remove("reportId");
                Session.Remove("reportName");
                Session.Remove("reportDPName");
                Session.Remove("dp");

                CallParentSubmit(response, Request.Params.Get(ActionHelper.TEMPOBJID_PARAM));
            }
            catch (System.Exception exception)
            {
                if (exception.Message == null)
                    CreateErrorMessage(Bundle.GetString("general.error.update") + exception.ToString());
                else
                    CreateErrorMessage(exception.Message);
            }

            return "";
        }

        /// <summary>
        /// Replaces the provider column list with the result set's columns, in schema order with
        /// zero-based positions. The first field of each schema row is used as the column name.
        /// </summary>
        protected void UpdateColumnMappings(IUREDataReader resultSet, InfoObject infoObject)
        {
            DataTable resultSchema = resultSet.GetSchemaTable();

            Publication pub;
            pub = (Publication)infoObject;

            //populate at the point where the data provider has a chance to set a default list
            PublicationDynaRecipientProfileValueMappings mappings = pub.GetDynamicRecipientsProfileValueMappings();

            DynamicRecipientProviderColumns columns = mappings.getProviderColumns();
            if (columns.Count > 0)
            {
                for (int i = columns.Count; i >= 1; i--)
                    columns.Delete(i);
            }

            for (int i = 0; i <= resultSchema.Rows.Count - 1; i++)
            {
                DataRow row = resultSchema.Rows[i];
                String name = Convert.ToString(row.ItemArray[0]);
                columns.Add(i, name);
            }
        }

        /// <summary>
        /// Null or empty text is ignored. Otherwise the message is added to the request's error
        /// list as an exception.
        /// </summary>
        public void CreateErrorMessage(String text)
        {
            if (text != null && !text.Equals(""))
                Context.AddError(new System.Exception(text));
        }

        /// <summary>
        /// Writes the plugin class, report id and data provider name into the first info entry of
        /// the read-recipients handler. It then rewrites the column list and the recipient lists
        /// for the current mode and stores the mappings. It expects the handler to have at least
        /// one entry.
        /// </summary>
        protected void SetObjectProperties(InfoObject infoObject)
        {
            Publication pub;
            pub = (Publication)infoObject;

            PublicationEventHandlers eventHandlers = pub.PublicationEventHandlers;
            PublicationEventHandler handler = eventHandlers.GetPublicationEventHandler(Convert.ToInt32(WebutilConstants.SI_ON_READ_RECIPIENTS));
            PublicationEventHandlerInfo handlerInfo = handler[1];

            handlerInfo.PluginClassName = dataProvider;

            if (ReportId != -1)
                handlerInfo.DynamicDataDocumentID = ReportId;

            if (Session["reportDPName"] != null)
                reportDPName = Session["reportDPName"].ToString();

            if (reportDPName != null && !reportDPName.Equals(""))
                handlerInfo.SourceName = reportDPName;

            // The columns are read from the result set's schema, so this must run before the
            // result set is closed.
            UpdateColumnMappings(resultSet, infoObject);
            resultSet.Close();

            // The lists for the current mode are emptied first, so the save replaces them instead
            // of adding to them.
            PublicationDynamicRecipientsReRun pubDynRecs = null;
            if (IsRerun == false)
            {
                //delete exlucded
                pubDynRecs = pub.GetExcludedDynamicRecipients();
                if (pubDynRecs.Count > 0)
                {
                    for (int i = pubDynRecs.Count; i >= 1; i--)
                        pubDynRecs.Delete(i);
                }

                //delete inlcuded
                pubDynRecs = pub.GetDynamicRecipients();
                if (pubDynRecs.Count > 0)
                {
                    for (int i = pubDynRecs.Count; i >= 1; i--)
                        pubDynRecs.Delete(i);
                }
            }
            else
            {
                //delete rerun
                pubDynRecs = pub.GetDynamicRecipientsReRun();
                if (pubDynRecs.Count > 0)
                {
                    for (int i = pubDynRecs.Count; i >= 1; i--)
                        pubDynRecs.Delete(i);
                }
            }

            // With the entire list, no ids are written. In rerun mode the rerun-all flag is set
            // instead.
            if (IsRerun == false)
            {
                if (!UseEntireList)
                {
                    PublicationDynamicRecipientsReRun excludedRecipients = pub.GetExcludedDynamicRecipients();
                    IEnumerator e = this.excludedRecipients.Keys.GetEnumerator();
                    while (e.MoveNext())
                        excludedRecipients.Add(e.Current);
                    PublicationDynamicRecipientsReRun includedRecipients = pub.GetDynamicRecipients();
                    e = this.selectedRecipients.Keys.GetEnumerator();
                    while (e.MoveNext())
                        includedRecipients.Add(e.Current);
                }

            }
            else //rerun
            {
                if (!UseEntireList)
                {
                    PublicationDynamicRecipientsReRun rerunRecipients = pub.GetDynamicRecipientsReRun();
                    IEnumerator e = this.selectedRecipients.Keys.GetEnumerator();
                    while (e.MoveNext())
                        rerunRecipients.Add(e.Current);
                }
                else
                    pub.setDynamicRecipientsReRunAll(true);
            }

            SetRecipientMappings(null, infoObject);

            // Nulling the session tables makes the next InitBean start with empty tables.
            this.Session["selectedRecipients"] = null;
            this.Session["excludedRecipients"] = null;
        }

        /// <summary>
        /// Settable so callers can swap the result set the available explorer and
        /// SetObjectProperties use.
        /// </summary>
        public IUREDataReader ResultSet { get { return resultSet; } set { resultSet = value; } }
        public ColumnList SearchListColumn { get { return searchListColumns; } }
        public UreParameters AvailablePrincipalsUreParameters { get { return availableUreParameters; } }
        public UreParameters SelectedPrincipalsUreParameters { get { return selectedUreParameters; } }
        public UreParameters ExcludedPrincipalsUreParameters { get { return excludedUreParameters; } }
        public UreParameters SelectReportUreParameters { get { return selectReportUreParameters; } }

        // Returns the command name parameter.
        public String CommandName
        {
            get { return COMMAND_NAME; }
        }

        // Returns the command selected add parameter.
        public String CommandSelectedAdd
        {
            get { return COMMAND_SELECTED_ADD; }
        }

        // Returns the command selected remove parameter.
        public String CommandSelectedRemove
        {
            get { return COMMAND_SELECTED_REMOVE; }
        }

        // Returns the command excluded add parameter.
        public String CommandExcludedAdd
        {
            get { return COMMAND_EXCLUDED_ADD; }
        }

        // Returns the command excluded remove parameter.
        public String CommandExcludedRemove
        {
            get { return COMMAND_EXCLUDED_REMOVE; }
        }

        // Returns the available group and user grid's selected value parameter.
        public String UreSelectionListAvailable
        {
            get { return URE_SELECTION_AVAILABLE; }
        }

        // Returns the selected group and user grid's selected value parameter.
        public String UreSelectionListSelected
        {
            get { return URE_SELECTION_SELECTED; }
        }

        // Returns the excluded group and user grid's selected value parameter.
        public String UreSelectionListExcluded
        {
            get { return URE_SELECTION_EXCLUDED; }
        }

        /// <summary>
        /// Sets the locale and resource sets before InitBean, which needs Bundle. It then builds
        /// URLs and script messages, renders the hidden parameters, and only after InitBean has
        /// settled the state configures the explorers and column lists.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            EnterpriseSession enterpriseSession = ActionHelper.GetEnterpriseSession(Request);
            this.locale = ActionHelper.GetLocale(Request, enterpriseSession);
            resourceSet = Utility.GetResourceSet(locale);

            Bundle = Utility.GetResourceSet(locale);
            this.InitBean(Request);

            Response.AddHeader("Expires", "0");

            //url for retrieving icons, this requires use of a separate aspx
            iconURL = ActionHelper.CreateActionUrl(Request, "../../../AnalyticalReporting/PlatformActions/Shared_DataProvider/GetIcon.aspx", null, null);
            //add registry path param for desktop intelligence
            deskiIconURL = iconURL + "&progID=" + CeProgID.FullClient;
            //add register path param for web intelligence
            webiIconURL = iconURL + "&progID=" + CeProgID.WEBI;

            reloadURL = ActionHelper.CreateActionUrl(Request, "../../../AnalyticalReporting/PlatformActions/Shared_DataProvider/SharedDataProvider.aspx", null, null) +
                        "&" + ActionHelper.ACTION_ID_PARAM + "=" + Request.Params.Get(ActionHelper.ACTION_ID_PARAM) +
                        "&class=" + DataProvider +
                        "&documentEnabled=" + DocumentEnabled.ToString() +
                        "&rerun=" + IsRerun.ToString();

            rpContextPath = ActionHelper.GetContextPath(Request, contextPath);
            // Points at the skinning stylesheet of the application service named in the request.
            strApplicationURL = rpContextPath + "/.." + Request[ActionHelper.APP_SERVICE_URL_PARAM] + "?service=skinning&resource=stylesheet";

            columnNotSelected = Encoder.EncodeJS(resourceSet.GetString("dataprovider.error.columnnotselected"));
            idColumnChange = Encoder.EncodeJS(resourceSet.GetString("dataprovider.confirm.idcolumnchange"));
            fullNameColumnChange = Encoder.EncodeJS(resourceSet.GetString("dataprovider.confirm.fullnamecolumnchange"));
            emailColumnChange = Encoder.EncodeJS(resourceSet.GetString("dataprovider.confirm.emailcolumnchange"));
            invalidEmail = Encoder.EncodeJS(resourceSet.GetString("dataprovider.error.invalidEmail"));

            //this is need to dispose of the email columns
            //why a list? The resultSet currently does not give the operations...
            Session["emptyList"] = new ArrayList();
            // The page stores its enterprise session in the session under this key.
            Session["EnterpriseSession"] = EnterpriseSession;

            // Render Parameters
            hiddenInputToRender.Add(ActionHelper.CMD_PARAM, "");
            renderedString = ActionHelper.RenderParameters(Request, hiddenInputToRender);

            LoadURE();
            CreateSelectControls();
        }

        public CommunicationModeEnum CommunicationMode
        {
            get
            {
                // Every explorer on the page uses the CAF communication mode, and the paging
                // results are built with it.
                return CommunicationModeEnum.CAF;
            }
        }

        public ViewModeEnum ViewMode
        {
            get
            {
                return ViewModeEnum.TreeList;
            }
        }
        public int ItemsPerPage
        {
            get
            {
                // Convert.ToInt32 throws when the preference is not a whole number. Every explorer
                // and paging result uses this page size.
                return Convert.ToInt32(userPrefs.Max_Page_Objects_Ure);
            }
        }
        public int TreeChildrenThreshold
        {
            get { return treeThreshold; }
        }
        public string AppKind
        {
            get { return appKind; }
        }
        public IList CustomSearchTypes
        {
            get { return customSearchTypes; }
        }

        /// <summary>
        /// SelectedExcludedError
        /// </summary>
        public String SelectedExcludedError
        {
            // Empty when no duplicate ids were met during the last add. Otherwise the resource
            // message is followed by the listed ids.
            get
            {
                string strIdList = duplicateIdList.ToString();
                if (!"".Equals(strIdList))
                    return Bundle.GetString("dataprovider.error.duplicateUsers") + " " + strIdList;
                return "";
            }
        }

        // Flag use to show the cancel button
        public bool ShowCancel
        {
            get { return this.showCancel; }
            set { this.showCancel = value; }
        }
        public bool DocumentEnabled
        {
            get { return this.documentEnabled; }
        }

        public int ReportId
        {
            get { return this.reportId; }
            set { this.reportId = value; }
        }

        public String ReportName
        {
            get { return this.reportName; }
            set { this.reportName = value; }
        }

        public String RecipientEmailColumn
        {
            get { return this.recipientEmailColumn; }
            set { this.recipientEmailColumn = value; }
        }

        public String RecipientFullNameColumn
        {
            get { return this.recipientFullNameColumn; }
            set { this.recipientFullNameColumn = value; }
        }

        public String RecipientIdColumn
        {
            get { return this.recipientIdColumn; }
            set { this.recipientIdColumn = value; }
        }

        public String ReportDPName
        {
            get { return reportDPName; }
            set { this.reportDPName = value; }
        }
        public IList ReportColumns { get { return reportColumns; } }
        public IList ReportDPNames { get { return reportDPNames; } }

        public bool IsDeski
        {
            get
            {
                // True when the chosen report's kind equals the FullClient kind.
                return CrystalDecisions.Enterprise.InfoStore.CeKind.FullClient.Equals(currentReportKind);
            }
        }

        public bool UseEntireList
        {
            get { return useEntireList; }
            set { useEntireList = value; }
        }

        public void SetShowReportURE(bool show)
        {
            showReportURE = show;
        }

        public bool IsShowlistDPName
        {
            get { return b_showListBoxDPName; }
        }
        public bool IsShowReportURE
        {
            get { return showReportURE; }
        }

        public bool IsShowMapping
        {
            get { return this.showMapping; }
        }

        public bool IsRerun
        {
            get { return this.rerun; }
        }

        public bool Rerun
        {
            set { this.rerun = value; }
        }

        public string DataProvider
        {
            get { return dataProvider; }
            set { dataProvider = value; }
        }

        public string ReportError
        {
            get { return reportError; }
            set { reportError = value; }
        }
        public String ApplicationService
        {
            get { return appServiceURL; }
        }

        public EnterpriseSession EnterpriseSession
        {
            get
            {
                return session;
            }
        }
        public CultureInfo ProductLocale
        {
            get
            {
                return loc;
            }
        }
        public CultureInfo PreferredViewingLocale
        {
            get
            {
                return pvl;
            }
        }
        public string HelpURL
        {
            get
            {
                return helpURL;
            }
        }
        public string ContextPath
        {
            get
            {
                return contextPath;
            }
        }

        /// <summary>
        /// Writes a minimal page whose script calls the parent's dataProviderSubmit with the
        /// script-encoded temp object id, and only when the parent defines that function.
        /// </summary>
        private static void CallParentSubmit(HttpResponse response, String tempDeltaId)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<html><head>");
            sb.Append("<script type='text/javascript'>");
            sb.Append("if (parent.dataProviderSubmit) { " +
                " parent.dataProviderSubmit('" + Encoder.EncodeJS(tempDeltaId) + "'); }");
            sb.Append("</script></head>");
            sb.Append("<body></body>");
            sb.Append("</html>");
            response.Write(sb.ToString());
        }
        ///  
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor. 
        /// 

        #region Web Form Designer generated code

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs first, so the Load handler and control events are attached
            // before the base raises them.
            base.OnInit(e);
        }

        /// 
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// 

        private void InitializeComponent()
        {
            this.UREPubSource.Error += new ErrorEventHandler(this.UREPubSource_Error);
            this.URE_Available.Error += new ErrorEventHandler(this.URE_Available_Error);
            this.URE_Excluded.Error += new ErrorEventHandler(this.URE_Excluded_Error);
            this.URE_Selected.Error += new ErrorEventHandler(this.URE_Selected_Error);
            this.URE_Available.CustomSearch += new CustomSearchEventHandler(this.URE_Available_CustomSearch);
            this.URE_Available.Refresh += new BasicRepositoryExplorerHandler(this.URE_Available_Refresh);
            this.URE_Available.AsyncRefresh += new ActionEventHandler(this.URE_Available_AsyncRefresh);
            this.URE_Selected.Refresh += new BasicRepositoryExplorerHandler(this.URE_Selected_Refresh);
            this.URE_Excluded.Refresh += new BasicRepositoryExplorerHandler(this.URE_Excluded_Refresh);
            this.hiddenSubmit.ServerClick += new EventHandler(this.HiddenSubmit_ServerClick);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        /**
         * Create controls to be sent back to client side
         */
        private void CreateSelectControls()
        {
            // Builds the three column select boxes from the same ReportColumns list, each marking
            // its own mapped column as selected. Their client onchange handlers ask to confirm
            // column changes.
            StringBuilder strBuf = new StringBuilder();
            strBuf.Append("<select id=\"recipientsForm:recipientIdColumn\" name=\"recipientsForm:recipientIdColumn\"")
                .Append("class=\"selectListBox\" size=\"1\" onchange=\"onRecipientIdColumnChange(this)\">");
            strBuf.Append(CreateSelectControl(ReportColumns, RecipientIdColumn));
            strBuf.Append("</select>");
            strSelectRecipientIdColumn = strBuf.ToString();

            strBuf = new StringBuilder();
            strBuf.Append("<select id=\"recipientsForm:recipientFullNameColumn\" name=\"recipientsForm:recipientFullNameColumn\"")
                .Append("class=\"selectListBox\" size=\"1\" onchange=\"onRecipientFullNameColumnChange(this)\">");
            strBuf.Append(CreateSelectControl(ReportColumns, RecipientFullNameColumn));
            strBuf.Append("</select>");
            strSelectRecipientFullNameColumn = strBuf.ToString();

            strBuf = new StringBuilder();
            strBuf.Append("<select id=\"recipientsForm:recipientEmailColumn\" name=\"recipientsForm:recipientEmailColumn\"")
                .Append("class=\"selectListBox\" size=\"1\" onchange=\"onRecipientEmailColumnChange(this)\">");
            strBuf.Append(CreateSelectControl(ReportColumns, RecipientEmailColumn));
            strBuf.Append("</select>");
            strSelectRecipientEmailColumn = strBuf.ToString();
        }

        /// <summary>
        /// When the click event is invoked on the hidden submit button
        /// the Update method should be invoked, which would save the selected
        /// column mappings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HiddenSubmit_ServerClick(object sender, System.EventArgs e)
        {
            // Update reports its own errors through CreateErrorMessage, so this catch sees only
            // what escapes it.
            try
            {
                Update();
            }
            catch (Exception)
            {
            }

        }

        
        /// <summary>
        /// For items without a description, shows the name and selects by value; otherwise shows
        /// the description and selects by name. For example, the blank first item is selected when
        /// the mapped column is "", but not when it is null.
        /// </summary>
        public string CreateSelectControl(IList list, string strValue)
        {
            StringBuilder strBuf = new StringBuilder();

            for (int i = 0; i < list.Count; i++)
            {
                SelectItem item = (SelectItem)list[i];
                if (item.Description == String.Empty)
                {
                    strBuf.Append(CreateSelectControl(item.Value, item.Name, item.Value == strValue));
                }
                else
                {
                    strBuf.Append(CreateSelectControl(item.Value, item.Description, item.Name == strValue));
                }
            }
            return strBuf.ToString();
        }

        
        /// <summary>
        /// Encodes the value for an attribute and the display text for element content, so column
        /// names with quotes or angle brackets stay inert.
        /// </summary>
        public string CreateSelectControl(string strValue, string strDisplay, bool blnSelected)
        {
            StringBuilder strBuf = new StringBuilder();

            strBuf.Append("<option value=\"" + HttpUtility.HtmlAttributeEncode(strValue) + "\"");
            if (blnSelected)
                strBuf.Append(" selected = \"selected\"");
            strBuf.Append(">" + HttpUtility.HtmlEncode(strDisplay) + "</option>");

            return strBuf.ToString();
        }

        #region load URE
        //Based on Light Register Dialog
        private void LoadURE()
        {
            // Copies the prepared parameters into the four explorers. Only the report chooser is
            // single-selection, and only the chooser and the available list show search. Any
            // exception stops configuration at that point and is ignored, so controls after it
            // keep their defaults.
            try
            {
                this.UREPubSource.CommunicationMode = CommunicationMode;
                this.UREPubSource.EnterpriseSession = EnterpriseSession;
                this.UREPubSource.ShowSearch = true;    //Only the Available User URE supports search
                this.UREPubSource.CacheQueryResults = true;
                this.UREPubSource.ShowSuperRootNode = false;

                this.UREPubSource.ViewMode = selectReportUreParameters.ViewMode;
                this.UREPubSource.RootNodes = selectReportUreParameters.RootNodes;
                this.UREPubSource.ItemsPerPage = ItemsPerPage;
                this.UREPubSource.TreeChildrenThreshold = TreeChildrenThreshold;
                this.UREPubSource.AllowMultipleSelection = false;
                this.UREPubSource.OnSelect = "onChooseReportSelect";
                this.UREPubSource.RowSelectedUnfocusedStyleClass = "selectedUnfocusedRow";
                this.UREPubSource.RowSelectedFocusedStyleClass = "selectedFocusedRow";
                this.UREPubSource.CafApplicationKind = AppKind;
                this.UREPubSource.Toolbars = selectReportUreParameters.Toolbar;
                this.UREPubSource.PreferredViewingLocale = PreferredViewingLocale;
                this.UREPubSource.ProductLocale = ProductLocale;
                this.UREPubSource.ListColumns = selectReportUreParameters.ListColumns;
                this.UREPubSource.ShowScrollBars = true;
                this.UREPubSource.AjaxMode = BusinessObjects.Ajax.Util.AjaxMode.NavigationOnly;
                this.UREPubSource.CachingMode = BusinessObjects.Components.Explorer.UI.CachingMode.AllExceptCurrent;

                this.URE_Available.CommunicationMode = CommunicationMode;
                this.URE_Available.EnterpriseSession = EnterpriseSession;
                this.URE_Available.ShowSearch = true;    //Only the Available User URE supports search
                this.URE_Available.CacheQueryResults = true;
                this.URE_Available.ShowSuperRootNode = false;

                this.URE_Available.ViewMode = AvailablePrincipalsUreParameters.ViewMode;
                this.URE_Available.RootNodes = AvailablePrincipalsUreParameters.RootNodes;
                this.URE_Available.ItemsPerPage = ItemsPerPage;
                this.URE_Available.TreeChildrenThreshold = TreeChildrenThreshold;
                this.URE_Available.AllowMultipleSelection = true;
                this.URE_Available.OnSelect = "onAvailableSelect";
                this.URE_Available.CafApplicationKind = AppKind;
                this.URE_Available.Toolbars = AvailablePrincipalsUreParameters.Toolbar;
                this.URE_Available.PreferredViewingLocale = PreferredViewingLocale;
                this.URE_Available.ProductLocale = ProductLocale;
                this.URE_Available.ListColumns = AvailablePrincipalsUreParameters.ListColumns;
                this.URE_Available.ShowScrollBars = true;
                this.URE_Available.AjaxMode = BusinessObjects.Ajax.Util.AjaxMode.NavigationOnly;
                this.URE_Available.CachingMode = BusinessObjects.Components.Explorer.UI.CachingMode.AllExceptCurrent;

                this.URE_Selected.CommunicationMode = CommunicationMode;
                this.URE_Selected.EnterpriseSession = EnterpriseSession;
                this.URE_Selected.ShowSearch = false;    //Only the Available User URE supports search
                this.URE_Selected.ShowSuperRootNode = false;

                this.URE_Selected.ViewMode = SelectedPrincipalsUreParameters.ViewMode;
                this.URE_Selected.RootNodes = SelectedPrincipalsUreParameters.RootNodes;
                this.URE_Selected.ItemsPerPage = ItemsPerPage;
                this.URE_Selected.TreeChildrenThreshold = TreeChildrenThreshold;
                this.URE_Selected.AllowMultipleSelection = true;
                this.URE_Selected.OnSelect = "onSelectedSelect";
                this.URE_Selected.CafApplicationKind = AppKind;
                this.URE_Selected.Toolbars = SelectedPrincipalsUreParameters.Toolbar;
                this.URE_Selected.PreferredViewingLocale = PreferredViewingLocale;
                this.URE_Selected.ProductLocale = ProductLocale;
                this.URE_Selected.ListColumns = SelectedPrincipalsUreParameters.ListColumns;
                this.URE_Selected.Width = "100%";
                this.URE_Selected.ShowScrollBars = true;
                this.URE_Selected.AjaxMode = BusinessObjects.Ajax.Util.AjaxMode.NavigationOnly;
                this.URE_Selected.CachingMode = BusinessObjects.Components.Explorer.UI.CachingMode.AllExceptCurrent;

                this.URE_Excluded.CommunicationMode = CommunicationMode;
                this.URE_Excluded.EnterpriseSession = EnterpriseSession;
                this.URE_Excluded.ShowSearch = false;    //Only the Available User URE supports search
                this.URE_Excluded.ShowSuperRootNode = false;

                this.URE_Excluded.ViewMode = ExcludedPrincipalsUreParameters.ViewMode;
                this.URE_Excluded.RootNodes = ExcludedPrincipalsUreParameters.RootNodes;
                this.URE_Excluded.ItemsPerPage = ItemsPerPage;
                this.URE_Excluded.TreeChildrenThreshold = TreeChildrenThreshold;
                this.URE_Excluded.AllowMultipleSelection = true;
                this.URE_Excluded.OnSelect = "onExcludedSelect";
                this.URE_Excluded.CafApplicationKind = AppKind;
                this.URE_Excluded.Toolbars = ExcludedPrincipalsUreParameters.Toolbar;
                this.URE_Excluded.PreferredViewingLocale = PreferredViewingLocale;
                this.URE_Excluded.ProductLocale = ProductLocale;
                this.URE_Excluded.ListColumns = ExcludedPrincipalsUreParameters.ListColumns;
                this.URE_Excluded.Width = "100%";
                this.URE_Excluded.ShowScrollBars = true;
                this.URE_Excluded.AjaxMode = BusinessObjects.Ajax.Util.AjaxMode.NavigationOnly;
                this.URE_Excluded.CachingMode = BusinessObjects.Components.Explorer.UI.CachingMode.AllExceptCurrent;
            }
            catch (Exception)
            {
            }
        }

        public void RefershListener()
        {
        }

        /// <summary>
        /// Drops cached pages when the explorer caches results, then rebuilds the node's children
        /// from the current page of its paging result.
        /// </summary>
        private void RefreshNode(UniversalRepositoryExplorer explorer, UINode currentNode, bool treeNode)
        {
            // Clear cache
            if (explorer.CacheQueryResults)
            {
                currentNode.CachedPageNumber = -1;
                currentNode.CachedPagedChildren.Clear();
            }

            IPagingResult pagingResult = currentNode.PagingResult;
            IList members = pagingResult.CurrentPage;
            currentNode.PagingResult = pagingResult;
            currentNode.ClearChildren();
            IEnumerator it = members.GetEnumerator();
            while (it.MoveNext())
            {
                BusinessObjects.Components.Explorer.Model.Impl.DataNode child =
                    (BusinessObjects.Components.Explorer.Model.Impl.DataNode)it.Current;
                currentNode.AddChild(new UINode(currentNode, child, null, null,
                    currentNode.Columns, new ArrayList(), null,
                    null, currentNode.NodeFactory));
            }
        }

        /// <summary>
        /// The search variant copies the paging result of the search node's base node and gives it
        /// the new result set, so the base node keeps its own paging state.
        /// </summary>
        private void RefreshNode(UniversalRepositoryExplorer explorer, UINode currentNode, bool treeNode, IUREDataReader resultSet)
        {
            // Clear cache
            if (explorer.CacheQueryResults)
            {
                currentNode.CachedPageNumber = -1;
                currentNode.CachedPagedChildren.Clear();
            }

            UINode baseNode = ((SearchUINode)currentNode).BaseNode;
            DataBasePagingResult pagingResult = new DataBasePagingResult((DataBasePagingResult)baseNode.PagingResult);

            //some search other than a blank string were not working so need
            //this to reset the result set to the next result set before getting page
            pagingResult.SetResultSet(resultSet);

            IList members = pagingResult.CurrentPage;
            currentNode.PagingResult = pagingResult;
            currentNode.ClearChildren();
            IEnumerator it = members.GetEnumerator();
            while (it.MoveNext())
            {
                BusinessObjects.Components.Explorer.Model.Impl.DataNode child =
                    (BusinessObjects.Components.Explorer.Model.Impl.DataNode)it.Current;
                currentNode.AddChild(new UINode(currentNode, child, null, null,
                    currentNode.Columns, new ArrayList(), null,
                    null, currentNode.NodeFactory));
            }
        }
        private void UREPubSource_Error(object source, BusinessObjects.WebControls.Explorer.Events.ErrorEventArgs e)
        {
        }

        // get the new recipients based on the search when the user does a custom search
        private void URE_Available_CustomSearch(object sender, CustomSearchEvent args)
        {

            // The search type id is a result set column name, set by InitAvailableURE, so the
            // keyword filters that column.
            String searchType = args.SearchTypeId;
            String searchStr = args.SearchText;

            try
            {
                resultSet = GetRecipientResultSet(ReportDPName, ReportId, dp, searchType, searchStr, EnterpriseSession, ProductLocale);
            }
            catch
            {
                // A failed search leaves a null result set, which the refresh uses; any exception
                // from that refresh is also ignored.
                resultSet = null;
            }

            UniversalRepositoryExplorer explorer = (UniversalRepositoryExplorer)sender;
            UINode currentNode = explorer.GetListContent().CurrentNode;

            try
            {
                RefreshNode(explorer, currentNode, false, resultSet);
            }
            catch (Exception)
            {
            }

        }

        private void ParseRequestParams()
        {
        }

        /// <summary>
        /// Invoked when user select action is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void URE_Selected_Refresh(object sender, BasicRepositoryExplorerEventArgs args)
        {
            // rowText is the paging result's own id-to-display table. It is updated together with
            // selectedRecipients so that the refreshed page shows the change and duplicates can be
            // detected.
            UniversalRepositoryExplorer explorer = (UniversalRepositoryExplorer)sender;
            UINode currentNode = explorer.GetListContent().CurrentNode;

            IPagingResult pagingResult = currentNode.PagingResult;

            Hashtable rowText = ((SelectedPagingResult)pagingResult).rowText;

            duplicateIdList.Clear();

            bool isAddToSelected = false;

            //figure out what is the row action
            if (COMMAND_SELECTED_ADD.Equals(Request.Params[COMMAND_NAME]))
                isAddToSelected = true;
            else if (COMMAND_SELECTED_REMOVE.Equals(Request.Params[COMMAND_NAME]))
                isAddToSelected = false;
            else
                return; //invalid command

            // Adds read the rows checked in the available list; removals read the rows checked in
            // the selected list.
            String idList = Request.Params[isAddToSelected ? URE_SELECTION_AVAILABLE : URE_SELECTION_SELECTED];
            if (idList == null)
                return; //nothing to do

            // Rows are tab-separated with semicolon-separated fields. For example, "42;Ann\t43;Bo"
            // gives keys 42 and 43 with values "42 - Ann" and "43 - Bo". Rows with an empty id are
            // skipped.
            foreach (String rowListText in idList.Split('\t'))
            {
                String[] columns = rowListText.Split(';');
                if (!"".Equals(columns[0]))
                    if (isAddToSelected)
                    {
                        StringBuilder dataRow = new StringBuilder();
                        dataRow.Append(columns[0]); //first column is the id

                        //add second column associated to the id
                        if (columns.Length > 1)
                        {
                            dataRow.Append(" - ");
                            dataRow.Append(columns[1]);
                        }
                        // An id already listed is not added again and is reported through
                        // SelectedExcludedError.
                        if (rowText.ContainsKey(columns[0]))
                        {
                            duplicateIdList.Append(columns[0]);
                        }
                        else
                        {
                            rowText.Add(columns[0], dataRow.ToString());
                            selectedRecipients[columns[0]] = dataRow.ToString();
                        }
                    }
                    else
                    {
                        rowText.Remove(columns[0]);
                        selectedRecipients.Remove(columns[0]);
                    }
            }

            this.Session["selectedRecipients"] = selectedRecipients;

            try
            {
                RefreshNode(explorer, currentNode, false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Invoked when user select action is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void URE_Excluded_Refresh(object sender, BasicRepositoryExplorerEventArgs args)
        {
            // Works like the selected handler but on excludedRecipients. Additions also come from
            // the available list's selection.
            UniversalRepositoryExplorer explorer = (UniversalRepositoryExplorer)sender;
            UINode currentNode = explorer.GetListContent().CurrentNode;

            IPagingResult pagingResult = currentNode.PagingResult;

            Hashtable rowText = ((SelectedPagingResult)pagingResult).rowText;

            duplicateIdList.Clear();

            bool isAddToSelected = false;

            //figure out what is the row action
            if (COMMAND_EXCLUDED_ADD.Equals(Request.Params[COMMAND_NAME]))
                isAddToSelected = true;
            else if (COMMAND_EXCLUDED_REMOVE.Equals(Request.Params[COMMAND_NAME]))
                isAddToSelected = false;
            else
                return; //invalid command

            // Adds read the rows checked in the available list; removals read the rows checked in
            // the excluded list.
            String idList = Request.Params[isAddToSelected ? URE_SELECTION_AVAILABLE : URE_SELECTION_EXCLUDED];
            if (idList == null)
                return; //nothing to do

            foreach (String rowListText in idList.Split('\t'))
            {
                String[] columns = rowListText.Split(';');
                if (!"".Equals(columns[0]))
                    if (isAddToSelected)
                    {
                        StringBuilder dataRow = new StringBuilder();
                        dataRow.Append(columns[0]); //first column is the id

                        //add second column associated to the id
                        if (columns.Length > 1)
                        {
                            dataRow.Append(" - ");
                            dataRow.Append(columns[1]);
                        }
                        // An id already in the excluded table is reported as a duplicate and not
                        // added again.
                        if (rowText.ContainsKey(columns[0]))
                        {
                            duplicateIdList.Append(columns[0]);
                        }
                        else
                        {
                            rowText.Add(columns[0], dataRow.ToString());
                            excludedRecipients[columns[0]] = dataRow.ToString();
                        }
                    }
                    else
                    {
                        rowText.Remove(columns[0]);
                        excludedRecipients.Remove(columns[0]);
                    }
            }

            // The table is stored again after the edits so the session holds the updated state.
            this.Session["excludedRecipients"] = excludedRecipients;

            try
            {
                RefreshNode(explorer, currentNode, false);
            }
            catch (Exception)
            {
            }
        }

        // Events
        private void URE_Available_Error(object source, BusinessObjects.WebControls.Explorer.Events.ErrorEventArgs e)
        {
        }

        // Call back for refresh.
        private void URE_Available_Refresh(object sender, BasicRepositoryExplorerEventArgs args)
        {
        }

        // Event Callback of the refresh event.
        private void URE_Available_AsyncRefresh(object sender, ActionEventArgs args)
        {
        }

        // Events
        private void URE_Excluded_Error(object source, BusinessObjects.WebControls.Explorer.Events.ErrorEventArgs e)
        {
        }
        private void URE_Selected_Error(object source, BusinessObjects.WebControls.Explorer.Events.ErrorEventArgs e)
        {
        }

        /// <summary>
        /// Builds reportDPNames from a list of data provider items of the Desktop type, keeping
        /// only their names and replacing any earlier list.
        /// </summary>
        private void SetReportDPNames(System.Collections.IList dpnames)
        {
            reportDPNames = new System.Collections.ArrayList();

            System.Collections.IEnumerator e = dpnames.GetEnumerator();
            while (e.MoveNext())
            {
                BusinessObjects.Enterprise.Desktop.DataProvider dp = (BusinessObjects.Enterprise.Desktop.DataProvider)e.Current;
                DPNameWrapper dpn = new DPNameWrapper(dp.Name);
                reportDPNames.Add(dpn);
            }
        }
        #endregion
    }
}
