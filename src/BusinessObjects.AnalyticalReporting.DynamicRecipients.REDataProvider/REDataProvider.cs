using System;
using System.Collections;
using System.Data;
using System.Globalization;
using BusinessObjects.Publisher.DynamicRecipients;
using BusinessObjects.ReportEngine;
using CrystalDecisions.Enterprise;
using IDataProvider = BusinessObjects.Publisher.DynamicRecipients.IDataProvider;

namespace BusinessObjects.AnalyticalReporting.DynamicRecipients.REDataProvider
{
	/// <summary>
	/// What the report engine data provider is asked about: the Web Intelligence or Desktop Intelligence document that
	/// lists the recipients, the name of its data provider (the source), the session that opens it and a filter on the rows.
	/// </summary>
	public class DataProviderContext : IDataProviderContext
	{
		private int documentId;
		private string sourceName;
		private EnterpriseSession session;
		private RecipientFilter filter;
		private CultureInfo locale;

		public DataProviderContext(int documentId, EnterpriseSession session, RecipientFilter filter, CultureInfo locale)
		{
			this.documentId = documentId;
			this.session = session;
			this.filter = filter;
			this.locale = locale;
		}

		/// <summary>The repository id of the document (-1: none chosen).</summary>
		public int DocumentID
		{
			get { return documentId; }
		}

		/// <summary>The name of the document's data provider that lists the recipients (the first one when none).</summary>
		public string SourceName
		{
			get { return sourceName; }
			set { sourceName = value; }
		}

		public EnterpriseSession Session
		{
			get { return session; }
		}

		/// <summary>Keeps the rows whose column holds the keyword (none: every row).</summary>
		public RecipientFilter Filter
		{
			get { return filter; }
		}

		public CultureInfo Locale
		{
			get { return locale; }
		}
	}

	/// <summary>
	/// Lists the dynamic recipients of a publication from a data provider of a Web Intelligence or Desktop Intelligence
	/// document: the document is opened by the report engine of its kind, and the rows of the data provider are the
	/// recipients, one column per object.
	/// </summary>
	[Serializable]
	public class REDataProvider : IDataProvider
	{
		private const string REPORT_ENGINES = "ReportEngines";

		/// <summary>The data providers of the context's document (BusinessObjects.ReportEngine.IDataProvider).</summary>
		public IList GetSources(IDataProviderContext context)
		{
			ArrayList sources = new ArrayList();
			Read(context, delegate(IDocumentInstance document)
			{
				IDataProviders dataProviders = document.DataProviders;
				for (int i = 0; i < dataProviders.Count; i++)
					sources.Add(dataProviders[i]);
			});
			return sources;
		}

		/// <summary>The rows of the context's data provider, those that the context's filter keeps.</summary>
		public IUREDataReader GetRecipients(IDataProviderContext context)
		{
			DataTable rows = null;
			Read(context, delegate(IDocumentInstance document)
			{
				IDataProviders dataProviders = document.DataProviders;
				for (int i = 0; i < dataProviders.Count && rows == null; i++)
					if (String.IsNullOrEmpty(context.SourceName) || context.SourceName.Equals(dataProviders[i].Name))
						rows = dataProviders[i].GetResult();
				if (rows == null)
					throw new REException("The document " + context.DocumentID + " has no data provider " + context.SourceName + ".");
			});

			DataProviderContext reContext = context as DataProviderContext;
			RecipientFilter filter = reContext == null ? null : reContext.Filter;
			if (filter != null && rows.Columns.Contains(filter.Column))
			{
				CultureInfo locale = reContext.Locale ?? CultureInfo.InvariantCulture;
				for (int i = rows.Rows.Count - 1; i >= 0; i--)
				{
					string value = Convert.ToString(rows.Rows[i][filter.Column], locale);
					if (locale.CompareInfo.IndexOf(value, filter.Keyword, CompareOptions.IgnoreCase) < 0)
						rows.Rows.RemoveAt(i);
				}
			}
			return new REResultSet(rows);
		}

		private delegate void DocumentReader(IDocumentInstance document);

		/// <summary>Opens the context's document with the report engine of its kind, reads it and closes it.</summary>
		private static void Read(IDataProviderContext context, DocumentReader reader)
		{
			DataProviderContext reContext = context as DataProviderContext;
			if (reContext == null || reContext.Session == null)
				throw new ArgumentException("The report engine data provider needs a context with an enterprise session.");

			InfoObjects documents = reContext.Session.InfoStore.Query("SELECT SI_ID, SI_KIND FROM CI_INFOOBJECTS WHERE SI_ID=" + context.DocumentID);
			if (documents.Count == 0)
				throw new REException("The document " + context.DocumentID + " is not in the repository.");
			ReportEngineType type;
			if (InfoStore.CeKind.WEBI.Equals(documents[1].Kind))
				type = ReportEngineType.WebIntelligence;
			else if (InfoStore.CeKind.FullClient.Equals(documents[1].Kind))
				type = ReportEngineType.DesktopIntelligence;
			else
				throw new REException("The document " + context.DocumentID + " is not a Web Intelligence or Desktop Intelligence document.");

			ReportEngines engines = (ReportEngines)reContext.Session.GetService(REPORT_ENGINES).Interface;
			try
			{
				IReportEngine engine = engines.getService(type);
				if (reContext.Locale != null)
					engine.Locale = reContext.Locale.Name;
				IDocumentInstance document = engine.OpenDocument(context.DocumentID);
				try
				{
					reader(document);
				}
				finally
				{
					document.CloseDocument();
				}
			}
			finally
			{
				engines.Close();
			}
		}
	}
}
