// Stand-in for the BusinessObjects Enterprise platform: the destinations of a schedule and the destination plug-ins.
// A schedule's destinations are the numbered list SI_SCHEDULEINFO/SI_DESTINATIONS; each is a bag with SI_NAME (the
// plug-in's program id), SI_DEST_SCHEDULEOPTIONS (the plug-in's options; none: the plug-in's defaults),
// SI_DELIVER_PER_USER, SI_STATIC_DOCUMENTS (document ids) and SI_DEST_FORMATS (SI_DOCUMENT_ID, SI_FORMAT_INFOS).
// A destination plug-in is an object of CI_SYSTEMOBJECTS under folder 29 whose SI_DEST_SCHEDULEOPTIONS are the
// options being edited, made from its defaults (SI_DEST_GLOBALOPTIONS) when it has none.
using System;
using System.Collections;

namespace CrystalDecisions.Enterprise
{
	/// <summary>The destinations of a schedule.</summary>
	public class Destinations : NumberedBag
	{
		internal Destinations(Properties bag) : base(bag) { }

		public Destination this[int index] { get { return new Destination(BagAt(index)); } }
		internal override object ItemAt(int index) { return this[index]; }

		/// <summary>A new destination to the plug-in of that program id ("" for the default location).</summary>
		public Destination Add(string name)
		{
			Destination d = new Destination(AppendBag());
			d.Name = name;
			return d;
		}

		/// <summary>Whether the output is removed once delivered (SI_CLEANUP).</summary>
		public bool Cleanup { get { return Convert.ToBoolean(bag.GetValue("SI_CLEANUP") ?? false); } set { bag.Add("SI_CLEANUP", value); } }
	}

	/// <summary>One destination of a schedule.</summary>
	public class Destination
	{
		private readonly Properties bag;
		internal Destination(Properties bag) { this.bag = bag; }

		public string Name { get { return Convert.ToString(bag.GetValue("SI_NAME") ?? ""); } set { bag.Add("SI_NAME", value ?? ""); } }
		public bool DeliverPerUser { get { return Convert.ToBoolean(bag.GetValue("SI_DELIVER_PER_USER") ?? false); } set { bag.Add("SI_DELIVER_PER_USER", value); } }

		/// <summary>Drops the destination's own options: the plug-in's defaults apply.</summary>
		public void Clear() { bag.Delete(DestinationPlugin.SCHEDULE_OPTIONS); }

		/// <summary>Puts the destination's options into the plug-in; without options of its own the plug-in gets its defaults.</summary>
		public void CopyToPlugin(DestinationPlugin plugin)
		{
			Property mine = bag[DestinationPlugin.SCHEDULE_OPTIONS];
			plugin.Properties.Delete(DestinationPlugin.SCHEDULE_OPTIONS);
			if (mine != null && mine.IsBag && mine.Properties.Count > 0)
				plugin.Properties.Add(DestinationPlugin.SCHEDULE_OPTIONS, mine.Properties.Clone(), CePropFlags.cePropFlagBag);
		}

		/// <summary>Takes the plug-in and the options set on it.</summary>
		public void SetFromPlugin(DestinationPlugin plugin)
		{
			Name = plugin.Title;
			DestinationOptions options = plugin.ScheduleOptions;
			if (options == null) Clear();
			else bag.Add(DestinationPlugin.SCHEDULE_OPTIONS, options.bag.Clone(), CePropFlags.cePropFlagBag);
		}

		public DestinationStaticDocuments DestinationStaticDocuments { get { return new DestinationStaticDocuments(NumberedBag.Sub(bag, "SI_STATIC_DOCUMENTS")); } }
		public DestinationFormats DestinationFormats { get { return new DestinationFormats(NumberedBag.Sub(bag, "SI_DEST_FORMATS")); } }
	}

	/// <summary>A document whose stored file (not a new output) goes to the destination.</summary>
	public class DestinationStaticDocument
	{
		private readonly int id;
		internal DestinationStaticDocument(int id) { this.id = id; }
		public int DocumentID { get { return id; } }
	}

	/// <summary>The ids of the documents sent as they are.</summary>
	public class DestinationStaticDocuments : NumberedBag
	{
		internal DestinationStaticDocuments(Properties bag) : base(bag) { }
		internal override object ItemAt(int index) { return new DestinationStaticDocument(Convert.ToInt32(ValueAt(index))); }

		public DestinationStaticDocument Add(int documentID)
		{
			foreach (DestinationStaticDocument d in this) if (d.DocumentID == documentID) return d;
			Append(documentID);
			return new DestinationStaticDocument(documentID);
		}
	}

	/// <summary>The formats of one document that go to the destination.</summary>
	public class DestinationFormat
	{
		private readonly Properties bag;
		internal DestinationFormat(Properties bag) { this.bag = bag; }
		public int DocumentID { get { return Convert.ToInt32(bag.GetValue("SI_DOCUMENT_ID") ?? 0); } }

		/// <summary>The formats (kept with the destination) of the document of the scheduled object.</summary>
		public FormatInfos GetFormatInfos(InfoObject obj) { return new FormatInfos(bag); }
	}

	public class DestinationFormats : NumberedBag
	{
		internal DestinationFormats(Properties bag) : base(bag) { }
		internal override object ItemAt(int index) { return new DestinationFormat(BagAt(index)); }
	}

	/// <summary>The options of a destination plug-in: a view of its options bag.</summary>
	public class DestinationOptions
	{
		internal readonly Properties bag;
		internal DestinationOptions(Properties bag) { this.bag = bag; }

		internal string Str(string name) { return Convert.ToString(bag.GetValue(name) ?? ""); }
		internal int Int(string name) { return Convert.ToInt32(bag.GetValue(name) ?? 0); }
		internal bool Bool(string name) { return Convert.ToBoolean(bag.GetValue(name) ?? false); }
		internal Properties List(string name) { return NumberedBag.Sub(bag, name); }

		/// <summary>The options class of a plug-in, over the bag.</summary>
		internal static DestinationOptions For(string progID, Properties bag)
		{
			switch (progID)
			{
				case "CrystalEnterprise.DiskUnmanaged": return new Dest.DiskUnmanagedOptions(bag);
				case "CrystalEnterprise.Ftp": return new Dest.FtpOptions(bag);
				case "CrystalEnterprise.Smtp": return new Dest.SmtpOptions(bag);
				case "CrystalEnterprise.Managed": return new BusinessObjects.Enterprise.Dest.ManagedOptions(bag);
				default: return null;
			}
		}
	}

	/// <summary>A destination plug-in object (SI_NAME is its program id).</summary>
	public class DestinationPlugin : InfoObject
	{
		internal const string SCHEDULE_OPTIONS = "SI_DEST_SCHEDULEOPTIONS";

		/// <summary>The options of a schedule to this plug-in, started from its defaults; null when it has none.</summary>
		public DestinationOptions ScheduleOptions
		{
			get
			{
				Property p = Properties[SCHEDULE_OPTIONS];
				if (p == null || !p.IsBag)
				{
					Property defaults = Properties["SI_DEST_GLOBALOPTIONS"];
					if (defaults == null || !defaults.IsBag) return null;
					p = Properties.Add(SCHEDULE_OPTIONS, defaults.Properties.Clone(), CePropFlags.cePropFlagBag);
				}
				return DestinationOptions.For(Title, p.Properties);
			}
		}
	}
}

namespace CrystalDecisions.Enterprise.Dest
{
	[Kind("DiskUnmanaged")] public class DiskUnmanaged : DestinationPlugin { }
	[Kind("Ftp")] public class Ftp : DestinationPlugin { }
	[Kind("Smtp")] public class Smtp : DestinationPlugin { }
	[Kind("Managed")] public class Managed : DestinationPlugin { }
}
