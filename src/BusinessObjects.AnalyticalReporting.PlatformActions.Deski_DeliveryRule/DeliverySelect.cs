/*
 * Shows a repository explorer in which the user picks a single desktop document. Page_Load depends
 * on values the delivery rule page left in session: the enterprise session, both locales and the
 * stylesheet URL. InitBean builds the column list, two root nodes (Favorites and Public Folders)
 * and a search toolbar, and reads page sizes from user preferences. PopulateUREControl then copies
 * all of these into the explorer control, so InitBean's data must exist first. Selection is
 * limited by LocalSelectionController, which makes folder kinds unselectable, so only listed
 * documents can be picked.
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
using System.IO;

using CrystalDecisions.Enterprise;
using CeKind = CrystalDecisions.Enterprise.InfoStore.CeKind;

using BusinessObjects.AnalyticalReporting.Shared;

using WebUtil=BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.Enterprise.WebUtil.components.clientaction;
using BusinessObjects.WebControls.Explorer.Components;
using BusinessObjects.WebControls.Explorer.Events;
using BusinessObjects.WebControls.Explorer.Util;
using BusinessObjects.Enterprise.Desktop;
using Ajax = BusinessObjects.Ajax;

using System.Resources;
using System.Globalization;
using BusinessObjects.Components.Explorer.Model;
using BusinessObjects.Components.Explorer.Model.Impl.KindConfigMap;
using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.Util;
using BusinessObjects.Components.Explorer.UI.ToolBar;
using BusinessObjects.Components.Explorer.UI;
using BusinessObjects.Components.Explorer.UI.Impl;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Deski_DeliveryRule
{
	/// <summary>
	/// Page that lets the user pick a document from the repository.
	/// </summary>
	[Serializable]
	public class DeliverySelect : ClientActionPage
	{
		private EnterpriseSession m_enterpriseSession = null;
		private IList m_preSelectedIds = null;
		private ArrayList m_rootNodes = null;
		private ArrayList m_toolbar = null;
		private string m_appServiceURL = null;
		private ColumnList m_listColumns = null;
		/// <summary>
		/// Page sizes taken from user preferences: the tree value becomes TreeChildrenThreshold and
		/// the list value becomes ItemsPerPage.
		/// </summary>
		private int m_treeItemsPerPage;
		private int m_listItemsPerPage;

        protected Delivery deliveryRuleObject = new Delivery();
        protected UniversalRepositoryExplorer UREPubSource;
        protected System.Web.UI.HtmlControls.HtmlInputHidden deltaId;
        protected System.Web.UI.HtmlControls.HtmlInputHidden ts;
        protected System.Globalization.CultureInfo pvl;
        protected System.Globalization.CultureInfo pl;

        protected ActionResourceSet rSet = null;
        protected string styleSheetCssUrl = "";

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
			this.UREPubSource.Error += new BusinessObjects.WebControls.Explorer.Events.ErrorEventHandler(this.UREPubSource_Error);
		}
		#endregion

        private void Page_Load(object sender, System.EventArgs e)
        {
            Response.Expires = 0;
            // The cast yields null rather than throwing if the session has no stylesheet URL.
            this.styleSheetCssUrl = Session["styleSheetCssUrl"] as string;
            
            CultureInfo locale = GetProductLocale(Request);
            this.rSet = Utility.GetResourceSet(locale);
                            
            this.m_appServiceURL = Request[ActionHelper.APP_SERVICE_URL_PARAM];

            // The enterprise session must be loaded before InitBean runs, because InitBean
            // dereferences it to find the user's Favorites folder.
            this.m_enterpriseSession = (EnterpriseSession)Session["es"];
			
            base.Init(Request);
            this.PopulateUREControl();
                        
            deltaId.Value = base.GetTempObjectID();
            ts.Value = base.GetLastUpdateTS();
        }

        private void PopulateUREControl()
        {
            //Configure UREControl
            UREPubSource.CommunicationMode = CommunicationModeEnum.JavaScript;

            // Configured for a single, retained selection. "selectItem" is the name of the client
            // script function called when an item is chosen.
            UREPubSource.EnterpriseSession = Session["es"];
            UREPubSource.ShowToolbar = true;
            UREPubSource.ShowSearch = true;
            UREPubSource.ShowNavigation = false;
            UREPubSource.ShowScrollBars = true;
            UREPubSource.AllowMultipleSelection = false;
            UREPubSource.RetainSelection = true;
            UREPubSource.CacheQueryResults = true;
            UREPubSource.OnSelect = "selectItem";
            UREPubSource.CafApplicationKind = this.AppKind;
            UREPubSource.Toolbars = this.Toolbar;
            UREPubSource.ShowSuperRootNode = false;
            UREPubSource.ShowOnlyContainerKindsInTree = true;
            UREPubSource.ViewMode = this.ViewMode;
            UREPubSource.RootNodes = this.RootNodes;
            UREPubSource.ItemsPerPage = this.ItemsPerPage;
            UREPubSource.TreeChildrenThreshold = this.TreeChildrenThreshold;
            UREPubSource.ListColumns = this.ListColumns;
            UREPubSource.PreferredViewingLocale = (CultureInfo) Session["pvl"];
            UREPubSource.ProductLocale = (CultureInfo) Session["pl"];
            // Every collection assigned here is built in InitBean; if InitBean has not run, these
            // properties are null.
            UREPubSource.AjaxMode = Ajax.Util.AjaxMode.NavigationOnly;
        }

		/// <summary>
		/// Builds a checkbox column plus the title column and shares them across both root nodes.
		/// Each node shows folders as containers and lists only folders and FullClient documents.
		/// Favorites also allows favorites folders.
		/// </summary>
		protected override void InitBean(HttpRequest Request)
		{
			string kindFullClient = CrystalDecisions.Enterprise.InfoStore.CeKind.FullClient;
			try
			{
				this.m_listColumns = new ColumnList();            
				this.m_listColumns.Add(new Column(ColumnDefinition.Checkbox));
				ColumnInfo nameColInfo = new ColumnInfo();
				nameColInfo.Header = rSet.GetString("shared.common.title");
				nameColInfo.ShowKindIcon = true;
				nameColInfo.DrillDownOnContainerKind = true;
                // The title column formats instance times with the locale derived from this
                // request and enterprise session.
                InstanceNameCustomColumn colInstances = new InstanceNameCustomColumn(nameColInfo, ActionHelper.GetLocale(Request, m_enterpriseSession));
				this.m_listColumns.Add(colInstances);
                    
				this.m_rootNodes = new ArrayList();
				RootNode favoritesNode = new RootNode(this.m_enterpriseSession.UserInfo.GetPersonalObjectId(CrystalDecisions.Enterprise.InfoStore.CeKind.FAVORITESF), CrystalDecisions.Enterprise.InfoStore.CeKind.FAVORITESF, this.rSet.GetString("common.folder.favorites"));
				this.m_rootNodes.Add(favoritesNode);				
				favoritesNode.SelectionController = new LocalSelectionController();            
				favoritesNode.ClearContainerKinds();            
				favoritesNode.AddContainerKind(CrystalDecisions.Enterprise.InfoStore.CeKind.FOLDER);
				favoritesNode.AddIncludeKind(CrystalDecisions.Enterprise.InfoStore.CeKind.FOLDER);
				favoritesNode.AddContainerKind(CrystalDecisions.Enterprise.InfoStore.CeKind.FAVORITESF);
				favoritesNode.AddIncludeKind(CrystalDecisions.Enterprise.InfoStore.CeKind.FAVORITESF);
				favoritesNode.AddIncludeKind(kindFullClient);
				this.SetColumns(favoritesNode);

				RootNode publicFoldersNode= new RootNode(CrystalDecisions.Enterprise.InfoStore.CeSecurityID.Folder.ROOT);
				this.m_rootNodes.Add(publicFoldersNode);
				publicFoldersNode.Title = this.rSet.GetString("common.folder.public");
				publicFoldersNode.SelectionController = new LocalSelectionController();
				publicFoldersNode.ClearContainerKinds();
				publicFoldersNode.AddContainerKind(CrystalDecisions.Enterprise.InfoStore.CeKind.FOLDER);
				publicFoldersNode.AddIncludeKind(CrystalDecisions.Enterprise.InfoStore.CeKind.FOLDER);
				publicFoldersNode.AddIncludeKind(kindFullClient);
				this.SetColumns(publicFoldersNode);
                        
                     
				ArrayList searchToolbar = new ArrayList();
				Control searchCtrl = new SearchControl();
				searchToolbar.Add(searchCtrl);
				this.m_toolbar = new ArrayList();            
				this.m_toolbar.Add(searchToolbar);

				WebUtil.clientaction.UserPreferenceData userPrefInfo = UserPreference.GetUserPrefParameters(Request, ActionHelper.USER_PREF_PARAM);
				// Int32.Parse throws FormatException if a stored preference value is not a whole
				// number.
				m_treeItemsPerPage = Int32.Parse(userPrefInfo.Max_Page_Objects_Ure_Tree);
				m_listItemsPerPage = Int32.Parse(userPrefInfo.Max_Page_Objects_Ure);
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Replaces the node's columns with the same column objects held in m_listColumns, so both
		/// root nodes share one set of column instances.
		/// </summary>
		private void SetColumns(RootNode node)
		{
			node.ListColumns.Clear();
			IEnumerator colIter = this.m_listColumns.Enumerator();
			while (colIter.MoveNext())
			{
				node.ListColumns.Add((IColumn)colIter.Current);
			}
		}
             
		public string AppKind
		{
			get
			{
				return Request[ActionHelper.APP_KIND_PARAM];
			}
		}
		
		public EnterpriseSession GetEnterpriseSession()
		{
			return this.m_enterpriseSession;
		}
		
		public ColumnList ListColumns
		{
			get
			{ return this.m_listColumns;}
		}
		
		public IList RootNodes
		{
			get { return this.m_rootNodes; }
		}
		
		public IList Toolbar
		{
			get { return this.m_toolbar; }
		}

		/// <summary>
		/// Always JavaScript, matching the mode PopulateUREControl sets on the control directly.
		/// </summary>
		public CommunicationModeEnum CommunicationMode
		{
			get
			{
				return CommunicationModeEnum.JavaScript;
			}
		}
		                
		public ViewModeEnum ViewMode 
		{
			get { return ViewModeEnum.TreeList; }
		}
		
		public int ItemsPerPage
		{
			get{ return m_listItemsPerPage;}
		}
		
		public int TreeChildrenThreshold
		{
			get{ return m_treeItemsPerPage;}
		}
		
		private void UREPubSource_Error(object source, BusinessObjects.WebControls.Explorer.Events.ErrorEventArgs e)
		{
		}

		///Decides which nodes can be selected
		public class LocalSelectionController : NodeSelectionController
		{
			/// <summary>
			/// Returns false for FOLDER and FAVORITESF kinds and true for every other kind, so only
			/// documents can be selected.
			/// </summary>
			public bool IsSelectable(IUINode node)
			{
				//Folders and favorites folders are not selectable; all other kinds are
				return !((node.Kind.Equals(CrystalDecisions.Enterprise.InfoStore.CeKind.FAVORITESF))||(node.Kind.Equals(CrystalDecisions.Enterprise.InfoStore.CeKind.FOLDER)));
			}							   
		}
	}
}
