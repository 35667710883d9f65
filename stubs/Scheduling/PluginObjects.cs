// Stand-in for the BusinessObjects Enterprise platform: objects seen through the interface of their plug-in, new
// objects of a kind, and user groups (the inboxes a schedule can deliver to).
using System;

namespace CrystalDecisions.Enterprise
{
	public partial class InfoObject
	{
		/// <summary>The object through the interface of a plug-in kind: itself when it is of that kind (or of no class of
		/// its own), else an object of that kind's class over the same properties.</summary>
		public object GetPluginInterface(string kind)
		{
			Type t;
			if (string.IsNullOrEmpty(kind) || !kinds.TryGetValue(kind, out t) || t.IsInstanceOfType(this)) return this;
			InfoObject o = (InfoObject)Activator.CreateInstance(t);
			o.Init(Properties, store, table);
			return o;
		}

		/// <summary>The object through the interface of its own plug-in.</summary>
		public object PluginInterface { get { return GetPluginInterface(Kind); } }
	}

	public partial class InfoObjects
	{
		/// <summary>A new object of that kind (made by the plug-in of the kind), added to the collection.</summary>
		public InfoObject Add(string kind)
		{
			foreach (Repository.Record r in Repository.Current.Records)
				if ("Plugin".Equals(r.Props.GetValue("SI_KIND")) && string.Equals(Convert.ToString(r.Props.GetValue("SI_PLUGIN_KIND")), kind, StringComparison.OrdinalIgnoreCase))
					return Add(new PluginInfo(r.Props));
			throw new BusinessObjects.Enterprise.Exception.SDKException("No plug-in makes objects of kind " + kind + ".");
		}
	}
}

namespace CrystalDecisions.Enterprise.Desktop
{
	/// <summary>A group of users.</summary>
	[Kind("UserGroup")]
	public class UserGroup : InfoObject { }
}

