// Stand-in for the BusinessObjects Enterprise platform: the members that the Web Intelligence view, modify and
// create actions call on documents and on the framework's helpers.
using System;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.Desktop
{
	using Properties = CrystalDecisions.Enterprise.Properties;
	public partial class Webi
	{
		/// <summary>The ids of the universes the document is built on: its SI_UNIVERSE bag, else the universes that
		/// its data providers name (SI_DATASOURCE, a universe CUID, in SI_REPORT_ENGINE_DATA).</summary>
		public ObjectRelativeIDs Universes
		{
			get
			{
				Property given = Properties["SI_UNIVERSE"];
				if (given != null && given.IsBag) return new ObjectRelativeIDs(given.Properties);
				Properties ids = new Properties();
				Property data = Properties["SI_REPORT_ENGINE_DATA"];
				Property dps = data == null ? null : data.Properties["SI_DATAPROVIDERS"];
				if (dps != null && store != null)
					foreach (Property dp in dps.Properties)
					{
						object cuid = dp.IsBag ? dp.Properties.GetValue("SI_DATASOURCE") : null;
						if (cuid == null) continue;
						foreach (InfoObject u in store.Query("SELECT SI_ID FROM CI_APPOBJECTS WHERE SI_KIND='Universe' AND SI_CUID='" + Convert.ToString(cuid).Replace("'", "''") + "'"))
							if (ids[u.ID.ToString()] == null) ids.Add(u.ID.ToString(), u.ID);
					}
				return new ObjectRelativeIDs(ids);
			}
		}
	}
}

namespace BusinessObjects.ThirdParty
{
	/// <summary>Splits a string at any of the delimiters, leaving out empty tokens.</summary>
	public class Tokenizer : BusinessObjects.Enterprise.WebUtil.Tokenizer
	{
		public Tokenizer(string source, string delimiters) : base(source, delimiters) { }
	}
}
