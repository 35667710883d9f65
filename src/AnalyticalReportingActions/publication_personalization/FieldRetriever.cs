/*
 * Defines a contract that returns a publication report's fields as untyped lists: all fields, only
 * visible ones, or only hidden ones.
 */
using System.Collections;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization
{
	/// <summary>
	/// Summary description for FieldRetriever.
	/// </summary>
	public interface FieldRetriever
	{
		IList GetAllFields(PublicationReport publicationReport);
		IList GetVisibleFields(PublicationReport publicationReport);
		IList GetHiddenFields(PublicationReport publicationReport);
	}
}
