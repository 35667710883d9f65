// Stand-in for the BusinessObjects Enterprise platform: objects of the CMS repository and their collections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace CrystalDecisions.Enterprise
{
	public enum CeCopyObject { None = 0, Deep = 1 }

	[Flags]
	public enum CeScheduleFlags { ceScheduleFlagResume = 0, ceScheduleFlagPause = 1, ceScheduleFlagNone = 0 }

	/// <summary>Names the repository kind (SI_KIND) whose objects a class stands for.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class KindAttribute : Attribute
	{
		public readonly string Kind;
		public KindAttribute(string kind) { Kind = kind; }
	}

	public interface IInfoObject
	{
		int ID { get; }
		string CUID { get; }
		string Title { get; set; }
		string Description { get; set; }
		string Keyword { get; set; }
		int ParentID { get; set; }
		string Kind { get; }
		string ProgID { get; }
		Properties Properties { get; }
		Files Files { get; }
	}

	/// <summary>An object of the repository: a property bag with typed views.</summary>
	public partial class InfoObject : IInfoObject
	{
		private Properties props;
		internal InfoStore store;
		internal string table = "CI_INFOOBJECTS";

		public InfoObject() { props = new Properties(); }

		internal void Init(Properties p, InfoStore s, string t) { props = p; store = s; if (t != null) table = t; loaded = p.Clone(); }

		/// <summary>Kinds of object that have their own class (marked with KindAttribute); others are plain InfoObjects.</summary>
		private static readonly Dictionary<string, Type> kinds = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

		static InfoObject()
		{
			foreach (Type t in typeof(InfoObject).Assembly.GetTypes())
				foreach (KindAttribute k in t.GetCustomAttributes(typeof(KindAttribute), false))
					kinds[k.Kind] = t;
		}

		/// <summary>A new object of the class of its kind over the given properties.</summary>
		internal static InfoObject Create(Properties p, InfoStore store, string table)
		{
			Type t;
			string kind = Convert.ToString(p.GetValue("SI_KIND"));
			InfoObject o = kinds.TryGetValue(kind, out t) ? (InfoObject)Activator.CreateInstance(t) : new InfoObject();
			o.Init(p, store, table);
			return o;
		}

		public Properties Properties { get { return props; } }
		public int ID { get { object v = props.GetValue("SI_ID"); return v == null ? 0 : Convert.ToInt32(v); } }
		public string CUID { get { return Convert.ToString(props.GetValue("SI_CUID")); } }
		public string Title { get { return Convert.ToString(props.GetValue("SI_NAME")); } set { props.Add("SI_NAME", value); } }
		public string Description { get { return Convert.ToString(props.GetValue("SI_DESCRIPTION")); } set { props.Add("SI_DESCRIPTION", value); } }
		public string Keyword { get { return Convert.ToString(props.GetValue("SI_KEYWORD")); } set { props.Add("SI_KEYWORD", value); } }
		public string Kind { get { return Convert.ToString(props.GetValue("SI_KIND")); } }
		public string ProgID { get { return Convert.ToString(props.GetValue("SI_PROGID")); } }
		public int ParentID { get { object v = props.GetValue("SI_PARENTID"); return v == null ? 0 : Convert.ToInt32(v); } set { props.Add("SI_PARENTID", value); } }
		public bool Instance { get { object v = props.GetValue("SI_INSTANCE"); return v != null && Convert.ToBoolean(v); } }

		/// <summary>The nested bag of that name, made when it is missing.</summary>
		protected internal Properties Bag(string name)
		{
			Property p = props[name];
			if (p == null || !p.IsBag) p = props.Add(name, new Properties(), CePropFlags.cePropFlagBag);
			return p.Properties;
		}

		public SchedulingInfo SchedulingInfo { get { return new SchedulingInfo(Bag("SI_SCHEDULEINFO")) { owner = props }; } }
		public ProcessingInfo ProcessingInfo { get { return new ProcessingInfo(Bag("SI_PROCESSINFO")); } }
		public SecurityInfo SecurityInfo { get { return new SecurityInfo(this); } }
		public Files Files { get { return new Files(this); } }

		/// <summary>Writes the object to the repository.</summary>
		public void Save()
		{
			InfoObjects c = new InfoObjects(store);
			c.Add(this);
			store.Commit(c);
		}

		public override string ToString() { return Title; }
	}

	/// <summary>A collection of objects, numbered from 1.</summary>
	public partial class InfoObjects : IEnumerable
	{
		private readonly List<InfoObject> items = new List<InfoObject>();
		internal readonly List<InfoObject> deleted = new List<InfoObject>();
		internal readonly InfoStore store;
		private int resultCount;

		internal InfoObjects(InfoStore store) { this.store = store; }

		public int Count { get { return items.Count; } }

		/// <summary>How many objects the query matched, before TOP cut them.</summary>
		public int ResultCount { get { return Math.Max(resultCount, items.Count); } internal set { resultCount = value; } }

		public InfoObject this[int index] { get { return items[index - 1]; } }

		public void Add(InfoObject obj) { items.Add(obj); }

		/// <summary>A new object of the plug-in's kind, added to the collection; it is written on commit.</summary>
		public InfoObject Add(PluginInfo plugin)
		{
			Properties p = new Properties();
			p.Add("SI_ID", Repository.Current.NewId());
			p.Add("SI_KIND", plugin.Kind);
			p.Add("SI_PROGID", plugin.ProgID);
			p.Add("SI_OWNERID", store == null || store.session == null ? 0 : store.session.UserInfo.UserId);
			InfoObject o = InfoObject.Create(p, store, plugin.Table);
			items.Add(o);
			return o;
		}

		/// <summary>Adds a copy of the object.</summary>
		public InfoObject Copy(InfoObject obj, CeCopyObject how)
		{
			InfoObject o = InfoObject.Create(obj.Properties.Clone(), obj.store, obj.table);
			items.Add(o);
			return o;
		}

		/// <summary>Marks the object for deletion on commit.</summary>
		public void Delete(InfoObject obj) { items.Remove(obj); deleted.Add(obj); }

		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}

	/// <summary>The schedule of an object (SI_SCHEDULEINFO).</summary>
	public partial class SchedulingInfo
	{
		private readonly Properties props;
		public SchedulingInfo(Properties props) { this.props = props; }
		public Properties Properties { get { return props; } }
		public CeScheduleFlags Flags { get { object v = props.GetValue("SI_SCHEDULE_FLAGS"); return v == null ? 0 : (CeScheduleFlags)Convert.ToInt32(v); } set { props.Add("SI_SCHEDULE_FLAGS", (int)value); PauseOrResume(value); } }
	}

	/// <summary>The processing settings of an object (SI_PROCESSINFO).</summary>
	public partial class ProcessingInfo
	{
		private readonly Properties props;
		public ProcessingInfo(Properties props) { this.props = props; }
		public Properties Properties { get { return props; } }
	}

	/// <summary>Rights on an object: a right is granted unless the object's SI_DENIED_RIGHTS bag names it
	/// (R&lt;right id&gt;) with the user's id or a group of the user in its list.</summary>
	public class SecurityInfo
	{
		/// <summary>The right to see an object: a query leaves out the objects the user may not view.</summary>
		public const int VIEW_RIGHT = 3;

		private readonly InfoObject obj;
		public SecurityInfo(InfoObject obj) { this.obj = obj; }

		public bool CheckRight(int right) { return CheckCustomRight(right, obj.Kind); }

		public bool CheckCustomRight(int right, string kind)
		{
			Property denied = obj.Properties["SI_DENIED_RIGHTS"];
			if (denied == null || obj.store == null || obj.store.session == null) return true;
			object who = denied.Properties.GetValue("R" + right);
			if (who == null) return true;
			UserInfo u = obj.store.session.UserInfo;
			foreach (string id in Convert.ToString(who).Split(','))
				if (id.Trim() == u.UserId.ToString() || u.IsInGroup(id.Trim())) return false;
			return true;
		}
	}

	/// <summary>A file stored with an object: its name relative to the repository's folder.</summary>
	public class StoredFile
	{
		private readonly string name;
		public StoredFile(string name) { this.name = name; }
		public string Name { get { return name; } }
		public static implicit operator string(StoredFile f) { return f == null ? null : f.name; }
		public override string ToString() { return name; }
	}

	/// <summary>The files stored with an object (SI_FILES: SI_NUM_FILES, SI_FILE1...), in the repository's folder.</summary>
	public class Files
	{
		private readonly InfoObject obj;
		public Files(InfoObject obj) { this.obj = obj; }
		private Properties Bag { get { return obj.Bag("SI_FILES"); } }
		public int Count { get { object v = Bag.GetValue("SI_NUM_FILES"); return v == null ? 0 : Convert.ToInt32(v); } }
		public StoredFile this[int index] { get { return new StoredFile(Convert.ToString(Bag.GetValue("SI_FILE" + index))); } }

		/// <summary>The full path of a stored file.</summary>
		public string GetPath(int index) { return Path.Combine(Repository.Current.DataFolder, this[index]); }

		public void AddFile(string localFile, object a, object b, string destName, object c, bool d)
		{
			int n = Count + 1;
			string name = "files/" + obj.ID + "_" + Path.GetFileName(destName ?? localFile);
			Directory.CreateDirectory(Path.Combine(Repository.Current.DataFolder, "files"));
			File.Copy(localFile, Path.Combine(Repository.Current.DataFolder, name), true);
			Bag.Add("SI_FILE" + n, name);
			Bag.Add("SI_NUM_FILES", n);
		}

		/// <summary>The bytes of the first stored file.</summary>
		public byte[] ReadFirst() { return Count == 0 ? new byte[0] : File.ReadAllBytes(GetPath(1)); }
	}
}
