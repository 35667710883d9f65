// Stand-in for the BusinessObjects Enterprise platform: the changes of an object written as a string (Delta,
// ApplyDelta), and the DeltaStore, the temporary object in the session folder that keeps those changes for the
// steps of a client-action sequence until the last step commits them.
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using CrystalDecisions.Enterprise;

namespace CrystalDecisions.Enterprise
{
	public partial class Properties
	{
		/// <summary>Writes the bag as XML: p elements with a name, a type (i, l, b, d, s, f, bag) and a value or nested p elements.</summary>
		internal string ToXml()
		{
			StringBuilder sb = new StringBuilder();
			using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
			{
				w.WriteStartElement("bag");
				Write(w, this);
				w.WriteEndElement();
			}
			return sb.ToString();
		}

		private static void Write(XmlWriter w, Properties props)
		{
			foreach (Property p in props)
			{
				w.WriteStartElement("p");
				w.WriteAttributeString("n", p.Name);
				if (p.IsBag) { w.WriteAttributeString("t", "bag"); Write(w, p.Properties); }
				else
				{
					object v = p.Value;
					string t = v is int ? "i" : v is long ? "l" : v is bool ? "b" : v is DateTime ? "d" : v is double ? "f" : v == null ? "n" : "s";
					w.WriteAttributeString("t", t);
					if (v is DateTime) w.WriteString(((DateTime)v).ToString("o", CultureInfo.InvariantCulture));
					else if (v != null) w.WriteString(Convert.ToString(v, CultureInfo.InvariantCulture));
				}
				w.WriteEndElement();
			}
		}

		internal static Properties FromXml(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			return Read(doc.DocumentElement);
		}

		private static Properties Read(XmlElement e)
		{
			Properties props = new Properties();
			foreach (XmlNode n in e.ChildNodes)
			{
				XmlElement c = n as XmlElement;
				if (c == null) continue;
				string name = c.GetAttribute("n"), t = c.GetAttribute("t"), s = c.InnerText;
				if (t == "bag") { props.Add(name, Read(c), CePropFlags.cePropFlagBag); continue; }
				object v = t == "i" ? int.Parse(s, CultureInfo.InvariantCulture) : t == "l" ? long.Parse(s, CultureInfo.InvariantCulture)
					: t == "b" ? bool.Parse(s) : t == "d" ? DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
					: t == "f" ? double.Parse(s, CultureInfo.InvariantCulture) : t == "n" ? null : (object)s;
				props.Add(name, v);
			}
			return props;
		}
	}

	public partial class InfoObject
	{
		/// <summary>The object's properties as a string, to be applied again with ApplyDelta.</summary>
		public string Delta { get { return Properties.ToXml(); } }

		/// <summary>Takes the properties written by Delta.</summary>
		public void ApplyDelta(string delta)
		{
			Properties p = Properties.FromXml(delta);
			Properties.Clear();
			foreach (Property prop in p) Properties.Add(prop.Name, prop.IsBag ? (object)prop.Properties : prop.Value, prop.IsBag ? CePropFlags.cePropFlagBag : CePropFlags.cePropFlagNone);
		}

		/// <summary>Deletes the object from the repository at once.</summary>
		public void DeleteNow() { Repository.Current.Delete(ID); }
	}

	public partial class InfoStore
	{
		/// <summary>The folder of the session's temporary objects: an id of its own for each session, outside the folders.</summary>
		public int SessionFolderID { get { return session == null ? -1 : -1000 - session.UserInfo.UserId; } }
	}
}

namespace BusinessObjects.Enterprise.Desktop
{
	using Properties = CrystalDecisions.Enterprise.Properties;
	/// <summary>The temporary object of a client-action sequence: the changes of each object by CUID (SI_CUID2DELTA_MAP)
	/// and the parameters of the sequence (SI_ACTION_SEQUENCE_PARAMETERS).</summary>
	[Kind("DeltaStore")]
	public class DeltaStore : InfoObject
	{
		public const string DELTA_MAP = "SI_CUID2DELTA_MAP", SEQUENCE_PARAMETERS = "SI_ACTION_SEQUENCE_PARAMETERS";

		/// <summary>Makes the bags of the store.</summary>
		public void SetupProperties() { Bag(DELTA_MAP); Bag(SEQUENCE_PARAMETERS); }

		/// <summary>The changes stored for an object (by CUID or key), or null.</summary>
		public string GetStoredDelta(string cuid) { object v = Bag(DELTA_MAP).GetValue(cuid); return v == null ? null : Convert.ToString(v); }

		public void SetDeltaParams(string cuid, string delta) { Bag(DELTA_MAP).Add(cuid, delta); }

		/// <summary>The parameters of the sequence kept in the store.</summary>
		public Properties SequenceParameters { get { return Bag(SEQUENCE_PARAMETERS); } }
	}
}
