using System;
using System.Collections;
using System.Collections.Generic;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization {
    /// <summary>
    /// Represents everything known about a report within a publication from the point
    /// of view of personalization (a report might have enterprise/dynamic recipient mappings
    /// that the user can configure, for example)
    /// </summary>
    [Serializable()]
    public class PublicationReport {
        private int id;
        private IList reportFields;
        private DocumentGlobalTargets docGlobalTargets;
        private Hashtable reportFieldsMap = null;

        public PublicationReport(int id, DocumentGlobalTargets docGlobalTargets, IList reportFields) {
            this.id = id;
            this.reportFields = reportFields;
            this.docGlobalTargets = docGlobalTargets;
        }

        #region Public properties
        public int ID {
            get { return id; }
        }

        public IList ReportFields {
            get { return reportFields; }
        }

        public DocumentGlobalTargets DocGlobalTargets {
            get { return docGlobalTargets; }
        }

        public Hashtable ReportFieldsMap {
            get {
                reportFieldsMap = CreateReportFieldsMap();
                return reportFieldsMap;
            }
        }
        #endregion
        //end 'public properties'

        #region Private methods
        private Hashtable CreateReportFieldsMap() {
            Hashtable fieldsMap = new Hashtable();

            if (ReportFields == null) {
                return fieldsMap;
            }
            IEnumerator e = ReportFields.GetEnumerator();
            while(e.MoveNext()) {
                ReportField reportField = (ReportField) e.Current;
                if (!fieldsMap.ContainsKey(reportField.Name))
                    fieldsMap.Add(reportField.Name, reportField);
            }
            return fieldsMap;
        }
        #endregion
        //end 'private methods'
    } // end 'class PublicationReport'
} // end 'namespace'
