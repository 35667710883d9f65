using System.Collections;
using BusinessObjects.Enterprise.Lib;
using BusinessObjects.Enterprise.Lib.SupportClassCELIB;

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
