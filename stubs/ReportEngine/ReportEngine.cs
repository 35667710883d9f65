// Stand-in for the BusinessObjects Enterprise platform: the report engines service of a session.
using System;
using System.Collections.Generic;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.ReportEngine
{
	public enum ReportEngineType { WebIntelligence, DesktopIntelligence, FC_ReportEngine = DesktopIntelligence, WI_ReportEngine = WebIntelligence }

	public partial interface IReportEngine
	{
		string Locale { get; set; }
	}

	/// <summary>A report engine of one kind of document.</summary>
	public partial class ReportEngine : IReportEngine
	{
		internal readonly EnterpriseSession session;
		internal readonly ReportEngineType type;
		internal bool closed;
		internal ReportEngine(EnterpriseSession session, ReportEngineType type) { this.session = session; this.type = type; }
		public string Locale { get; set; }
	}

	/// <summary>The report engines of a session (the "ReportEngines" service).</summary>
	public partial class ReportEngines
	{
		private readonly EnterpriseSession session;
		private readonly Dictionary<ReportEngineType, ReportEngine> engines = new Dictionary<ReportEngineType, ReportEngine>();
		public ReportEngines(EnterpriseSession session) { this.session = session; }

		public IReportEngine getService(ReportEngineType type)
		{
			ReportEngine e;
			if (!engines.TryGetValue(type, out e)) engines[type] = e = new ReportEngine(session, type);
			return e;
		}

		public bool IsClosed { get; private set; }

		public void Close()
		{
			foreach (ReportEngine e in engines.Values) e.closed = true;
			engines.Clear();
			IsClosed = true;
		}
	}
}
