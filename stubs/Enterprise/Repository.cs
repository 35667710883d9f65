// Stand-in for the BusinessObjects Enterprise platform: the CMS repository, loaded from stubs/data/repository.xml.
// Each object is a property bag in one of the tables CI_INFOOBJECTS, CI_SYSTEMOBJECTS, CI_APPOBJECTS; commits and
// deletes change the objects in memory for the life of the application.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace CrystalDecisions.Enterprise
{
	/// <summary>The objects of the stand-in CMS. SI_UPDATE_TS, the time of an object's last change, is a long (ticks; the
	/// repository file may write it as an ISO date).</summary>
	public class Repository
	{
		internal class Record
		{
			public string Table;
			public Properties Props;
			public int ID { get { return Convert.ToInt32(Props.GetValue("SI_ID")); } }
		}

		private static Repository current;
		private readonly List<Record> records = new List<Record>();
		private readonly string folder;
		private int nextId = 100000;

		/// <summary>The setting in Web.config (appSettings) that names the repository file, relative to the application root.</summary>
		public const string PATH_SETTING = "BusinessObjects.RepositoryPath";

		public Repository(string path)
		{
			folder = Path.GetDirectoryName(Path.GetFullPath(path));
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			long loaded = DateTime.UtcNow.Ticks;
			foreach (XmlNode n in doc.DocumentElement.ChildNodes)
			{
				XmlElement e = n as XmlElement;
				if (e == null) continue;
				Record r = new Record();
				r.Table = e.Name == "systemobject" ? "CI_SYSTEMOBJECTS" : e.Name == "appobject" ? "CI_APPOBJECTS" : "CI_INFOOBJECTS";
				r.Props = ReadBag(e);
				object ts = r.Props.GetValue("SI_UPDATE_TS");
				r.Props.Add("SI_UPDATE_TS", ts is DateTime ? ((DateTime)ts).Ticks : ts ?? loaded);
				records.Add(r);
				nextId = Math.Max(nextId, r.ID + 1);
			}
		}

		/// <summary>The repository of this application: the file named in Web.config, loaded once.</summary>
		public static Repository Current
		{
			get
			{
				if (current == null)
				{
					lock (typeof(Repository))
					{
						if (current == null)
						{
							string setting = System.Configuration.ConfigurationManager.AppSettings[PATH_SETTING];
							string root = System.Web.HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory;
							current = new Repository(Path.Combine(root, setting ?? "repository.xml"));
						}
					}
				}
				return current;
			}
			set { current = value; }
		}

		/// <summary>The folder of the repository file: stored files are named relative to it.</summary>
		public string DataFolder { get { return folder; } }

		// An element is a bag: its attributes are values, its child elements bags, its text a value.
		private static Properties ReadBag(XmlElement e)
		{
			Properties props = new Properties();
			foreach (XmlAttribute a in e.Attributes)
				props.Add(a.Name, ParseValue(a.Value));
			foreach (XmlNode c in e.ChildNodes)
			{
				XmlElement ce = c as XmlElement;
				if (ce == null) continue;
				// a numbered item ("1", "2"... in the platform's lists) is written _1, _2...
				string name = ce.Name.Length > 1 && ce.Name[0] == '_' && char.IsDigit(ce.Name[1]) ? ce.Name.Substring(1) : ce.Name;
				if (ce.HasAttributes || ce.HasChildNodes && ce.FirstChild is XmlElement || !ce.HasChildNodes)
					props.Add(name, ReadBag(ce), CePropFlags.cePropFlagBag);
				else
					props.Add(name, ce.GetAttribute("type") == "string" ? (object)ce.InnerText : ParseValue(ce.InnerText));
			}
			return props;
		}

		/// <summary>Reads a value written in the repository file: whole numbers, true/false, ISO dates, else text.</summary>
		public static object ParseValue(string s)
		{
			int i;
			if (s.Length > 0 && s.Length < 10 && int.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i)) return i;
			if (s == "true") return true;
			if (s == "false") return false;
			DateTime d;
			if (s.Length >= 19 && s[4] == '-' && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out d)) return d;
			return s;
		}

		internal IEnumerable<Record> Records { get { lock (records) return records.ToArray(); } }

		internal Record Find(int id)
		{
			lock (records)
				foreach (Record r in records) if (r.ID == id) return r;
			return null;
		}

		/// <summary>A copy of the properties of an object, or null.</summary>
		public Properties GetProperties(int id)
		{
			Record r = Find(id);
			return r == null ? null : WithPath(r);
		}

		// The copy handed out: the object's properties and its folder path (SI_PATH).
		internal Properties WithPath(Record r)
		{
			Properties p = r.Props.Clone();
			if (p["SI_PATH"] == null)
			{
				Properties path = new Properties();
				int n = 0;
				Record parent = Find(Convert.ToInt32(p.GetValue("SI_PARENTID") ?? 0));
				while (parent != null && n < 64 && parent.ID != r.ID)
				{
					n++;
					path.Add("SI_FOLDER_NAME" + n, parent.Props.GetValue("SI_NAME"));
					path.Add("SI_FOLDER_ID" + n, parent.ID);
					path.Add("SI_FOLDER_OBTYPE" + n, parent.Props.GetValue("SI_OBTYPE") ?? 1);
					int pid = Convert.ToInt32(parent.Props.GetValue("SI_PARENTID") ?? 0);
					parent = pid == parent.ID ? null : Find(pid);
				}
				path.Add("SI_NUM_FOLDERS", n);
				p.Add("SI_PATH", path, CePropFlags.cePropFlagBag);
			}
			return p;
		}

		/// <summary>Writes an object: a new one (no id, or an id not in the repository) gets an id and a CUID.</summary>
		public int Save(Properties props, string table)
		{
			lock (records)
			{
				object idv = props.GetValue("SI_ID");
				int id = idv == null ? 0 : Convert.ToInt32(idv);
				Record r = id > 0 ? Find(id) : null;
				if (r == null)
				{
					if (id <= 0) id = nextId++;
					props.Add("SI_ID", id);
					if (props.GetValue("SI_CUID") == null) props.Add("SI_CUID", "AR" + Guid.NewGuid().ToString("N").Substring(0, 21));
					if (props.GetValue("SI_CREATION_TIME") == null) props.Add("SI_CREATION_TIME", DateTime.UtcNow);
					r = new Record();
					r.Table = table ?? "CI_INFOOBJECTS";
					records.Add(r);
				}
				props.Delete("SI_PATH");
				props.Add("SI_UPDATE_TS", Math.Max(DateTime.UtcNow.Ticks, Convert.ToInt64(r.Props == null ? 0 : r.Props.GetValue("SI_UPDATE_TS") ?? 0L) + 1));
				r.Props = props.Clone();
				return id;
			}
		}

		/// <summary>An id for a new object.</summary>
		public int NewId() { lock (records) return nextId++; }

		/// <summary>Removes an object and the objects inside it.</summary>
		public void Delete(int id)
		{
			lock (records)
			{
				foreach (Record r in records.ToArray())
					if (r.ID == id)
						records.Remove(r);
					else if (Convert.ToInt32(r.Props.GetValue("SI_PARENTID") ?? 0) == id)
						Delete(r.ID);
			}
		}

		/// <summary>Runs a CMS query over the objects.</summary>
		public List<Properties> Query(string query, out int resultCount)
		{
			return new QueryEngine(this).Run(query, out resultCount);
		}
	}
}
