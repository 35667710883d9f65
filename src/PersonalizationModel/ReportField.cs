using System;
using System.Collections;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization {
	[Serializable()] 
	public class ReportField {
		private String name;
		private String unvCuid;
		private String dsObjectID;
		private String dpObjectID;
		private IList enterpriseRecipientMappingChoices;
		private IList dynamicRecipientMappingChoices;
		private String currentEnterpriseRecipientMapping;
		private String currentDynamicRecipientMapping;
		
    	public ReportField(	String name,
    					    String unvCuid,
    					    String dsObjectID,
    					    String dpObjectID,
							IList enterpriseRecipientMappingChoices,
							String currentEnterpriseRecipientMapping,
							IList dynamicRecipientMappingChoices,
							String currentDynamicRecipientMapping) {
            this.name = name;
            this.unvCuid = unvCuid;
            this.dsObjectID = dsObjectID;
            this.dpObjectID = dpObjectID;
			this.enterpriseRecipientMappingChoices = enterpriseRecipientMappingChoices;
			this.dynamicRecipientMappingChoices = dynamicRecipientMappingChoices;
			this.SetCurrentDynamicRecipientMapping(currentDynamicRecipientMapping);
			this.SetCurrentEnterpriseRecipientMapping(currentEnterpriseRecipientMapping);			
        }


    	public String Name {
    		get {
    			return name;
    		}
    	}
    	
    	public String DsObjectID {
    		get {
    			return dsObjectID;
    		}
    	}
    	
    	public String DpObjectID {
    		get {
    			return dpObjectID;
    		}
    	}
    	
    	public String UnvCuid {
    		get {
    			return unvCuid;
    		}
    	}
    	
		// returns null if no choices available (such as if the domain doesn't have a corresponding filter)
    	public IList GetEnterpriseRecipientMappingChoices() {
    		return enterpriseRecipientMappingChoices;
    	}

		// returns null if no choices available
		public IList GetDynamicRecipientMappingChoices()
		{
			return dynamicRecipientMappingChoices;
		}

		// returns null if no choice made (no enterprise domains present)
		public String GetCurrentEnterpriseRecipientMapping()
		{
			return currentEnterpriseRecipientMapping;
		}

		/// <summary>
		/// Only to be used internally
		/// </summary>
		/// <param name="enterpriseRecipientMapping"></param>
		public void SetCurrentEnterpriseRecipientMapping(String enterpriseRecipientMapping)
    	{
    	    if (enterpriseRecipientMapping == null && enterpriseRecipientMappingChoices != null && enterpriseRecipientMappingChoices.Count > 0)
            {
                //if an enterprise recipient mapping choice is not set, default to the first one in the list
                currentEnterpriseRecipientMapping = enterpriseRecipientMappingChoices[0].ToString();
            }
    		else 
            {
                currentEnterpriseRecipientMapping = enterpriseRecipientMapping;
            }
    	}
    	
		// returns null if no dynamic recipients found
		public String GetCurrentDynamicRecipientMapping()
		{
			return currentDynamicRecipientMapping;
		}

		/// <summary>
		/// Only to be used internally
		/// </summary>
		/// <param name="dynamicRecipientMapping"></param>
    	public void SetCurrentDynamicRecipientMapping(String dynamicRecipientMapping)
    	{
    	    if (dynamicRecipientMapping == null && dynamicRecipientMappingChoices != null && dynamicRecipientMappingChoices.Count > 0)
            {
                //if a personalized data mapping choice is not set, default to the first one in the list
                currentDynamicRecipientMapping = dynamicRecipientMappingChoices[0].ToString();
            }
    		else 
            {
                currentDynamicRecipientMapping = dynamicRecipientMapping;
            }
    	}
    }
}
