/*
 * Supplies report fields from a publication report's global targets. Selected targets count as
 * visible, unselected ones as hidden, and the full field list is always empty.
 */
using System.Collections;

using BusinessObjects.Enterprise.Lib;
namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization
{
	public class GlobalTargetFieldRetriever : FieldRetriever
	{
		public IList GetAllFields (PublicationReport publicationReport)
		{
			return SupportClassCELIB.CollectionsManager.EMPTY_LIST;
		}
		public IList GetHiddenFields (PublicationReport publicationReport)
		{
			return publicationReport.DocGlobalTargets.GetUnselected();
		}

		public IList GetVisibleFields (PublicationReport publicationReport)
		{
			return publicationReport.DocGlobalTargets.GetSelected();
		}
	}
}
