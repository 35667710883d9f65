/*
 * Sets up the instance-history explorer page for one repository object and turns the user's filter
 * commands into settings on its data source. On the first request, before any form is submitted,
 * InitBean builds the page. It creates one root node backed by a HistoryBranchDataSource, then the
 * list columns, then the toolbar buttons and menus. What it adds depends on the supportLocReports
 * and appKind request parameters. The explorer control reads this setup back through the accessor
 * properties. On later requests processAction reads the command request parameter and changes the
 * owner, time or status filter on the data source of the node being shown, and that data source
 * turns the filters into query conditions.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Collections;
using System.Text;
using System.Web;
using CrystalDecisions.Enterprise;
using BusinessObjects.Components.Explorer.Model;
using BusinessObjects.Components.Explorer.Model.Actions;
using BusinessObjects.WebControls.Explorer.UI;
using BusinessObjects.WebControls.Explorer.UI.Toolbar;
using BusinessObjects.Components.Explorer.UI.ToolBar;
using BusinessObjects.WebControls.Explorer.Events;
using BusinessObjects.WebControls.Explorer.Components;
using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.UI;
using BusinessObjects.Components.Explorer.UI.Impl;
using BusinessObjects.Enterprise.WebUtil.components.model;
using BusinessObjects.Enterprise.WebUtil.components.clientaction;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.AnalyticalReporting.Shared;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_History
{   
    /// <summary>
    /// Builds and exposes the history page setup and handles the filter commands posted back from
    /// that page.
    /// </summary>
    [Serializable()]
    public class HistoryBean : ClientActionPage
    {
        /// <summary>
        /// Set from the request in InitBean before any column is created, because it decides
        /// whether the language column is added.
        /// </summary>
        private bool supportLocReports = false;
        /// <summary>
        /// Only stored and returned through RenderTimeFilter; nothing in this class reads it to
        /// choose what to do.
        /// </summary>
        protected bool renderTimeFilter = false;
        /// <summary>
        /// Holds the last start bound parsed from a time filter command; until then it is the
        /// construction time.
        /// </summary>
        private DateTime startDate = DateTime.Now;
        /// <summary>
        /// Holds the last end bound parsed from a time filter command; until then it is the
        /// construction time.
        /// </summary>
        private DateTime endDate = DateTime.Now;
        /// <summary>
        /// Never assigned, so it keeps default(DateTime). Passing it as both bounds clears the time
        /// filter, because HistoryBranchDataSource skips the time condition when either bound
        /// equals the default.
        /// </summary>
        private DateTime dummyDate;
        
        /// <summary> command name </summary>
        public const String COMMAND_NAME = "command";
        /// <summary> filter history object owner command </summary> 
        public const String COMMAND_FILTER_OWNER = "filterByOwner";
        /// <summary> filter history object owner command </summary> 
        public const String COMMAND_FILTER_OWNER_OFF = "filterByOwnerOff";
        /// <summary> filter history object by modification time command </summary> 
        public const String COMMAND_FILTER_TIME = "filterByTime";
        /// <summary> filter history object by modification time command </summary> 
        public const String COMMAND_FILTER_TIME_OFF = "filterByTimeOff";
        /// <summary> show all instances command </summary> 
        public const String COMMAND_FILTER_SHOW_ALL = "showAll";
        /// <summary> show only completed instances command </summary> 
        public const String COMMAND_FILTER_SHOW_COMPLETED = "showCompleted";
        /// <summary> start date from user input </summary> 
        public const String STARTDATE = "startDate";
        /// <summary> end date from user input </summary> 
        public const String ENDDATE = "endDate";

        private IList rootNodes;
        private ViewModeEnum viewMode;
        private EventHandler[] listeners;
        private string startLocation;
        private ColumnList columns;
        private IList toolbar;
        private int treeItemsPerPage;
        private int listItemsPerPage;
        /// <summary>
        /// Localized strings for column headers and menu labels; null until InitBean loads it.
        /// </summary>
        protected ActionResourceSet rSet = null;

        public string Properties
        {
            get
            {
                // Property names fetched for each history instance. SI_SCHEDULE_STATUS, SI_OWNER,
                // SI_UPDATE_TS, SI_ENDTIME and SI_PROCESSINFO back the status, owner, time and
                // parameter columns and filters built below.
                return "SI_ID, SI_CUID, SI_NAME, SI_PROGID, SI_SCHEDULE_STATUS, SI_RECURRING, SI_OWNER, SI_UPDATE_TS, SI_ENDTIME, SI_PROCESSINFO, SI_ALERTS, SI_OWNERID, SI_PRINCIPALS, SI_EXCLUDED_PRINCIPALS, SI_FORMATS, SI_PROMPTS";
            }
        }

        protected string ResourceBundleName 
        {
            get{
                return "";
            }
        }

        protected bool BulkAction 
        {
            get{
                return false;
            }
        }

        public void InitBean(HttpRequest request)
        {
            // Loaded before the submit check, so rSet is filled on every request and not only on
            // the first one.
            CultureInfo culture = base.GetProductLocale(Request);
            rSet = Utility.GetResourceSet(culture);
           
            // The node, column and toolbar setup runs only when the request is not a form submit.
            // On submits these fields are left untouched, and only processAction changes the
            // filtering.
            if(!BeanUtils.isFormSubmit(request))
            {
                base.InitBean(request);
                string supportLocReportsParam = request.Params.Get("supportLocReports");
                // Only the presence of the parameter matters; any value, even an empty one, turns
                // localized reports on.
                if (supportLocReportsParam != null)
                    this.SupportLocReports = true;
                bool supportSend = false;
                String appKind = request.Params.Get("appKind");
                // The comparison ignores case because of ToUpper, so "cmc" or "Cmc" also turn on
                // the Send submenu and the Manage menu.
                if (appKind != null && appKind.ToUpper().Equals("CMC"))
                    supportSend = true;
                // Holds a single root node, so the explorer shows one branch.
                rootNodes = new System.Collections.ArrayList();

                // The root is the current info object itself, identified by its ID and kind.
                RootNode rootNode = new RootNode(GetInfoObject().ID, GetInfoObject().Kind,"");
                // One data source instance serves both child listing and container lookup, so a
                // filter set on it affects both.
                HistoryBranchDataSource brDataSource = new HistoryBranchDataSource();
                rootNode.DataSource = brDataSource;
                rootNode.ContainerDataSource = brDataSource;
                rootNodes.Add(rootNode);

                //add "folder" (instance history must be contained within a folder)
                rootNode.ClearContainerKinds();
                // Only the object's own kind counts as a container, so the report itself plays the
                // folder whose children are its instances.
                rootNode.AddContainerKind(GetInfoObject().Kind);
                rootNode.ShowContainerTypesFirst = false;

                //add columns
                columns = rootNode.ListColumns;
                // The default columns are removed, so the order of the Add calls below is the
                // display order.
                columns.Clear();

                Column column;
                ColumnInfo info = new ColumnInfo();
                info.Header = "";
                // The first column is a header-less status icon column, 32 wide.
                info.Width = 32;

                column = new Column(info, ColumnDefinition.ScheduleStatusIcon);
                columns.Add(column);

                // Insert the first column of Instance Time
                info = new ColumnInfo();
                info.Header = rSet.GetString("history.heading.instanceTime");
                // Clicking the instance time runs the View client action for that row.
                info.ClientAction = new BusinessObjects.Components.Explorer.Model.Actions.ClientActionKind("View", BusinessObjects.Enterprise.WebUtil.clientaction.ClientActionKind.ACTIONTYPE_KIND);
                column = new Column(info, ColumnDefinition.UpdateTime);                 
                columns.Add(column);
                // The list starts sorted by update time in descending order, so the newest
                // instances appear first.
                columns.InitialSortedColumn = column;
                columns.SortDirection = SortDirection.Descending;

                ///insert the 2nd title of report
                info = new ColumnInfo();
                info.Header = rSet.GetString("history.heading.title");
                column = new Column(info, ColumnDefinition.Name);
                columns.Add(column);

                // Insert the 3rd owner of the instance
                info = new ColumnInfo();
                info.Header = rSet.GetString("history.heading.runby");
                column = new Column(info, ColumnDefinition.Owner);
                columns.Add(column);

                //insert the 4th parameters of instance
                info = new ColumnInfo();
                info.Header = rSet.GetString("history.heading.parameters");
                // The column chooses which prompt property to query from the kind passed here.
                columns.Add(new ParameterCustomColumn(info, GetInfoObject().Kind));

                //insert the 5th format of instance
                info = new ColumnInfo();
                info.Header = rSet.GetString("history.heading.format");
                columns.Add(new FormatCustomColumn(info));
                
                //insert the 6th language of instance
                if (supportLocReports)
                {
                    info = new ColumnInfo();
                    info.Header = rSet.GetString("history.heading.language");
                    columns.Add(new LanguageCustomColumn(info, GetPreferredViewingLocale()));
                }
                //insert the 7th status of instance
                info = new ColumnInfo();
                info.Header = rSet.GetString("history.heading.status");
                // The status cell opens the HistoryStatus action, the same action as the first
                // toolbar button.
                info.ClientAction = new BusinessObjects.Components.Explorer.Model.Actions.ClientActionKind("HistoryStatus", BusinessObjects.Enterprise.WebUtil.clientaction.ClientActionKind.ACTIONTYPE_KIND);
                column = new Column(info, ColumnDefinition.ScheduleStatus);
                columns.Add(column);
                
                //Sendable can be appended at the end for checking Send Menu
                info = new ColumnInfo();
                // This column has no header. Its cells emit a script that flags each row as
                // sendable or not, keyed by object ID.
                SendToAbleCustomColumn stac = new SendToAbleCustomColumn(info);
                columns.Add(stac);

                //add toolbars
                toolbar = new ArrayList();
                ArrayList actions = new ArrayList();
                // The buttons are icon-only (LabelType.None) with tooltips. The right aligner
                // places Refresh at the far end, after the other buttons and spacers.
                actions.Add(new ClientActionOverride("HistoryStatus", true, "OBJ.LIST", false, true, LabelType.None, null, TooltipType.Tooltip, null));
                actions.Add(new ToolbarSpacer());
                actions.Add(new ClientActionOverride("Shared_Pause_PlatformServices", false, "OBJ.MISC", false, true, LabelType.None, null, TooltipType.Tooltip, null));
                actions.Add(new ToolbarSpacer());
                actions.Add(new ClientActionOverride("Shared_Resume_PlatformServices", false, "OBJ.MISC", false, true, LabelType.None, null, TooltipType.Tooltip, null));
                actions.Add(ToolbarComponent.TOOLBAR_SPACER);
                actions.Add(new ClientActionOverride("Shared_Rerun_PlatformServices", false, "OBJ.LIST", false, true, LabelType.None, null, TooltipType.Tooltip, null));
                actions.Add(ToolbarComponent.TOOLBAR_RIGHT_ALIGNER);
                actions.Add(BuiltInAction.Refresh);
                toolbar.Add(actions);

                // The menu bar gets a Manage menu only for CMC; Actions and Organize are always
                // added, in that order.
                IList menu = new ArrayList();
                if (supportSend)
                {
                    IList manageItems = new ArrayList();
                    manageItems.Add(BuiltInAction.Refresh);
                    manageItems.Add(new ToolbarSeparator());
                    manageItems.Add(BuiltInAction.Delete);
                    ToolbarMenu manageMenu = new ToolbarMenu(manageItems);
                    manageMenu.Label = rSet.GetString("shared.label.manage");
                    menu.Add(manageMenu);
                }
                IList actionMenu = new ArrayList();
                // The same pause, resume and rerun actions as the buttons, plus Reschedule, shown
                // with display-name labels.
                actionMenu.Add(new ClientActionOverride("Shared_Pause_PlatformServices", false, "OBJ.MISC", false, true, LabelType.DisplayName, null, TooltipType.Tooltip, null));
                actionMenu.Add(new ClientActionOverride("Shared_Resume_PlatformServices", false, "OBJ.MISC", false, true, LabelType.DisplayName, null, TooltipType.Tooltip, null));
                actionMenu.Add(new ClientActionOverride("Shared_Rerun_PlatformServices", false, "OBJ.LIST", false, true, LabelType.DisplayName, "", TooltipType.Tooltip, ""));
                actionMenu.Add(new ClientActionOverride("Shared_Reschedule_PlatformServices", false, "OBJ.CMC_ACTIONS", false, false, LabelType.DisplayName, "", TooltipType.Tooltip, ""));
                ToolbarMenu actionToolbarMenu = new ToolbarMenu(actionMenu);
                actionToolbarMenu.Label = rSet.GetString("shared.label.actions");
                menu.Add(actionToolbarMenu);
                IList organizeMenu = new ArrayList();
                ToolbarMenu organizeToolbarMenu = new ToolbarMenu(organizeMenu);
                organizeToolbarMenu.Label = rSet.GetString("shared.label.organize");
                // Delete appears exactly once either way: under Manage for CMC, otherwise under
                // Organize. For CMC, Organize holds the Send submenu instead.
                if (supportSend)
                {
                    ClientActionUsageBuilder actionUsageBuilder = new ClientActionUsageBuilder("OBJ.SEND");
                    actionUsageBuilder.setShowAsSubMenu(true);
                    organizeMenu.Add(actionUsageBuilder.Usage);
                }
                else organizeMenu.Add(BuiltInAction.Delete);
                menu.Add(organizeToolbarMenu);
                toolbar.Add(menu);
                
                // The explorer starts at the object's own ID, as a string.
                startLocation = GetInfoObject().ID.ToString();
                viewMode = ViewModeEnum.List;
                // These values are returned by TreeChildrenThreshold and ItemsPerPage
                // respectively.
                treeItemsPerPage = 5;
                listItemsPerPage = 1;
            }
        }

        /// <summary>
        /// If we want to render time filter calendar
        /// </summary>
        public bool RenderTimeFilter
        {
            get { return renderTimeFilter; }
            set { renderTimeFilter = value; }
        }

        /// <summary>
        /// get start time of period from calendar 
        /// </summary>
        public DateTime StartDate 
        {
            get {
                    return startDate;
                }
            set {
                startDate = value;
                }   
        }

        /// <summary>
        /// get end time of period from calendar
        /// </summary>
        public DateTime EndDate
        {
            get {
                    return endDate;
                }
            set {
                    endDate = value;
                }
        }

        /// <summary> Accessor for command constant.
        /// </summary>
        /// <returns> command constant.</returns>
        public string CommandName
        {
            get
            {
                return COMMAND_NAME;
            }

        }

        /// <summary> Accessor for COMMAND_FILTER_OWNER constant.
        /// </summary>
        /// <returns> COMMAND_FILTER_OWNER constant.</returns>
        public string CommandFilterOwner
        {
            get
            {
                return COMMAND_FILTER_OWNER;
            }
        }

        /// <summary> Accessor for COMMAND_FILTER_OWNER_OFF constant.
        /// </summary>
        /// <returns> COMMAND_FILTER_OWNER_OFF constant.</returns>
        public string CommandFilterOwnerOff
        {
            get
            {
                return COMMAND_FILTER_OWNER_OFF;
            }

        }

        /// <summary> Accessor for rootNodes.
        /// </summary>
        /// <returns> rootNodes.</returns>
		public IList RootNodes
        {
            get
            {
                return rootNodes;
            }

        }


        /// <summary> Accessor for viewMode.
        /// </summary>
        /// <returns> viewMode.</returns>
        public ViewModeEnum ViewMode
        {
            get
            {
                return viewMode;
            }
        }

        /// <summary> Accessor for toolbar.
        /// </summary>
        /// <returns> toolbar.</returns>
        public IList ToolBar
        {
            get
            {
                return toolbar;
            }
        }

        /// <summary> Accessor for listeners.
        /// </summary>
        /// <returns> listeners.</returns>
        public EventHandler[] Listeners
        {
            get
            {
                return listeners;
            }
        }

        /// <summary> Accessor for startLocation.
        /// </summary>
        /// <returns> startLocation.</returns>
        public string StartLocation
        {
            get
            {
                return startLocation;
            }
        }

        /// <summary> Accessor for columns.
            /// </summary>
            /// <returns> columns.</returns>
        public ColumnList Columns
        {
            get
            {
                return columns;
            }
        }

        /// <summary> Accessor for communicationMode.
        /// </summary>
        /// <returns> communicationMode.</returns>
        public static CommunicationModeEnum CommunicationMode
        {
            get
            {
                // Static and constant, so every page instance reports the same mode.
                return CommunicationModeEnum.SubmitPerResource;
            }
        }

        /// <summary> Accessor for itemsPerPage.
        /// </summary>
        /// <returns> itemsPerPage.</returns>
        public int ItemsPerPage
        {
            get
            {
                return listItemsPerPage;
            }

        }

        /// <summary> Accessor for treeChildrenThreshold.
        /// </summary>
        /// <returns> treeChildrenThreshold.</returns>
        public int TreeChildrenThreshold
        {
            get
            {
                return treeItemsPerPage;
            }
        }

        /// <summary>
        /// Get appkind from request parameter
        /// </summary>
        public string AppKind
        {
            get
            {
                // Read fresh from the current request on each access, so it is null when the
                // parameter is absent.
                return BasicPage.GetRequest.Params[ActionHelper.APP_KIND_PARAM];
            }
        }

        /// <summary> Process event of type <code>BaseEvent</code>.
        /// </summary>
        /// <param name="sender">Source of this event.
        /// </param>
        /// <param name="args">Incoming event.
        /// </param>
        public void processAction(Object sender, BasicRepositoryExplorerEventArgs args)
        {
            // Any other event type is ignored.
            if (args.EventType == EventTypeEnum.ApplicationAction)
            {
                UniversalRepositoryExplorer reposExplorer = ((UniversalRepositoryExplorer)sender);
                // Filters are applied to the data source of the node currently shown in the list
                // pane.
                UINode node = reposExplorer.GetListContent().CurrentNode;
                // The branches compare the command parameter against each constant in turn, so at
                // most one filter changes. A missing or unknown command changes nothing.
                if (COMMAND_FILTER_OWNER.Equals(BasicPage.GetRequest.Params.Get(COMMAND_NAME)))
                    ((HistoryBranchDataSource)node.BranchDataSource).OwnerFilter = GetEnterpriseSession().UserInfo.UserName;
                else if (COMMAND_FILTER_OWNER_OFF.Equals(BasicPage.GetRequest.Params.Get(COMMAND_NAME)))
                    ((HistoryBranchDataSource)node.BranchDataSource).OwnerFilter = "";
                else if (COMMAND_FILTER_TIME.Equals(BasicPage.GetRequest.Params.Get(COMMAND_NAME)))
                {
                    // Each piece gets a trailing separator so the joined text reads "date
                    // hour:minute ampm". For example, "D", "9", "05" and "PM" give "D 9:05 PM". A
                    // missing field comes back null and joins as empty text, which makes the parse
                    // below raise FormatException.
                    string startDateText = BasicPage.GetRequest.Params.Get("timeFilterDateStart$dateDisplayTextBox") + " ";
                    string startHourText = BasicPage.GetRequest.Params.Get("timeFilterDateStart$hoursDropDownList") + ":";
                    string startMinuteText = BasicPage.GetRequest.Params.Get("timeFilterDateStart$minutesDropDownList") + " ";
                    string startAmPmText = BasicPage.GetRequest.Params.Get("timeFilterDateStart$ampmDropDownList");
                    // If either date fails to parse, the catch passes the default date as both
                    // bounds, which turns the time filter off instead of leaving it half set.
                    try
                    {
                        // Parsed with the user's preferred viewing locale, so the order of day,
                        // month and year follows that culture.
                        startDate = System.Convert.ToDateTime(startDateText + startHourText + startMinuteText + startAmPmText, GetPreferredViewingLocale());

                        string endDateText = BasicPage.GetRequest.Params.Get("timeFilterDateEnd$dateDisplayTextBox") + " ";
                        string endHourText = BasicPage.GetRequest.Params.Get("timeFilterDateEnd$hoursDropDownList") + ":";
                        string endMinuteText = BasicPage.GetRequest.Params.Get("timeFilterDateEnd$minutesDropDownList") + " ";
                        string endAmPmText = BasicPage.GetRequest.Params.Get("timeFilterDateEnd$ampmDropDownList");
                        // Parsed the same way as the start. FilterDates is reached only when both
                        // bounds parse.
                        endDate = System.Convert.ToDateTime(endDateText + endHourText + endMinuteText + endAmPmText, GetPreferredViewingLocale());

                        ((HistoryBranchDataSource)node.BranchDataSource).FilterDates(startDate, endDate);
                    }
                    catch (FormatException)
                    {
                        ((HistoryBranchDataSource)node.BranchDataSource).FilterDates(dummyDate, dummyDate);
                    }
                }
                else if (COMMAND_FILTER_TIME_OFF.Equals(BasicPage.GetRequest.Params.Get(COMMAND_NAME)))
                    ((HistoryBranchDataSource)node.BranchDataSource).FilterDates(dummyDate, dummyDate);
                else if (COMMAND_FILTER_SHOW_ALL.Equals(BasicPage.GetRequest.Params.Get(COMMAND_NAME)))
                    ((HistoryBranchDataSource)node.BranchDataSource).FilterCompleted = false;
                else if (COMMAND_FILTER_SHOW_COMPLETED.Equals(BasicPage.GetRequest.Params.Get(COMMAND_NAME)))
                    ((HistoryBranchDataSource)node.BranchDataSource).FilterCompleted = true; 
            }
        }

        /// <summary>
        /// If support loacalized instances in the history page.
        /// </summary>
        public bool SupportLocReports
        {
            get
            {
                return supportLocReports;
            }
            set{
                supportLocReports = value;
            }
        }
    }
}
