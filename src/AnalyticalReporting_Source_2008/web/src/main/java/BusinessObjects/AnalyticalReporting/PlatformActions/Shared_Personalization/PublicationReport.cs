using System;
using System.Collections;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Personalization {
	/// <summary>
	/// Represents everything known about a report within a publication from the point
	/// of view of personalization (a report might have enterprise/dynamic recipient mappings
	/// 			    that the user can configure, for example)
	/// </summary>
	[Serializable]
	public class PublicationReport {
		private int id;
		private IList reportFields;
		private DocumentGlobalTargets docGlobalTargets;
		private Hashtable reportFieldsMap = null;
		
		public PublicationReport (int id, DocumentGlobalTargets docGlobalTargets, IList reportFields) {
			this.id = id;
			this.reportFields = reportFields;
			this.docGlobalTargets = docGlobalTargets;
		}
		
		public int ID => id;
		public IList ReportFields => reportFields;
		public DocumentGlobalTargets DocGlobalTargets => docGlobalTargets;

		public Hashtable ReportFieldsMap {
			get {
				reportFieldsMap = CreateReportFieldsMap();
				return reportFieldsMap;
			}
		}   
		
		private Hashtable CreateReportFieldsMap() {
			Hashtable map = new Hashtable();
			if (ReportFields == null)
				return map;
			foreach (ReportField field in ReportFields) { 
				if (!map.ContainsKey (field.Name))
					map.Add (field.Name, field);
			} 
			return map;
		}
	}   
}
