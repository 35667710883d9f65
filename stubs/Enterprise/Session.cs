// Stand-in for the BusinessObjects Enterprise platform: logon, the enterprise session, the InfoStore service
// and the plug-in manager, all over the stand-in repository.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace CrystalDecisions.Enterprise
{
	/// <summary>Logs users of the repository on.</summary>
	public class SessionMgr
	{
		/// <summary>A session for the user whose SI_NAME and SI_PASSWORD match; an SDKException otherwise.</summary>
		public EnterpriseSession Logon(string user, string password, string cmsName, string authentication)
		{
			Repository repo = Repository.Current;
			foreach (Repository.Record r in repo.Records)
			{
				if (!"User".Equals(r.Props.GetValue("SI_KIND")) || !string.Equals(Convert.ToString(r.Props.GetValue("SI_NAME")), user, StringComparison.OrdinalIgnoreCase))
					continue;
				if (Convert.ToString(r.Props.GetValue("SI_PASSWORD") ?? "") != (password ?? ""))
					break;
				return new EnterpriseSession(r.ID, cmsName, authentication);
			}
			throw new BusinessObjects.Enterprise.Exception.SDKException("Enterprise authentication could not log you on. Please make sure your logon information is correct.");
		}
	}

	/// <summary>A service handed out by the session; Interface is the service object itself.</summary>
	public class EnterpriseService
	{
		private readonly object service;
		public EnterpriseService(object service) { this.service = service; }
		protected EnterpriseService() { service = this; }
		public object Interface { get { return service; } }
	}

	/// <summary>The logged-on user's session.</summary>
	[Serializable]
	public partial class EnterpriseSession
	{
		private readonly int userId;
		private readonly string cms, auth;
		[NonSerialized] private InfoStore infoStore;
		private readonly string token = Guid.NewGuid().ToString("N");

		private static readonly Dictionary<string, Func<EnterpriseSession, object>> services = new Dictionary<string, Func<EnterpriseSession, object>>(StringComparer.OrdinalIgnoreCase);

		static EnterpriseSession() { RegisterService("ReportEngines", s => new BusinessObjects.ReportEngine.ReportEngines(s)); }

		/// <summary>Registers a service that GetService hands out by name (the report engines register here).</summary>
		public static void RegisterService(string name, Func<EnterpriseSession, object> factory) { services[name] = factory; }

		internal EnterpriseSession(int userId, string cms, string auth)
		{
			this.userId = userId;
			this.cms = string.IsNullOrEmpty(cms) ? "localhost" : cms;
			this.auth = string.IsNullOrEmpty(auth) ? "secEnterprise" : auth;
		}

		public UserInfo UserInfo { get { return new UserInfo(this, userId); } }
		public string CMSName { get { return cms; } }
		public string ClusterName { get { return "@" + cms; } }
		public string SerializedSession { get { return token; } }
		public PluginManager PluginManager { get { return new PluginManager(); } }
		internal string AuthenMethod { get { return auth; } }

		public InfoStore InfoStore { get { if (infoStore == null) infoStore = new InfoStore(this); return infoStore; } }

		/// <summary>The service of that name: InfoStore, or a registered one.</summary>
		public EnterpriseService GetService(string name)
		{
			if ("InfoStore".Equals(name, StringComparison.OrdinalIgnoreCase)) return InfoStore;
			Func<EnterpriseSession, object> f;
			if (services.TryGetValue(name, out f)) return new EnterpriseService(f(this));
			throw new BusinessObjects.Enterprise.Exception.SDKException("Service " + name + " is not available.");
		}

		public EnterpriseService GetService(string server, string name) { return GetService(name); }

		/// <summary>System settings (SI_SYSTEM_INFO of the repository's system object), such as SI_CAN_SCHEDULE_TO_DEST.</summary>
		public Properties SystemInfoProperties
		{
			get
			{
				InfoObjects o = InfoStore.Query("SELECT * FROM CI_SYSTEMOBJECTS WHERE SI_KIND='SystemInfo'");
				return o.Count == 0 ? new Properties() : o[1].Properties;
			}
		}
	}

	/// <summary>The logged-on user.</summary>
	public partial class UserInfo
	{
		private readonly EnterpriseSession session;
		private readonly int id;
		internal UserInfo(EnterpriseSession session, int id) { this.session = session; this.id = id; }

		private Properties User { get { return Repository.Current.GetProperties(id) ?? new Properties(); } }

		public int UserId { get { return id; } }
		public string UserName { get { return Convert.ToString(User.GetValue("SI_NAME")); } }
		public string AuthenMethod { get { return session.AuthenMethod; } }
		public CultureInfo Locale { get { return CultureInfo.GetCultureInfo(Convert.ToString(User.GetValue("SI_LOCALE") ?? "en-US")); } }

		/// <summary>The id of the user's personal folder of that kind (Favorites, Inbox).</summary>
		public int GetPersonalObjectId(string kind)
		{
			foreach (Repository.Record r in Repository.Current.Records)
				if (string.Equals(Convert.ToString(r.Props.GetValue("SI_KIND")), kind, StringComparison.OrdinalIgnoreCase) && Convert.ToInt32(r.Props.GetValue("SI_OWNERID") ?? 0) == id)
					return r.ID;
			return 0;
		}

		/// <summary>Whether the user belongs to the group of that id or name (SI_USERGROUPS lists the user's group ids).</summary>
		public bool IsInGroup(string group)
		{
			object groups = User.GetValue("SI_USERGROUPS");
			if (groups == null) return false;
			foreach (string g in Convert.ToString(groups).Split(','))
			{
				if (g.Trim() == group) return true;
				Properties gp = Repository.Current.GetProperties(int.Parse(g.Trim()));
				if (gp != null && string.Equals(Convert.ToString(gp.GetValue("SI_NAME")), group, StringComparison.OrdinalIgnoreCase)) return true;
			}
			return false;
		}

		/// <summary>A profile string of the user (the SI_DATA bag of the user object).</summary>
		public string GetProfileString(string name)
		{
			Property data = User["SI_DATA"];
			return data == null ? null : (string)Convert.ToString(data.Properties.GetValue(name) ?? "");
		}

		public void SetProfileString(string name, string value)
		{
			Properties p = User;
			Property data = p["SI_DATA"] ?? p.Add("SI_DATA", new Properties(), CePropFlags.cePropFlagBag);
			data.Properties.Add(name, value);
			Repository.Current.Save(p, null);
		}
	}

	/// <summary>The repository service of a session.</summary>
	public partial class InfoStore : EnterpriseService
	{
		internal readonly EnterpriseSession session;

		public InfoStore(EnterpriseService service) : this((service as InfoStore)?.session) { }
		internal InfoStore(EnterpriseSession session) : base() { this.session = session; }

		/// <summary>Kinds of repository object.</summary>
		public partial class CeKind
		{
			public const string WEBI = "Webi";
			public const string WEBINTELLIGENCE = "WebIntelligence";
			public const string FullClient = "FullClient";
			public const string EXCEL = "Excel";
			public const string PDF = "Pdf";
			public const string RTF = "Rtf";
			public const string TEXT = "Txt";
			public const string PUBLICATION = "Publication";
			public const string FOLDER = "Folder";
			public const string FAVORITESF = "FavoritesFolder";
			public const string AGNOSTIC = "Agnostic";
			public const string USER = "User";
			public const string UNIVERSE = "Universe";
			public const string CRYSTAL_REPORT = "CrystalReport";
		}

		public PluginManager PluginManager { get { return new PluginManager(); } }

		/// <summary>Runs a CMS query.</summary>
		public InfoObjects Query(string query)
		{
			int count;
			InfoObjects result = new InfoObjects(this);
			foreach (Properties p in Repository.Current.Query(query, out count))
			{
				Repository.Record r = Repository.Current.Find(Convert.ToInt32(p.GetValue("SI_ID")));
				InfoObject o = InfoObject.Create(p, this, r == null ? null : r.Table);
				if (o.SecurityInfo.CheckRight(SecurityInfo.VIEW_RIGHT)) result.Add(o);
				else count--;
			}
			result.ResultCount = count;
			return result;
		}

		/// <summary>Writes the objects of the collection, and deletes those deleted from it.</summary>
		public void Commit(InfoObjects objects)
		{
			foreach (InfoObject o in objects.deleted) Repository.Current.Delete(o.ID);
			foreach (InfoObject o in objects)
			{
				o.store = this;
				o.WriteToRepository();
			}
		}

		public InfoObjects NewInfoObjectCollection() { return new InfoObjects(this); }
		public Properties NewPropertyCollection() { return new Properties(); }
	}

	/// <summary>A plug-in of the repository (objects of kind Plugin): its kind, progID, type and picture.</summary>
	public partial class PluginInfo
	{
		private readonly Properties props;
		internal PluginInfo(Properties props) { this.props = props; }

		public string ProgID { get { return Convert.ToString(props.GetValue("SI_PROGID_PLUGIN") ?? props.GetValue("SI_NAME")); } }
		public string Kind { get { return Convert.ToString(props.GetValue("SI_PLUGIN_KIND")); } }
		public string Description { get { return Convert.ToString(props.GetValue("SI_DESCRIPTION")); } }
		public string Category { get { return Convert.ToString(props.GetValue("SI_CATEGORY")); } }
		public short Type { get { object v = props.GetValue("SI_PLUGIN_TYPE"); return v == null ? (short)0 : Convert.ToInt16(v); } }
		internal string Table { get { return Convert.ToString(props.GetValue("SI_PLUGIN_TABLE") ?? "CI_INFOOBJECTS"); } }
		public Properties Properties { get { return props; } }

		/// <summary>The plug-in's icon as the platform gives it: an array of bytes numbered from 1.</summary>
		public object DefaultPicture
		{
			get
			{
				object file = props.GetValue("SI_PICTURE");
				if (file == null) return null;
				byte[] bytes = File.ReadAllBytes(Path.Combine(Repository.Current.DataFolder, Convert.ToString(file)));
				Array arr = Array.CreateInstance(typeof(byte), new int[] { bytes.Length }, new int[] { 1 });
				for (int i = 0; i < bytes.Length; i++) arr.SetValue(bytes[i], i + 1);
				return arr;
			}
		}
	}

	/// <summary>Plug-ins of one category, numbered from 1.</summary>
	public class Plugins : IEnumerable
	{
		private readonly List<PluginInfo> items;
		internal Plugins(List<PluginInfo> items) { this.items = items; }
		public int Count { get { return items.Count; } }
		public PluginInfo this[int index] { get { return items[index - 1]; } }
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}

	public partial class PluginManager
	{
		private static List<PluginInfo> All()
		{
			List<PluginInfo> list = new List<PluginInfo>();
			foreach (Repository.Record r in Repository.Current.Records)
				if ("Plugin".Equals(r.Props.GetValue("SI_KIND"))) list.Add(new PluginInfo(r.Props));
			return list;
		}

		public PluginInfo GetPluginInfo(string progID)
		{
			foreach (PluginInfo p in All())
				if (string.Equals(p.ProgID, progID, StringComparison.OrdinalIgnoreCase) || string.Equals(p.Kind, progID, StringComparison.OrdinalIgnoreCase)) return p;
			throw new BusinessObjects.Enterprise.Exception.SDKException("Plugin " + progID + " not found.");
		}

		/// <summary>The plug-ins of a category: desktop, destination, ...</summary>
		public Plugins GetPlugins(string category)
		{
			List<PluginInfo> list = new List<PluginInfo>();
			foreach (PluginInfo p in All()) if (string.Equals(p.Category, category, StringComparison.OrdinalIgnoreCase)) list.Add(p);
			return new Plugins(list);
		}
	}

	/// <summary>Right ids.</summary>
	public partial class SecurityIDs
	{
		public const int SEC_ID_WebIntelligence_UseInteractiveViewing = 1001, SEC_ID_WebIntelligence_UseWebIHTMLReportPanel = 1002,
			SEC_ID_WebIntelligence_UseWebIJAVAReportPanel = 1003, SEC_ID_WebIntelligence_WorkInDrillMode = 1004,
			SEC_ID_WebIntelligence_QueryHTML = 1005, SEC_ID_WebI_RichClient_EnableUse = 1006, SEC_ID_WebIntelligence_ExtendScopeOfAnalysis = 1007;

		/// <summary>The right id of a base right for a restricted plug-in type.</summary>
		public static int getAuthenticRightID(int baseId, short pluginType) { return (pluginType << 16) | baseId; }
	}

	public enum CeLocale { ENGLISH = 1033, JAPANESE = 1041 }
}
