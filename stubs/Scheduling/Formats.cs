// Stand-in for the BusinessObjects Enterprise platform: output formats and pre-caching of Web Intelligence and Desktop
// Intelligence documents, read and written in a processing-info bag (SI_PROCESSINFO of the object, or the processing
// info a publication keeps for one of its documents):
//   SI_FORMAT_INFO/SI_FORMAT        the format of a scheduled instance (its name: Webi, Excel, Pdf, MHTML for Web
//                                   Intelligence; FullClient, CrystalEnterprise.Excel, .Pdf, .Txt, .Rtf, HTML for Desktop)
//   SI_FORMAT_INFOS                 numbered list of formats of a publication's document: SI_SOURCE_DOCUMENT_KIND,
//                                   SI_FORMAT (name as above), SI_SELECTED_DOCUMENT_OBJECTS (numbered: SI_ID of a report)
//   SI_PRECACHE_OUTPUTS             numbered list of pre-caching tasks: SI_OUTPUT_TYPE (CePrecacheOutputType), SI_LOCALES
using System;
using System.Globalization;
using CrystalDecisions.Enterprise;

namespace CrystalDecisions.Enterprise
{
	/// <summary>Output formats of a Web Intelligence document, in the order the format pages list them.</summary>
	public enum CeWebiFormat { Webi = 0, Excel = 1, Pdf = 2, MHTML = 3 }

	/// <summary>Output formats of a Desktop Intelligence document, in the order the format pages list them.</summary>
	public enum CeFullClientFormat { FullClient = 0, Excel = 1, Pdf = 2, Text = 3, Rtf = 4, Html = 5 }

	/// <summary>Outputs that pre-caching prepares (SI_OUTPUT_TYPE).</summary>
	public static class CePrecacheOutputType
	{
		public const int ceHTML = 1, PDF = 2, XLS = 3;
	}

	/// <summary>The names under which the formats are kept, per kind of document.</summary>
	internal static class FormatNames
	{
		private static readonly string[] webi = { "Webi", "Excel", "Pdf", "MHTML" };
		private static readonly string[] fullClient = { "FullClient", "CrystalEnterprise.Excel", "CrystalEnterprise.Pdf", "CrystalEnterprise.Txt", "CrystalEnterprise.Rtf", "HTML" };

		private static string[] Of(string kind) { return InfoStore.CeKind.FullClient.Equals(kind) ? fullClient : webi; }

		public static string Name(string kind, int format) { return Of(kind)[format]; }

		/// <summary>The place of a kept format in the kind's list (a number kept as such is taken as it is); -1 when unknown.</summary>
		public static int Index(string kind, object value)
		{
			if (value is int) return (int)value;
			return Array.IndexOf(Of(kind), Convert.ToString(value));
		}

		/// <summary>The format kept in SI_FORMAT_INFO of a processing info; the kind's first format when none is.</summary>
		public static int Get(Properties processingInfo, string kind)
		{
			Property info = processingInfo["SI_FORMAT_INFO"];
			object v = info == null ? null : info.Properties.GetValue("SI_FORMAT");
			return v == null ? 0 : Index(kind, v);
		}

		public static void Set(Properties processingInfo, string kind, int format) { NumberedBag.Sub(processingInfo, "SI_FORMAT_INFO").Add("SI_FORMAT", Name(kind, format)); }
	}

	/// <summary>A report of a document chosen for a format (its id).</summary>
	public class DocumentObject
	{
		private readonly Properties bag;
		internal DocumentObject(Properties bag) { this.bag = bag; }
		public string ID { get { return Convert.ToString(bag.GetValue("SI_ID")); } set { bag.Add("SI_ID", value); } }
	}

	public class DocumentObjects : NumberedBag
	{
		internal DocumentObjects(Properties bag) : base(bag) { }
		internal override object ItemAt(int index) { return new DocumentObject(BagAt(index)); }
		public DocumentObject Add() { return new DocumentObject(AppendBag()); }
	}

	/// <summary>One output format of a document.</summary>
	public class FormatInfo
	{
		private readonly Properties bag;
		internal FormatInfo(Properties bag) { this.bag = bag; }

		public void SetSourceDocumentKind(string kind) { bag.Add("SI_SOURCE_DOCUMENT_KIND", kind); }
		public void SetFormat(string kind, int format) { bag.Add("SI_FORMAT", FormatNames.Name(kind, format)); }

		/// <summary>The format as its place in the list of formats of that kind of document.</summary>
		public int GetFormat(string kind) { return FormatNames.Index(kind, bag.GetValue("SI_FORMAT")); }

		/// <summary>The format as its place in the list of formats of the source document's kind.</summary>
		public int GetFormats() { return GetFormat(Convert.ToString(bag.GetValue("SI_SOURCE_DOCUMENT_KIND"))); }

		public DocumentObjects GetSelectedDocumentObjects() { return new DocumentObjects(NumberedBag.Sub(bag, "SI_SELECTED_DOCUMENT_OBJECTS")); }
	}

	/// <summary>The output formats kept in a processing-info bag (SI_FORMAT_INFOS).</summary>
	public class FormatInfos : NumberedBag
	{
		public FormatInfos(Properties processingInfo) : base(Sub(processingInfo, "SI_FORMAT_INFOS")) { }
		internal override object ItemAt(int index) { return new FormatInfo(BagAt(index)); }
		public FormatInfo Add() { return new FormatInfo(AppendBag()); }
		public void Delete(int index) { RemoveAt(index); }
	}

	/// <summary>The Web Intelligence application object: the content locales documents can be pre-cached in
	/// (SI_CONTENT_LOCALES, locale ids separated by commas).</summary>
	[Kind("WebIntelligence")]
	public class WebIntelligence : InfoObject
	{
		private string[] Ids { get { return Convert.ToString(Properties.GetValue("SI_CONTENT_LOCALES") ?? "").Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries); } }

		private static Array FromOne(object[] items)
		{
			Array a = Array.CreateInstance(typeof(object), new int[] { items.Length }, new int[] { 1 });
			for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i + 1);
			return a;
		}

		/// <summary>The locale ids, in an array numbered from 1.</summary>
		public object ContentLocales { get { string[] ids = Ids; object[] o = new object[ids.Length]; for (int i = 0; i < ids.Length; i++) o[i] = ids[i].Trim(); return FromOne(o); } }

		/// <summary>The names of the content locales, in the same order.</summary>
		public object GetContentLocaleNames(CeLocale locale)
		{
			string[] ids = Ids;
			object[] o = new object[ids.Length];
			for (int i = 0; i < ids.Length; i++) o[i] = CultureInfo.GetCultureInfo(int.Parse(ids[i].Trim())).DisplayName;
			return FromOne(o);
		}
	}
}

namespace BusinessObjects.Enterprise.Desktop
{
	using Properties = CrystalDecisions.Enterprise.Properties;
	/// <summary>The format of a scheduled Web Intelligence instance.</summary>
	public class WebiFormatOptions
	{
		private readonly Properties processingInfo;
		internal WebiFormatOptions(Properties processingInfo) { this.processingInfo = processingInfo; }
		public CeWebiFormat Format { get { return (CeWebiFormat)FormatNames.Get(processingInfo, InfoStore.CeKind.WEBI); } set { FormatNames.Set(processingInfo, InfoStore.CeKind.WEBI, (int)value); } }
	}

	/// <summary>The format of a scheduled Desktop Intelligence instance.</summary>
	public class FullClientFormatOptions
	{
		private readonly Properties processingInfo;
		internal FullClientFormatOptions(Properties processingInfo) { this.processingInfo = processingInfo; }
		public CeFullClientFormat Format { get { return (CeFullClientFormat)FormatNames.Get(processingInfo, InfoStore.CeKind.FullClient); } set { FormatNames.Set(processingInfo, InfoStore.CeKind.FullClient, (int)value); } }
	}

	public partial class Webi
	{
		public FormatInfos FormatInfos { get { return new FormatInfos(ProcessingInfo.Properties); } }
		public WebiFormatOptions WebiFormatOptions { get { return new WebiFormatOptions(ProcessingInfo.Properties); } }
	}

	public partial class FullClient
	{
		public FormatInfos FormatInfos { get { return new FormatInfos(ProcessingInfo.Properties); } }
		public FullClientFormatOptions FullClientFormatOptions { get { return new FullClientFormatOptions(ProcessingInfo.Properties); } }

		public bool PreCacheHTMLEnabled { get { return PreCached(CePrecacheOutputType.ceHTML); } set { PreCache(CePrecacheOutputType.ceHTML, value); } }
		public bool PreCachePDFEnabled { get { return PreCached(CePrecacheOutputType.PDF); } set { PreCache(CePrecacheOutputType.PDF, value); } }
		public bool PreCacheXLSEnabled { get { return PreCached(CePrecacheOutputType.XLS); } set { PreCache(CePrecacheOutputType.XLS, value); } }

		private ValueList PreCacheTasks { get { return new ValueList(NumberedBag.Sub(ProcessingInfo.Properties, "SI_PRECACHE_OUTPUTS")); } }

		/// <summary>The place of the pre-caching task of that output in SI_PRECACHE_OUTPUTS, or 0.</summary>
		private int PreCacheTask(int outputType)
		{
			ValueList tasks = PreCacheTasks;
			for (int i = 1; i <= tasks.Count; i++)
			{
				Properties task = tasks.ValueAt(i) as Properties;
				if (task != null && Convert.ToInt32(task.GetValue("SI_OUTPUT_TYPE") ?? 0) == outputType) return i;
			}
			return 0;
		}

		private bool PreCached(int outputType) { return PreCacheTask(outputType) > 0; }

		private void PreCache(int outputType, bool enabled)
		{
			int i = PreCacheTask(outputType);
			if (enabled && i == 0) PreCacheTasks.AppendBag().Add("SI_OUTPUT_TYPE", outputType);
			else if (!enabled && i > 0) PreCacheTasks.RemoveAt(i);
		}
	}
}
