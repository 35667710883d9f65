// Stand-in for the BusinessObjects Enterprise platform: Web Intelligence and Desktop Intelligence documents,
// universes, and the content interfaces of the InfoStore.
using System;
using System.Collections;
using System.Collections.Generic;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.Infostore
{
	/// <summary>An object whose processing settings can be read through another plug-in's interface.</summary>
	public interface IContent
	{
		object getPluginProcessingInterface(string kind);
	}

	public interface ICategoryContent
	{
		BusinessObjects.Enterprise.Lib.Collections.Set CorporateCategories { get; }
		BusinessObjects.Enterprise.Lib.Collections.Set PersonalCategories { get; }
	}

	public partial class CePropertyID
	{
		public const int SI_FOLDER_NAME0 = PropertyIds.SI_FOLDER_NAME0, SI_FOLDER_ID0 = PropertyIds.SI_FOLDER_ID0;
	}
}

namespace BusinessObjects.Enterprise.Lib.Collections
{
	/// <summary>A set of values.</summary>
	public partial class Set : IEnumerable
	{
		private readonly ArrayList items = new ArrayList();
		public Set() { }
		public Set(ICollection values) { AddAll(values); }
		public int Add(object o) { if (items.Contains(o)) return -1; return items.Add(o); }
		public void AddAll(IEnumerable values) { foreach (object o in values) Add(o); }
		public bool Contains(object o) { return items.Contains(o); }
		public bool Remove(object o) { bool had = items.Contains(o); items.Remove(o); return had; }
		public void Clear() { items.Clear(); }
		public int Count { get { return items.Count; } }
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}
}

namespace BusinessObjects.Enterprise.Desktop
{
	using BusinessObjects.Enterprise.Infostore;
	using Properties = CrystalDecisions.Enterprise.Properties;

	/// <summary>Values of a prompt: the SI_VALUES bag of the prompt.</summary>
	public partial class PromptValues : IEnumerable
	{
		protected readonly Properties bag;
		public PromptValues(Properties bag) { this.bag = bag; }
		public int Count { get { int n = 0; foreach (Property p in bag) if (p.Name != "SI_TOTAL") n++; return n; } }
		public void Clear() { bag.Clear(); }
		public void Add(object value) { bag.Add("V" + (bag.Count + 1), value); }
		public IEnumerator GetEnumerator() { ArrayList l = new ArrayList(); foreach (Property p in bag) if (p.Name != "SI_TOTAL") l.Add(p.Value); return l.GetEnumerator(); }
	}

	public class FullClientPromptValues : PromptValues { public FullClientPromptValues(Properties bag) : base(bag) { } }

	/// <summary>A prompt kept in the processing info: SI_NAME and its SI_VALUES.</summary>
	public class WebiPrompt
	{
		protected readonly Properties bag;
		public WebiPrompt(Properties bag) { this.bag = bag; }
		public string Name { get { return Convert.ToString(bag.GetValue("SI_NAME")); } }
		public Properties Properties { get { return bag; } }
		public PromptValues Values { get { return new PromptValues(Sub("SI_VALUES")); } }
		protected Properties Sub(string name) { Property p = bag[name] ?? bag.Add(name, new Properties(), CePropFlags.cePropFlagBag); return p.Properties; }
	}

	public class FullClientPrompt : WebiPrompt
	{
		public FullClientPrompt(Properties bag) : base(bag) { }
		public new FullClientPromptValues Values { get { return new FullClientPromptValues(Sub("SI_VALUES")); } }
	}

	/// <summary>The prompts of a document: one nested bag per prompt in the processing info.</summary>
	public partial class WebiPrompts : IEnumerable
	{
		protected readonly Properties bag;
		public WebiPrompts(Properties bag) { this.bag = bag; }
		public int Count { get { int n = 0; foreach (Property p in bag) if (p.IsBag) n++; return n; } }
		protected virtual object Make(Properties p) { return new WebiPrompt(p); }
		public IEnumerator GetEnumerator() { ArrayList l = new ArrayList(); foreach (Property p in bag) if (p.IsBag) l.Add(Make(p.Properties)); return l.GetEnumerator(); }
	}

	public partial class FullClientPrompts : WebiPrompts
	{
		public FullClientPrompts(Properties bag) : base(bag) { }
		protected override object Make(Properties p) { return new FullClientPrompt(p); }
	}

	/// <summary>The processing interface of a plug-in kind (Webi, FullClient): the object itself when it is of that kind,
	/// else an object of that kind over the object's own properties.</summary>
	internal static class ProcessingInterface
	{
		internal static object Of(InfoObject obj, string kind)
		{
			if (string.Equals(obj.Kind, kind, StringComparison.OrdinalIgnoreCase)) return obj;
			InfoObject o = string.Equals(kind, InfoStore.CeKind.WEBI, StringComparison.OrdinalIgnoreCase) ? new Webi()
				: string.Equals(kind, InfoStore.CeKind.FullClient, StringComparison.OrdinalIgnoreCase) ? (InfoObject)new FullClient() : null;
			if (o == null) throw new BusinessObjects.Enterprise.Exception.SDKException("No processing interface of kind " + kind + ".");
			o.Init(obj.Properties, obj.store, obj.table);
			return o;
		}
	}

	/// <summary>A Web Intelligence document or instance.</summary>
	[Kind("Webi")]
	public partial class Webi : InfoObject, IContent
	{
		private Properties PromptBag { get { return ProcessingInfo.Properties["SI_WEBI_PROMPTS"] == null ? ProcessingInfo.Properties.Add("SI_WEBI_PROMPTS", new Properties(), CePropFlags.cePropFlagBag).Properties : ProcessingInfo.Properties["SI_WEBI_PROMPTS"].Properties; } }
		public bool HasPrompts { get { return new WebiPrompts(PromptBag).Count > 0; } }
		public WebiPrompts Prompts { get { return new WebiPrompts(PromptBag); } }
		public object getPluginProcessingInterface(string kind) { return ProcessingInterface.Of(this, kind); }
	}

	/// <summary>A Desktop Intelligence (FullClient) document or instance.</summary>
	[Kind("FullClient")]
	public partial class FullClient : InfoObject, IContent
	{
		private Properties PromptBag { get { return ProcessingInfo.Properties["SI_FULLCLIENT_PROMPTS"] == null ? ProcessingInfo.Properties.Add("SI_FULLCLIENT_PROMPTS", new Properties(), CePropFlags.cePropFlagBag).Properties : ProcessingInfo.Properties["SI_FULLCLIENT_PROMPTS"].Properties; } }
		public bool HasPrompts { get { return new FullClientPrompts(PromptBag).Count > 0; } }
		public FullClientPrompts FullClientPrompts { get { return new FullClientPrompts(PromptBag); } }
		public object getPluginProcessingInterface(string kind) { return ProcessingInterface.Of(this, kind); }
	}

	/// <summary>A universe; its id string names the universe for the report panels.</summary>
	[Kind("Universe")]
	public partial class Universe : InfoObject
	{
		public void BuildUniverseIdString(ref string connection) { connection = "UnivCUID=" + CUID + ";UnivName=" + Title + ";UnivID=" + ID; }
	}
}
