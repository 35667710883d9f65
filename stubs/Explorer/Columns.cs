// Stand-in for the BusinessObjects Enterprise platform: the Explorer's rows (DataNode) and columns (ColumnInfo,
// BaseColumn and the built-in columns of ColumnDefinition).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using BusinessObjects.Components.Explorer.Model.Actions;
using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.UI.Impl;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Components.Explorer.Model.Impl
{
	/// <summary>The data of a row: id, kind and name of the object, and the properties that the columns put in.</summary>
	[Serializable]
	public class DataNode
	{
		private readonly Hashtable properties = new Hashtable();

		/// <summary>A node for the given source (the repository object, or null).</summary>
		public DataNode(object source) { }

		public int ID { get; set; }
		public string Kind { get; set; }
		public string Name { get; set; }
		public bool Instance { get; set; }

		/// <summary>What a row's selection box posts; by default the id of an object, or the name of a row that is none.</summary>
		internal string SelectionValue { get; set; }

		public void AddProperty(string name, object value) { properties[name] = value; }

		public object GetProperty(string name) { return name == null ? null : properties[name]; }

		/// <summary>The node of a repository object, with its base properties (SI_ID, SI_NAME, SI_KIND, SI_PROGID).</summary>
		internal static DataNode Of(InfoObject io)
		{
			DataNode node = new DataNode(io);
			node.ID = io.ID;
			node.Kind = io.Kind;
			node.Name = io.Title;
			node.Instance = io.Instance;
			node.AddProperty("SI_ID", io.ID);
			node.AddProperty("SI_NAME", io.Title);
			node.AddProperty("SI_KIND", io.Kind);
			node.AddProperty("SI_PROGID", io.ProgID);
			return node;
		}
	}

	/// <summary>Header, width and links of a column.</summary>
	[Serializable]
	public class ColumnInfo
	{
		public string Header { get; set; }
		public int Width { get; set; }

		/// <summary>Shows the plug-in icon of the row's kind before the cell.</summary>
		public bool ShowKindIcon { get; set; }

		/// <summary>The cell links to the client action (through the explorer's OnCafInvocation function).</summary>
		public ClientActionKind ClientAction { get; set; }

		/// <summary>The cell of a container opens it.</summary>
		public bool DrillDownOnContainerKind { get; set; }
	}

	/// <summary>The built-in columns: the property they show and how.</summary>
	[Serializable]
	public class ColumnDefinition
	{
		internal enum Show { Text, Date, Status, StatusIcon, Checkbox }

		public static readonly ColumnDefinition Name = new ColumnDefinition("SI_NAME", Show.Text);
		public static readonly ColumnDefinition Owner = new ColumnDefinition("SI_OWNER", Show.Text);
		public static readonly ColumnDefinition UpdateTime = new ColumnDefinition("SI_UPDATE_TS", Show.Date);
		public static readonly ColumnDefinition ScheduleStatus = new ColumnDefinition("SI_SCHEDULE_STATUS", Show.Status);
		public static readonly ColumnDefinition ScheduleStatusIcon = new ColumnDefinition("SI_SCHEDULE_STATUS", Show.StatusIcon);
		public static readonly ColumnDefinition Checkbox = new ColumnDefinition(null, Show.Checkbox);

		internal readonly string Property;
		internal readonly Show How;

		private ColumnDefinition(string property, Show how)
		{
			Property = property;
			How = how;
		}
	}

	/// <summary>A column over properties of the repository objects: the default fills the node with them and shows the
	/// first one as text. The project's columns override PopulateDataNode and Render.</summary>
	[Serializable]
	public class BaseColumn : IColumn
	{
		private readonly ColumnInfo info;
		private readonly List<string> properties = new List<string>();
		private readonly List<string> tables = new List<string>();

		protected BaseColumn(ColumnInfo info) { this.info = info ?? new ColumnInfo(); }

		internal ColumnInfo Info { get { return info; } }

		/// <summary>The properties that the column reads (the query selects them).</summary>
		protected internal List<string> Properties { get { return properties; } }

		/// <summary>Tables that the query must cover for this column.</summary>
		internal List<string> AdditionalTables { get { return tables; } }

		protected void AddProperty(string name) { properties.Add(name); }

		protected void AddAdditionalTable(string table) { if (!tables.Contains(table)) tables.Add(table); }

		public virtual void PopulateDataNode(DataNode node, object infoObject, Hashtable infoObjects)
		{
			InfoObject io = infoObject as InfoObject;
			if (io == null)
				return;
			foreach (string p in properties)
				node.AddProperty(p, QueryEngine.Lookup(io.Properties, p));
		}

		public virtual CellValue Render(UINode node)
		{
			return new CellValue(CellValue.ValueType.TEXT, HttpUtility.HtmlEncode(Format(node.GetProperty(properties.Count > 0 ? properties[0] : null))));
		}

		/// <summary>The property that sorts the column.</summary>
		internal virtual string SortProperty { get { return properties.Count > 0 ? properties[0] : null; } }

		/// <summary>The column holds the rows' selection boxes.</summary>
		internal virtual bool IsCheckbox { get { return false; } }

		/// <summary>A value as text: dates in local time, in the preferred viewing locale.</summary>
		internal static string Format(object value)
		{
			if (value is DateTime)
				return (((DateTime)value).Kind == DateTimeKind.Utc ? ((DateTime)value).ToLocalTime() : (DateTime)value).ToString("g", Localizable.ViewingLocale);
			return value == null ? "" : Convert.ToString(value, Localizable.ViewingLocale);
		}
	}

	/// <summary>The column of the rows' selection boxes.</summary>
	[Serializable]
	public class CheckboxColumn : Column
	{
		public CheckboxColumn() : base(ColumnDefinition.Checkbox) { }
	}

	/// <summary>The locales of the explorer that is rendering (the columns format with them).</summary>
	public class Localizable
	{
		private const string PRODUCT = "Explorer.ProductLocale", VIEWING = "Explorer.PreferredViewingLocale";

		public static CultureInfo ProductLocale { get { return Get(PRODUCT); } }

		internal static CultureInfo ViewingLocale { get { return Get(VIEWING); } }

		internal static void Set(CultureInfo product, CultureInfo viewing)
		{
			HttpContext ctx = HttpContext.Current;
			if (ctx == null)
				return;
			ctx.Items[PRODUCT] = product;
			ctx.Items[VIEWING] = viewing ?? product;
		}

		private static CultureInfo Get(string key)
		{
			HttpContext ctx = HttpContext.Current;
			return (ctx == null ? null : ctx.Items[key] as CultureInfo) ?? CultureInfo.CurrentUICulture;
		}
	}

	public class SqlConstants
	{
		public const string CI_INFOOBJECTS = "CI_INFOOBJECTS";
	}
}

namespace BusinessObjects.Components.Explorer.UI.Impl
{
	/// <summary>A built-in column (ColumnDefinition).</summary>
	[Serializable]
	public class Column : BaseColumn
	{
		private readonly ColumnDefinition definition;

		public Column(ColumnDefinition definition) : this(null, definition) { }

		public Column(ColumnInfo info, ColumnDefinition definition) : base(info)
		{
			this.definition = definition;
			if (definition.Property != null)
				AddProperty(definition.Property);
		}

		public override CellValue Render(UINode node)
		{
			object value = node.GetProperty(definition.Property);
			switch (definition.How)
			{
				case ColumnDefinition.Show.Checkbox:
					return null;
				case ColumnDefinition.Show.Date:
					// SI_UPDATE_TS is kept as the ticks of a UTC time
					return new CellValue(CellValue.ValueType.TEXT, HttpUtility.HtmlEncode(Format(value is long ? new DateTime((long)value, DateTimeKind.Utc) : value)));
				case ColumnDefinition.Show.Status:
					return new CellValue(CellValue.ValueType.TEXT, HttpUtility.HtmlEncode(StatusName(value)));
				case ColumnDefinition.Show.StatusIcon:
					return value == null ? null : new CellValue(CellValue.ValueType.HTML,
						"<span class=\"scheduleStatus" + Convert.ToInt32(value) + "\" title=\"" + HttpUtility.HtmlAttributeEncode(StatusName(value)) + "\">&#9679;</span>");
				default:
					return base.Render(node);
			}
		}

		internal override bool IsCheckbox { get { return definition.How == ColumnDefinition.Show.Checkbox; } }

		// SI_SCHEDULE_STATUS values of the CMS
		private static string StatusName(object status)
		{
			if (status == null)
				return "";
			switch (Convert.ToInt32(status))
			{
				case 0: return "Running";
				case 1: return "Success";
				case 3: return "Failed";
				case 8: return "Paused";
				case 9: return "Pending";
				default: return Convert.ToString(status);
			}
		}
	}
}
