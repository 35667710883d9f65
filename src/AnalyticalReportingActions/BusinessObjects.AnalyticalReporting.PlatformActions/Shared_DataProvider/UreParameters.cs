/*
 * Holds the root nodes, view mode, toolbar entries and list columns that configure the Explorer
 * control hosted inside an action dialog. Values are set once in the constructor and only read
 * afterwards through getters.
 */
using System;
using System.Collections;
using BusinessObjects.Components.Explorer.UI;
using BusinessObjects.Components.Explorer.UI.Impl;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider
{
	/// <summary>
	/// This class defines the parameters for BusinessObjects.Components.Explorer.UI.Explorer to
	/// host inside action dialog.
	/// </summary>
	[Serializable]
#pragma warning disable 1591
	public class UreParameters
	{
		private IList rootNodes;
		private ViewModeEnum viewMode;
		private IList toolbar;
		private ColumnList listColumns;

		/// <summary>
		/// No argument is checked for null. Each one is stored as passed, and its matching property
		/// returns it unchanged.
		/// </summary>
		public UreParameters(IList rootNodes, ViewModeEnum viewMode, IList toolbar, ColumnList listColumns)
		{
			this.rootNodes = rootNodes;
			this.viewMode = viewMode;
			this.toolbar = toolbar;
			this.listColumns = listColumns;
		}

		public IList RootNodes
		{
			get
			{
				return rootNodes;
			}
		}

		public ViewModeEnum ViewMode
		{
			get
			{
				return viewMode;
			}
		}

		public IList Toolbar
		{
			get
			{
				return toolbar;
			}
		}

		public ColumnList ListColumns
		{
			get
			{
				return listColumns;
			}
		}
#pragma warning restore 1591
	}
}
