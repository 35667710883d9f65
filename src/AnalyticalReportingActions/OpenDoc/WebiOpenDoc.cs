/*
 * Finds the first Webi instance whose saved prompt values match every prompt name and value list
 * from the URL, and returns its ID, or -1 when none matches.
 */
using System;
using System.Collections;
using System.Web;

using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.Desktop;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.AnalyticalReporting.PlatformActions
{
	public class WebiOpenDoc
	{
		/// <summary>
		/// get Webi document ID from prompt value
		/// </summary>
		/// <param name="iObjs">Document InfoObjects</param>
		/// <param name="iURLNames">Prompt Names</param>
		/// <param name="iURLValuesArray">Prompt Values</param>
		/// <returns>Webi document ID, -1 if doc not found</returns>
		public static int getWebiInfoObjectIDFromParamValue(InfoObjects iObjs,
			Object[] iURLNames, Object[] iURLValuesArray)
		{
			int id = -1;

			// getId passes null values when the name array is empty, which ends here with -1.
			if (iURLNames == null || iURLValuesArray == null)
				return id;

			// InfoObjects is 1-based and instances are tried in the caller's order, so the first
			// full match wins. Non-Webi instances, ones without prompts, and ones without an
			// SI_WEBI_PROMPTS processing property are skipped.
			for(int i = 1; i <= iObjs.Count;i++)
			{
				InfoObject iObj = iObjs[i];
				Webi webiObj = null;
				if("Webi".Equals(iObj.Kind))
					webiObj = (Webi)iObj;

				if (webiObj == null ||
					(!webiObj.HasPrompts) ||
					(iObj.ProcessingInfo.Properties["SI_WEBI_PROMPTS"]) == null)
				{
					continue;								
				}
								
				IEnumerator promptEnum = webiObj.Prompts.GetEnumerator();
				IList promptList = new ArrayList();
				while(promptEnum.MoveNext())
					promptList.Add(promptEnum.Current);						

				int promptMatchCount = 0;

				for (int j = 0; j < promptList.Count; j++)
				{
					WebiPrompt iPrompt = (WebiPrompt)promptList[j];
					String name = iPrompt.Name;
					for (int k = 0; k < iURLNames.Length; k++)
					{
						bool bSameName = false;
						String urlName = (String)iURLNames[k];
						if (name.CompareTo(urlName) == 0)
							bSameName = true;

						bool bSameValue = false;
						if (bSameName)
						{
							IList iValues = (IList)iURLValuesArray[k];
							IEnumerator promptValuesEnum = iPrompt.Values.GetEnumerator();
							IList promptValuesList = new ArrayList();
							while(promptValuesEnum.MoveNext())
								promptValuesList.Add(promptValuesEnum.Current);						
							// Values match when counts are equal and each saved value's string
							// form is in the URL list, in any order. Example: URL ["B","A"]
							// matches saved ["A","B"], but URL ["A","A"] does not, since "B" is
							// missing.
							if (iValues.Count == promptValuesList.Count)
							{
								bSameValue = true;
								for (int j2 = 0; j2 < promptValuesList.Count; j2++)
								{
									Object prompt = promptValuesList[j2];
									if (prompt == null || iValues.IndexOf(prompt.ToString()) < 0)
									{
										bSameValue = false;
										break;
									}
								}
							}
						}
						if (bSameValue)
						{
							// Each saved prompt counts at most once. An instance matches once the
							// count reaches the number of URL names, so saved prompts with no URL
							// counterpart don't block a match.
							promptMatchCount++;
							break;
						}			
					}
					if (promptMatchCount == iURLNames.Length)
					{
						break;
					}
				}
				if(promptMatchCount == iURLNames.Length)
				{
					id = iObj.ID;
					break;
				}
			}

			return id;
		}
	}
}
