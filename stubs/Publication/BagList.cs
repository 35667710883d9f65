// Stand-in for the BusinessObjects Enterprise platform: lists and id lists kept in the property bags of a publication.
using System;
using System.Collections;
using System.Collections.Generic;

namespace CrystalDecisions.Enterprise
{
	/// <summary>A list kept in a bag: the entries are nested bags named prefix1 ... prefixN.</summary>
	internal class BagList
	{
		private readonly Properties bag;
		private readonly string prefix;

		public BagList(Properties bag, string prefix) { this.bag = bag; this.prefix = prefix; }

		/// <summary>The nested bag of that name in the bag, made when it is missing.</summary>
		public static Properties Sub(Properties bag, string name)
		{
			Property p = bag[name];
			if (p == null || !p.IsBag) p = bag.Add(name, new Properties(), CePropFlags.cePropFlagBag);
			return p.Properties;
		}

		/// <summary>A whole number of the bag, or the default when it is missing.</summary>
		public static int Int(Properties bag, string name, int missing)
		{
			object v = bag.GetValue(name);
			return v == null || "".Equals(v) ? missing : Convert.ToInt32(v);
		}

		/// <summary>A value of the bag as text, or null when it is missing.</summary>
		public static string Str(Properties bag, string name)
		{
			object v = bag.GetValue(name);
			return v == null ? null : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>Sets a value of the bag; null removes it.</summary>
		public static void Set(Properties bag, string name, object value)
		{
			if (value == null) bag.Delete(name); else bag.Add(name, value);
		}

		public int Count
		{
			get
			{
				int n = 0;
				while (bag[prefix + (n + 1)] != null) n++;
				return n;
			}
		}

		/// <summary>The entry at a position from 1.</summary>
		public Properties this[int index]
		{
			get
			{
				if (index < 1 || index > Count) throw new ArgumentOutOfRangeException("index");
				return bag[prefix + index].Properties;
			}
		}

		public List<Properties> Items
		{
			get
			{
				List<Properties> l = new List<Properties>();
				for (int i = 1, n = Count; i <= n; i++) l.Add(bag[prefix + i].Properties);
				return l;
			}
		}

		/// <summary>The entries, each seen through the class that wraps it.</summary>
		public IEnumerator Wrap<T>(Func<Properties, T> wrap) { return Items.ConvertAll(e => (object)wrap(e)).GetEnumerator(); }

		/// <summary>A new empty entry at the end.</summary>
		public Properties Add()
		{
			return bag.Add(prefix + (Count + 1), new Properties(), CePropFlags.cePropFlagBag).Properties;
		}

		/// <summary>Removes the entry at a position from 1; the entries after it move up.</summary>
		public void Delete(int index)
		{
			int n = Count;
			if (index < 1 || index > n) throw new ArgumentOutOfRangeException("index");
			for (int i = index; i < n; i++) bag[prefix + i].Value = bag[prefix + (i + 1)].Value;
			bag.Delete(prefix + n);
		}

		/// <summary>Removes the entry; an entry not in the list is ignored.</summary>
		public void Delete(Properties entry)
		{
			int i = Items.IndexOf(entry);
			if (i >= 0) Delete(i + 1);
		}

		public void Clear()
		{
			for (int i = Count; i >= 1; i--) bag.Delete(prefix + i);
		}
	}

	/// <summary>Ids of related objects, the values of a bag (SI_TOTAL apart), numbered from 1.</summary>
	public class ObjectRelativeIDs : IEnumerable
	{
		private readonly Properties bag;

		public ObjectRelativeIDs(Properties bag) { this.bag = bag; }

		private List<object> Ids
		{
			get
			{
				List<object> ids = new List<object>();
				foreach (Property p in bag)
					if (!p.IsBag && !"SI_TOTAL".Equals(p.Name, StringComparison.OrdinalIgnoreCase)) ids.Add(Convert.ToInt32(p.Value));
				return ids;
			}
		}

		public int Count { get { return Ids.Count; } }
		public object this[int index] { get { return Ids[index - 1]; } }
		public IEnumerator GetEnumerator() { return Ids.GetEnumerator(); }
	}

	/// <summary>The documents of a publication.</summary>
	public class Documents : ObjectRelativeIDs
	{
		public Documents(Properties bag) : base(bag) { }
	}
}
