// Stand-in for the BusinessObjects Enterprise platform: property bags of the repository's objects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace CrystalDecisions.Enterprise
{
	[Flags]
	public enum CePropFlags { cePropFlagNone = 0, cePropFlagBag = 0x08000000, cePropFlagContainer = 0x20000000 }

	/// <summary>A named value; a bag property holds nested properties.</summary>
	public class Property
	{
		private readonly string name;
		private object val;
		private Properties bag;

		public Property(string name, object value)
		{
			this.name = name;
			if (value is Properties) bag = (Properties)value; else val = value;
		}

		public string Name { get { return name; } }
		public int ID { get { return PropertyIds.IdOf(name); } }
		public object Value { get { return bag != null ? bag : val; } set { if (value is Properties) bag = (Properties)value; else { val = KeepType(value); bag = null; } } }

		/// <summary>Text set on a number, a flag or a date keeps the property's type when it reads as one.</summary>
		private object KeepType(object value)
		{
			if (!(value is string) || val == null || val is string || !(val is IConvertible)) return value;
			try { return Convert.ChangeType(value, val.GetType(), System.Globalization.CultureInfo.InvariantCulture); }
			catch (Exception) { return value; }
		}

		/// <summary>The nested properties; a scalar becomes a bag when properties are added to it.</summary>
		public Properties Properties { get { if (bag == null) bag = new Properties(); return bag; } }
		public bool IsBag { get { return bag != null; } }

		/// <summary>cePropFlagBag for a bag; a value (a number, a text, a date...) carries cePropFlagContainer.</summary>
		public CePropFlags Flags { get { return bag != null ? CePropFlags.cePropFlagBag : CePropFlags.cePropFlagContainer; } }

		public override string ToString() { return val == null ? (bag == null ? "" : bag.ToString()) : Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture); }

		internal Property Clone() { Property p = new Property(name, val); if (bag != null) p.bag = bag.Clone(); return p; }
	}

	/// <summary>An ordered collection of properties, looked up by name or property id.</summary>
	public partial class Properties : IEnumerable
	{
		private readonly List<Property> items = new List<Property>();

		public int Count { get { return items.Count; } }

		/// <summary>The property of that name (or id), or null.</summary>
		public Property this[object key]
		{
			get
			{
				string n = key is int ? PropertyIds.NameOf((int)key) : Convert.ToString(key);
				foreach (Property p in items)
					if (string.Equals(p.Name, n, StringComparison.OrdinalIgnoreCase)) return p;
				return null;
			}
		}

		public Property Add(object key, object value) { return Add(key, value, value is Properties ? CePropFlags.cePropFlagBag : CePropFlags.cePropFlagNone); }

		/// <summary>Adds the property, or sets its value when it is there.</summary>
		public Property Add(object key, object value, CePropFlags flags)
		{
			Property p = this[key];
			if (p != null) { p.Value = value; return p; }
			p = new Property(key is int ? PropertyIds.NameOf((int)key) : Convert.ToString(key), (flags & CePropFlags.cePropFlagBag) != 0 && value == null ? new Properties() : value);
			items.Add(p);
			return p;
		}

		public void Delete(object key) { Property p = this[key]; if (p != null) items.Remove(p); }
		public void Clear() { items.Clear(); }

		/// <summary>The value of a property, or null.</summary>
		public object GetValue(object key) { Property p = this[key]; return p == null ? null : p.Value; }

		/// <summary>Sets a value, creating the property when needed.</summary>
		public void Set(object key, object value) { Add(key, value); }

		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }

		internal Properties Clone()
		{
			Properties c = new Properties();
			foreach (Property p in items) c.items.Add(p.Clone());
			return c;
		}
	}

	/// <summary>Names of the numbered properties that callers pass as ids.</summary>
	internal partial class PropertyIds
	{
		private static readonly Dictionary<int, string> names = new Dictionary<int, string>();

		public const int SI_ID = 1, SI_NAME = 2, SI_CUID = 3, SI_KIND = 4, SI_PROGID = 5, SI_PARENTID = 6, SI_UPDATE_TS = 7, SI_OWNERID = 8, SI_FILES = 9,
			SI_FOLDER_NAME0 = 0x1000, SI_FOLDER_ID0 = 0x2000;

		static PropertyIds()
		{
			foreach (System.Reflection.FieldInfo f in typeof(PropertyIds).GetFields())
				if (f.IsLiteral && f.FieldType == typeof(int)) names[(int)f.GetValue(null)] = f.Name;
		}

		public static string NameOf(int id)
		{
			string n;
			if (names.TryGetValue(id, out n)) return n;
			if (id > SI_FOLDER_ID0 && id < SI_FOLDER_ID0 + 0x1000) return "SI_FOLDER_ID" + (id - SI_FOLDER_ID0);
			if (id > SI_FOLDER_NAME0 && id < SI_FOLDER_NAME0 + 0x1000) return "SI_FOLDER_NAME" + (id - SI_FOLDER_NAME0);
			return id.ToString();
		}

		public static int IdOf(string name)
		{
			foreach (KeyValuePair<int, string> kv in names) if (kv.Value == name) return kv.Key;
			return 0;
		}
	}
}

namespace BusinessObjects.Enterprise.Properties.Internal
{
	/// <summary>The ids of the properties, as the platform's internal list names them.</summary>
	public class PropertyIds
	{
		public const int SI_UPDATE_TS = CrystalDecisions.Enterprise.PropertyIds.SI_UPDATE_TS;
	}
}
