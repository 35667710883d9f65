/*
 * Builds the view model for a list of documents on recipient mapping pages from an HTTP request
 * and a collection of document IDs. The constructor reads the service URL, opens the enterprise
 * session and resolves both locales. It then creates one root node per document ID, each limited
 * to Crystal report kinds and sharing a single name column. The properties expose what it built,
 * plus fixed settings for page communication and list view.
 */
using System;

using System.Collections;
using System.Globalization;

using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.Enterprise.WebUtil.components.model;

using CrystalDecisions.Enterprise;

using BusinessObjects.Components.Explorer.Model.Actions;
using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.UI;
using BusinessObjects.Components.Explorer.UI.Impl;
using BOsE.JSP.Localization;
using Kinds_Fields = BusinessObjects.Components.Explorer.Model.Actions.Kinds_Fields;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization
{
	/// <summary>
	/// Superclass for recipient mapping UREs
	/// </summary>
	public class BaseRecipientMappingURE
	{
		CrystalDecisions.Enterprise.EnterpriseSession m_enterpriseSession = null;
		ArrayList m_rootNodes = null;
		ArrayList m_toolbar = null;
		string m_appServiceURL = null;
		CultureInfo m_preferredViewingLocale = null;
		CultureInfo m_productLocale = null;
		ColumnList m_listColumns = null;

		public BaseRecipientMappingURE(System.Web.HttpRequest request, ICollection docIds) : base ()
		{
			m_appServiceURL = request[ActionHelper.APP_SERVICE_URL_PARAM];

			// If the session cannot be obtained, an error message is created and the constructor
			// returns at once, leaving the locales, root nodes, columns and toolbar null.
			try
			{
				m_enterpriseSession = ActionHelper.GetEnterpriseSession(request);
			}
			catch (BusinessObjects.Enterprise.Exception.SDKException be)
			{
				BasicPage.CreateErrorMessage(be.Message);
				return;
			}

			m_productLocale = ActionHelper.GetLocale ( request, m_enterpriseSession );
			m_preferredViewingLocale = ActionHelper.GetPreferredViewingLocale ( request, m_enterpriseSession );

			//create the document root nodes
			m_rootNodes = new ArrayList();

			ColumnInfo colInfo = new ColumnInfo ();
			colInfo.Header = personalizationshared.GetString ("common.header.title",m_productLocale);
			colInfo.ShowKindIcon = true;

			// This must come after the locale lookup above, because ProductLocale returns
			// m_productLocale. The single column instance is shared by every root node and by
			// m_listColumns.
			InstanceNameCustomColumn instanceNameColumn = new InstanceNameCustomColumn (colInfo, ProductLocale);

			RootNode rn;
			foreach (object o in docIds)
			{
				// Each ID is turned into a string and parsed as an int, so an ID whose text isn't
				// an integer throws a FormatException and ends construction.
				rn = new RootNode (int.Parse (o.ToString() ));
				m_rootNodes.Add ( rn );

				NodeSelectionController nsc = new NodeSelectionControllerExtended();
				rn.SelectionController = nsc;

				// Clearing first makes Crystal reports the only container kind.
				rn.ClearContainerKinds();
				rn.AddContainerKind (Kinds_Fields.CRYSTAL_REPORT);
				rn.AddIncludeKind (Kinds_Fields.CRYSTAL_REPORT);

				// Clearing first leaves the name column as the node's only column.
				rn.ListColumns.Clear();
				rn.ListColumns.Add (instanceNameColumn);
			}


			// create list columns
			m_listColumns = new ColumnList ();
			m_listColumns.Add (instanceNameColumn);


			//create toolbar buttons
			m_toolbar = new ArrayList ();
			//the toolbar is a list of lists, each sublist being a group of toolbar items.
			// grid menu.
			ArrayList browse = new ArrayList();
			// The toolbar holds a single group, and that group is empty.
			m_toolbar.Add ( browse );
		}

		#region getters and setters

		public String AppServiceURL
		{
			get { return m_appServiceURL; }
		}

		public CrystalDecisions.Enterprise.EnterpriseSession EnterpriseSession
		{
			get { return m_enterpriseSession; }
		}

		public IList RootNodes
		{
			get { return m_rootNodes; }
		}

		public IList Toolbar
		{
			get { return m_toolbar; }
		}

		public ColumnList ListColumns
		{
			get { return m_listColumns; }
		}

		public CommunicationModeEnum CommunicationMode
		{
			get { return CommunicationModeEnum.Page; }
		}

		public ViewModeEnum ViewMode
		{
			get { return ViewModeEnum.List; }
		}

		public int ItemsPerPage
		{
			// With three document IDs there are three root nodes, so each page holds three items.
			get { return m_rootNodes.Count; } // we display all sub objects on one page as we have them all here.
		}

		public int TreeChildrenThreshold
		{
			get { return 10; }
		}

		public CultureInfo ProductLocale
		{
			get { return this.m_productLocale; }
		}

		public CultureInfo PreferredViewingLocale
		{
			get { return this.m_preferredViewingLocale; }
		}

		#endregion
	}
}
