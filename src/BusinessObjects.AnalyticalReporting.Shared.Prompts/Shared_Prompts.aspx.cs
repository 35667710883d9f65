/*
 * Lets a user view and change prompt values for a single report object or for the documents of a
 * publication, as one step of a multi-action workflow. Page_Load resolves the target object (new
 * from a delta store, or queried by ID), builds an ActionSequence, and then acts on the command
 * parameter. An empty command fills the session-held PromptsUtils bean. "updatePrompt" refreshes
 * one document's prompts from its storage token. "submit" writes prompts back into processing info
 * and then either commits or stores a delta and moves on. "cancel" discards the work. Saved values
 * flow into opened documents through the Copy methods and back into processing-info bags through
 * the Populate methods, while Session["promptsBean"] carries the bean between requests and
 * PopulateUI renders it.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Globalization;
using System.Resources;
using System.Reflection;
using CrystalDecisions.Enterprise;
using BusinessObjects.ReportEngine;
using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.clientaction;

namespace BusinessObjects.AnalyticalReporting.Shared.Prompts
{
	public partial class Shared_Prompts : BusinessObjects.Enterprise.WebUtil.components.clientaction.CheckSessionAction {
		/// <summary>
		/// Set in Page_Load from the request locale; PopulateUI reads it for every label, so
		/// rendering must come after Page_Load.
		/// </summary>
		public ActionResourceSet rSet = null;
		/// <summary>
		/// Name/value pairs turned into hiddenFields at the end of Page_Load; only the command
		/// parameter is added, with an empty value.
		/// </summary>
		protected Hashtable hiddenParams = new Hashtable();
      protected Button hiddenSubmit;
      protected Button hiddenCancel;
      /// <summary>
      /// Taken from Session["promptsBean"] when present, otherwise new; holds the document
      /// wrappers, the target ID, the object kind and the publication/instance flags across
      /// requests.
      /// </summary>
      protected PromptsUtils promptsBean = null;
		protected string contextPath = "";
		protected string rpContextPath = "";
		/// <summary>
		/// Everything in rpContextPath before its last '/', used as the prefix of the stylesheet
		/// link; e.g. "/x/app/ctx" gives "/x/app".
		/// </summary>
		protected string warFilePath = "";
		protected string rpContext = "";
		protected string helpUrl = "";
		protected string styleSheetLink = "";
		/// <summary>
		/// HTML produced by ActionHelper.RenderParameters from hiddenParams.
		/// </summary>
		protected string hiddenFields = "";
		protected string strSkin="";
		protected string strLanguage="";
		protected string strViewerContextPath="";

		private static String PROMPT_SEP = "; ";


      /// <summary>
      /// Hands the current request to another page on the server, so the browser's URL does not
      /// change.
      /// </summary>
      protected void Transfer(string url) { Server.Transfer(url); }


		/// <summary>
		/// Writes HTML straight to the response. Each bean document gets one fieldset whose button
		/// calls the client-side setPrompts with the document's storage token (sentry), followed by
		/// one row per prompt with its name and values. Names, values and the sentry are
		/// HTML-encoded before output.
		/// </summary>
		protected void PopulateUI(PromptsUtils promptsBean)
		{
			// No documents (for example, none had prompts) writes a localized message and returns
			// without any fieldsets.
			if (promptsBean.Documents.Count == 0)
			{
				Response.Write("<table border='0' cellspacing='2' cellpadding='2' width='100%' class='textOnPage'>");
				Response.Write("<i>" + rSet.GetString("schedule.prompts.noprompts") + "</i>");
				Response.Write("</table>");
				return;
			}

			for (int i = 0; i < promptsBean.Documents.Count; i++)
			{
				PromptsUtils.DocumentWrapper docWrapper = (PromptsUtils.DocumentWrapper)promptsBean.Documents[i];
				string docName = docWrapper.DocName;
				string docSentry = docWrapper.Sentry;							
				Response.Write("<fieldset style=\"padding-top:5px;\"><legend>");
				Response.Write("<button class=\"textOnPage\" type=\"button\" onClick='javascript:setPrompts(\"" 
					+ Server.HtmlEncode(docSentry) + "\",0)'>" + rSet.GetString("schedule.prompts.modify")
					+ "</button><span class=\"textOnPage\">" + "&nbsp;" + rSet.GetString("schedule.prompts.values") + "&nbsp;-&nbsp;" 
					+ rSet.GetString("schedule.prompts.for") + "&nbsp;");
				Response.Write(Server.HtmlEncode(docName));
				Response.Write("</span></legend>");

				Response.Write("<table border='0' cellspacing='2' cellpadding='2' width='100%' class='textOnPage'>");
				for (int j = 0; j < docWrapper.Prompts.Count; j++)
				{
					Response.Write("<tr><td width='10'>&nbsp;</td><td valign='top' width='200'>");
					PromptsUtils.PromptInfo prompt = (PromptsUtils.PromptInfo) docWrapper.Prompts[j];
					string promptName = prompt.PromptName;
					string promptValues = prompt.PromptValues;

					Response.Write(Server.HtmlEncode(promptName) + "<tr><td width='10'>&nbsp;</td><td valign='top' width='700'><span title='" + Server.HtmlEncode(rSet.GetString("promt.promptValuesTooltip")) + "'>" + Server.HtmlEncode(promptValues) + "</span>");					
					Response.Write("<tr><td width='10'>&nbsp;</td><td valign='top' width='700'>");

					// When the bean flags a prompt's values as overflowing, an ellipsis follows
					// the shown values.
					bool isValuesSizeOverflow = prompt.IsValuesSizeOverflow;
					if (isValuesSizeOverflow)
						Response.Write("&hellip;");
					Response.Write("</td></tr>");

				}
				Response.Write("</table>");
				Response.Write("</fieldset>");
			}
		}

		#region Class Methods
		/// <summary>
		/// Writes edited prompt values from the bean back into the CMS object's processing info.
		/// Nothing is committed here; Page_Load either commits or stores a delta afterwards. For a
		/// publication each document is handled in turn, and a single report is written straight
		/// into infoObject.
		/// </summary>
		public void updateCMS(InfoObject infoObject, ITraversalLogic traversal, HttpRequest request, PromptsUtils promptsBean)
		{
			EnterpriseSession enterpriseSession = GetEnterpriseSession(request, Response);
			ReportEngines reportEngines = Utility.getReportEngines(request, enterpriseSession);

			if (promptsBean.isPublication)
			{
				Publication publication = (Publication)infoObject;
				string objKind = promptsBean.ObjKind;

				InfoObjects newInfoObjs = GetInfoStore(request, Response).NewInfoObjectCollection();
				Webi root = null;
				FullClient fullclient = null;
				
				// The publication's document IDs are copied into a list first and then walked, so
				// the loop does not enumerate the publication while its processing info is being
				// replaced.
				System.Collections.IEnumerator enu1 = publication.Documents.GetEnumerator();
				IList list = new System.Collections.ArrayList();
				while (enu1.MoveNext())
				{
					  list.Add(enu1.Current);
				}
				IEnumerator i = list.GetEnumerator();
				while (i.MoveNext())
				{
					int docId = (int)i.Current;

					IDocumentInstance documentInstance = null;
					// Documents the bean holds no wrapper for (instances, documents without
					// prompts, or documents of another kind skipped in initializePrompt) are left
					// untouched.
					PromptsUtils.DocumentWrapper doc = promptsBean.GetDocFromID(docId);
					if(doc != null)
					{
						documentInstance = reportEngines.getDocumentFromStorageToken(doc.Sentry);
						if( doc.IsModified )
						{   					
							IPrompts prompts = documentInstance.GetPrompts();
							// objKind was fixed once for the whole publication in
							// initializePrompt, so every document goes down the same branch.
							if(InfoStore.CeKind.WEBI.Equals(objKind))
							{
								// A scratch Webi object is seeded with the document's existing
								// processing properties, so PopulateWebiPrompts replaces only the
								// prompts bag and the full set is written back by
								// SetDocumentProcessingInfo.
								root = (Webi)newInfoObjs.Add(InfoStore.CeKind.WEBI);
								Properties properties = publication.GetDocumentProcessingInfo(docId);
								System.Collections.IEnumerator enuProperties = properties.GetEnumerator();
								while (enuProperties.MoveNext())
								{
									Property property = (Property)enuProperties.Current;
									root.ProcessingInfo.Properties.Add(property.Name, property.Value);
								}
								PopulateWebiPrompts(prompts,root);
								publication.SetDocumentProcessingInfo(docId, objKind, root.ProcessingInfo.Properties);
							}
							else
							{
								fullclient = (FullClient)newInfoObjs.Add(InfoStore.CeKind.FullClient);
								Properties properties = publication.GetDocumentProcessingInfo(docId);
								System.Collections.IEnumerator enuProperties = properties.GetEnumerator();
								while (enuProperties.MoveNext())
								{
									Property property = (Property)enuProperties.Current;
									fullclient.ProcessingInfo.Properties.Add(property.Name, property.Value);
								}

								PopulateFullClientPrompts(prompts,fullclient);
								publication.SetDocumentProcessingInfo(docId,objKind, fullclient.ProcessingInfo.Properties);
							}
						}
					  // The document opened from its token is closed whether or not it was
					  // modified.
					  if (documentInstance != null)
						  documentInstance.CloseDocument();
						documentInstance = null;
					}
				}
			}
			else
			{
				// The bean ID is the document that was opened in initializePrompt, which is the
				// parent report when the target is an instance.
				int docId = promptsBean.ID;
				PromptsUtils.DocumentWrapper doc = promptsBean.GetDocFromID(docId);
				if(doc != null)
				{
					IDocumentInstance documentInstance = reportEngines.getDocumentFromStorageToken(doc.Sentry);
					
					// Unmodified documents are closed without touching processing info.
					if( doc.IsModified )
					{
						IPrompts prompts = documentInstance.GetPrompts();
						// The prompts bag is written onto infoObject itself, even when the
						// document opened was its parent.
						if(InfoStore.CeKind.WEBI.Equals(promptsBean.ObjKind))
							PopulateWebiPrompts(prompts,infoObject);
						else
							PopulateFullClientPrompts(prompts,infoObject);
					}
					documentInstance.CloseDocument();
					documentInstance = null;
				}
			}
		}


		/// <summary>
		/// Replaces the SI_WEBI_PROMPTS bag with a fresh one. It holds SI_TOTAL, then one 1-based
		/// numbered sub-bag per prompt with SI_NAME, SI_VALUES (SI_TOTAL plus numbered values) and
		/// SI_DATAPROVIDERS (SI_TOTAL plus numbered bags of SI_NAME and SI_ID). For example, one
		/// prompt answered "A","B" yields "1" → {SI_NAME, SI_VALUES {SI_TOTAL=2, "1"="A", "2"="B"},
		/// ...}.
		/// </summary>
		public static void PopulateWebiPrompts(IPrompts promptFields, InfoObject report)
		{
			Properties props = report.ProcessingInfo.Properties;
			try
			{
				// The old bag is removed before the Add below. A COMException carrying the one
				// error code checked here is ignored; any other error propagates.
				props.Delete("SI_WEBI_PROMPTS");
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				if (e.ErrorCode != unchecked((int)0x80042A37))
				{
					throw;
				}
			}

			Property prompts = props.Add("SI_WEBI_PROMPTS", "", CePropFlags.cePropFlagBag);
			Properties promptsProps = prompts.Properties;

			promptsProps.Add("SI_TOTAL", promptFields.Count);

			for (int i=0; i<promptFields.Count; i++)
			{
				IPrompt promptField = promptFields[i];
				// Bag keys are 1-based strings, so prompt i=0 is stored under "1".
				int index = i + 1;
				Property promptProperty = promptsProps.Add(index.ToString(), "", CePropFlags.cePropFlagBag);
				Properties promptPropProperties = promptProperty.Properties;
				promptPropProperties.Add("SI_NAME", promptField.Name);

				Property valuesProp = promptPropProperties.Add("SI_VALUES", "", CePropFlags.cePropFlagBag);
				Properties valuesProperties = valuesProp.Properties;
				// When no current values were entered, the previous values are stored instead;
				// PopulateFullClientPrompts has no such fallback.
				Array values = promptField.GetCurrentValues();
				if(values.Length == 0)
					values = promptField.GetPreviousValues();
				valuesProperties.Add("SI_TOTAL", values.Length);
				for (int j=0; j<values.Length; j++)
				{
					index = j + 1;
					valuesProperties.Add(index.ToString(), values.GetValue(j));
				}


				Property dataProvidersProp = promptPropProperties.Add("SI_DATAPROVIDERS", "", CePropFlags.cePropFlagBag);
				Properties dataProviderProperties = dataProvidersProp.Properties;
				IDataProviders dataProviders = promptField.GetDataProviders();
				dataProviderProperties.Add("SI_TOTAL", dataProviders.Count);
				for (int j=0; j<dataProviders.Count; j++)
				{
					IDataProvider dataProvider = dataProviders[j];
					index = j + 1;
					Property dataProviderProperty = dataProviderProperties.Add(index.ToString(), "", CePropFlags.cePropFlagBag);
					Properties dataProviderPropProperties = dataProviderProperty.Properties;
					dataProviderPropProperties.Add("SI_NAME", dataProvider.Name);
					dataProviderPropProperties.Add("SI_ID", dataProvider.ID);
				}
			}
		}

		/// <summary>
		/// Same layout as PopulateWebiPrompts under SI_FULLCLIENT_PROMPTS, but values come only
		/// from GetCurrentValues, so a prompt with no current values stores SI_TOTAL 0 and no
		/// numbered entries.
		/// </summary>
		public static void PopulateFullClientPrompts(IPrompts promptFields, InfoObject report)
		{
			Properties props = report.ProcessingInfo.Properties;
			try
			{
				props.Delete("SI_FULLCLIENT_PROMPTS");
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				if (e.ErrorCode != unchecked((int)0x80042A37))
				{
					throw;
				}
			}

			Property prompts = props.Add("SI_FULLCLIENT_PROMPTS", "", CePropFlags.cePropFlagBag);
			Properties promptsProps = prompts.Properties;

			promptsProps.Add("SI_TOTAL", promptFields.Count);

			for (int i=0; i<promptFields.Count; i++)
			{
				IPrompt promptField = promptFields[i];
				int index = i + 1;
				Property promptProperty = promptsProps.Add(index.ToString(), "", CePropFlags.cePropFlagBag);
				Properties promptPropProperties = promptProperty.Properties;
				promptPropProperties.Add("SI_NAME", promptField.Name);

				Property valuesProp = promptPropProperties.Add("SI_VALUES", "", CePropFlags.cePropFlagBag);
				Properties valuesProperties = valuesProp.Properties;
				Array values = promptField.GetCurrentValues();
				valuesProperties.Add("SI_TOTAL", values.Length);
				for (int j=0; j<values.Length; j++)
				{
					index = j + 1;
					valuesProperties.Add(index.ToString(), values.GetValue(j));
				}


				Property dataProvidersProp = promptPropProperties.Add("SI_DATAPROVIDERS", "", CePropFlags.cePropFlagBag);
				Properties dataProviderProperties = dataProvidersProp.Properties;
				IDataProviders dataProviders = promptField.GetDataProviders();
				dataProviderProperties.Add("SI_TOTAL", dataProviders.Count);
				for (int j=0; j<dataProviders.Count; j++)
				{
					IDataProvider dataProvider = dataProviders[j];
					index = j + 1;
					Property dataProviderProperty = dataProviderProperties.Add(index.ToString(), "", CePropFlags.cePropFlagBag);
					Properties dataProviderPropProperties = dataProviderProperty.Properties;
					dataProviderPropProperties.Add("SI_NAME", dataProvider.Name);
					dataProviderPropProperties.Add("SI_ID", dataProvider.ID);
				}
			}
		}

		/// <summary>
		/// Pushes saved prompt values into an opened document's prompts, matching them by prompt
		/// name. The source collections are walked by position from 1 to Count. An REException from
		/// one prompt, whether from the name lookup or from EnterValues, is ignored so the
		/// remaining prompts are still copied.
		/// </summary>
		public static void CopyWebiPromptValues(WebiPrompts srcPrompts, IPrompts destPrompts)
		{
			int size = srcPrompts.Count;
			for (int i=1; i<=size; i++)
			{
				WebiPrompt srcPrompt = srcPrompts[(object)i];
				IPrompt destPrompt = null;
				try
				{
					destPrompt = destPrompts[srcPrompt.Name];

					// values can only be set for modifiable prompts
					PromptValues srcValues = srcPrompt.Values;
					int valueCount = srcValues.Count;
					// The target array is 0-based while the source values are 1-based, hence the
					// j-1.
					string[] valueStr = new String[valueCount];
					for (int j=1; j<=valueCount; j++)
						valueStr[j-1] = (string)srcValues[(object)j];
					destPrompt.EnterValues(valueStr);
				}
				catch(REException)
				{
				}
			}
		}


		/// <summary>
		/// FullClient counterpart of CopyWebiPromptValues, with the same 1-based walk, name
		/// matching and per-prompt REException handling.
		/// </summary>
		public static void CopyFullClientPromptValues(FullClientPrompts srcPrompts, IPrompts destPrompts)
		{
			int size = srcPrompts.Count;
			for (int i=1; i<=size; i++)
			{
				FullClientPrompt srcPrompt = srcPrompts[(object)i];
				IPrompt destPrompt = null;
				try
				{
					destPrompt = destPrompts[srcPrompt.Name];

					// values can only be set for modifiable prompts
					FullClientPromptValues srcValues = srcPrompt.Values;
					int valueCount = srcValues.Count;
					string[] valueStr = new String[valueCount];
					for (int j=1; j<=valueCount; j++)
						valueStr[j-1] = (string)srcValues[(object)j];
					destPrompt.EnterValues(valueStr);
				}
				catch(REException)
				{
				}
			}
		}
		#endregion

		/// <summary>
		/// Runs on every request: it loads the locale resources, resolves the target object and
		/// workflow state, sets path and skin values, and then acts on the command parameter before
		/// rendering the hidden fields.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			InfoObject infoObject = null;
			DeltaStore deltaStore = null, tempDeltaStore = null;

			ITraversalLogic traversal = TraversalLogic.GetInstance();

			EnterpriseSession enterpriseSession = ActionHelper.GetEnterpriseSession(this.Request);
			CultureInfo locale = ActionHelper.GetLocale(this.Request, enterpriseSession);
			rSet = Utility.GetResourceSet(locale);

			InfoStore store = GetInfoStore(this.Request, this.Response);

			// A missing temp-object parameter becomes ID 0; if no object comes back, tempObj and
			// tempDeltaStore stay null.
			int[] tempObjIds = new int[] { int.Parse(this.Request[ActionHelper.TEMPOBJID_PARAM] ?? "0") };
			InfoObjects tempObjs = traversal.GetInfoObjects(store, tempObjIds, Utility.TEMPOBJ_PROPS);
			InfoObject tempObj = null;
			tempDeltaStore = null;
			if(tempObjs.Count > 0)
			{
				// InfoObjects collections are 1-based, so [1] is the first object.
				tempObj = tempObjs[1];
				tempDeltaStore = (DeltaStore)tempObj;
			}

			bool isNewObject = false;
			InfoObjects newObjects = null;
			int id;

			strLanguage = Utility.getSupportedLanguage(ActionHelper.GetLocale(this.Request, enterpriseSession),1);
			// Falls back to "en" when no supported language is found.
			if (strLanguage.Equals(null) || (strLanguage.Equals("")))
				strLanguage = "en";

			strViewerContextPath = contextPath;

			Response.Expires = 0;

			string appKind = this.Request[ActionHelper.APP_KIND_PARAM];
			string objectId = ActionHelper.GetParameter(this.Request, tempDeltaStore, ActionHelper.OBJID_PARAM);
			// No object ID in the request or delta store means a publication being created, so it
			// is rebuilt from the delta store.
			if (objectId == null || objectId.Equals(""))
			{
				// new lob case, create the new lob
				isNewObject = true;
				newObjects = this.GetNewInfoObjectsFromDelta(tempDeltaStore, InfoStore.CeKind.PUBLICATION);
				infoObject = newObjects[1];
				id = infoObject.ID;
			}
			else 
			{
				// modifying existing lob, query for application objects
				Query query = new Query("SI_ID, SI_CUID, SI_NAME, SI_SCHEDULEINFO, SI_PROCESSINFO, SI_COMPONENT, SI_PARENTID, SI_INSTANCE, SI_SCHEDULE_STATUS, SI_OWNERID, SI_PROGID, SI_PROGID_MACHINE, SI_KIND, SI_UPDATE_TS, SI_PUBLICATION_DOCUMENTS", "CI_APPOBJECTS, CI_SYSTEMOBJECTS, CI_INFOOBJECTS", "SI_ID='" + int.Parse(objectId) + "'", null);
				newObjects = traversal.GetInfoObjects(store, query);
				if (newObjects.Count > 0)
				{
					infoObject = newObjects[1];
				}
				else 
				{
					throw new System.Exception("invalid object");
				}
				id = int.Parse(objectId);
			}

			ActionSequence actionSequence;
			// A temp object from an earlier step already holds the sequence state; its stored
			// delta for this object's CUID is applied so edits made in earlier steps are visible
			// here.
			if (tempObj != null)
			{
				// add all props into infoObject, user might have changed their value while in the previous action
				deltaStore = (DeltaStore)tempObj;
				deltaStore.SetupProperties();
				string infoDelta = deltaStore.GetStoredDelta(infoObject.CUID);
				if (infoDelta != null)
				{
					infoObject.ApplyDelta(infoDelta);
				}
				actionSequence = new ActionSequence(
					deltaStore,
					int.Parse(ActionHelper.GetParameter(this.Request, tempObj, ActionHelper.ACTION_ID_PARAM)),
					ActionHelper.GetParameter(this.Request, tempObj, ActionHelper.CONTEXT_PARAM)
					);
			}
			else
			{
				// A first request builds the sequence from request parameters instead.
				actionSequence = new ActionSequence(
					int.Parse(ActionHelper.GetParameter(this.Request, tempObj, ActionHelper.ACTION_ID_PARAM)),
					ActionHelper.GetParameter(this.Request, tempObj, ActionHelper.CONTEXT_PARAM),
					this.Request[ActionHelper.APP_KIND_PARAM],
					store,
					ActionHelper.ParseObjIds(ActionHelper.GetParameter(this.Request, tempObj, ActionHelper.OBJID_PARAM)),
					ActionHelper.GetLocale(this.Request, GetEnterpriseSession(Request, Response))
					);

				// new action sequence, create a delta store
				if (!actionSequence.IsSingleAction() || "singlepage".Equals(actionSequence.Context))
				{
					// For a multi-step sequence or the "singlepage" context, a DeltaStore is
					// created in the session folder to carry changes between steps; otherwise the
					// object's update timestamp is kept in the session.
					PluginInfo pluginInfo = store.PluginManager.GetPluginInfo("CrystalEnterprise.DeltaStore");
					tempObj = tempObjs.Add(pluginInfo);
					deltaStore = (DeltaStore)tempObj;
					deltaStore.ParentID = store.SessionFolderID;
					deltaStore.Title = "temp" + deltaStore.ID;
					actionSequence.Store(deltaStore, store);
					deltaStore.Save(); // need this in order to be able to retrieve the LOB it hold
				}
				else
					Session[ActionHelper.TIMESTAMP_PARAM] = infoObject.Properties["SI_UPDATE_TS"].Value.ToString();
					
			}
			// get operation
			contextPath = actionSequence.CurrentAction().ContextPath;
			// rpContext is the part of rpContextPath before contextPath; e.g. "/x/app/ctx" with
			// contextPath "/app/ctx" gives "/x". contextPath must occur inside rpContextPath for
			// Substring to succeed.
			rpContextPath = ActionHelper.GetContextPath(Request, contextPath);
			rpContext = rpContextPath.Substring(0, rpContextPath.IndexOf(contextPath));
			warFilePath = rpContextPath.Substring(0, rpContextPath.LastIndexOf('/'));
	
			// The service URL from the request is attribute-encoded before it is joined into the
			// link.
			styleSheetLink =  warFilePath + HttpUtility.HtmlAttributeEncode(Request[ActionHelper.APP_SERVICE_URL_PARAM]) + "?service=skinning&resource=stylesheet";		

			Session["contextPath"] = rpContextPath;
			Session[ActionHelper.CONTEXT_PARAM] = actionSequence.Context;
			Session["helpURL"] = actionSequence.CurrentAction().HelpUrl;
			helpUrl = actionSequence.CurrentAction().HelpUrl;


			hiddenParams.Add(ActionHelper.CMD_PARAM, "");

			Session["isSessionAlive"] = "yes";
	
			// A skin in the request wins and is saved in the session; otherwise the session value
			// is used, and if that is empty "skin_standard" is stored.
			strSkin = Request["skin"];

			if (strSkin != null)
				Session["CDZ.Skin"] = strSkin;
			else
			{
				strSkin = (string)Session["CDZ.Skin"];
				if (strSkin == null)
					Session["CDZ.Skin"] = "skin_standard";		
			}

			if (Session["promptsBean"] == null)
				promptsBean = new PromptsUtils();
			else
				promptsBean = (PromptsUtils)Session["promptsBean"];

			string commandText = Request[ActionHelper.CMD_PARAM];
			// Cancel deletes any delta store before telling the caller the action ended.
			if ("cancel".Equals(commandText)) 
			{
				if (deltaStore != null)
					deltaStore.DeleteNow();
				ActionHelper.OnDoneOrCancelCallback(Response, contextPath, "cancel", Request[ActionHelper.ACTION_ID_PARAM]);
			}
			else if ("submit".Equals(commandText)) 
			{
				// Without a delta store the object is edited in place, so its SI_UPDATE_TS must
				// equal the timestamp posted back; a change made meanwhile aborts the submit.
				if (deltaStore == null)
				{
					long latestTimestamp = (long)infoObject.Properties["SI_UPDATE_TS"].Value;
					long sessionTimestamp = System.Int64.Parse(Request[ActionHelper.TIMESTAMP_PARAM]);
					if (latestTimestamp != sessionTimestamp)
						throw new System.Exception("original object has changed");
				}

				#region Process form
				promptsBean = (PromptsUtils) Session["promptsBean"];
				updateCMS(infoObject, traversal, Request, promptsBean);
				#endregion

				// On the last action outside the singlepage context, the real objects are
				// committed and the temporary delta store is deleted.
				if (actionSequence.NextAction() == null && !"singlepage".Equals(actionSequence.Context) )
				{
					store.Commit(newObjects);
					if (deltaStore != null)
						deltaStore.DeleteNow();
					ActionHelper.OnDoneOrCancelCallback(Response, contextPath, "done", Request[ActionHelper.ACTION_ID_PARAM]);
				}
				else 
				{
					// Otherwise the changes go into the delta store and only the temp objects are
					// committed, then the page either redirects to the next action or has the
					// parent frame submit.
					UpdateDelta((infoObject), deltaStore, isNewObject);
					store.Commit(tempObjs);
					if (actionSequence.NextAction() != null)
					{
						String url = ActionHelper.CreateActionUrl(Request, rpContext + actionSequence.NextAction().ContextPath + actionSequence.NextAction().Url, "" + actionSequence.NextAction().ID, null);
						ClientUtils.RedirectToUrl(Response, url, 0);
					}
					else if ("singlepage".Equals(actionSequence.Context))
					{
						ActionHelper.CallParentSubmitNext(Response); 
					}
				}
			}
			else if ("updatePrompt".Equals(commandText)) 
			{
				// The sentry names the document whose prompts were edited on the client; its
				// wrapper is rebuilt and the bean is saved back to the session.
				string sentry = Request["sentry"];				
				promptsBean = (PromptsUtils)Session["promptsBean"];
				updatePrompt(traversal, Request, promptsBean, sentry);
				Session["promptsBean"] = promptsBean;
				Utility.FindForward("default");
			}
			else if(commandText == null || "".Equals(commandText))
			{
				// The first load of the page (no command) opens the documents and fills the bean.
				promptsBean.ID = id;
				initializePrompt(infoObject, traversal, Request, promptsBean);
				Session["promptsBean"] = promptsBean;
			}

			// Rendered last so the hidden fields reflect hiddenParams after any command handling.
			hiddenFields = ActionHelper.RenderParameters(Request, hiddenParams);
		}

		/// <summary>
		/// Fills promptsBean.Documents with one wrapper per document that has prompts, after
		/// entering the saved values into each opened document. For a publication, instances,
		/// documents without processing info, and documents of an unsupported or different kind are
		/// skipped. For a single object, an instance is handled through its parent report.
		/// </summary>
		private void initializePrompt(InfoObject infoObject, ITraversalLogic traversal, HttpRequest request, PromptsUtils promptsBean)
		{
			IList documentWrappers = new System.Collections.ArrayList();
			string kind = infoObject.Kind;
			promptsBean.isPublication = "Publication".Equals(kind);

			styleSheetLink = warFilePath + HttpUtility.HtmlAttributeEncode(Request[ActionHelper.APP_SERVICE_URL_PARAM]) + "?service=skinning&resource=stylesheet";				

			EnterpriseSession enterpriseSession = GetEnterpriseSession(request, Response);
	
			ReportEngines reportEngines = Utility.getReportEngines(request, enterpriseSession);

			if (promptsBean.isPublication)
			{
				Publication publication = (Publication)infoObject;

				System.Collections.IEnumerator enu1 = publication.Documents.GetEnumerator();
					IList list = new System.Collections.ArrayList();
					while (enu1.MoveNext())
					{
						list.Add(enu1.Current);
					}

				// Maps each document ID to its SI_INSTANCE flag.
				Hashtable instances = GetInstances(traversal, list, request);

				Webi root = null;
				FullClient fullclient = null;
				IReportEngine reportEngine = null;
			    string docKind = "";
				
				IEnumerator i = list.GetEnumerator();
				while (i.MoveNext())
				{
					int docId = (int)i.Current;

					// skip instances
					if (((bool)instances[docId]))
					{
						// Instances are not edited here and produce no wrapper.
						continue;
					}
					Properties documentProcessingInfo = null;
					try
					{
						// Any failure reading a document's processing info is treated as having
						// none, so the document is skipped.
						documentProcessingInfo = publication.GetDocumentProcessingInfo(docId);
					}
					catch(Exception)
					{
						documentProcessingInfo = null;
					}
					if (documentProcessingInfo == null)
					{
						continue;
					}

					// The first Webi or FullClient document fixes docKind and the report engine
					// for the whole publication; e.g. if it is Webi, later FullClient documents
					// are skipped.
					if (reportEngine == null)
					{
						docKind = (string)(documentProcessingInfo["SI_SOURCE_DOC_KIND"].Value);
						if ((!(InfoStore.CeKind.WEBI.Equals(docKind))) && (!(InfoStore.CeKind.FullClient.Equals(docKind))))
						{
							continue;
						}			
						promptsBean.ObjKind = docKind;



						reportEngine = Utility.getReportEngine(request, reportEngines,
							InfoStore.CeKind.WEBI.Equals(docKind)?BusinessObjects.Enterprise.WebUtil.CeProgID.WEBI:BusinessObjects.Enterprise.WebUtil.CeProgID.FullClient);
					}
					else if (!docKind.Equals(documentProcessingInfo["SI_SOURCE_DOC_KIND"].Value))
						continue;

					int id = docId;
					IDocumentInstance documentInstance = null;
					if(InfoStore.CeKind.WEBI.Equals(docKind))
					{
						// A scratch object seeded with the document's saved processing info
						// exposes HasPrompts and the saved prompt values.
						root = (Webi)GetInfoStore(request, Response).NewInfoObjectCollection().Add(InfoStore.CeKind.WEBI);
						Properties properties = publication.GetDocumentProcessingInfo(id);
						System.Collections.IEnumerator enuProperties = properties.GetEnumerator();
						while (enuProperties.MoveNext())
						{
							Property property = (Property)enuProperties.Current;
							root.ProcessingInfo.Properties.Add(property.Name, property.Value);
						}

						// Documents without saved prompts are never opened, so documentInstance
						// stays null and no wrapper is added.
						if (root.HasPrompts)
						{
							// for new instance
							documentInstance = reportEngine.OpenDocument(id);

							CopyWebiPromptValues(root.Prompts, documentInstance.GetPrompts());
						}
					}
					else
					{
						fullclient = (FullClient)GetInfoStore(request, Response).NewInfoObjectCollection().Add(InfoStore.CeKind.FullClient);
						Properties properties = publication.GetDocumentProcessingInfo(id);
						System.Collections.IEnumerator enuProperties = properties.GetEnumerator();
						while (enuProperties.MoveNext())
						{
							Property property = (Property)enuProperties.Current;
							fullclient.ProcessingInfo.Properties.Add(property.Name, property.Value);
						}

						if (fullclient.HasPrompts)
						{
							// for new instance
							documentInstance = reportEngine.OpenDocument(id);

							CopyFullClientPromptValues(fullclient.FullClientPrompts, documentInstance.GetPrompts());
						}
					}


 
					if (documentInstance != null)
					{
						// convert my document to documentWrapper
						PromptsUtils.DocumentWrapper doc = CopyDocPromptsToBean(documentInstance, documentInstance.StorageToken, id, true);
						documentWrappers.Add(doc);
					}
				}
			}
			else
			{
				// An instance is edited through its parent report document, so the parent's ID is
				// opened.
				promptsBean.isInstance = infoObject.Instance;
				int docId = promptsBean.isInstance ? infoObject.ParentID : infoObject.ID;	 
				string progId = "";
				// For an instance, SI_PROGID_MACHINE decides whether it is treated as Webi or
				// FullClient; otherwise the object's kind picks the prog ID.
				if(promptsBean.isInstance && ifPropExists(infoObject.Properties.GetEnumerator(), "SI_PROGID_MACHINE"))
				{
					progId = (string)(infoObject.Properties["SI_PROGID_MACHINE"].Value);
					kind = BusinessObjects.Enterprise.WebUtil.CeProgID.WEBI.Equals(progId)?InfoStore.CeKind.WEBI:InfoStore.CeKind.FullClient;
				}
				else
					progId = InfoStore.CeKind.WEBI.Equals(kind)?BusinessObjects.Enterprise.WebUtil.CeProgID.WEBI:BusinessObjects.Enterprise.WebUtil.CeProgID.FullClient;

				IReportEngine reportEngine = Utility.getReportEngine(request, reportEngines, progId);

				IDocumentInstance documentInstance = reportEngine.OpenDocument(docId);

				// check for prompts
				if (documentInstance.GetPrompts().Count > 0)
				{
					// The bean ID and kind are set, and a wrapper is created, only when the opened
					// document has prompts; otherwise Documents ends up empty and PopulateUI shows
					// the no-prompts message.
					promptsBean.ID = docId;
					promptsBean.ObjKind = kind;

					if(kind.Equals(InfoStore.CeKind.WEBI))
					{
						InfoObjects newInfoObjs = GetInfoStore(request, Response).NewInfoObjectCollection();
						Webi root = (Webi)newInfoObjs.Add(InfoStore.CeKind.WEBI);
						// When the object is not itself a Webi, its processing info is copied into
						// a scratch Webi, and the SI_WEBI_PROMPTS bag's children are added one by
						// one so the saved values are available.
						if (!(InfoStore.CeKind.WEBI.Equals(infoObject.Kind)))
						{
							Properties properties = infoObject.ProcessingInfo.Properties;
							System.Collections.IEnumerator enu = properties.GetEnumerator();
							while (enu.MoveNext())
							{
								Property p = (Property)enu.Current;
								root.ProcessingInfo.Properties.Add(p.Name, p.Value);
								if(p.Name.Equals("SI_WEBI_PROMPTS"))
								{
									System.Collections.IEnumerator enu1 = p.Properties.GetEnumerator();
									while (enu1.MoveNext())
									{
										Property p1 = (Property)enu1.Current;
										root.ProcessingInfo.Properties["SI_WEBI_PROMPTS"].Properties.Add(p1.Name, p1.Value);
									}
								}
							}
						}
						else
							root = (Webi)infoObject;

						if (root.HasPrompts)
							CopyWebiPromptValues(root.Prompts, documentInstance.GetPrompts());
					}
					else if(kind.Equals(InfoStore.CeKind.FullClient))
					{
						InfoObjects newInfoObjs = GetInfoStore(request, Response).NewInfoObjectCollection();
						FullClient fullclient = (FullClient)newInfoObjs.Add(InfoStore.CeKind.FullClient);
						// Same copying as the Webi branch, for the SI_FULLCLIENT_PROMPTS bag.
						if (!(InfoStore.CeKind.FullClient.Equals(infoObject.Kind)))
						{
							Properties properties = infoObject.ProcessingInfo.Properties;
							System.Collections.IEnumerator enu = properties.GetEnumerator();
							while (enu.MoveNext())
							{
								Property p = (Property)enu.Current;
								fullclient.ProcessingInfo.Properties.Add(p.Name, p.Value);
								if(p.Name.Equals("SI_FULLCLIENT_PROMPTS"))
								{
									System.Collections.IEnumerator enu1 = p.Properties.GetEnumerator();
									while (enu1.MoveNext())
									{
										Property p1 = (Property)enu1.Current;
										fullclient.ProcessingInfo.Properties["SI_FULLCLIENT_PROMPTS"].Properties.Add(p1.Name, p1.Value);
									}
								}
							}
						}
						else
							fullclient =(FullClient) infoObject;

						if (fullclient.HasPrompts)
							CopyFullClientPromptValues(fullclient.FullClientPrompts, documentInstance.GetPrompts());        
					}

					PromptsUtils.DocumentWrapper doc = CopyDocPromptsToBean(documentInstance, documentInstance.StorageToken, docId, true);
					documentWrappers.Add(doc);
				}
			}

			// Replaces the bean's document list entirely, then fills in any missing session
			// defaults.
			promptsBean.Documents = documentWrappers;
			if (Session["CDZ.Language"] == null)
				Session["CDZ.Language"] = ActionHelper.GetLocale(request, enterpriseSession).ToString();
			if (Session[PromptsUtils.SESSION_ENTERPRISESESSION] == null)
				Session[PromptsUtils.SESSION_ENTERPRISESESSION] = enterpriseSession;
			if (Session["CDZ_Skin"] == null)
				Session["CDZ_Skin"] = "skin_default";
			if (Session["CDZ_Skin_Type"] == null)
				Session["CDZ_Skin_Type"] = "";
			if (Session["isSessionAlive"] == null)
				Session["isSessionAlive"] = "yes";

		}

		/// <summary>
		/// Scans from the enumerator's current position with case-sensitive name matching, and
		/// advances the enumerator passed in.
		/// </summary>
		public bool ifPropExists(IEnumerator properties, string name)
		{
			while(properties.MoveNext())
			{
				string propName = ((Property)properties.Current).Name;
				if(propName.Equals(name))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Reopens the document by its storage token and reads its "docrepoid" property to get the
		/// repository ID. It then rebuilds the wrapper and replaces the matching entry in the bean.
		/// </summary>
		private void updatePrompt(ITraversalLogic traversal, HttpRequest request, PromptsUtils promptsUtils, string sEntry)
		{
		    EnterpriseSession enterpriseSession = GetEnterpriseSession(request, Response);

			ReportEngines reportEngines = Utility.getReportEngines(request, enterpriseSession);

			IDocumentInstance doc = reportEngines.getDocumentFromStorageToken(sEntry);
			NameValueCollection nameValueCollection = doc.GetProperties();
			string id = nameValueCollection.Get("docrepoid");
			PromptsUtils.DocumentWrapper promptsDoc = CopyDocPromptsToBean(doc, sEntry, System.Int32.Parse(id), true);
			promptsUtils.UpdateDocPrompts(promptsDoc);
		}

		/// <summary>
		/// Fetches SI_INSTANCE for all the given IDs in one call and returns a Hashtable from ID to
		/// that flag; IDs the store does not return are absent.
		/// </summary>
		private Hashtable GetInstances(ITraversalLogic traversal, IList docs, HttpRequest request)
		{
			IEnumerator enu = docs.GetEnumerator();

			int[] docsarray = new int[docs.Count];
			int i = 0;
			while (enu.MoveNext())
			{
				int id = (int)enu.Current;
				docsarray[i++] = id;
			}
			Hashtable documentList = new Hashtable();

			InfoObjects documentObjects = traversal.GetInfoObjects(GetInfoStore(request, Response), docsarray, 
				"SI_ID, SI_INSTANCE");
			// InfoObjects are indexed from 1 to Count.
			for (int counter = 1; counter <= documentObjects.Count; counter++)
			{
				bool isInstance = false;
				InfoObject documentInfoObject = documentObjects[(object)counter];
				if ((bool)documentInfoObject.Properties["SI_INSTANCE"].Value)
				{
					isInstance = true;
				}
				documentList.Add(documentInfoObject.ID, isInstance);
			}
			return documentList;
		}


		/// <summary>
		/// A new object is written whole into the delta store, while an existing one stores only
		/// its delta under its CUID.
		/// </summary>
		private void UpdateDelta(InfoObject infoObject, DeltaStore deltaStore, bool isNewObject)
		{
			// new lob, save the delta
			if (isNewObject)
			{
				this.SetNewInfoObjectsToDelta(infoObject, deltaStore);
			}
			// existing lob, update the delta
			else
			{
				string delta = infoObject.Delta;
				deltaStore.SetDeltaParams(infoObject.CUID, delta);
			}
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Page_Load is hooked up by InitializeComponent before the base OnInit runs.
			base.OnInit(e);
		}

		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
