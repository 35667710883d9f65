/*
 * Splits a report's fields into those the filter view state currently shows and those it does not.
 * Visible fields come from the ordered name list that filterState holds for the report ID,
 * resolved through ReportFieldsMap. Hidden fields are every field absent from that visible list.
 * GetVisibleFields returns ReportField objects, while GetHiddenFields returns only their names.
 */
using System;
using System.Collections;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization {
    public class ReportFieldRetriever : FieldRetriever {

        private FilterViewState filterState;

        public ReportFieldRetriever(FilterViewState filterState)
        {
            this.filterState = filterState;
        }

        public IList GetAllFields(PublicationReport publicationReport) {
            return publicationReport.ReportFields;
        }

        public IList GetHiddenFields(PublicationReport publicationReport) {
            return GetUnusedFieldNames(GetVisibleFields(publicationReport), GetAllFields(publicationReport));
        }

        public IList GetVisibleFields(PublicationReport publicationReport) {
            // ReportFieldsMap is rebuilt on each access, so changes to the report's field list are
            // always picked up.
            return GetOrderedListOfReportFieldsToDisplay(filterState.GetVisibleFields(publicationReport.ID), publicationReport.ReportFieldsMap);
        }

        private IList GetOrderedListOfReportFieldsToDisplay(IList fieldNames, Hashtable reportFieldsMap) {
            IList returnList = new ArrayList();
            IEnumerator fieldNamesEnum = fieldNames.GetEnumerator();
            while(fieldNamesEnum.MoveNext()) {
                String name = (string)fieldNamesEnum.Current;
                // A name with no matching field is dropped, so the result can be shorter than the
                // name list.
                ReportField field = (ReportField) reportFieldsMap[name];
                if (field != null) {
                    returnList.Add(field);
                }
            }
            return returnList;
        }

        private IList GetUnusedFieldNames(IList usedFields, IList allFields) {
            IList unusedFields = new ArrayList();
            IEnumerator e = allFields.GetEnumerator();
            while(e.MoveNext()) {
                ReportField reportField = (ReportField) e.Current;
                // ReportField defines no Equals here, so Contains compares references.
                if (!usedFields.Contains(reportField)) {
                    unusedFields.Add(reportField.Name);
                }
            }
            return unusedFields;
        }    
    }
}
