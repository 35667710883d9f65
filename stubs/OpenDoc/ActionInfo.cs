// Stand-in for the BusinessObjects Enterprise platform: client actions looked up by CUID, for the pages that open an
// object with another application's action (OpenDocument).
using System;
using System.Collections;
using System.Text;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.WebUtil.clientaction
{
	public partial class ActionHelper
	{
		/// <summary>For each CUID, the first client action (lowest id) that carries it: a list of the action's URL under its
		/// context path, with the ? that its parameters follow, and the action's id. CUIDs without an action are left out.</summary>
		public static Hashtable GetFirstActionInfoByCuids(IList cuids, InfoStore store)
		{
			Hashtable infos = new Hashtable();
			if (cuids == null || cuids.Count == 0 || store == null) return infos;
			StringBuilder list = new StringBuilder();
			foreach (object cuid in cuids)
				list.Append((list.Length > 0 ? "," : "") + "'" + LogicUtils.QuoteObjectProp(Convert.ToString(cuid)) + "'");
			foreach (InfoObject o in store.Query("SELECT SI_ID, SI_CUID, SI_CONTEXT_PATH, SI_URL FROM CI_APPOBJECTS WHERE SI_KIND='ClientAction' AND SI_CUID IN (" + list + ") ORDER BY SI_ID"))
			{
				ClientAction action = o as ClientAction;
				if (action == null || infos.ContainsKey(action.CUID)) continue;
				string url = action.ContextPath + action.Url;
				if (url.IndexOf('?') < 0) url += "?";
				infos[action.CUID] = new ArrayList { url, action.ID.ToString() };
			}
			return infos;
		}
	}
}
