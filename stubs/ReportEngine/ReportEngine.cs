// Stand-in for the BusinessObjects Enterprise platform: the report engines service of a session.
using System;
using System.Collections.Generic;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.ReportEngine
{
	public enum ReportEngineType { WebIntelligence, DesktopIntelligence, WI_REPORT_ENGINE = WebIntelligence }

	/// <summary>An error of the report engine: no such document, storage token or prompt.</summary>
	public class REException : Exception
	{
		public REException(string message) : base(message) { }
	}

	public partial interface IReportEngine
	{
		string Locale { get; set; }

		/// <summary>Opens the document (or instance) of that repository id.</summary>
		IDocumentInstance OpenDocument(int id);

		/// <summary>A new server session: "processing session,report engine session".</summary>
		string CreateServerInstance();
		string CreateServerInstance(int id);
	}

	/// <summary>A report engine of one kind of document: it opens the Web Intelligence (Webi) or Desktop
	/// Intelligence (FullClient) documents of the repository.</summary>
	public partial class ReportEngine : IReportEngine
	{
		internal readonly ReportEngines engines;
		internal readonly EnterpriseSession session;
		internal readonly ReportEngineType type;
		internal bool closed;
		internal ReportEngine(ReportEngines engines, EnterpriseSession session, ReportEngineType type) { this.engines = engines; this.session = session; this.type = type; }
		public string Locale { get; set; }

		/// <summary>The kind (SI_KIND) of the documents of this engine.</summary>
		internal string Kind { get { return type == ReportEngineType.WebIntelligence ? "Webi" : "FullClient"; } }

		public IDocumentInstance OpenDocument(int id)
		{
			if (closed) throw new REException("The report engine is closed.");
			InfoObjects found = session.InfoStore.Query("SELECT * FROM CI_INFOOBJECTS WHERE SI_ID=" + id);
			if (found.Count == 0 || !Kind.Equals(found[1].Kind, StringComparison.OrdinalIgnoreCase))
				throw new REException("Document " + id + " is not a " + Kind + " document of the repository.");
			InfoObject doc = found[1];
			Property data = doc.Properties[DocumentInstance.DATA_BAG];
			if (data == null && doc.Instance)
			{
				InfoObjects parent = session.InfoStore.Query("SELECT * FROM CI_INFOOBJECTS WHERE SI_ID=" + doc.ParentID);
				if (parent.Count > 0) data = parent[1].Properties[DocumentInstance.DATA_BAG];
			}
			DocumentInstance di = new DocumentInstance(this, id, doc.Title, data == null || !data.IsBag ? new Properties() : data.Properties);
			engines.Keep(di);
			return di;
		}

		public string CreateServerInstance() { return engines.NewServerInstance(); }
		public string CreateServerInstance(int id) { return engines.NewServerInstance(); }
	}

	/// <summary>The report engines of a session (the "ReportEngines" service); they keep the opened documents,
	/// found again by storage token, until Close.</summary>
	public partial class ReportEngines
	{
		/// <summary>The key under which the pages keep the service in the HTTP session.</summary>
		public const string SESSION_KEY = "ReportEngines";

		private readonly EnterpriseSession session;
		private readonly Dictionary<ReportEngineType, ReportEngine> engines = new Dictionary<ReportEngineType, ReportEngine>();
		private readonly Dictionary<string, DocumentInstance> documents = new Dictionary<string, DocumentInstance>();
		private int serial;
		public ReportEngines(EnterpriseSession session) { this.session = session; }

		public IReportEngine getService(ReportEngineType type)
		{
			if (IsClosed) throw new REException("The report engines are closed.");
			ReportEngine e;
			if (!engines.TryGetValue(type, out e)) engines[type] = e = new ReportEngine(this, session, type);
			return e;
		}

		/// <summary>The opened document of that storage token, in the state it was left in.</summary>
		public IDocumentInstance getDocumentFromStorageToken(string token)
		{
			DocumentInstance di;
			lock (documents)
				if (token == null || IsClosed || !documents.TryGetValue(token, out di)) throw new REException("No document for the storage token " + token + ".");
			di.closed = false;
			return di;
		}

		internal void Keep(DocumentInstance di)
		{
			lock (documents)
			{
				di.StorageToken = di.ID + "_" + ++serial;
				di.ServerInstance = NewServerInstance();
				documents[di.StorageToken] = di;
			}
		}

		internal string NewServerInstance()
		{
			lock (documents) return session.SerializedSession + "." + ++serial + "," + session.SerializedSession;
		}

		public bool IsClosed { get; private set; }

		public void Close()
		{
			foreach (ReportEngine e in engines.Values) e.closed = true;
			engines.Clear();
			lock (documents) documents.Clear();
			IsClosed = true;
		}
	}
}

