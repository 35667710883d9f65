// Stand-in for the BusinessObjects Enterprise platform: the Explorer control (UniversalRepositoryExplorer), a WebForms
// control that lists the children of a node of the repository (queried from the InfoStore of the session) as a plain
// HTML table, with a tree of the containers beside it, a toolbar, paging links and selection boxes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BusinessObjects.Components.Explorer.Model;
using BusinessObjects.Components.Explorer.Model.Actions;
using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.UI;
using BusinessObjects.Components.Explorer.UI.Impl;
using BusinessObjects.Components.Explorer.UI.ToolBar;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.Explorer.DataBase;
using BusinessObjects.WebControls.Explorer.Events;
using BusinessObjects.WebControls.Explorer.UI.Toolbar;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.WebControls.Explorer.Components
{
	/// <summary>What the explorer lists: the current node.</summary>
	public class ListContent
	{
		private readonly UINode node;

		internal ListContent(UINode node) { this.node = node; }

		public UINode CurrentNode { get { return node; } }
	}

	/// <summary>The search box of a toolbar, with the search types it offers (CSearchType).</summary>
	public class SearchControl : Control
	{
		public IList SearchTypes { get; set; }
	}

	/// <summary>
	/// Lists the children of a node of the repository. The page declares it in markup and, in Page_Load, gives it the
	/// session (EnterpriseSession; the session of the request when none), the root nodes, columns, view mode, toolbars
	/// and paging. The InfoStore of that session is queried through the data source of the current node
	/// (FolderBranchDataSource: SELECT ... WHERE &lt;GetSQLWhereClause&gt;), or the rows come from the node's paging result.
	/// It renders a div with:
	/// - hidden fields &lt;UniqueID&gt;$cmd (the command to post), $loc (root index ':' node id; root index -1 is the list
	///   of the root nodes) and $page (from 0), and the script functions &lt;ClientID&gt;_post(command), which posts the
	///   form with a command, and &lt;ClientID&gt;_selection(), the selected values;
	/// - the toolbars, the tree (TreeList) and the table with a selection box per selectable row (name &lt;UniqueID&gt;$sel,
	///   value: the object's id, or the row's selection value; a click calls OnSelect(value, checked, kind)).
	/// Client actions (toolbar buttons, cells of columns with a ClientAction) call OnCafInvocation(actionId, values).
	/// On a post with a command, after the page's Load: 'refresh' raises Refresh and BasicExplorerEvent;
	/// 'open:r:id' and 'page:n' move and raise AsyncRefresh; 'custom:name' raises CustomAction with the selected rows;
	/// 'delete' deletes the selected objects, then raises Refresh; 'search' lists what the search finds (a CustomSearch
	/// handler makes the rows; else the names below the current node that hold the text, fields $stext and $stype).
	/// Errors raise Error and are shown in the control.
	/// </summary>
	public class UniversalRepositoryExplorer : WebControl
	{
		private UINode current, superRoot;
		private int rootIndex, nodeId, page;
		private bool stateRead;
		private string searchText, searchType;
		private string[] selected = new string[0];
		private readonly List<string> errors = new List<string>();

		#region configuration
		public object EnterpriseSession { get; set; }
		public IList RootNodes { get; set; }
		public ColumnList ListColumns { get; set; }
		public ViewModeEnum ViewMode { get; set; }
		public IList Toolbars { get; set; }
		public string StartLocation { get; set; }

		/// <summary>Rows per page (0: all).</summary>
		public int ItemsPerPage { get; set; }

		/// <summary>Containers per level of the tree (0: all).</summary>
		public int TreeChildrenThreshold { get; set; }

		public bool AllowMultipleSelection { get; set; }
		public bool RetainSelection { get; set; }
		public bool CacheQueryResults { get; set; }
		public CultureInfo ProductLocale { get; set; }
		public CultureInfo PreferredViewingLocale { get; set; }
		public CommunicationModeEnum CommunicationMode { get; set; }
		public BusinessObjects.Ajax.Util.AjaxMode AjaxMode { get; set; }
		public CachingMode CachingMode { get; set; }
		public string CafApplicationKind { get; set; }
		public string OnSelect { get; set; }
		public string OnCafInvocation { get; set; }
		public string OnAdvancedSearch { get; set; }
		public bool ShowToolbar { get; set; }
		public bool ShowSearch { get; set; }
		public bool ShowNavigation { get; set; }
		public bool ShowScrollBars { get; set; }
		public bool ShowSuperRootNode { get; set; }
		public bool ShowOnlyContainerKindsInTree { get; set; }
		public string SuperRootTitle { get; set; }
		public string TableStyleClass { get; set; }
		public string RowStyleClass { get; set; }
		public string RowAlternatingStyleClass { get; set; }
		public string RowSelectedFocusedStyleClass { get; set; }
		public string RowSelectedUnfocusedStyleClass { get; set; }
		public string HeadingRowStyleClass { get; set; }
		public string CellStyleClass { get; set; }
		public string HeaderStyleClass { get; set; }

		/// <summary>The width, as CSS (e.g. 100%).</summary>
		public new string Width
		{
			get { return base.Width.ToString(); }
			set { base.Width = Unit.Parse(value, CultureInfo.InvariantCulture); }
		}
		#endregion

		#region events
		public event ErrorEventHandler Error;
		public event BasicRepositoryExplorerHandler Refresh;
		public event BasicRepositoryExplorerHandler BasicExplorerEvent;
		public event ActionEventHandler AsyncRefresh;
		public event CustomActionEventHandler CustomAction;
		public event CustomSearchEventHandler CustomSearch;
		#endregion

		/// <summary>The current node (after the page has configured the explorer).</summary>
		public ListContent GetListContent()
		{
			EnsureCurrent();
			return new ListContent(current);
		}

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		private string Field(string name) { return UniqueID + "$" + name; }

		private string Posted(string name) { return Context == null ? null : Context.Request.Form[Field(name)]; }

		private IList Roots { get { return RootNodes ?? new ArrayList(); } }

		private InfoStore Store
		{
			get
			{
				CrystalDecisions.Enterprise.EnterpriseSession es = EnterpriseSession as CrystalDecisions.Enterprise.EnterpriseSession;
				if (es == null && Context != null)
					es = ActionHelper.GetEnterpriseSession(Context.Request);
				if (es == null)
					throw new UREException("There is no enterprise session.");
				return es.InfoStore;
			}
		}

		#region state and current node
		private void ReadState()
		{
			if (stateRead)
				return;
			stateRead = true;
			if (!ParseLocation(Posted("loc")))
				DefaultLocation();
			else
				int.TryParse(Posted("page"), out page);
			string cmd = Posted("cmd") ?? "";
			if (cmd.StartsWith("open:") && ParseLocation(cmd.Substring(5)))
				page = 0;
			else if (cmd.StartsWith("page:"))
				int.TryParse(cmd.Substring(5), out page);
			else if (cmd == "search")
			{
				searchText = Posted("stext") ?? "";
				searchType = Posted("stype");
			}
			selected = Context == null ? null : Context.Request.Form.GetValues(Field("sel"));
			if (selected == null)
				selected = new string[0];
		}

		private bool ParseLocation(string location)
		{
			string[] parts = (location ?? "").Split(':');
			int r, id;
			if (parts.Length != 2 || !int.TryParse(parts[0], out r) || !int.TryParse(parts[1], out id))
				return false;
			rootIndex = r;
			nodeId = id;
			return true;
		}

		// The start location, else the list of the root nodes (several roots in a list), else the first root.
		private void DefaultLocation()
		{
			rootIndex = 0;
			nodeId = 0;
			int id;
			if (int.TryParse(StartLocation, out id))
			{
				nodeId = id;
				for (int i = 0; i < Roots.Count; i++)
					if (Roots[i] is BaseRootNode && ((BaseRootNode)Roots[i]).ID == id)
						rootIndex = i;
			}
			else if (ViewMode == ViewModeEnum.List && Roots.Count > 1)
				rootIndex = -1;
			else if (Roots.Count > 0 && Roots[0] is BaseRootNode && int.TryParse(((BaseRootNode)Roots[0]).StartLocation, out id) && id > 0)
				nodeId = id;
		}

		private void EnsureCurrent()
		{
			if (current != null)
				return;
			ReadState();
			BaseRootNode root = rootIndex >= 0 && rootIndex < Roots.Count ? Roots[rootIndex] as BaseRootNode : null;
			if (root == null)
			{
				rootIndex = -1;
				DataNode data = new DataNode(null);
				data.Name = SuperRootTitle;
				superRoot = new UINode(null, data, null, null, ListColumns, null, null, null, null);
				current = superRoot;
			}
			else
			{
				Resolve(root);
				current = root;
				InfoObject io = nodeId > 0 && nodeId != root.ID ? ById(nodeId) : null;
				if (io != null)
				{
					// the nodes between the root and the object, from its folder path
					List<int> path = new List<int>();
					int n = Convert.ToInt32(QueryEngine.Lookup(io.Properties, "SI_PATH.SI_NUM_FOLDERS") ?? 0);
					for (int i = 1; i <= n; i++)
						path.Add(Convert.ToInt32(QueryEngine.Lookup(io.Properties, "SI_PATH.SI_FOLDER_ID" + i)));
					int at = path.IndexOf(root.ID);
					if (at >= 0)
					{
						for (int i = at - 1; i >= 0; i--)
						{
							InfoObject step = ById(path[i]);
							if (step != null)
								current = current.NodeFactory.CreateNode(current, DataNode.Of(step));
						}
						current = current.NodeFactory.CreateNode(current, DataNode.Of(io));
					}
				}
			}
			if (searchText != null)
				current = new SearchUINode(current, searchText);
		}

		// Reads the title and kind of a root node over an object from the repository.
		private void Resolve(BaseRootNode root)
		{
			if (root is DataBaseRootNode || root.ID <= 0 || (!string.IsNullOrEmpty(root.Kind) && !string.IsNullOrEmpty(root.Title)))
				return;
			InfoObject io = ById(root.ID);
			if (io == null)
				return;
			if (string.IsNullOrEmpty(root.Kind))
				root.Data.Kind = io.Kind;
			if (string.IsNullOrEmpty(root.Title))
				root.Title = io.Title;
		}

		private InfoObject ById(int id)
		{
			InfoObjects found = Store.Query("SELECT SI_ID, SI_NAME, SI_KIND, SI_PROGID, SI_INSTANCE, SI_PARENTID, SI_PATH FROM CI_INFOOBJECTS, CI_APPOBJECTS, CI_SYSTEMOBJECTS WHERE SI_ID=" + id);
			return found.Count == 0 ? null : found[1];
		}

		private ColumnList ColumnsOf(UINode node)
		{
			BaseRootNode root = node.Root;
			if (root != null && root.ListColumns.Size() > 0)
				return root.ListColumns;
			return ListColumns ?? new ColumnList();
		}

		private bool IsContainer(UINode node)
		{
			if (node is BaseRootNode)
				return true;
			BaseRootNode root = node.Root;
			return root != null && root.ContainerKinds.Contains(node.Kind);
		}
		#endregion

		#region loading
		/// <summary>Queries the children of the node (its current page) again.</summary>
		internal void LoadChildren(UINode node)
		{
			Localizable.Set(ProductLocale, PreferredViewingLocale);
			ColumnList columns = ColumnsOf(node);
			if (node == superRoot)
			{
				node.ClearChildren();
				foreach (object o in Roots)
				{
					BaseRootNode root = o as BaseRootNode;
					if (root == null)
						continue;
					Resolve(root);
					InfoObject io = root.ID > 0 && !(root is DataBaseRootNode) ? ById(root.ID) : null;
					if (io != null)
					{
						root.Data.AddProperty("SI_ID", io.ID);
						root.Data.AddProperty("SI_NAME", io.Title);
						root.Data.AddProperty("SI_KIND", io.Kind);
						root.Data.AddProperty("SI_PROGID", io.ProgID);
						Hashtable objects = new Hashtable();
						objects[io.ID] = io;
						foreach (IColumn column in columns.Items)
							column.PopulateDataNode(root.Data, io, objects);
					}
					node.AddChild(root);
				}
				return;
			}
			FolderBranchDataSource source = node.BranchDataSource as FolderBranchDataSource;
			SearchUINode search = node as SearchUINode;
			if (source != null && (search == null || !search.Handled))
			{
				List<string> properties = new List<string>(), tables = new List<string>();
				foreach (object c in columns.Items)
				{
					BaseColumn column = c as BaseColumn;
					if (column == null)
						continue;
					properties.AddRange(column.Properties);
					tables.AddRange(column.AdditionalTables);
				}
				BaseColumn sorted = columns.InitialSortedColumn as BaseColumn;
				string order = sorted == null || sorted.SortProperty == null ? "SI_NAME" : sorted.SortProperty;
				BaseRootNode root = node.Root;
				List<InfoObject> found = source.Children(Store, node.Data, root.IncludeKinds, search == null ? null : search.Text,
					properties, tables, order, columns.SortDirection == BusinessObjects.Components.Explorer.Model.SortDirection.Descending);
				if (root.ShowContainerTypesFirst)
				{
					List<InfoObject> first = found.FindAll(io => root.ContainerKinds.Contains(io.Kind));
					first.AddRange(found.FindAll(io => !root.ContainerKinds.Contains(io.Kind)));
					found = first;
				}
				node.PagingResult = new ObjectPagingResult(found, ItemsPerPage, columns.Items);
			}
			IPagingResult result = node.PagingResult;
			node.ClearChildren();
			node.CachedPagedChildren.Clear();
			node.CachedPageNumber = -1;
			if (result == null)
				return;
			if (!result.MoveToPage(page))
			{
				page = 0;
				result.MoveToPage(0);
			}
			foreach (DataNode data in result.CurrentPage)
				node.AddChild(node.NodeFactory.CreateNode(node, data));
			node.CachedPagedChildren.Clear();
			((ArrayList)node.CachedPagedChildren).AddRange(node.Children);
			node.CachedPageNumber = result.CurrentPageNumber;
		}

		private IUINode[] SelectedNodes()
		{
			List<IUINode> nodes = new List<IUINode>();
			foreach (UINode child in current.Children)
				if (Array.IndexOf(selected, child.SelectionValue) >= 0)
					nodes.Add(child);
			return nodes.ToArray();
		}
		#endregion

		#region commands
		/// <summary>Runs the posted command (after the page's Load has configured the explorer).</summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			string cmd = Posted("cmd");
			if (string.IsNullOrEmpty(cmd))
				return;
			try
			{
				EnsureCurrent();
				if (cmd == "refresh")
					RaiseRefresh();
				else if (cmd.StartsWith("open:") || cmd.StartsWith("page:"))
				{
					if (AsyncRefresh != null)
						AsyncRefresh(this, new ActionEventArgs());
				}
				else if (cmd.StartsWith("custom:"))
				{
					LoadChildren(current);
					if (CustomAction != null)
						CustomAction(this, new CustomActionEventArgs(cmd.Substring(7), SelectedNodes()));
				}
				else if (cmd == "delete")
				{
					LoadChildren(current);
					DeleteSelected();
					RaiseRefresh();
				}
				else if (cmd == "search" && CustomSearch != null)
				{
					((SearchUINode)current).Handled = true;
					CustomSearch(this, new CustomSearchEvent(searchText, searchType));
				}
			}
			catch (Exception ex)
			{
				RaiseError("Load", ex);
			}
		}

		private void RaiseRefresh()
		{
			BasicRepositoryExplorerEventArgs args = new BasicRepositoryExplorerEventArgs(EventTypeEnum.Refresh);
			if (Refresh != null)
				Refresh(this, args);
			if (BasicExplorerEvent != null)
				BasicExplorerEvent(this, args);
		}

		private void DeleteSelected()
		{
			List<string> ids = new List<string>();
			foreach (IUINode node in SelectedNodes())
				if (node.ID > 0 && !string.IsNullOrEmpty(node.Kind))
					ids.Add(node.ID.ToString(CultureInfo.InvariantCulture));
			if (ids.Count == 0)
				return;
			InfoStore store = Store;
			InfoObjects objects = store.Query("SELECT SI_ID FROM CI_INFOOBJECTS, CI_APPOBJECTS, CI_SYSTEMOBJECTS WHERE SI_ID IN (" + string.Join(", ", ids) + ")");
			List<InfoObject> list = new List<InfoObject>();
			foreach (InfoObject io in objects)
				list.Add(io);
			foreach (InfoObject io in list)
				objects.Delete(io);
			store.Commit(objects);
		}

		private void RaiseError(string stage, Exception ex)
		{
			errors.Add(ex.Message);
			if (Error != null)
				Error(this, new ErrorEventArgs(stage));
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			try
			{
				EnsureCurrent();
				LoadChildren(current);
			}
			catch (Exception ex)
			{
				RaiseError("PreRender", ex);
			}
		}
		#endregion

		#region rendering
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if (ShowScrollBars)
				Style[HtmlTextWriterStyle.Overflow] = "auto";
			base.AddAttributesToRender(writer);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			StringBuilder sb = new StringBuilder();
			UINode on = current is SearchUINode ? ((SearchUINode)current).BaseNode : current;
			string loc = rootIndex + ":" + (on == null ? 0 : on.ID);
			sb.Append("<input type=\"hidden\" id=\"").Append(ClientID).Append("_cmd\" name=\"").Append(Attr(Field("cmd"))).Append("\" value=\"\"/>");
			sb.Append("<input type=\"hidden\" name=\"").Append(Attr(Field("loc"))).Append("\" value=\"").Append(loc).Append("\"/>");
			sb.Append("<input type=\"hidden\" name=\"").Append(Attr(Field("page"))).Append("\" value=\"").Append(page).Append("\"/>\n");
			sb.Append("<script type=\"text/javascript\">\nfunction ").Append(ClientID).Append("_post(cmd) { var f = document.getElementById('")
				.Append(ClientID).Append("_cmd'); f.value = cmd; f.form.submit(); return false; }\nfunction ").Append(ClientID)
				.Append("_selection() { var r = [], l = document.getElementsByName('").Append(Js(Field("sel")))
				.Append("'); for (var i = 0; i < l.length; i++) if (l[i].checked) r.push(l[i].value); return r; }\n</script>\n");
			foreach (string error in errors)
				sb.Append("<div class=\"ureError\">").Append(HttpUtility.HtmlEncode(error)).Append("</div>\n");
			try
			{
				if (ShowToolbar && Toolbars != null)
					foreach (object group in Toolbars)
						if (group is IList)
						{
							sb.Append("<div class=\"ureToolbar\">");
							RenderItems(sb, (IList)group);
							sb.Append("</div>\n");
						}
				if (current != null)
				{
					if (ViewMode == ViewModeEnum.TreeList)
					{
						sb.Append("<table class=\"ureLayout\"><tr><td class=\"ureTree\" valign=\"top\">");
						RenderTree(sb);
						sb.Append("</td><td valign=\"top\">");
						RenderList(sb);
						sb.Append("</td></tr></table>\n");
					}
					else
						RenderList(sb);
				}
			}
			catch (Exception ex)
			{
				RaiseError("Render", ex);
				sb.Append("<div class=\"ureError\">").Append(HttpUtility.HtmlEncode(ex.Message)).Append("</div>\n");
			}
			writer.Write(sb.ToString());
		}

		private void RenderList(StringBuilder sb)
		{
			ColumnList columns = ColumnsOf(current);
			bool boxColumn = false;
			foreach (object c in columns.Items)
				boxColumn |= c is BaseColumn && ((BaseColumn)c).IsCheckbox;
			sb.Append("<table").Append(Class(TableStyleClass)).Append(">\n<tr").Append(Class(HeadingRowStyleClass)).Append(">");
			if (!boxColumn)
				sb.Append("<th").Append(Class(HeaderStyleClass)).Append("></th>");
			foreach (object c in columns.Items)
			{
				ColumnInfo info = c is BaseColumn ? ((BaseColumn)c).Info : new ColumnInfo();
				sb.Append("<th").Append(Class(HeaderStyleClass));
				if (info.Width > 0)
					sb.Append(" style=\"width:").Append(info.Width).Append("px\"");
				sb.Append(">").Append(HttpUtility.HtmlEncode(info.Header ?? "")).Append("</th>");
			}
			sb.Append("</tr>\n");
			int row = 0;
			foreach (UINode child in current.Children)
			{
				bool isSelected = RetainSelection && Array.IndexOf(selected, child.SelectionValue) >= 0;
				string css = row % 2 == 1 && RowAlternatingStyleClass != null ? RowAlternatingStyleClass : RowStyleClass;
				if (isSelected && RowSelectedFocusedStyleClass != null)
					css = RowSelectedFocusedStyleClass;
				sb.Append("<tr").Append(Class(css)).Append(">");
				if (!boxColumn)
					sb.Append("<td").Append(Class(CellStyleClass)).Append(">").Append(SelectionBox(child, isSelected)).Append("</td>");
				foreach (object c in columns.Items)
					sb.Append("<td").Append(Class(CellStyleClass)).Append(">").Append(Cell(c as BaseColumn, child, isSelected)).Append("</td>");
				sb.Append("</tr>\n");
				row++;
			}
			sb.Append("</table>\n");
			IPagingResult result = current.PagingResult;
			if (result != null && result.PageCount > 1)
			{
				sb.Append("<div class=\"urePager\">");
				for (int p = 0; p < result.PageCount; p++)
				{
					if (p == result.CurrentPageNumber)
						sb.Append("<b>").Append(p + 1).Append("</b> ");
					else
						sb.Append(Post("page:" + p, (p + 1).ToString(CultureInfo.InvariantCulture))).Append(" ");
				}
				sb.Append("</div>\n");
			}
		}

		private string SelectionBox(UINode node, bool isSelected)
		{
			if (!node.IsSelectable)
				return "";
			StringBuilder sb = new StringBuilder("<input type=\"").Append(AllowMultipleSelection ? "checkbox" : "radio")
				.Append("\" name=\"").Append(Attr(Field("sel"))).Append("\" value=\"").Append(Attr(node.SelectionValue)).Append("\"");
			if (isSelected)
				sb.Append(" checked=\"checked\"");
			if (!string.IsNullOrEmpty(OnSelect))
				sb.Append(" onclick=\"").Append(Attr(OnSelect + "(this.value, this.checked, '" + Js(node.Kind) + "');")).Append("\"");
			return sb.Append("/>").ToString();
		}

		private string Cell(BaseColumn column, UINode node, bool isSelected)
		{
			if (column == null)
				return "";
			if (column.IsCheckbox)
				return SelectionBox(node, isSelected);
			CellValue value = column.Render(node);
			string html = value == null ? "" : value.Value ?? "";
			ColumnInfo info = column.Info;
			if (html.Length == 0)
				return "";
			if (info.ClientAction != null && !string.IsNullOrEmpty(OnCafInvocation))
				html = "<a href=\"#\" onclick=\"" + Attr(OnCafInvocation + "('" + Js(info.ClientAction.Name) + "', ['" + Js(node.SelectionValue) + "']); return false;") + "\">" + html + "</a>";
			else if (info.DrillDownOnContainerKind && IsContainer(node))
				html = Post(Target(node), html);
			if (info.ShowKindIcon)
				html = Icon(node) + html;
			return html;
		}

		// The location of a row's node: a root in the list of the roots, else a node below the current root.
		private string Target(UINode node)
		{
			int index = Roots.IndexOf(node);
			return "open:" + (index >= 0 ? index : rootIndex) + ":" + node.ID;
		}

		// The plug-in icon of the row's kind, from the dynamic recipients' icon page.
		private string Icon(UINode node)
		{
			string progId = Convert.ToString(node.GetProperty("SI_PROGID"));
			CrystalDecisions.Enterprise.EnterpriseSession es = Store.session;
			if (string.IsNullOrEmpty(progId) || es == null)
				return "";
			try
			{
				if (es.PluginManager.GetPluginInfo(progId).Properties.GetValue("SI_PICTURE") == null)
					return "";
			}
			catch (BusinessObjects.Enterprise.Exception.SDKException)
			{
				return "";
			}
			return "<img class=\"ureKindIcon\" alt=\"" + Attr(node.Kind) + "\" src=\""
				+ Attr(VirtualPathUtility.ToAbsolute("~/PlatformActions/Shared_DataProvider/GetIcon.aspx") + "?progID=" + HttpUtility.UrlEncode(progId)) + "\"/> ";
		}

		private void RenderTree(StringBuilder sb)
		{
			List<int> path = new List<int>();
			UINode on = current is SearchUINode ? ((SearchUINode)current).BaseNode : current;
			for (UINode n = on; n != null; n = (UINode)n.Parent)
				path.Add(n.ID);
			sb.Append("<ul class=\"ureTree\">");
			for (int i = 0; i < Roots.Count; i++)
			{
				BaseRootNode root = Roots[i] as BaseRootNode;
				if (root == null)
					continue;
				Resolve(root);
				sb.Append("<li>").Append(TreeLink(i, root.ID, root.Title, i == rootIndex && root.ID == on.ID));
				if (i == rootIndex)
					RenderTreeChildren(sb, root, i, path, on.ID);
				sb.Append("</li>");
			}
			sb.Append("</ul>");
		}

		private void RenderTreeChildren(StringBuilder sb, UINode node, int index, List<int> path, int currentId)
		{
			FolderBranchDataSource source = node.BranchDataSource as FolderBranchDataSource;
			BaseRootNode root = node.Root;
			if (source == null || root.ContainerKinds.Count == 0)
				return;
			List<InfoObject> found = source.Children(Store, node.Data, root.ContainerKinds, null, new string[0], new string[0], "SI_NAME", false);
			if (TreeChildrenThreshold > 0 && found.Count > TreeChildrenThreshold)
				found.RemoveRange(TreeChildrenThreshold, found.Count - TreeChildrenThreshold);
			if (found.Count == 0)
				return;
			sb.Append("<ul>");
			foreach (InfoObject io in found)
			{
				sb.Append("<li>").Append(TreeLink(index, io.ID, io.Title, io.ID == currentId));
				if (path.Contains(io.ID))
					RenderTreeChildren(sb, node.NodeFactory.CreateNode(node, DataNode.Of(io)), index, path, currentId);
				sb.Append("</li>");
			}
			sb.Append("</ul>");
		}

		private string TreeLink(int index, int id, string title, bool isCurrent)
		{
			string link = Post("open:" + index + ":" + id, HttpUtility.HtmlEncode(title ?? ""));
			return isCurrent ? "<b>" + link + "</b>" : link;
		}

		private void RenderItems(StringBuilder sb, IList items)
		{
			bool right = false;
			foreach (object item in items)
			{
				if (item is ClientActionOverride)
				{
					ClientActionOverride o = (ClientActionOverride)item;
					RenderClientActions(sb, "(SI_CUID='" + o.ActionId.Replace("'", "''") + "' OR SI_NAME='" + o.ActionId.Replace("'", "''") + "')", o.Label, o.Enabled);
				}
				else if (item is ClientActionUsage)
					RenderClientActions(sb, "SI_ACTION_USAGE='" + ((ClientActionUsage)item).Name.Replace("'", "''") + "'", null, true);
				else if (item is BuiltInAction && (BuiltInAction)item == BuiltInAction.Refresh)
					sb.Append(Button("Refresh", ClientID + "_post('refresh');", true));
				else if (item is BuiltInAction && (BuiltInAction)item == BuiltInAction.Delete)
					sb.Append(Button("Delete", "if (confirm('Delete the selected objects?')) " + ClientID + "_post('delete');", true));
				else if (item is ToolbarMenu)
				{
					sb.Append("<span class=\"ureMenu\"><span class=\"ureMenuLabel\">").Append(HttpUtility.HtmlEncode(((ToolbarMenu)item).Label ?? "")).Append("</span> ");
					RenderItems(sb, ((ToolbarMenu)item).Items ?? new ArrayList());
					sb.Append("</span> ");
				}
				else if (item is ToolbarSeparator)
					sb.Append("<span class=\"ureSeparator\">|</span> ");
				else if (item is ToolbarSpacer)
					sb.Append("&nbsp; ");
				else if (item is ToolbarRightAligner && !right)
				{
					sb.Append("<span style=\"float:right\">");
					right = true;
				}
				else if (item is SearchControl)
					RenderSearch(sb, (SearchControl)item);
			}
			if (right)
				sb.Append("</span>");
		}

		// Buttons for the repository's client actions that match the condition; a click calls OnCafInvocation.
		private void RenderClientActions(StringBuilder sb, string condition, string label, bool enabled)
		{
			if (string.IsNullOrEmpty(OnCafInvocation))
				return;
			foreach (InfoObject action in Store.Query("SELECT SI_ID, SI_CUID, SI_NAME FROM CI_APPOBJECTS WHERE SI_KIND='ClientAction' AND " + condition))
				sb.Append(Button(string.IsNullOrEmpty(label) ? action.Title : label,
					OnCafInvocation + "('" + Js(action.CUID) + "', " + ClientID + "_selection());", enabled));
		}

		private void RenderSearch(StringBuilder sb, SearchControl search)
		{
			DataBaseRootNode root = current == null ? null : current.Root as DataBaseRootNode;
			if (!ShowSearch || (root != null && root.SearchableController != null && !root.SearchableController.IsSearchable(current)))
				return;
			sb.Append("<span class=\"ureSearch\">");
			if (search.SearchTypes != null && search.SearchTypes.Count > 0)
			{
				sb.Append("<select name=\"").Append(Attr(Field("stype"))).Append("\">");
				foreach (object o in search.SearchTypes)
				{
					CSearchType type = o as CSearchType;
					if (type != null)
						sb.Append("<option value=\"").Append(Attr(type.Id)).Append("\"").Append(type.Id == searchType ? " selected=\"selected\"" : "")
							.Append(">").Append(HttpUtility.HtmlEncode(type.Label)).Append("</option>");
				}
				sb.Append("</select> ");
			}
			sb.Append("<input type=\"text\" name=\"").Append(Attr(Field("stext"))).Append("\" value=\"").Append(Attr(searchText ?? "")).Append("\"/> ");
			sb.Append(Button("Search", ClientID + "_post('search');", true)).Append("</span> ");
		}

		private static string Button(string label, string script, bool enabled)
		{
			return "<button type=\"button\"" + (enabled ? "" : " disabled=\"disabled\"") + " onclick=\"" + Attr(script + " return false;") + "\">"
				+ HttpUtility.HtmlEncode(label ?? "") + "</button> ";
		}

		private string Post(string cmd, string html)
		{
			return "<a href=\"#\" onclick=\"" + Attr("return " + ClientID + "_post('" + Js(cmd) + "');") + "\">" + html + "</a>";
		}

		private static string Class(string css) { return string.IsNullOrEmpty(css) ? "" : " class=\"" + Attr(css) + "\""; }

		private static string Attr(string s) { return HttpUtility.HtmlAttributeEncode(s ?? ""); }

		private static string Js(string s) { return HttpUtility.JavaScriptStringEncode(s ?? ""); }
		#endregion
	}
}

namespace BusinessObjects.WebControls.Explorer.Components.Factory
{
	using BusinessObjects.Components.Explorer.UI.Impl;
	using BusinessObjects.WebControls.Explorer.Components;

	public class UIComponentFactory
	{
		/// <summary>Queries the children of the node again (after a change of its data source's filters or of the
		/// repository).</summary>
		public static void RefreshNode(UniversalRepositoryExplorer explorer, UINode node, bool treeNode)
		{
			explorer.LoadChildren(node);
		}
	}
}
