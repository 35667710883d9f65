using System;
using CrystalDecisions.Enterprise;
using BusinessObjects.ReportEngine;

namespace BusinessObjects.AnalyticalReporting.Shared.Prompts
{
	public partial class Shared_Prompts
	{
		/// <summary>
		/// The prompts of an opened document with their values (those entered, else, when asked, those of
		/// the last refresh), as the bean the page lists and updates.
		/// </summary>
		private PromptsUtils.DocumentWrapper CopyDocPromptsToBean(IDocumentInstance documentInstance, string sEntry, int docId, bool usePreviousValues)
		{
			InfoObjects docs = GetInfoStore(Request, Response).Query("SELECT SI_NAME FROM CI_INFOOBJECTS WHERE SI_ID=" + docId);
			// The store query returns a 1-based collection, so docs[1] is the first match; with no
			// match the title is empty.
			PromptsUtils.DocumentWrapper doc = new PromptsUtils.DocumentWrapper(docId, sEntry, docs.Count > 0 ? docs[1].Title : "");
			IPrompts prompts = documentInstance.GetPrompts();
			for (int i = 0; i < prompts.Count; i++)
			{
				string[] values = prompts[i].GetCurrentValues();
				// Previous values are used only when nothing was entered and the caller asks for
				// them.
				if (values.Length == 0 && usePreviousValues)
					values = prompts[i].GetPreviousValues();
				// Values are joined with PROMPT_SEP for display only.
				doc.addPrompt(new PromptsUtils.PromptInfo(prompts[i].Name, String.Join(PROMPT_SEP, values), false));
			}
			return doc;
		}
	}
}
