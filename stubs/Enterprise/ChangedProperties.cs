// Stand-in for the BusinessObjects Enterprise platform: a commit writes the properties that changed since the object
// was read, over what the repository holds by then (as the CMS does), so that changes made in between through
// another copy of the object, such as the user's profile strings set through UserInfo, are kept.
using System;

namespace CrystalDecisions.Enterprise
{
	public partial class InfoObject
	{
		/// <summary>The properties as read from the repository, or as last written.</summary>
		private Properties loaded;

		/// <summary>Writes the object: a new one whole, one of the repository by its changed properties.</summary>
		internal void WriteToRepository()
		{
			Repository repo = Repository.Current;
			Properties current = loaded == null ? null : repo.GetProperties(ID);
			if (current == null)
				repo.Save(props, table);
			else
			{
				Merge(current, loaded, props);
				repo.Save(current, table);
				props.Add("SI_UPDATE_TS", current.GetValue("SI_UPDATE_TS"));
			}
			loaded = props.Clone();
		}

		/// <summary>Sets on target what differs between before and after, bag by bag.</summary>
		private static void Merge(Properties target, Properties before, Properties after)
		{
			foreach (Property a in after)
			{
				Property b = before[a.Name], t = target[a.Name];
				if (b != null && Same(a, b)) continue;
				if (a.IsBag && b != null && b.IsBag && t != null && t.IsBag)
					Merge(t.Properties, b.Properties, a.Properties);
				else
					target.Add(a.Name, a.IsBag ? (object)a.Properties.Clone() : a.Value, a.IsBag ? CePropFlags.cePropFlagBag : CePropFlags.cePropFlagNone);
			}
			foreach (Property b in before)
				if (after[b.Name] == null) target.Delete(b.Name);
		}

		private static bool Same(Property a, Property b)
		{
			if (a.IsBag || b.IsBag) return a.IsBag && b.IsBag && a.Properties.ToXml() == b.Properties.ToXml();
			return Equals(a.Value, b.Value);
		}
	}
}
