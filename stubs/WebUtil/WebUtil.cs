// Stand-in for the BusinessObjects Enterprise platform: the web utilities of the client-action framework.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Web;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.WebUtil
{
	/// <summary>Names of repository properties.</summary>
	public partial class WebutilConstants
	{
		public const string SI_FAIL_ON_A_COMPONENT = "SI_FAIL_ON_A_COMPONENT",
			SI_UPDATE_TS = "SI_UPDATE_TS", SI_CREATION_TIME = "SI_CREATION_TIME", SI_ENDTIME = "SI_ENDTIME", SI_MACHINE_USED = "SI_MACHINE_USED",
			SI_PATH = "SI_PATH", SI_PROGID = "SI_PROGID", SI_STARTTIME = "SI_STARTTIME", SI_CAN_SCHEDULE_TO_DEST = "SI_CAN_SCHEDULE_TO_DEST",
			SI_FORMAT_INFO = "SI_FORMAT_INFO", SI_LAST_SUCCESSFUL_INSTANCE_ID = "SI_LAST_SUCCESSFUL_INSTANCE_ID", SI_NEXTRUNTIME = "SI_NEXTRUNTIME",
			SI_NUM_FOLDERS = "SI_NUM_FOLDERS", SI_OWNER = "SI_OWNER";
	}

	/// <summary>Program ids of the plug-ins.</summary>
	public partial class CeProgID
	{
		public const string MANAGED_DEST = "CrystalEnterprise.Managed", DISKUNMANAGED = "CrystalEnterprise.DiskUnmanaged", FTP = "CrystalEnterprise.Ftp",
			SMTP = "CrystalEnterprise.Smtp", WEBI = "CrystalEnterprise.Webi", FullClient = "CrystalEnterprise.FullClient", USER = "CrystalEnterprise.User",
			USERGROUP = "CrystalEnterprise.UserGroup", UNIVERSE = "CrystalEnterprise.Universe";
	}

	/// <summary>Splits a string at any of the delimiter characters, as java.util.StringTokenizer.</summary>
	public class Tokenizer
	{
		private readonly List<string> tokens = new List<string>();
		private int pos;

		public Tokenizer(string source, string delimiters)
		{
			if (source != null)
				foreach (string t in source.Split(delimiters.ToCharArray()))
					if (t.Length > 0) tokens.Add(t);
		}

		public Tokenizer(string source) : this(source, " \t\n\r\f") { }

		public bool HasMoreTokens() { return pos < tokens.Count; }
		public string NextToken() { if (pos >= tokens.Count) throw new InvalidOperationException("No more tokens"); return tokens[pos++]; }
		public int CountTokens() { return tokens.Count - pos; }
	}

	/// <summary>Encodes strings for JavaScript, HTML and URLs.</summary>
	public partial class Encoder
	{
		public static string EncodeJS(string s)
		{
			if (s == null) return "";
			StringBuilder sb = new StringBuilder();
			foreach (char c in s)
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '"': sb.Append("\\\""); break;
					case '\'': sb.Append("\\'"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '<': sb.Append("\\x3C"); break;
					case '>': sb.Append("\\x3E"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		public static string EncodeURL(string s) { return s == null ? "" : HttpUtility.UrlEncode(s); }
		public static string DecodeURL(string s) { return s == null ? "" : HttpUtility.UrlDecode(s); }
		public static string EncodeHTML(string s) { return s == null ? "" : HttpUtility.HtmlEncode(s); }
	}

	/// <summary>Helpers for building CMS queries.</summary>
	public partial class LogicUtils
	{
		/// <summary>Escapes a value for use inside quotes in a CMS query.</summary>
		public static string QuoteObjectProp(string s) { return s == null ? "" : s.Replace("\\", "\\\\").Replace("'", "\\'"); }

		/// <summary>Escapes the LIKE wildcards of a search string.</summary>
		public static string WrapWildCardCharsFromString(string s) { return s == null ? "" : s.Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]"); }
	}

	/// <summary>One page of a paged query: its number and the first and last ids and sort values.</summary>
	public class Page
	{
		public readonly int PageNumber, MinID, MaxID;
		public readonly string[] Min, Max;
		public Page(int pageNumber, int minId, int maxId, string[] min, string[] max) { PageNumber = pageNumber; MinID = minId; MaxID = maxId; Min = min; Max = max; }
	}

	/// <summary>Helpers for objects with titles in several languages (SI_LOC_NAMES, SI_LOC_ORIGINAL_LOCALE, SI_LOC_CHILD).</summary>
	public partial class LanguageUtils
	{
		public static bool IsLocalizedObject(InfoObject obj) { return obj.Properties["SI_LOC_NAMES"] != null; }
		public static bool IsLocalizedChildObject(InfoObject obj) { object v = obj.Properties.GetValue("SI_LOC_CHILD"); return v != null && Convert.ToBoolean(v); }
		public static string GetLanguageCode(InfoObject obj) { return Convert.ToString(obj.Properties.GetValue("SI_LOC_ORIGINAL_LOCALE") ?? ""); }
		public static bool IsMatch(string a, string b) { return string.Equals((a ?? "").Replace('_', '-').Split('-')[0], (b ?? "").Replace('_', '-').Split('-')[0], StringComparison.OrdinalIgnoreCase); }

		public static string GetLocalizedTitle(InfoObject obj, CultureInfo locale)
		{
			Property names = obj.Properties["SI_LOC_NAMES"];
			if (names != null)
				foreach (Property p in names.Properties)
					if (IsMatch(p.Name, locale.Name)) return Convert.ToString(p.Value);
			return obj.Title;
		}

		public static int GetLocalizedObjectID(int id, InfoStore infostore, CultureInfo locale) { return id; }
	}
}

namespace BusinessObjects.Enterprise.WebUtil.clientaction
{
	/// <summary>A query split into its parts, with the sort information that paging uses.</summary>
	public class Query
	{
		public class OrderByInfo
		{
			public string PropertyName;
			public bool Descending;
			public bool isByDate;
			public string CompOn { get { return Descending ? "<" : ">"; } }
		}

		private readonly string selectProps, table, whereClause, orderBy;

		public Query(string selectProps, string table, string whereClause, string orderBy)
		{
			this.selectProps = selectProps;
			this.table = table;
			this.whereClause = whereClause ?? "";
			this.orderBy = string.IsNullOrEmpty(orderBy) ? "SI_ID" : orderBy;
		}

		/// <summary>Splits a whole query: SELECT ... FROM ... [WHERE ...] [ORDER BY ...].</summary>
		public Query(string query)
		{
			string q = query.Trim();
			string up = q.ToUpperInvariant();
			int from = up.IndexOf(" FROM ");
			int where = up.IndexOf(" WHERE ");
			int order = up.IndexOf(" ORDER BY ");
			selectProps = q.Substring(6, from - 6).Trim();
			if (selectProps.ToUpperInvariant().StartsWith("TOP "))
			{
				string[] parts = selectProps.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
				selectProps = parts.Length > 2 ? parts[2] : "*";
			}
			int tableEnd = where >= 0 ? where : order >= 0 ? order : q.Length;
			table = q.Substring(from + 6, tableEnd - from - 6).Trim();
			whereClause = where >= 0 ? q.Substring(where + 7, (order >= 0 ? order : q.Length) - where - 7).Trim() : "";
			orderBy = order >= 0 ? q.Substring(order + 10).Trim() : "SI_ID";
		}

		public string SelectProps { get { return selectProps; } }
		public string Table { get { return table; } }
		public string WhereClause { get { return whereClause; } }
		public string IndexOrderClause { get { return orderBy; } }

		public OrderByInfo[] OrderByInfos
		{
			get
			{
				List<OrderByInfo> list = new List<OrderByInfo>();
				foreach (string part in orderBy.Split(','))
				{
					string[] w = part.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					if (w.Length == 0) continue;
					OrderByInfo o = new OrderByInfo();
					o.PropertyName = w[0];
					o.Descending = w.Length > 1 && w[1].Equals("DESC", StringComparison.OrdinalIgnoreCase);
					o.isByDate = w[0].EndsWith("TIME") || w[0].EndsWith("_TS");
					list.Add(o);
				}
				return list.ToArray();
			}
		}
	}

	/// <summary>The pages of a paged query.</summary>
	public class Index
	{
		public readonly Query Query;
		public readonly int ObjsPerPage, PagesPerIndex;
		public readonly ArrayList Pages;
		public bool HasNext;
		public int IndexNum;
		public Index(Query query, int objsPerPage, int pagesPerIndex, ArrayList pages) { Query = query; ObjsPerPage = objsPerPage; PagesPerIndex = pagesPerIndex; Pages = pages; }
	}

	/// <summary>A resource set of the actions' strings; a missing key gives the key.</summary>
	public class ActionResourceSet
	{
		private readonly ResourceSet set;
		public ActionResourceSet(ResourceSet set) { this.set = set; }
		public string GetString(string key) { string s = set == null ? null : set.GetString(key); return s ?? key; }
	}
}
