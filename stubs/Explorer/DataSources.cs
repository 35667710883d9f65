// Stand-in for the BusinessObjects Enterprise platform: the Explorer's data sources: the children of a node queried
// from the InfoStore (FolderBranchDataSource), and the rows of a data reader (BusinessObjects.Explorer.DataBase).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Text;
using BusinessObjects.Components.Explorer.Model;
using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.UI;
using BusinessObjects.Components.Explorer.UI.Impl;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Components.Explorer.Model.Impl
{
	/// <summary>The children of a node, a page at a time.</summary>
	public interface IPagingResult
	{
		/// <summary>The data nodes of the current page.</summary>
		IList CurrentPage { get; }

		/// <summary>The current page, from 0.</summary>
		int CurrentPageNumber { get; }

		int PageCount { get; }

		bool MoveToPage(int pageNumber);
	}

	/// <summary>The page arithmetic of a paging result over a number of items, pageSize at a time (all at once when 0).</summary>
	public abstract class PagedResult : IPagingResult
	{
		protected readonly int pageSize;
		protected int page;

		protected PagedResult(int pageSize) { this.pageSize = pageSize; }

		/// <summary>How many items there are to page over.</summary>
		protected abstract int ItemCount { get; }

		public abstract IList CurrentPage { get; }

		public int CurrentPageNumber { get { return page; } }

		public int PageCount { get { int n = ItemCount; return pageSize <= 0 || n == 0 ? 1 : (n + pageSize - 1) / pageSize; } }

		public bool MoveToPage(int pageNumber)
		{
			if (pageNumber < 0 || pageNumber >= PageCount)
				return false;
			page = pageNumber;
			return true;
		}

		/// <summary>The first item of the current page and how many items it holds, out of n.</summary>
		protected void PageRange(int n, out int first, out int count)
		{
			first = pageSize <= 0 ? 0 : page * pageSize;
			count = pageSize <= 0 ? n : Math.Min(pageSize, n - first);
		}
	}

	/// <summary>Lists the children of a node from the InfoStore: the objects whose SI_PARENTID is the node's id, of the
	/// kinds that the root node includes. Subclasses add to the WHERE clause (GetSQLWhereClause) and make the data
	/// source of the nodes below (CreateBranchDataSource).</summary>
	[Serializable]
	public class FolderBranchDataSource : IBranchDataSource
	{
		private readonly string[] tables;
		[NonSerialized] private ICollection<string> kinds;
		[NonSerialized] private string nameFilter;

		public FolderBranchDataSource() : this(new string[] { SqlConstants.CI_INFOOBJECTS }) { }

		/// <summary>A data source over the given tables (CI_INFOOBJECTS, CI_SYSTEMOBJECTS, CI_APPOBJECTS).</summary>
		public FolderBranchDataSource(string[] tables) { this.tables = tables; }

		/// <summary>The data source of a child node.</summary>
		protected virtual IBranchDataSource CreateBranchDataSource() { return new FolderBranchDataSource(tables); }

		/// <summary>The condition on the children of the parent: parent id, included kinds and the search text.</summary>
		public virtual string GetSQLWhereClause(DataNode parent)
		{
			StringBuilder sb = new StringBuilder("SI_PARENTID=").Append(parent.ID);
			if (kinds != null && kinds.Count > 0)
			{
				sb.Append(" AND SI_KIND IN (");
				int n = 0;
				foreach (string kind in kinds)
					sb.Append(n++ > 0 ? ", '" : "'").Append(kind.Replace("'", "''")).Append("'");
				sb.Append(")");
			}
			if (!string.IsNullOrEmpty(nameFilter))
				sb.Append(" AND SI_NAME LIKE '%").Append(nameFilter.Replace("'", "''")).Append("%'");
			return sb.ToString();
		}

		internal IBranchDataSource CreateChild() { return CreateBranchDataSource(); }

		/// <summary>Runs the query for the children of the parent, of the given kinds (all when none) and whose name
		/// holds the search text, sorted by the given property.</summary>
		internal List<InfoObject> Children(InfoStore store, DataNode parent, ICollection<string> kinds, string nameFilter,
			ICollection<string> properties, ICollection<string> moreTables, string orderBy, bool descending)
		{
			string where;
			this.kinds = kinds;
			this.nameFilter = nameFilter;
			try
			{
				where = GetSQLWhereClause(parent);
			}
			finally
			{
				this.kinds = null;
				this.nameFilter = null;
			}
			List<string> from = new List<string>(tables);
			foreach (string t in moreTables)
				if (!from.Contains(t))
					from.Add(t);
			List<string> select = new List<string>(new string[] { "SI_ID", "SI_NAME", "SI_KIND", "SI_PROGID", "SI_INSTANCE", "SI_PARENTID" });
			foreach (string p in properties)
				if (!select.Contains(p))
					select.Add(p);
			string query = "SELECT " + string.Join(", ", select) + " FROM " + string.Join(", ", from) + " WHERE " + where;
			if (!string.IsNullOrEmpty(orderBy))
				query += " ORDER BY " + orderBy + (descending ? " DESC" : "");
			List<InfoObject> list = new List<InfoObject>();
			foreach (InfoObject io in store.Query(query))
				list.Add(io);
			return list;
		}
	}

	/// <summary>Pages over queried objects: a page's nodes are filled by the columns when the page is read.</summary>
	internal class ObjectPagingResult : PagedResult
	{
		private readonly List<InfoObject> objects;
		private readonly IList columns;

		public ObjectPagingResult(List<InfoObject> objects, int pageSize, IList columns) : base(pageSize)
		{
			this.objects = objects;
			this.columns = columns;
		}

		protected override int ItemCount { get { return objects.Count; } }

		public override IList CurrentPage
		{
			get
			{
				int first, count;
				PageRange(objects.Count, out first, out count);
				Hashtable byId = new Hashtable();
				for (int i = first; i < first + count; i++)
					byId[objects[i].ID] = objects[i];
				ArrayList nodes = new ArrayList();
				for (int i = first; i < first + count; i++)
				{
					DataNode node = DataNode.Of(objects[i]);
					foreach (IColumn column in columns)
						column.PopulateDataNode(node, objects[i], byId);
					nodes.Add(node);
				}
				return nodes;
			}
		}
	}
}

namespace BusinessObjects.Explorer.DataBase
{
	/// <summary>Pages over the rows of a data reader (System.Data.IDataReader). A row's node has a property per column;
	/// its selection value is the values of the named columns joined by the separator. The rows are read once per
	/// reader, so a reader kept in the HTTP session gives the same rows on every request.</summary>
	public class DataBasePagingResult : PagedResult
	{
		private class Rows
		{
			public readonly List<string> Names = new List<string>();
			public readonly List<object[]> Values = new List<object[]>();
		}

		private static readonly ConditionalWeakTable<IDataReader, Rows> read = new ConditionalWeakTable<IDataReader, Rows>();

		private Rows rows;
		private readonly string filterColumn, filterText, separator;
		private readonly IList columnNames;

		/// <summary>Rows of the reader, a page of pageSize at a time; with a filter column and text, only the rows whose
		/// value in that column holds the text.</summary>
		public DataBasePagingResult(IDataReader resultSet, int pageSize, string filterColumn, string filterText, IList columnNames, string separator) : base(pageSize)
		{
			this.filterColumn = filterColumn;
			this.filterText = filterText;
			this.columnNames = columnNames ?? new ArrayList();
			this.separator = separator ?? ";";
			SetResultSet(resultSet);
		}

		/// <summary>A copy of the result over the same rows.</summary>
		public DataBasePagingResult(DataBasePagingResult other) : base(other.pageSize)
		{
			filterColumn = other.filterColumn;
			filterText = other.filterText;
			columnNames = other.columnNames;
			separator = other.separator;
			rows = other.rows;
		}

		/// <summary>Takes the rows of another reader and goes back to the first page.</summary>
		public void SetResultSet(IDataReader resultSet)
		{
			page = 0;
			rows = resultSet == null ? new Rows() : read.GetValue(resultSet, Read);
		}

		private static Rows Read(IDataReader reader)
		{
			Rows r = new Rows();
			if (reader.IsClosed)
				return r;
			for (int i = 0; i < reader.FieldCount; i++)
				r.Names.Add(reader.GetName(i));
			while (reader.Read())
			{
				object[] values = new object[reader.FieldCount];
				reader.GetValues(values);
				r.Values.Add(values);
			}
			return r;
		}

		private List<object[]> Matching
		{
			get
			{
				int col = filterColumn == null ? -1 : rows.Names.IndexOf(filterColumn);
				if (col < 0 || string.IsNullOrEmpty(filterText))
					return rows.Values;
				return rows.Values.FindAll(v => Convert.ToString(v[col]).IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0);
			}
		}

		protected override int ItemCount { get { return Matching.Count; } }

		public override IList CurrentPage
		{
			get
			{
				List<object[]> values = Matching;
				int first, count;
				PageRange(values.Count, out first, out count);
				ArrayList nodes = new ArrayList();
				for (int i = first; i < first + count; i++)
				{
					object[] row = values[i];
					DataNode node = new DataNode(null);
					node.ID = i + 1;
					node.Kind = "";
					node.Name = row.Length > 0 ? Convert.ToString(row[0]) : "";
					for (int c = 0; c < rows.Names.Count; c++)
						node.AddProperty(rows.Names[c], row[c] is DBNull ? null : row[c]);
					StringBuilder selection = new StringBuilder();
					for (int c = 0; c < columnNames.Count; c++)
					{
						if (c > 0)
							selection.Append(separator);
						int col = rows.Names.IndexOf(Convert.ToString(columnNames[c]));
						if (col >= 0)
							selection.Append(Convert.ToString(row[col]));
					}
					node.SelectionValue = selection.ToString();
					nodes.Add(node);
				}
				return nodes;
			}
		}
	}

	/// <summary>A root node whose rows are those of a paging result (not of the repository).</summary>
	public class DataBaseRootNode : RootNode
	{
		public DataBaseRootNode(IPagingResult result, CommunicationModeEnum communicationMode) : base(0)
		{
			DataSource = null;
			PagingResult = result;
		}

		/// <summary>Decides whether the search box applies to the node.</summary>
		public INodeSearchableController SearchableController { get; set; }
	}
}
