/*
 * Builds a page that lists the instances of one repository object in an explorer control, and lets
 * the user filter, pause, resume and act on them. OnInit wires the explorer events and the Load
 * handler. Page_Load then resolves the locales and resource set, configures the explorer, and
 * calls InitializeParameters, which runs InitBean to build the root node, columns and toolbars
 * before it fills labels and hidden fields. Filter state lives in the shared bds data source: the
 * posted radio, checkbox and calendar values set it on load, and the custom-action and refresh
 * handlers later change it through the current node.
 */
using BusinessObjects.AnalyticalReporting.PlatformActions.Controls;
using BusinessObjects.AnalyticalReporting.Shared;
using BusinessObjects.Components.Explorer.Model.Actions;
using BusinessObjects.Components.Explorer.UI;
using BusinessObjects.Components.Explorer.UI.Impl;
using BusinessObjects.Components.Explorer.UI.ToolBar;
using BusinessObjects.WebControls.Explorer.Components;
using BusinessObjects.WebControls.Explorer.Components.Factory;
using BusinessObjects.WebControls.Explorer.Events;
using BusinessObjects.WebControls.Explorer.UI;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.Enterprise.WebUtil.components.clientaction;
using BusinessObjects.Enterprise.WebUtil.components.model;
using RootNode = BusinessObjects.Components.Explorer.UI.Impl.RootNode;
using RootNodeIcon = BusinessObjects.Components.Explorer.UI.Impl.RootNodeIcon;
using ToolbarRightAligner = BusinessObjects.Components.Explorer.UI.ToolBar.ToolbarRightAligner;
using ToolbarSeparator = BusinessObjects.Components.Explorer.UI.ToolBar.ToolbarSeparator;
using ToolbarSpacer = BusinessObjects.Components.Explorer.UI.ToolBar.ToolbarSpacer;
using ClientActionKind = BusinessObjects.Components.Explorer.Model.Actions.ClientActionKind;
using System;
using System.Collections;
using System.Globalization;
using System.Resources;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_History
{
  public class History : ClientActionPage
  {
    /// <summary>
    /// Name of the request parameter that the Refresh handler reads; its value is compared with the
    /// filter command strings below.
    /// </summary>
    protected static string COMMAND_NAME = "command";
    /// <summary>
    /// Command values compared in the Refresh handler: the owner pair sets or clears the owner
    /// filter, and the time pair applies either the parsed dates or the default date pair.
    /// </summary>
    protected static string COMMAND_FILTER_OWNER = "filterByOwner";
    protected static string COMMAND_FILTER_OWNER_OFF = "filterByOwnerOff";
    protected static string COMMAND_FILTER_TIME = "filterByTime";
    protected static string COMMAND_FILTER_TIME_OFF = "filterByTimeOff";
    protected static string COMMAND_FILTER_SHOW_ALL = "showAll";
    protected static string COMMAND_FILTER_SHOW_COMPLETED = "showCompleted";
    /// <summary>
    /// Compared case-sensitively by IsFormSubmit against the isFormSubmit request parameter.
    /// </summary>
    protected static string TRUE_STRING = "true";
    protected static string IS_FORM_SUBMIT_STRING = "isFormSubmit";
    /// <summary>
    /// Action names compared in the CustomAction handler: the pause and resume names choose the
    /// administration call, and the two filter names set FilterCompleted.
    /// </summary>
    protected static string PAUSE_ACTION_STRING = "PauseCustomAction";
    protected static string RESUME_ACTION_STRING = "ResumeCustomAction";
    protected static string FILTER_COMPLETED_ACTION_STRING = "FilterCompletedCustomAction";
    protected static string FILTER_ALL_ACTION_STRING = "FilterAllCustomAction";
    protected static string RUN_NOW_ACTION_STRING = "RunNowCustomAction";
    /// <summary>
    /// Any custom action whose name contains this text reaches the filter branch of the
    /// CustomAction handler, even if it matches neither filter name.
    /// </summary>
    protected static string FILTER_STRING = "Filter";
    protected string RM_GENERAL = "Strings";
    /// <summary>
    /// Data source that the root node uses for both list and container content; the load sets its
    /// completed, owner and date filters, and the handlers reach it again through the current
    /// node's BranchDataSource.
    /// </summary>
    protected HistoryBranchDataSource bds = new HistoryBranchDataSource();
    protected Label lblInstanceTime = new Label();
    protected Panel panelgroup = new Panel();
    /// <summary>
    /// Never assigned here, so it keeps the default DateTime value; InitBean passes it as both
    /// bounds when no time filter is applied.
    /// </summary>
    private DateTime dummyDate;
    /// <summary>
    /// Read by RenderTimeFilter and compared in Equals; nothing shown here changes it from false.
    /// </summary>
    private bool m_renderTimeFilter = false;
    /// <summary>
    /// Time filter bounds parsed from the posted calendar fields in InitBean; the Refresh handler
    /// applies them again for the filterByTime command.
    /// </summary>
    private DateTime m_startDate = new DateTime();
    private DateTime m_endDate = new DateTime();
    protected string applicationServicePath = string.Empty;
    protected bool isCmc = false;
    protected string tempObjectID = string.Empty;
    protected string lastUpdateTS = string.Empty;
    public ActionResourceSet rSet = null;
    protected HtmlGenericControl StyleSheetLink = new HtmlGenericControl();
    public string displayName = string.Empty;
    public string title = string.Empty;
    protected string renderedString = string.Empty;
    /// <summary>
    /// Maps hidden input names to values; PopulateStaticItems adds the command parameter with an
    /// empty value and renders the map into renderedString.
    /// </summary>
    private Hashtable hiddenInputToRender = new Hashtable();
    protected string cmcString = string.Empty;
    protected CheckBox filterByOwnerCheck;
    protected CheckBox filterByTimeCheck;
    protected System.Globalization.CultureInfo locale;
    /// <summary>
    /// Set in InitBean from the user's page-size preference, the same value as itemsPerPage.
    /// </summary>
    private int m_treeThreshold;
    protected Label onlyUserLabel;
    protected Label filterByTimeLabel;
    /// <summary>
    /// Root nodes, toolbars, columns, start location and view mode are built in InitBean and handed
    /// to the explorer; the public properties expose them, and Equals and GetHashCode read them.
    /// </summary>
    private IList m_rootNodes;
    private ViewModeEnum m_viewMode;
    private string m_startLocation;
    private ColumnList m_columns;
    private IList m_toolbar;
    protected HtmlGenericControl logonTitleBar;
    private int itemsPerPage;
    protected string buttontext;
    /// <summary>
    /// Default DateTime passed as both bounds when the Refresh handler receives filterByTimeOff.
    /// </summary>
    private DateTime m_dummyDate;
    protected UniversalRepositoryExplorer UniversalRepositoryExplorer1;
    protected HtmlInputHidden deltaId;
    protected HtmlInputHidden ts;
    protected HtmlInputHidden helpURL;
    protected RadioButton showCompletedRadioItem = new RadioButton();
    protected RadioButton showAllRadioItem = new RadioButton();
    protected System.Globalization.CultureInfo prefLocale;
    protected BusinessObjects.AnalyticalReporting.PlatformActions.Controls.Calendar timeFilterDateStart;
    protected BusinessObjects.AnalyticalReporting.PlatformActions.Controls.Calendar timeFilterDateEnd;
    protected string contextPath = "";
    protected string rpContextPath = "";

    /// <summary>
    /// Runs on every request, postbacks included, because InitializeComponent attaches it to Load.
    /// The locales and the resource set come first because the later steps read them: column
    /// headers and menu labels in InitBean need rSet, and the explorer and calendars need
    /// prefLocale.
    /// </summary>
    private void Page_Load(object sender, EventArgs e)
    {
      this.locale = this.GetProductLocale(this.Request);
      this.rSet = Utility.GetResourceSet(this.locale);
      this.prefLocale = this.GetPreferredViewingLocale(this.Request);
      this.PopulateUREControl();
      this.InitializeParameters();
    }

    /// <summary>
    /// Applies fixed display settings to the explorer: toolbar on, search and navigation off,
    /// multiple selection, cached query results and style class names, plus the client script names
    /// it calls on select, on action invocation and on advanced search. ItemsPerPage and
    /// TreeChildrenThreshold still read zero here, because itemsPerPage is set only later, in
    /// InitBean, which replaces both with the preference value.
    /// </summary>
    private void PopulateUREControl()
    {
      this.UniversalRepositoryExplorer1.CommunicationMode = this.CommunicationMode;
      this.UniversalRepositoryExplorer1.EnterpriseSession = this.GetEnterpriseSession();
      this.UniversalRepositoryExplorer1.ShowToolbar = true;
      this.UniversalRepositoryExplorer1.ShowSearch = false;
      this.UniversalRepositoryExplorer1.ShowNavigation = false;
      this.UniversalRepositoryExplorer1.ShowScrollBars = true;
      this.UniversalRepositoryExplorer1.OnSelect = "onObjSelect";
      this.UniversalRepositoryExplorer1.ItemsPerPage = this.ItemsPerPage;
      this.UniversalRepositoryExplorer1.TreeChildrenThreshold = this.TreeChildrenThreshold;
      this.UniversalRepositoryExplorer1.AllowMultipleSelection = true;
      this.UniversalRepositoryExplorer1.CacheQueryResults = true;
      this.UniversalRepositoryExplorer1.OnCafInvocation = "cafAction";
      this.UniversalRepositoryExplorer1.OnAdvancedSearch = "search";
      this.UniversalRepositoryExplorer1.CafApplicationKind = this.AppKind;
      this.UniversalRepositoryExplorer1.SuperRootTitle = "none";
      this.UniversalRepositoryExplorer1.ShowSuperRootNode = false;
      this.UniversalRepositoryExplorer1.ShowOnlyContainerKindsInTree = true;
      this.UniversalRepositoryExplorer1.RetainSelection = true;
      this.UniversalRepositoryExplorer1.TableStyleClass = "table";
      this.UniversalRepositoryExplorer1.RowStyleClass = "row";
      this.UniversalRepositoryExplorer1.RowAlternatingStyleClass = "alternateRow";
      this.UniversalRepositoryExplorer1.RowSelectedFocusedStyleClass = "selectedFocusedRow";
      this.UniversalRepositoryExplorer1.RowSelectedUnfocusedStyleClass = "selectedUnfocusedRow";
      this.UniversalRepositoryExplorer1.HeadingRowStyleClass = "headingRow1";
      this.UniversalRepositoryExplorer1.CellStyleClass = "cell";
      this.UniversalRepositoryExplorer1.HeaderStyleClass = "headingRowCell";
      this.UniversalRepositoryExplorer1.AjaxMode = BusinessObjects.Ajax.Util.AjaxMode.NavigationOnly;
      this.UniversalRepositoryExplorer1.CachingMode = CachingMode.AllExceptCurrent;
      this.UniversalRepositoryExplorer1.SuperRootTitle = "none";
      this.UniversalRepositoryExplorer1.PreferredViewingLocale = this.prefLocale;
      this.UniversalRepositoryExplorer1.ProductLocale = this.GetProductLocale(this.Request);
    }

    /// <summary>
    /// InitBean runs first, so the explorer model and the date filter on bds are in place before
    /// the radio and owner filters are set on the same bds.
    /// </summary>
    private void InitializeParameters()
    {
      this.InitBean(this.Request);
      this.displayName = this.GetDisplayName();
      this.title = this.GetInfoObject().Title;
      this.buttontext = this.rSet.GetString("history.filter.apply");
      this.showAllRadioItem.Attributes.Add("value", "all");
      this.showAllRadioItem.Attributes.Add("OnClick", "return doCompletedFilter(this);");
      this.showCompletedRadioItem.Attributes.Add("value", "completed");
      this.showCompletedRadioItem.Attributes.Add("OnClick", "return doCompletedFilter(this);");
      this.showAllRadioItem.Attributes.Add("value", "all");
      this.showAllRadioItem.Attributes.Add("OnClick", "return doCompletedFilter(this);");
      this.showCompletedRadioItem.Attributes.Add("value", "completed");
      this.showCompletedRadioItem.Attributes.Add("OnClick", "return doCompletedFilter(this);");
      // Only the exact value completed selects the Completed option; a missing rbdList, or any
      // other value, selects All.
      if (this.Request["rbdList"] != null && this.Request["rbdList"] == "completed")
        this.showCompletedRadioItem.Checked = true;
      else
        this.showAllRadioItem.Checked = true;
      this.showAllRadioItem.Text = this.rSet.GetString("history.filter.all");
      this.showCompletedRadioItem.Text = this.rSet.GetString("history.filter.completed");
      // FilterCompleted is true only when the Completed option ended up checked above.
      if (this.showCompletedRadioItem.Checked)
        this.bds.FilterCompleted = true;
      else
        this.bds.FilterCompleted = false;
      // With the owner checkbox ticked, the session user's name becomes the owner filter;
      // otherwise the filter is an empty string.
      if (this.filterByOwnerCheck.Checked)
        this.bds.OwnerFilter = this.GetEnterpriseSession().UserInfo.UserName;
      else
        this.bds.OwnerFilter = "";
      // Labels and hidden fields are filled last, after the resource set and the bean are ready.
      this.PopulateStaticItems();
    }

    /// <summary>
    /// Two pages are equal when the base comparison holds, their runtime type names match, and
    /// their end date, time-filter flag, start date and start location all match. The start
    /// location is compared null-safely, so two null locations count as equal.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (object.ReferenceEquals(obj, this))
        return true;
      if (!base.Equals(obj))
        return false;
      if (!this.GetType().Name.Equals(obj.GetType().Name))
        return false;
      History history = (History) obj;
      if (this.m_endDate.Equals(null))
      {
        if (!history.m_endDate.Equals(null))
          return false;
      }
      else if (!this.m_endDate.Equals(history.m_endDate))
        return false;
      if (this.m_renderTimeFilter != history.m_renderTimeFilter)
        return false;
      if (this.m_startDate.Equals(null))
      {
        if (!history.m_startDate.Equals(null))
          return false;
      }
      else if (!this.m_startDate.Equals(history.m_startDate))
        return false;
      if (this.m_startLocation == null)
      {
        if (history.m_startLocation != null)
          return false;
      }
      else if (!this.m_startLocation.Equals(history.m_startLocation))
        return false;
      return true;
    }

    /// <summary>
    /// Folds the base hash and each field into a running value, multiplying by 31 before each
    /// addition; the flag adds 1231 when true and 1237 when false. For example, a running value of
    /// 2 becomes 31 * 2 + 1237 = 1299 at the flag step when the flag is false. Overflow wraps
    /// silently under C#'s default unchecked arithmetic.
    /// </summary>
    public override int GetHashCode()
    {
      int prime = 31;
      int hashCode = base.GetHashCode();
      hashCode = prime * hashCode + (this.m_columns.Equals(null) ? 0 : this.m_columns.GetHashCode());
      hashCode = prime * hashCode + (this.m_endDate.Equals(null) ? 0 : this.m_endDate.GetHashCode());
      hashCode = prime * hashCode + (this.m_renderTimeFilter ? 1231 : 1237);
      hashCode = prime * hashCode + (this.m_rootNodes.Equals(null) ? 0 : this.m_rootNodes.GetHashCode());
      hashCode = prime * hashCode + (this.m_startDate.Equals(null) ? 0 : this.m_startDate.GetHashCode());
      hashCode = prime * hashCode + (this.m_startLocation.Equals(null) ? 0 : this.m_startLocation.GetHashCode());
      hashCode = prime * hashCode + (this.m_viewMode.Equals(null) ? 0 : this.m_viewMode.GetHashCode());
      return hashCode;
    }

    /// <summary>
    /// Fills localized labels from rSet, fills the hidden fields helpURL, ts and deltaId from
    /// values the base page supplies, and adds client-side script attributes to the filter
    /// checkboxes.
    /// </summary>
    private void PopulateStaticItems()
    {
      this.logonTitleBar.InnerText = this.rSet.GetString("history.title");
      this.onlyUserLabel.Text = this.rSet.GetString("history.filter.onlyUserInstances");
      this.filterByTimeLabel.Text = this.rSet.GetString("history.filter.time");
      this.StyleSheetLink.Attributes.Add("href", this.GetApplicationService() + "?service=skinning&resource=stylesheet");
      this.lblInstanceTime.Text = this.rSet.GetString("IDS_HISTORY_INST_TIME");
      this.applicationServicePath = this.GetApplicationService();
      // applicationServicePath carries the same stylesheet address as the link, with the ampersand
      // already written as &amp; so it can be placed in markup as is.
      this.applicationServicePath += "?service=skinning&amp;resource=stylesheet";
      this.helpURL.Value = this.GetHelpURL();
      this.ts.Value = this.GetLastUpdateTS();
      this.deltaId.Value = this.GetTempObjectID();
      this.contextPath = this.Request.ApplicationPath;
      this.rpContextPath = ActionHelper.GetContextPath(this.Request, this.contextPath);
      this.filterByOwnerCheck.Attributes.Add("OnCheckedChanged", "return doOwnerFilter();");
      this.filterByTimeCheck.Attributes.Add("OnCheckedChanged", "filterByTimeCheck_CheckedChanged");
      this.filterByTimeCheck.Attributes.Add("OnCheckedChanged", "return toggleTimeFilter( this );");
      // CMD_PARAM is added with an empty value, so the map passed to RenderParameters always
      // contains the command parameter; the output is kept in renderedString.
      this.hiddenInputToRender.Add(ActionHelper.CMD_PARAM, "");
      this.renderedString = ActionHelper.RenderParameters(this.Request, this.hiddenInputToRender);
      // Both calendars display in the preferred viewing locale, the same culture InitBean uses to
      // convert their posted values.
      this.timeFilterDateStart.PreferredViewingLocale = this.prefLocale;
      this.timeFilterDateEnd.PreferredViewingLocale = this.prefLocale;
    }

    /// <summary>
    /// Builds the explorer model for the current object: one root node over bds, the date filter,
    /// seven list columns, a row of buttons and a row of menus, then the page size from user
    /// preferences. m_rootNodes is created before base.InitBean runs, and GetInfoObject is read
    /// only after it.
    /// </summary>
    protected override void InitBean(HttpRequest request)
    {
      this.m_rootNodes = new ArrayList();
      base.InitBean(request);
      try
      {
        // isCmc becomes true only when cmc is exactly true; an absent or different value leaves it
        // false.
        this.cmcString = request["cmc"];
        if (this.cmcString != null)
        {
          if (this.cmcString.Equals("true"))
            this.isCmc = true;
        }
      }
      catch
      {
      }
      RootNode root = new RootNode(this.GetInfoObject().ID, this.GetInfoObject().Title, this.GetInfoObject().Kind, new RootNodeIcon("ObjectPackage"));
      // Dates are parsed only when the start date box was posted and the time checkbox is ticked;
      // otherwise both bounds get the default dummyDate.
      if (this.Request["timeFilterDateStart$dateDisplayTextBox"] != null && this.filterByTimeCheck.Checked)
      {
        try
        {
          // Each bound is rebuilt from four posted fields as the date text, a space, the hour, a
          // colon, the minutes, a space and the AM/PM marker, then parsed in prefLocale; for
          // instance, hour 9, minutes 30 and PM give the time part 9:30 PM.
          this.m_startDate = Convert.ToDateTime(this.Request["timeFilterDateStart$dateDisplayTextBox"] + " " + this.Request["timeFilterDateStart$hoursDropDownList"] + ":" + this.Request["timeFilterDateStart$minutesDropDownList"] + " " + this.Request["timeFilterDateStart$ampmDropDownList"], this.prefLocale);
          this.m_endDate = Convert.ToDateTime(this.Request["timeFilterDateEnd$dateDisplayTextBox"] + " " + this.Request["timeFilterDateEnd$hoursDropDownList"] + ":" + this.Request["timeFilterDateEnd$minutesDropDownList"] + " " + this.Request["timeFilterDateEnd$ampmDropDownList"], this.prefLocale);
          this.bds.FilterDates(this.m_startDate, this.m_endDate);
        }
        catch (FormatException)
        {
          // Only FormatException is caught; in that case the default pair is applied instead, and
          // a start value parsed before the failure stays in m_startDate.
          this.bds.FilterDates(this.dummyDate, this.dummyDate);
        }
      }
      else
        this.bds.FilterDates(this.dummyDate, this.dummyDate);
      // The handlers later cast the current node's BranchDataSource to HistoryBranchDataSource,
      // relying on bds being assigned here.
      root.DataSource = this.bds;
      root.ContainerDataSource = this.bds;
      root.AddIncludeKind("ObjectPackage");
      this.m_rootNodes.Add(root);
      // Container kinds are cleared after the root is added, so only the object's own kind, added
      // below, counts as a container; the include list covers the export formats and that kind.
      root.ClearContainerKinds();
      root.AddIncludeKind("Excel");
      root.AddIncludeKind("Pdf");
      root.AddIncludeKind("Word");
      root.AddIncludeKind("Rtf");
      root.AddIncludeKind("Txt");
      root.AddIncludeKind("Agnostic");
      root.AddIncludeKind(this.GetInfoObject().Kind);
      root.AddContainerKind(this.GetInfoObject().Kind);
      root.ShowContainerTypesFirst = false;
      this.m_columns = root.ListColumns;
      // The columns supplied by the root are cleared, so only the seven defined below appear, in
      // this order.
      this.m_columns.Clear();
      // First column: an untitled schedule status icon, 30 wide.
      Column statusIconColumn = new Column(new BusinessObjects.Components.Explorer.Model.Impl.ColumnInfo()
      {
        Header = "",
        Width = 30
      }, BusinessObjects.Components.Explorer.Model.Impl.ColumnDefinition.ScheduleStatusIcon);
      this.m_columns.Add(statusIconColumn);
      BusinessObjects.Components.Explorer.Model.Impl.ColumnInfo instanceTimeInfo = new BusinessObjects.Components.Explorer.Model.Impl.ColumnInfo();
      instanceTimeInfo.Header = this.rSet.GetString("history.heading.instanceTime");
      instanceTimeInfo.ClientAction = new ClientActionKind("View", ClientActionKind.ACTIONTYPE_KIND);
      Column instanceTimeColumn = new Column(instanceTimeInfo, BusinessObjects.Components.Explorer.Model.Impl.ColumnDefinition.UpdateTime);
      this.m_columns.Add(instanceTimeColumn);
      // Instance time is the initial sort key, descending, so the latest update time is listed
      // first.
      this.m_columns.InitialSortedColumn = instanceTimeColumn;
      this.m_columns.SortDirection = BusinessObjects.Components.Explorer.Model.SortDirection.Descending;
      BusinessObjects.Components.Explorer.Model.Impl.ColumnInfo titleInfo = new BusinessObjects.Components.Explorer.Model.Impl.ColumnInfo();
      titleInfo.Header = this.rSet.GetString("history.heading.title");
      Column titleColumn = new Column(titleInfo, BusinessObjects.Components.Explorer.Model.Impl.ColumnDefinition.Name);
      this.m_columns.Add(titleColumn);
      BusinessObjects.Components.Explorer.Model.Impl.ColumnInfo runByInfo = new BusinessObjects.Components.Explorer.Model.Impl.ColumnInfo();
      runByInfo.Header = this.rSet.GetString("history.heading.runby");
      Column runByColumn = new Column(runByInfo, BusinessObjects.Components.Explorer.Model.Impl.ColumnDefinition.Owner);
      this.m_columns.Add(runByColumn);
      BusinessObjects.Components.Explorer.Model.Impl.ColumnInfo parametersInfo = new BusinessObjects.Components.Explorer.Model.Impl.ColumnInfo();
      parametersInfo.Header = this.rSet.GetString("history.heading.parameters");
      // Custom columns: parameters, read against the object's kind, and output format.
      this.m_columns.Add(new ParameterCustomColumn(parametersInfo, this.GetInfoObject().Kind));
      BusinessObjects.Components.Explorer.Model.Impl.ColumnInfo formatInfo = new BusinessObjects.Components.Explorer.Model.Impl.ColumnInfo();
      formatInfo.Header = this.rSet.GetString("history.heading.format");
      this.m_columns.Add(new FormatCustomColumn(formatInfo));
      BusinessObjects.Components.Explorer.Model.Impl.ColumnInfo statusInfo = new BusinessObjects.Components.Explorer.Model.Impl.ColumnInfo();
      statusInfo.Header = this.rSet.GetString("history.heading.status");
      // The status cells and the first toolbar button both invoke the HistoryStatus client action.
      statusInfo.ClientAction = new ClientActionKind("HistoryStatus", ClientActionKind.ACTIONTYPE_KIND);
      Column statusColumn = new Column(statusInfo, BusinessObjects.Components.Explorer.Model.Impl.ColumnDefinition.ScheduleStatus);
      this.m_columns.Add(statusColumn);
      // m_toolbar holds two lists, a row of buttons and then a row of menus, and the explorer
      // receives both through Toolbars.
      this.m_toolbar = new ArrayList();
      ArrayList actions = new ArrayList();
      // Button row: HistoryStatus, then pause and resume separated by spacers, then Refresh pushed
      // to the right by the aligner.
      actions.Add(new ClientActionOverride("HistoryStatus", true, "OBJ.LIST", false, true, LabelType.None, null, TooltipType.Tooltip, null));
      actions.Add(new ToolbarSpacer());
      actions.Add(new ClientActionOverride("Shared_Pause_PlatformServices", false, "OBJ.LIST", false, true, LabelType.None, null, TooltipType.Tooltip, null));
      actions.Add(new ToolbarSpacer());
      actions.Add(new ClientActionOverride("Shared_Resume_PlatformServices", false, "OBJ.LIST", false, true, LabelType.None, null, TooltipType.Tooltip, null));
      actions.Add(new ToolbarRightAligner());
      actions.Add(BusinessObjects.WebControls.Explorer.UI.Toolbar.BuiltInAction.Refresh);
      this.m_toolbar.Add(actions);
      IList menus = new ArrayList();
      // The Manage menu, with Refresh and Delete, exists only in cmc mode and comes first when
      // present.
      if (this.isCmc)
      {
        IList manageItems = new ArrayList();
        manageItems.Add(BusinessObjects.WebControls.Explorer.UI.Toolbar.BuiltInAction.Refresh);
        manageItems.Add(new ToolbarSeparator());
        manageItems.Add(BusinessObjects.WebControls.Explorer.UI.Toolbar.BuiltInAction.Delete);
        BusinessObjects.Components.Explorer.UI.ToolBar.ToolbarMenu manageMenu = new BusinessObjects.Components.Explorer.UI.ToolBar.ToolbarMenu(manageItems);
        manageMenu.Label = this.rSet.GetString("shared.label.manage");
        menus.Add(manageMenu);
      }
      // Actions menu: pause, resume, rerun and reschedule, each labelled with its display name.
      IList actionItems = new ArrayList();
      actionItems.Add(new ClientActionOverride("Shared_Pause_PlatformServices", false, "OBJ.MISC", false, true, LabelType.DisplayName, null, TooltipType.Tooltip, null));
      actionItems.Add(new ClientActionOverride("Shared_Resume_PlatformServices", false, "OBJ.MISC", false, true, LabelType.DisplayName, null, TooltipType.Tooltip, null));
      actionItems.Add(new ClientActionOverride("Shared_Rerun_PlatformServices", false, "OBJ.LIST", false, true, LabelType.DisplayName, "", TooltipType.Tooltip, ""));
      actionItems.Add(new ClientActionOverride("Shared_Reschedule_PlatformServices", false, "OBJ.CMC_ACTIONS", false, false, LabelType.DisplayName, "", TooltipType.Tooltip, ""));
      BusinessObjects.Components.Explorer.UI.ToolBar.ToolbarMenu actionMenu = new BusinessObjects.Components.Explorer.UI.ToolBar.ToolbarMenu(actionItems);
      actionMenu.Label = this.rSet.GetString("shared.label.actions");
      menus.Add(actionMenu);
      IList organizeItems = new ArrayList();
      organizeItems.Add(BusinessObjects.WebControls.Explorer.UI.Toolbar.BuiltInAction.Delete);
      BusinessObjects.Components.Explorer.UI.ToolBar.ToolbarMenu organizeMenu = new BusinessObjects.Components.Explorer.UI.ToolBar.ToolbarMenu(organizeItems);
      organizeMenu.Label = this.rSet.GetString("shared.label.organize");
      // OBJ.SEND is added to Organize as a submenu in cmc mode and not as a submenu otherwise; in
      // both cases Organize follows Actions.
      if (this.isCmc)
      {
        ClientActionUsageBuilder actionUsageBuilder = new ClientActionUsageBuilder("OBJ.SEND");
        actionUsageBuilder.setShowAsSubMenu(true);
        organizeItems.Add(actionUsageBuilder.Usage);
      }
      else
      {
        ClientActionUsageBuilder actionUsageBuilder = new ClientActionUsageBuilder("OBJ.SEND");
        actionUsageBuilder.setShowAsSubMenu(false);
        organizeItems.Add(actionUsageBuilder.Usage);
      }
      menus.Add(organizeMenu);
      this.m_toolbar.Add(menus);
      // The same preference value sets both the page size and the tree threshold, replacing the
      // values PopulateUREControl set earlier in this load.
      UserPreferenceData userPreferences = UserPreference.GetUserPrefParameters(request, ActionHelper.USER_PREF_PARAM);
      this.itemsPerPage = Convert.ToInt32(userPreferences.Max_Page_Objects_Ure);
      this.m_treeThreshold = Convert.ToInt32(userPreferences.Max_Page_Objects_Ure);
      this.UniversalRepositoryExplorer1.ItemsPerPage = this.itemsPerPage;
      this.UniversalRepositoryExplorer1.TreeChildrenThreshold = this.m_treeThreshold;
      this.UniversalRepositoryExplorer1.CafApplicationKind = this.AppKind;
      this.UniversalRepositoryExplorer1.ListColumns = this.m_columns;
      this.UniversalRepositoryExplorer1.ViewMode = ViewModeEnum.List;
      this.UniversalRepositoryExplorer1.RootNodes = this.m_rootNodes;
      this.UniversalRepositoryExplorer1.Toolbars = this.m_toolbar;
      // The explorer opens at the object itself, its ID converted to a string, in list view.
      this.m_startLocation = this.GetInfoObject().ID.ToString();
      this.UniversalRepositoryExplorer1.StartLocation = this.m_startLocation;
      this.m_viewMode = ViewModeEnum.List;
    }

    protected void HandleRunNow()
    {
    }

    /// <summary>
    /// True only when isFormSubmit equals true exactly; a missing parameter yields false because
    /// the constant is the receiver of Equals.
    /// </summary>
    private bool IsFormSubmit(HttpRequest request) => History.TRUE_STRING.Equals(request.Params[History.IS_FORM_SUBMIT_STRING]);

    /// <summary>
    /// HelpUrl, DeltaID and TS read and write the hidden inputs directly, so a value set before
    /// rendering is the one the client receives.
    /// </summary>
    public string HelpUrl
    {
      get => this.helpURL.Value;
      set => this.helpURL.Value = value;
    }

    public string DeltaID
    {
      get => this.deltaId.Value;
      set => this.deltaId.Value = value;
    }

    public string TS
    {
      get => this.ts.Value;
      set => this.ts.Value = value;
    }

    public int ItemsPerPage => this.itemsPerPage;

    public int TreeChildrenThreshold => this.itemsPerPage;

    /// <summary>
    /// Read from the current request on each access; null when the application-kind parameter is
    /// absent.
    /// </summary>
    public string AppKind => BasicPage.GetRequest.Params[ActionHelper.APP_KIND_PARAM];

    public string ContextPath
    {
      get => this.contextPath;
      set => this.contextPath = value;
    }

    public bool RenderTimeFilter => this.m_renderTimeFilter;

    public DateTime StartDate
    {
      get => this.m_startDate;
      set => this.m_startDate = value;
    }

    public DateTime EndDate
    {
      get => this.m_endDate;
      set => this.m_endDate = value;
    }

    public string CommandName => History.COMMAND_NAME;

    public string CommandFilterOwner => History.COMMAND_FILTER_OWNER;

    public string CommandFilterOwnerOff => History.COMMAND_FILTER_OWNER_OFF;

    public IList RootNodes => this.m_rootNodes;

    public ViewModeEnum ViewMode => this.m_viewMode;

    public IList Toolbar => this.m_toolbar;

    public string StartLocation => this.m_startLocation;

    public ColumnList Columns => this.m_columns;

    /// <summary>
    /// Fixed mode handed to the explorer in PopulateUREControl.
    /// </summary>
    public CommunicationModeEnum CommunicationMode => CommunicationModeEnum.UploadFormParts;

    /// <summary>
    /// InitializeComponent runs before base.OnInit, so the Load and explorer handlers are attached
    /// before later page events fire.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
      this.InitializeComponent();
      base.OnInit(e);
    }

    /// <summary>
    /// Attaches the explorer's custom-action, refresh, error and basic events, the time checkbox
    /// change and Page_Load; without the Load line none of the page setup runs.
    /// </summary>
    private void InitializeComponent()
    {
      this.UniversalRepositoryExplorer1.CustomAction += new CustomActionEventHandler(this.UniversalRepositoryExplorer1_CustomAction);
      this.UniversalRepositoryExplorer1.Refresh += new BasicRepositoryExplorerHandler(this.UniversalRepositoryExplorer1_Refresh);
      this.UniversalRepositoryExplorer1.Error += new ErrorEventHandler(this.UniversalRepositoryExplorer1_Error);
      this.filterByTimeCheck.CheckedChanged += new EventHandler(this.filterByTimeCheck_CheckedChanged);
      this.Load += new EventHandler(this.Page_Load);
      this.UniversalRepositoryExplorer1.BasicExplorerEvent += new BasicRepositoryExplorerHandler(this.UniversalRepositoryExplorer1_BasicExplorerEvent);
    }

    /// <summary>
    /// Shows panelgroup while the time checkbox is ticked and hides it otherwise.
    /// </summary>
    private void filterByTimeCheck_CheckedChanged(object sender, EventArgs e)
    {
      if ((sender as CheckBox).Checked)
        this.panelgroup.Visible = true;
      else
        this.panelgroup.Visible = false;
    }

    private void UniversalRepositoryExplorer1_Error(object source, ErrorEventArgs e)
    {
    }

    /// <summary>
    /// Handles two groups of actions. Pause and resume collect the IDs of all selected nodes, send
    /// them in one call against the session's info store, then refresh the first selected node's
    /// parent so the list reloads. Filter actions change FilterCompleted on the current node's data
    /// source and refresh that node.
    /// </summary>
    private void UniversalRepositoryExplorer1_CustomAction(object sender, CustomActionEventArgs args)
    {
      IUINode[] selection = args.Selection;
      if (args.ActionName.Equals(History.PAUSE_ACTION_STRING) || args.ActionName.Equals(History.RESUME_ACTION_STRING))
      {
        // With nothing selected there is nothing to pause or resume.
        if (selection.Length <= 0)
          return;
        // Example: three selected rows with IDs 12, 15 and 20 give Ids = {12, 15, 20}.
        int[] Ids = new int[selection.Length];
        for (int index = 0; index < selection.Length; ++index)
          Ids[index] = selection[index].ID;
        try
        {
          if (args.ActionName.Equals(History.PAUSE_ACTION_STRING))
            AdministrationLogic.GetInstance().PauseScheduledObjects(ClientUtils.GetInfoStore(this.GetEnterpriseSession()), Ids);
          else if (args.ActionName.Equals(History.RESUME_ACTION_STRING))
            AdministrationLogic.GetInstance().ResumePausedObjects(ClientUtils.GetInfoStore(this.GetEnterpriseSession()), Ids);
          // Only the parent of the first selected node is refreshed; if the administration call
          // throws one of the caught exceptions, this refresh is skipped.
          UIComponentFactory.RefreshNode((UniversalRepositoryExplorer) sender, (UINode) selection[0].Parent, false);
        }
        catch (BusinessObjects.Enterprise.Exception.SDKException ex)
        {
        }
        catch (BusinessObjects.Components.Explorer.Model.UREException ex)
        {
        }
      }
      else
      {
        // Any name without Filter ends here; a name that contains Filter but matches neither
        // filter constant still refreshes the node with its current setting.
        if (args.ActionName.IndexOf(History.FILTER_STRING) < 0)
          return;
        UniversalRepositoryExplorer explorer = (UniversalRepositoryExplorer) sender;
        UINode currentNode = explorer.GetListContent().CurrentNode;
        if (args.ActionName.Equals(History.FILTER_ALL_ACTION_STRING))
          ((HistoryBranchDataSource) currentNode.BranchDataSource).FilterCompleted = false;
        else if (args.ActionName.Equals(History.FILTER_COMPLETED_ACTION_STRING))
          ((HistoryBranchDataSource) currentNode.BranchDataSource).FilterCompleted = true;
        try
        {
          UIComponentFactory.RefreshNode(explorer, currentNode, false);
        }
        catch (BusinessObjects.Components.Explorer.Model.UREException ex)
        {
        }
      }
    }

    private void UniversalRepositoryExplorer1_BasicExplorerEvent(object sender, BasicRepositoryExplorerEventArgs args)
    {
    }

    /// <summary>
    /// Acts only on Refresh events; ChangeView passes the first check but has no branch of its own.
    /// The command parameter chooses which filter on the current node's data source changes before
    /// the explorer reloads, and an unknown or missing command changes nothing.
    /// </summary>
    private void UniversalRepositoryExplorer1_Refresh(object sender, BasicRepositoryExplorerEventArgs args)
    {
      if (EventTypeEnum.Refresh != args.EventType && EventTypeEnum.ChangeView != args.EventType)
        return;
      if (EventTypeEnum.Refresh == args.EventType)
      {
        UniversalRepositoryExplorer explorer = (UniversalRepositoryExplorer) sender;
        UINode currentNode = explorer.GetListContent().CurrentNode;
        // filterByTime reuses the dates InitBean parsed earlier in this request, which keep their
        // default value if the calendar fields were missing, unparsable or not enabled;
        // filterByTimeOff applies the default m_dummyDate pair.
        if (History.COMMAND_FILTER_OWNER.Equals(this.Request[History.COMMAND_NAME]))
        {
          try
          {
            ((HistoryBranchDataSource) currentNode.BranchDataSource).OwnerFilter = this.GetEnterpriseSession().UserInfo.UserName;
          }
          catch (BusinessObjects.Enterprise.Exception.SDKException ex)
          {
          }
        }
        else if (History.COMMAND_FILTER_OWNER_OFF.Equals(this.Request[History.COMMAND_NAME]))
          ((HistoryBranchDataSource) currentNode.BranchDataSource).OwnerFilter = "";
        else if (History.COMMAND_FILTER_TIME.Equals(this.Request[History.COMMAND_NAME]))
          ((HistoryBranchDataSource) currentNode.BranchDataSource).FilterDates(this.m_startDate, this.m_endDate);
        else if (History.COMMAND_FILTER_TIME_OFF.Equals(this.Request[History.COMMAND_NAME]))
          ((HistoryBranchDataSource) currentNode.BranchDataSource).FilterDates(this.m_dummyDate, this.m_dummyDate);
      }
    }
  }
}
