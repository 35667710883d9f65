/*
 * Splits a publication report's fields into visible and hidden lists using the saved filter state.
 * Visible fields follow the order of the names stored for the report ID and are mapped to
 * ReportField objects. Hidden ones are the remaining fields, returned as names rather than
 * objects.
 */
using System;
using System.Collections;
using BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Personalization{
	public class ReportFieldRetriever : FieldRetriever { 
		private FilterViewState filterState;
		
		public ReportFieldRetriever (FilterViewState filterState) {
			this.filterState = filterState;
		}
		
		public IList GetAllFields (PublicationReport publicationReport) {
			return publicationReport.ReportFields;
		}
		
		public IList GetHiddenFields (PublicationReport publicationReport) {
			return GetUnusedFieldNames (GetVisibleFields (publicationReport), GetAllFields (publicationReport));
		}
		
		public IList GetVisibleFields (PublicationReport publicationReport) {
			return GetOrderedListOfReportFieldsToDisplay (filterState.GetVisibleFields (publicationReport.ID),
				publicationReport.ReportFieldsMap);
		}
		
		/// <summary>
		/// Names missing from the map are skipped, so stale entries drop out; duplicate names yield
		/// duplicate fields.
		/// </summary>
		private IList GetOrderedListOfReportFieldsToDisplay (IList fieldNames, Hashtable reportFieldsMap) {
			IList reportFields = new ArrayList();
			foreach (String name in fieldNames) { 
				ReportField field = (ReportField) reportFieldsMap [name];
				if (field != null)
					reportFields.Add (field);
			} 
			return reportFields;
		}
		
		/// <summary>
		/// Membership is tested with the list's Contains, and the results keep the order of
		/// allFields.
		/// </summary>
		private IList GetUnusedFieldNames (IList usedFields, IList allFields) {
			IList unusedFieldNames = new ArrayList();
			foreach (ReportField field in allFields) {
				if (!usedFields.Contains (field))
					unusedFieldNames.Add (field.Name);
				
			}
			return unusedFieldNames;
		}
	}
}
