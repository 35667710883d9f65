// Stand-in for the BusinessObjects Enterprise platform: the Explorer's model (columns' contract, data source
// contracts, sort order, search types, errors) and the client actions that columns and toolbars name.
using System;
using System.Collections;
using BusinessObjects.Components.Explorer.Model.Impl;

namespace BusinessObjects.Components.Explorer.Model
{
	/// <summary>A column of the Explorer's list (BaseColumn): fills the data node of a row.</summary>
	public interface IColumn
	{
		/// <summary>Fills the node with what the cell needs from the repository object (null for rows that are not objects).</summary>
		void PopulateDataNode(DataNode node, object infoObject, Hashtable infoObjects);
	}

	public enum SortDirection
	{
		Ascending,
		Descending
	}

	/// <summary>A data source that lists the children of a node (FolderBranchDataSource).</summary>
	public interface IBranchDataSource
	{
	}

	/// <summary>A data source that describes the containers of the listed children.</summary>
	public interface IContainerDataSource
	{
	}

	/// <summary>A search type that the search box offers (the id goes back with the search).</summary>
	[Serializable]
	public class CSearchType
	{
		private readonly string id, label;

		public CSearchType(string id, string label, bool custom)
		{
			this.id = id;
			this.label = label;
		}

		internal string Id { get { return id; } }
		internal string Label { get { return label; } }
	}

	/// <summary>An error of the Explorer.</summary>
	public class UREException : Exception
	{
		public UREException(string message) : base(message) { }
	}
}

namespace BusinessObjects.Components.Explorer.Model.Actions
{
	/// <summary>A client action named by a column: a link on the cell calls the page's client-action function.</summary>
	[Serializable]
	public class ClientActionKind
	{
		/// <summary>The action applies to the kind of the row's object.</summary>
		public const string ACTIONTYPE_KIND = "kind";

		private readonly string name;

		public ClientActionKind(string name, string type) { this.name = name; }

		internal string Name { get { return name; } }
	}

	/// <summary>A toolbar button for a client action of the repository (by CUID or name).</summary>
	[Serializable]
	public class ClientActionOverride
	{
		internal readonly string ActionId, Label;
		internal readonly bool Enabled;

		public ClientActionOverride(string actionId, bool isDefault, string usage, bool showAsSubMenu, bool enabled,
			BusinessObjects.Components.Explorer.UI.ToolBar.LabelType labelType, string label,
			BusinessObjects.Components.Explorer.UI.ToolBar.TooltipType tooltipType, string tooltip)
		{
			ActionId = actionId;
			Enabled = enabled;
			Label = label;
		}
	}

	/// <summary>The client actions of a usage (SI_ACTION_USAGE of the repository's client actions), for a toolbar.</summary>
	[Serializable]
	public class ClientActionUsage
	{
		internal readonly string Name;
		internal bool ShowAsSubMenu;
		internal ClientActionUsage(string name) { Name = name; }
	}

	/// <summary>Builds a toolbar entry for the client actions of a usage.</summary>
	public class ClientActionUsageBuilder
	{
		private readonly ClientActionUsage usage;

		public ClientActionUsageBuilder(string usage) { this.usage = new ClientActionUsage(usage); }

		public void setShowAsSubMenu(bool value) { usage.ShowAsSubMenu = value; }

		public ClientActionUsage Usage { get { return usage; } }
	}

	/// <summary>Kinds of repository object.</summary>
	public class Kinds_Fields
	{
		public const string CRYSTAL_REPORT = "CrystalReport";
	}
}
