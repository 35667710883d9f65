/*
 * Sets up the global-target view once the base class has been built from the request and document
 * ids. It resolves the locale from the request's enterprise session and builds a single
 * GlobalTargetColumn. That same instance is attached to every root node and to the view's own
 * column list.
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
	/// Struct UI for the left side Pane.  Properties inluded the global targets of the report
	/// </summary>
	public class GlobalTargetURE : BaseRecipientMappingURE
	{

		public GlobalTargetURE(HttpRequest request, ICollection docIds, Hashtable publicationReports): base(request, docIds)
		{
            // Try to get locale from request; otherwise fallback to English
            System.Globalization.CultureInfo productLocale = null;
            // Any exception here leaves the view in English rather than failing the constructor.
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

            GlobalTargetColumn globalTargetColumn  = GlobalTargetColumn.CreateGlobalTargetColumn (publicationReports, productLocale);

			// Each node is cast to RootNode, so a tree node of another type throws
			// InvalidCastException.
			for(int nodeIndex=0; nodeIndex < treeNodes.Count; nodeIndex++)
			{
				node = (BaseUINode)treeNodes[nodeIndex];
                ((Components.Explorer.UI.Impl.RootNode)node).ListColumns.Add(globalTargetColumn);
			}

			columns.Add(globalTargetColumn);
		}
    }
}
