/*
 * Lets grid columns attach a publication report to each data node and later read the report's ID,
 * field lists and global targets back from the rendered node. PopulateDataNode looks the report up
 * in a shared table by the node's SI_ID and stores it under one property key. Every protected
 * helper then fetches it through GetPublicationReport, and the field lists come from the injected
 * FieldRetriever. When a node has no report, the helpers return -1 or null instead of throwing.
 */
using System.Collections;
using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.UI.Impl;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization
{
	public abstract class BasePublicationReportColumn : BaseColumn
	{
		/// <summary>
		/// PopulateDataNode stores the report under this property key and GetPublicationReport
		/// reads it back, so both must use the same name.
		/// </summary>
		private static string PUBLICATION_NODE_PROPERTY = "publicationReport";
		private Hashtable publicationReports;
		private FieldRetriever fieldRetriever;

		protected BasePublicationReportColumn(ColumnInfo info, string headerTextResourceId, Hashtable publicationReports, FieldRetriever fieldRetriever) : base(info)
		{
			this.publicationReports = publicationReports;
			this.fieldRetriever = fieldRetriever;
		}

		/// <summary>
		/// Populates the data node with the publication report it belongs to
		/// </summary>
		public override void PopulateDataNode(DataNode node, object infoObject, Hashtable infoObjects)
		{
			// get the report
			PublicationReport report = (PublicationReport) publicationReports[node.GetProperty ("SI_ID")];

			// set the report as a property of the node
			node.AddProperty ( PUBLICATION_NODE_PROPERTY, report );

		}

		protected int GetDocumentId(UINode node)
		{
			PublicationReport report = GetPublicationReport (node);

			return report != null ? report.ID : -1;
		}

		protected IList GetReportFields (UINode node)
		{
			PublicationReport report = GetPublicationReport (node);

			return report != null ? fieldRetriever.GetAllFields(report) : null;
		}

		protected IList GetHiddenReportFields (UINode node)
		{
			PublicationReport report = GetPublicationReport (node);

			return report != null ? fieldRetriever.GetHiddenFields (report) : null;
		}

		protected IList GetVisibleReportFields (UINode node)
		{
			PublicationReport report = GetPublicationReport (node);

			return report != null ? fieldRetriever.GetVisibleFields (report) : null;
		}

		protected DocumentGlobalTargets GetGlobalTargets (UINode node)
		{
			PublicationReport report = GetPublicationReport (node);

			return report != null ? report.DocGlobalTargets : null;
		}

		/// <summary>
		/// Gets the publication report associated with this node.
		/// </summary>
		protected PublicationReport GetPublicationReport(UINode node)
		{
			// A missing key gives null from the Hashtable, and the type test turns any non-report
			// value into null as well, so callers only need a null check.
			object o = node.GetProperty (PUBLICATION_NODE_PROPERTY);

			return o is PublicationReport ? (PublicationReport) o : null;
		}
	}
}
