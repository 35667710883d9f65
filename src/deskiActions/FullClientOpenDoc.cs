/*
 * Finds the first full-client document among the given InfoObjects whose saved prompts match the
 * URL prompt names and values, and returns its ID, or -1 if none match or either array is null.
 * The names and values arrive as parallel arrays, where values entry k is a list for name k. Only
 * FullClient objects that have prompts and an SI_FULLCLIENT_PROMPTS processing property are
 * checked.
 */
namespace BusinessObjects.AnalyticalReporting.PlatformActions{
	public class FullClientOpenDoc {
		public static int getFullClientInfoObjectIDFromParamValue(CrystalDecisions.Enterprise.InfoObjects iObjs,
			object [] iURLNames,object [] iURLValuesArray) {

			int iFCID = -1;

			if (iURLNames==null || iURLValuesArray==null) {
				return  iFCID;				
			}

			// InfoObjects is indexed from 1 here, so the loop runs from 1 through Count.
			for (int i = 1; i <= iObjs.Count; ++i) {
				CrystalDecisions.Enterprise.InfoObject iObj = iObjs[i];
				BusinessObjects.Enterprise.Desktop.FullClient iFullClient = null;

				if ("FullClient".Equals(iObj.Kind) )
					iFullClient = (BusinessObjects.Enterprise.Desktop.FullClient)iObj;


				if (iFullClient == null || !iFullClient.HasPrompts
					|| !(iObj.ProcessingInfo.Properties["SI_FULLCLIENT_PROMPTS"] !=
						null))
					continue;

				System.Collections.IEnumerator itr = iFullClient.FullClientPrompts.GetEnumerator();
				System.Collections.IList promptArray = new System.Collections.ArrayList();
				while (itr.MoveNext()) {
					promptArray.Add(itr.Current);
				}

				// Counts the prompts that matched a URL name and value list. The object is chosen
				// when this count equals the number of URL names, so with no URL names the first
				// checked object with at least one prompt is returned.
				int iFound = 0;

				for (int j = 0;j < promptArray.Count; j++) {

					BusinessObjects.Enterprise.Desktop.FullClientPrompt fullClientPrompt =
						(BusinessObjects.Enterprise.Desktop.FullClientPrompt)promptArray[j];

					System.String sPromptName = fullClientPrompt.Name;

					for (int k=0; k<iURLNames.Length;++k) {

						bool bNameFound = false;
						System.String sURLName = (System.String)iURLNames[k];

						//No need to check dataprovider since we don't change this anyway
						if (sPromptName.CompareTo(sURLName) == 0)
							bNameFound = true;

						bool bValuesMatched = false;
						//Find if the values match.
						if (bNameFound) {
							System.Collections.IList values=(System.Collections.IList)iURLValuesArray[k];

							System.Collections.IEnumerator fcPromptValues = fullClientPrompt.Values.GetEnumerator();
							System.Collections.IList fcPromptArray = new System.Collections.ArrayList();
							while (fcPromptValues.MoveNext()) {
								fcPromptArray.Add(fcPromptValues.Current);
							}

							//Both the lists should be the same size otherwise
							//there is no way they could have equal values
							if (values.Count == fcPromptArray.Count ) {
								// Order is ignored: stored values x,y match the URL list [y,x],
								// because each stored value's string form only has to appear
								// somewhere in the URL list.
								bValuesMatched = true;
								for(int l=0;l<fcPromptArray.Count;l++) {
									object pVal = fcPromptArray[l];
									if (pVal == null || values.IndexOf(pVal.ToString()) < 0 ) {
										bValuesMatched = false;
										break;
									}
								}//End For l
							}//End if size

							if (bValuesMatched) {
								iFound++;
								// Stops scanning URL names once this prompt matches, so one prompt
								// adds at most one.
								break;
							}
						}

					}//End for k

					if (iFound == iURLNames.Length) {
						break;
					}
				}//End for j

				if (iFound == iURLNames.Length) {
					iFCID = iObj.ID;
					break;
				}
			}//End for iObjs.Count
			return iFCID;
		}
	}
}
