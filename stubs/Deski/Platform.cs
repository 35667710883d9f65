// Stand-in for the BusinessObjects Enterprise platform: the members that the Desktop Intelligence view, modify and
// create actions call: an object's parent and read mark, the inbox kind, the edit right, property names by id and
// the session's logon token.
using System;
using CrystalDecisions.Enterprise;

namespace CrystalDecisions.Enterprise
{
	public partial class InfoObject
	{
		/// <summary>The object holding this one (a folder, an inbox, the document of an instance), or null.</summary>
		public InfoObject Parent
		{
			get
			{
				if (store == null || ParentID == 0 || ParentID == ID) return null;
				InfoObjects o = store.Query("SELECT * FROM CI_INFOOBJECTS, CI_SYSTEMOBJECTS, CI_APPOBJECTS WHERE SI_ID=" + ParentID);
				return o.Count == 0 ? null : o[1];
			}
		}

		/// <summary>Whether the user has opened the object from the inbox (SI_MARKED_AS_READ).</summary>
		public bool MarkedAsRead
		{
			get { object v = Properties.GetValue("SI_MARKED_AS_READ"); return v != null && Convert.ToBoolean(v); }
			set { Properties.Add("SI_MARKED_AS_READ", value); }
		}
	}

	public partial class InfoStore
	{
		public partial class CeKind
		{
			public const string INBOX = "Inbox";
		}

		/// <summary>Ids of the rights that SecurityInfo.CheckRight checks.</summary>
		public partial class CeSecurityID
		{
			public class Right
			{
				public const int EDIT = 6;
			}
		}
	}

	public partial class EnterpriseSession
	{
		public LogonTokenMgr LogonTokenMgr { get { return new LogonTokenMgr(this); } }
	}

	/// <summary>The logon tokens of a session, which a client application logs on with.</summary>
	public class LogonTokenMgr
	{
		private readonly EnterpriseSession session;
		internal LogonTokenMgr(EnterpriseSession session) { this.session = session; }

		/// <summary>The session's token, named after its CMS: "cms@token".</summary>
		public string DefaultToken { get { return session.CMSName + "@" + session.SerializedSession; } }
	}
}

namespace BusinessObjects.Enterprise.Infostore
{
	public partial class CePropertyID
	{
		public const int SI_PROGID = PropertyIds.SI_PROGID;

		/// <summary>The name of a property from its id.</summary>
		public static string idToName(int id) { return PropertyIds.NameOf(id); }
	}
}
