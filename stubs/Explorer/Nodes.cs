// Stand-in for the BusinessObjects Enterprise platform: the Explorer's nodes (root nodes that a page configures, the
// nodes of the list and tree), column lists, cells, selection controllers and toolbar items.
using System;
using System.Collections;
using System.Collections.Generic;
using BusinessObjects.Components.Explorer.Model;
using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.UI;

namespace BusinessObjects.Components.Explorer.UI
{
	/// <summary>How the explorer talks to its page (the stand-in always posts the page's form).</summary>
	public enum CommunicationModeEnum
	{
		JavaScript,
		CAF,
		Dsp,
		HTTP,
		Page,
		SubmitPerResource,
		UploadFormParts
	}

	public enum ViewModeEnum
	{
		/// <summary>The list of the current node.</summary>
		List,

		/// <summary>The tree of the containers beside the list.</summary>
		TreeList
	}

	public enum CachingMode
	{
		AllExceptCurrent
	}

	/// <summary>A node of the explorer (a row, or the node whose rows are listed).</summary>
	public interface IUINode
	{
		int ID { get; }
		string Kind { get; }
		IUINode Parent { get; }
	}

	/// <summary>Decides which rows get a selection box.</summary>
	public interface NodeSelectionController
	{
		bool IsSelectable(IUINode node);
	}

	/// <summary>Decides whether the search box applies to a node.</summary>
	public interface INodeSearchableController
	{
		bool IsSearchable(IUINode node);
	}

	/// <summary>A node over a data node.</summary>
	[Serializable]
	public class BaseUINode : IUINode
	{
		internal DataNode data = new DataNode(null);
		internal BusinessObjects.Components.Explorer.UI.Impl.UINode parent;

		public int ID { get { return data.ID; } }
		public string Kind { get { return data.Kind; } }
		public IUINode Parent { get { return parent; } }
	}
}

namespace BusinessObjects.Components.Explorer.UI.Impl
{
	/// <summary>A node of the explorer: its data, the data source of its children, the paging result of the children
	/// and the children of the current page.</summary>
	[Serializable]
	public class UINode : BaseUINode
	{
		private readonly ArrayList children = new ArrayList();
		private readonly ArrayList cachedChildren = new ArrayList();
		internal IBranchDataSource branchDataSource;
		internal ColumnList columns;
		internal NodeSelectionController selectionController;
		private readonly UINodeFactory nodeFactory;

		internal UINode()
		{
			columns = new ColumnList();
			nodeFactory = new UINodeFactory();
			CachedPageNumber = -1;
		}

		/// <summary>A node below the parent; without a data source it takes one from the parent's data source.</summary>
		public UINode(UINode parent, DataNode dataNode, IBranchDataSource branchDataSource, IPagingResult pagingResult, ColumnList columns,
			IList children, NodeSelectionController selectionController, INodeSearchableController searchableController, UINodeFactory nodeFactory)
		{
			this.parent = parent;
			data = dataNode ?? new DataNode(null);
			this.branchDataSource = branchDataSource;
			PagingResult = pagingResult;
			this.columns = columns ?? (parent == null ? new ColumnList() : parent.columns);
			if (children != null)
				this.children.AddRange(children);
			this.selectionController = selectionController;
			this.nodeFactory = nodeFactory ?? new UINodeFactory();
			CachedPageNumber = -1;
		}

		/// <summary>The data source of the children.</summary>
		public IBranchDataSource BranchDataSource
		{
			get
			{
				FolderBranchDataSource above = parent == null ? null : parent.BranchDataSource as FolderBranchDataSource;
				if (branchDataSource == null && above != null && !(this is BaseRootNode))
					branchDataSource = above.CreateChild();
				return branchDataSource;
			}
		}

		public IPagingResult PagingResult { get; set; }

		public object GetProperty(string name) { return data.GetProperty(name); }

		public void AddChild(UINode child) { children.Add(child); }

		public void ClearChildren() { children.Clear(); }

		/// <summary>The page of the children kept in CachedPagedChildren (-1: none).</summary>
		public int CachedPageNumber { get; set; }

		public IList CachedPagedChildren { get { return cachedChildren; } }

		public ColumnList Columns { get { return columns; } }

		public UINodeFactory NodeFactory { get { return nodeFactory; } }

		internal DataNode Data { get { return data; } }

		internal IList Children { get { return children; } }

		/// <summary>The root node above (or this one).</summary>
		internal BaseRootNode Root
		{
			get
			{
				UINode n = this;
				while (n != null && !(n is BaseRootNode))
					n = n.parent;
				return (BaseRootNode)n;
			}
		}

		/// <summary>What the row's selection box posts: the data node's selection value, else the id of an object or
		/// the name of a row that is none.</summary>
		internal string SelectionValue
		{
			get { return data.SelectionValue ?? (string.IsNullOrEmpty(data.Kind) ? data.Name : data.ID.ToString()); }
		}

		internal bool IsSelectable
		{
			get
			{
				NodeSelectionController c = selectionController ?? (parent == null || parent.Root == null ? null : parent.Root.selectionController);
				return c == null || c.IsSelectable(this);
			}
		}
	}

	/// <summary>Makes the nodes of the rows.</summary>
	[Serializable]
	public class UINodeFactory
	{
		internal UINode CreateNode(UINode parent, DataNode data)
		{
			return new UINode(parent, data, null, null, parent.Columns, new ArrayList(), null, null, this);
		}
	}

	/// <summary>A root of the explorer: the object it starts from, the kinds it lists (include kinds: all when none)
	/// and opens (container kinds: Folder and FavoritesFolder unless changed), its columns and data sources.</summary>
	[Serializable]
	public class BaseRootNode : UINode
	{
		internal readonly List<string> IncludeKinds = new List<string>();
		internal readonly List<string> ContainerKinds = new List<string>(new string[] { "Folder", "FavoritesFolder" });
		internal string StartLocation;

		internal BaseRootNode(int id, string title, string kind)
		{
			data.ID = id;
			data.Name = title;
			data.Kind = kind;
			branchDataSource = new FolderBranchDataSource();
			columns.Add(new Column(new ColumnInfo(), ColumnDefinition.Name));
			ShowContainerTypesFirst = true;
		}

		public void AddIncludeKind(string kind) { if (!IncludeKinds.Contains(kind)) IncludeKinds.Add(kind); }

		public void ClearIncludeKinds() { IncludeKinds.Clear(); }

		public void AddContainerKind(string kind) { if (!ContainerKinds.Contains(kind)) ContainerKinds.Add(kind); }

		public void ClearContainerKinds() { ContainerKinds.Clear(); }

		public ColumnList ListColumns { get { return columns; } }

		public NodeSelectionController SelectionController
		{
			get { return selectionController; }
			set { selectionController = value; }
		}

		/// <summary>The data source of the root's children (a FolderBranchDataSource unless set).</summary>
		public IBranchDataSource DataSource
		{
			get { return branchDataSource; }
			set { branchDataSource = value; }
		}

		public IContainerDataSource ContainerDataSource { get; set; }

		/// <summary>Lists the containers before the other children.</summary>
		public bool ShowContainerTypesFirst { get; set; }

		/// <summary>The id of the node to open first (none when not a positive id).</summary>
		public void SetStartLocation(string location) { StartLocation = location; }

		public string Title
		{
			get { return data.Name; }
			set { data.Name = value; }
		}
	}

	/// <summary>A root node over an object of the repository (title and kind are read from it when not given).</summary>
	[Serializable]
	public class RootNode : BaseRootNode
	{
		public RootNode(int id) : base(id, null, null) { }

		public RootNode(int id, string kind, string title) : base(id, title, kind) { }

		public RootNode(int id, string title, string kind, RootNodeIcon icon) : base(id, title, kind) { }
	}

	/// <summary>The icon of a root node, by kind.</summary>
	[Serializable]
	public class RootNodeIcon
	{
		public RootNodeIcon(string kind) { }
	}

	/// <summary>The node of a search: the rows found below the node searched.</summary>
	[Serializable]
	public class SearchUINode : UINode
	{
		private readonly UINode baseNode;

		internal SearchUINode(UINode baseNode, string text)
			: base(baseNode, new DataNode(null), baseNode.BranchDataSource, baseNode.PagingResult, baseNode.Columns, null, null, null, baseNode.NodeFactory)
		{
			this.baseNode = baseNode;
			data.ID = baseNode.ID;
			data.Kind = baseNode.Kind;
			Text = text;
		}

		public UINode BaseNode { get { return baseNode; } }

		internal string Text { get; private set; }

		/// <summary>A page's CustomSearch handler made the rows.</summary>
		internal bool Handled { get; set; }
	}

	/// <summary>The columns of a list.</summary>
	[Serializable]
	public class ColumnList
	{
		private readonly ArrayList items = new ArrayList();

		public void Add(IColumn column) { items.Add(column); }

		public void Clear() { items.Clear(); }

		public IColumn Get(int index) { return (IColumn)items[index]; }

		public int Size() { return items.Count; }

		public IEnumerator Enumerator() { return items.GetEnumerator(); }

		/// <summary>The column the list is sorted on at first (by name when none).</summary>
		public IColumn InitialSortedColumn { get; set; }

		public SortDirection SortDirection { get; set; }

		internal ArrayList Items { get { return items; } }
	}

	/// <summary>The content of a cell: markup (the columns encode their text).</summary>
	[Serializable]
	public class CellValue
	{
		public enum ValueType
		{
			TEXT,
			HTML,
			HTML_STRING,
			Html,
			HyperlinkWithOutParentheses
		}

		private readonly string value;

		public CellValue(ValueType type, string value) { this.value = value; }

		internal string Value { get { return value; } }
	}
}

namespace BusinessObjects.Components.Explorer.UI.ToolBar
{
	public enum LabelType
	{
		None,
		DisplayName
	}

	public enum TooltipType
	{
		Tooltip
	}

	/// <summary>An item of a toolbar.</summary>
	[Serializable]
	public class ToolbarComponent
	{
		public static readonly ToolbarComponent TOOLBAR_SPACER = new ToolbarSpacer();
		public static readonly ToolbarComponent TOOLBAR_RIGHT_ALIGNER = new ToolbarRightAligner();
	}

	[Serializable]
	public class ToolbarSpacer : ToolbarComponent
	{
	}

	[Serializable]
	public class ToolbarSeparator : ToolbarComponent
	{
	}

	/// <summary>The items after it go to the right end of the toolbar.</summary>
	[Serializable]
	public class ToolbarRightAligner : ToolbarComponent
	{
	}

	/// <summary>A labelled group of toolbar items.</summary>
	[Serializable]
	public class ToolbarMenu : ToolbarComponent
	{
		private readonly IList items;

		public ToolbarMenu(IList items) { this.items = items; }

		public string Label { get; set; }

		internal IList Items { get { return items; } }
	}
}
