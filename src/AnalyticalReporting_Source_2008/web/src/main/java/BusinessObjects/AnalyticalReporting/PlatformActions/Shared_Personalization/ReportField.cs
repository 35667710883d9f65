using System;
using System.Collections;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Personalization {
	[Serializable]
	public class ReportField {
		private string name;
		private string unvCuid;
		private string dsObjectID;
		private string dpObjectID;
		private IList enterpriseRecipientMappingChoices;
		private IList dynamicRecipientMappingChoices;
		private string currentEnterpriseRecipientMapping;
		private string currentDynamicRecipientMapping;

		public ReportField (String name, String unvCuid, String dsObjectID, String dpObjectID,
			IList enterpriseRecipientMappingChoices, String currentEnterpriseRecipientMapping,
			IList dynamicRecipientMappingChoices, String currentDynamicRecipientMapping) {
			this.name = name;
			this.unvCuid = unvCuid;
			this.dsObjectID = dsObjectID;
			this.dpObjectID = dpObjectID;
			this.enterpriseRecipientMappingChoices = enterpriseRecipientMappingChoices;
			this.dynamicRecipientMappingChoices = dynamicRecipientMappingChoices;
			SetCurrentDynamicRecipientMapping (currentDynamicRecipientMapping);
			SetCurrentEnterpriseRecipientMapping (currentEnterpriseRecipientMapping);
		}

		public string Name => name;
		
		public string DsObjectID => dsObjectID;

		public string DpObjectID => dpObjectID;
		
		public string UnvCuid => unvCuid;

		// returns null if no choices available (such as if the domain doesn't have a corresponding filter)
		public IList GetEnterpriseRecipientMappingChoices () {
			return enterpriseRecipientMappingChoices;
		}
		
		// returns null if no choices available
		public IList GetDynamicRecipientMappingChoices () {
			return dynamicRecipientMappingChoices;
		}
		
		// returns null if no choice made (no enterprise domains present)
		public string GetCurrentEnterpriseRecipientMapping() {
			return currentEnterpriseRecipientMapping;
		}
		
		/// <summary>
		/// Only to be used internally
		/// </summary>
		/// <param name="enterpriseRecipientMapping"></param>
		public void SetCurrentEnterpriseRecipientMapping (string enterpriseRecipientMapping) {
			if (enterpriseRecipientMapping == null && enterpriseRecipientMappingChoices != null && enterpriseRecipientMappingChoices.Count > 0)
				currentEnterpriseRecipientMapping = enterpriseRecipientMappingChoices[0].ToString();
			else
				currentEnterpriseRecipientMapping = enterpriseRecipientMapping;
		}
		
		// returns null if no dynamic recipients found
		public string GetCurrentDynamicRecipientMapping() {
			return currentDynamicRecipientMapping;
		}
		
		/// <summary>
		/// Only to be used internally
		/// </summary>
		/// <param name="dynamicRecipientMapping"></param>
		public void SetCurrentDynamicRecipientMapping (string dynamicRecipientMapping) {
			if (dynamicRecipientMapping == null && dynamicRecipientMappingChoices != null && dynamicRecipientMappingChoices.Count > 0)
				currentDynamicRecipientMapping = dynamicRecipientMappingChoices[0].ToString();
			else
				currentDynamicRecipientMapping = dynamicRecipientMapping;
		}		
	}
}
