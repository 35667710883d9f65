/*
 * Supplies field lists for global-target columns from a publication report's DocGlobalTargets:
 * selected targets count as visible, unselected ones as hidden, and the full field list is the
 * shared empty list.
 */
using System.Collections;
using BusinessObjects.Enterprise.Lib;
using SupportClassCELIB = BusinessObjects.Enterprise.Lib.SupportClassCELIB;
using BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Personalization
{
    public class GlobalTargetFieldRetriever : FieldRetriever
    {
		public IList GetAllFields(PublicationReport publicationReport)
		{
			return BusinessObjects.Enterprise.Lib.SupportClassCELIB.CollectionsManager.EMPTY_LIST;
		}

		public  IList GetHiddenFields(PublicationReport publicationReport)
		{
			return publicationReport.DocGlobalTargets.GetUnselected();
		}

		public  IList GetVisibleFields(PublicationReport publicationReport)
		{
			return publicationReport.DocGlobalTargets.GetSelected();
		}

    }
}
