/*
 * Sets up the filter recipient-mapping view once the base class has been built from the request
 * and document ids. The constructor resolves the product locale, creates the report field name,
 * dynamic and enterprise mapping columns over the same publication reports and filter state, and
 * then adds the field name, enterprise mapping and dynamic mapping columns in that order. The same
 * three column instances go to every root node and to the view's own column list.
 */
namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Personalization
{
	using System;
	using System.Collections;
	using BusinessObjects.Components.Explorer.Model;
	using BusinessObjects.Components.Explorer.UI;
	using BusinessObjects.CELIB.Conversion;
	using System.Web;
	using CrystalDecisions.Enterprise;
	using BusinessObjects.Enterprise.WebUtil.clientaction;
    using System.Globalization;
	using BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization;


	/// <summary>
	/// Struct UI for the left side Pane.  Properties inluded the name of the report, enterprise recipient mapping, dynamic recipient mapping
	/// </summary>
	public class FilterRecipientMappingURE : BaseRecipientMappingURE
	{

		public FilterRecipientMappingURE(HttpRequest request, ICollection docIds, Hashtable publicationReports, FilterViewState filterState): base(request, docIds)
		{
            // Try to get locale from request; otherwise fallback to English
            System.Globalization.CultureInfo productLocale = null;
            // Any exception while getting the session or its locale falls back to English instead
            // of failing the constructor.
            try
            {
                EnterpriseSession es = ActionHelper.GetEnterpriseSession(request);
                productLocale = ActionHelper.GetLocale(request, es);

            }
            catch (Exception)
            {               
                productLocale = LocaleConversion.ENGLISH;
            }

            IList treeNodes = RootNodes;
			BaseUINode node;
 			Components.Explorer.UI.Impl.ColumnList columns = ListColumns;

			Components.Explorer.Model.Impl.ColumnInfo info = new Components.Explorer.Model.Impl.ColumnInfo();
			info.Width = 250;
			info.Header =  personalization.GetString("personalization.report.field" , productLocale );

			// Only this column's header is built here; the two mapping columns build their own
			// localized headers in their factories.
			ReportFieldNameColumn reportFieldNameColumn =  new ReportFieldNameColumn(info, publicationReports, filterState, productLocale);
            DynamicRecipientMappingColumn dynamicRecipientMappingColumn = DynamicRecipientMappingColumn.CreateFilterDynamicRecipientMappingColumn(publicationReports,filterState, productLocale);
            EnterpriseRecipientMappingColumn enterpriseRecipientMappingColumn = EnterpriseRecipientMappingColumn.CreateFilterEnterpriseRecipientMappingColumn(publicationReports, filterState, productLocale);

			// Each node is cast to RootNode, so a tree node of any other type throws
			// InvalidCastException; every node receives the same column objects, not copies.
			for(int nodeIndex=0; nodeIndex < treeNodes.Count; nodeIndex++)
			{
				node = (BaseUINode)treeNodes[nodeIndex];
				((Components.Explorer.UI.Impl.RootNode)node).ListColumns.Add(reportFieldNameColumn);
                ((Components.Explorer.UI.Impl.RootNode)node).ListColumns.Add(enterpriseRecipientMappingColumn);
                ((Components.Explorer.UI.Impl.RootNode)node).ListColumns.Add(dynamicRecipientMappingColumn);
			}

			// The view-level list gets the columns in the same order as each root node.
			columns.Add(reportFieldNameColumn);
            columns.Add(enterpriseRecipientMappingColumn);
            columns.Add(dynamicRecipientMappingColumn); 
		}
    }
}
