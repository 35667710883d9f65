using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls; 
using System.Globalization;
using System.Resources;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.Enterprise.WebUtil.components.clientaction;
using CrystalDecisions.Enterprise;
using CeKind = CrystalDecisions.Enterprise.InfoStore.CeKind;
using BusinessObjects.Enterprise.Exception;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.ReportEngine;
using BusinessObjects.AnalyticalReporting.Shared;
using BusinessObjects.AnalyticalReporting.tools;


namespace BusinessObjects.AnalyticalReporting.PlatformActions.Deski_Format
{
	/// <summary>
	/// This page chooses the output formats for each FullClient document in a publication. Choices
	/// are kept in a FormatBean in session and written to the publication on "schedule".
	/// </summary>
	public class FullClientFormatAction : CheckSessionAction
	{
		#region Class Member Declarations

		protected string hiddenFields = string.Empty;
		protected Hashtable hiddenParams = new Hashtable();
		protected ActionResourceSet rSet = null;
		protected Utils objUtils;
		
		protected string styleSheetLink = "";
		
		public string contextPath = "";
		public string rpContextPath = "";
		public string strViewerContextPath = "";
		public string rpContext = "";
		public string warFilePath = "";
		public string cmd = "";
		public string strLanguage = "";

		public Hashtable hiddenInputToRender = new Hashtable();

		protected System.Web.UI.WebControls.Label oneReportLabel;
		protected System.Web.UI.WebControls.Label allReportsLabel;


		public string strBean = "bean";
		private bool resetBean = false;
		protected FormatBean bean;
		#endregion

		#region Page Events
		void Page_Load(object sender, System.EventArgs e)
		{
			objUtils = new Utils();
			EnterpriseSession entSession = ActionHelper.GetEnterpriseSession(Request);
			CultureInfo locale = ActionHelper.GetLocale(Request, entSession);

			rSet = Utility.GetResourceSet(locale);
			// An uninstalled language falls back to "en".
			strLanguage = Utility.getSupportedLanguage(locale, 1);
			if (!objUtils.IsInstalledLanguage(strLanguage))
			{
				strLanguage = "en";
			}
			contextPath = Request.ApplicationPath;
			cmd = Request[ActionHelper.CMD_PARAM];

			//Language specific strings
			oneReportLabel.Text = rSet.GetString("schedule.destination.onereport");
			allReportsLabel.Text = rSet.GetString("schedule.destination.allreports");
			
			BusinessObjects.Enterprise.Desktop.DeltaStore tempObj = null;
			InfoObject iObject = null;
			ITraversalLogic traversalLogic = TraversalLogic.GetInstance();
			InfoStore inStore = GetInfoStore(Request, Response);

			// A missing temp id queries id 0. A non-numeric value throws FormatException. An empty
			// result means there is no delta object.
			InfoObjects deltaObjs = traversalLogic.GetInfoObjects(inStore, new int[]{int.Parse(Request[ActionHelper.TEMPOBJID_PARAM] ?? "0")} , Utility.TEMPOBJ_PROPS);
			InfoObject deltaObj = null;
			tempObj = null;
			if (deltaObjs.Count > 0)
			{
				// InfoObjects collections are 1-based, so [1] is the first element.
				deltaObj = deltaObjs[1];
				tempObj = (DeltaStore)deltaObj;
			}
			
			bool isNew = false;
			InfoObjects infoObjs = null;
			string objId = ActionHelper.GetParameter(Request, tempObj, ActionHelper.OBJID_PARAM);
			// An empty object id means a new publication, which is built from the delta store.
			if(objId == null || objId.Equals(""))
			{
				isNew = true;
				infoObjs = this.GetNewInfoObjectsFromDelta((DeltaStore)deltaObj, CeKind.PUBLICATION);
				iObject = infoObjs[1];
			}
			else
			{ 			
				int objectId;
				// Only an integer reaches the query string built below.
				if (!int.TryParse(objId, out objectId))
				{
					throw new Enterprise.Exception.SDKException.InvalidObjectIDException(objId);
				}
				String queryProps = "SI_ID, SI_CUID, SI_NAME, SI_PUBLICATION_DOCUMENTS, SI_PUBLICATIONS, SI_PROCESSINFO, SI_COMPONENT, SI_PARENTID, SI_INSTANCE, SI_SCHEDULE_STATUS, SI_OWNERID, SI_PROGID, SI_PROGID_MACHINE, SI_UPDATE_TS, SI_LOC_NAMES, SI_LOC_ORIGINAL_LOCALE ";
				Query query = new Query(queryProps, "CI_APPOBJECTS, CI_SYSTEMOBJECTS, CI_INFOOBJECTS", "SI_ID='" + objectId + "'", null);
				infoObjs = traversalLogic.GetInfoObjects(inStore, query);
				if(infoObjs.Count == 0)
				{
					throw new Enterprise.Exception.SDKException.InvalidObjectIDException(objId);
				}
				iObject = infoObjs[1];
			}

			ActionSequence seq = null;
			if (deltaObj != null)
			{
				tempObj = (DeltaStore)deltaObj;
				// Informaiton from the delta object will be used for deltas
				// Informaiton from the object will be used for defaults and merged 
				// into the delta information for people to modify.
				tempObj.SetupProperties();
				// A pending delta stored under the object's CUID is applied over the CMS copy, so
				// the page shows edits not yet committed.
				string delta = tempObj.GetStoredDelta(iObject.CUID);
				if (delta != null)
					iObject.ApplyDelta(delta);
				// The action id must be an integer, because int.Parse throws otherwise.
				seq = new ActionSequence(tempObj, int.Parse(ActionHelper.GetParameter(Request, deltaObj , ActionHelper.ACTION_ID_PARAM)), ActionHelper.GetParameter(Request, deltaObj , ActionHelper.CONTEXT_PARAM));
			}
			else
			{
				// Handle the stand-alone case where the user browses to the URL directly 
				seq = new ActionSequence(int.Parse(ActionHelper.GetParameter(Request, deltaObj , ActionHelper.ACTION_ID_PARAM)), ActionHelper.GetParameter(Request, deltaObj , ActionHelper.CONTEXT_PARAM), Request[ActionHelper.APP_KIND_PARAM], inStore, ActionHelper.ParseObjIds(ActionHelper.GetParameter(Request, deltaObj , ActionHelper.OBJID_PARAM)), locale);
				
				// If there is 1 step outside a single page, it is a old style action
				// If there is more than one step, or the page is one of a single page, we need to create a changeable delta object to put stuff into
				if (!seq.IsSingleAction() || "singlepage".Equals(seq.Context))
				{
					// Need to create the dummy delta object to use for the URL action parameter
					PluginInfo pInfo = inStore.PluginManager.GetPluginInfo("CrystalEnterprise.DeltaStore");
					// The new delta is added to deltaObjs, so a later Commit(deltaObjs) persists
					// it. It lives in the session folder.
					deltaObj = deltaObjs.Add(pInfo);
					tempObj = (DeltaStore)deltaObj;
					tempObj.SetupProperties();
					deltaObj.ParentID = inStore.SessionFolderID;
					// The title embeds the id, so id 1234 gives "temp1234".
					deltaObj.Title = "temp" + deltaObj.ID;
					seq.Store(tempObj, inStore);
					tempObj.Save();
				}
				//old style just bail early and redirect within my context
				else
				{
					// The cast requires SI_UPDATE_TS to hold a boxed long.
					long updateTime = (long)iObject.Properties[PropertyIds.SI_UPDATE_TS].Value;
					HttpContext.Current.Session[ActionHelper.TIMESTAMP_PARAM] = updateTime.ToString();
				}
			}
			contextPath = seq.CurrentAction().ContextPath;
			rpContextPath = ActionHelper.GetContextPath(Request, contextPath);

			strViewerContextPath = rpContextPath + "/Viewer";

			// "/app/war/ctx" gives "/app/war". With no '/', LastIndexOf returns -1 and Substring
			// throws.
			warFilePath = rpContextPath.Substring(0, rpContextPath.LastIndexOf('/'));

			// "/app/war/ctx" with contextPath "/ctx" gives "/app/war". If contextPath does not
			// occur, IndexOf returns -1 and Substring throws.
			rpContext = rpContextPath.Substring(0, rpContextPath.IndexOf(contextPath));

			
			HttpContext.Current.Session["contextPath"] = rpContextPath;
			HttpContext.Current.Session[ActionHelper.CONTEXT_PARAM] = seq.Context;
			HttpContext.Current.Session["helpURL"] = seq.CurrentAction().HelpUrl;
			
			bean = new FormatBean();
			string getBean = ActionHelper.GetParameter(Request, tempObj, "getBeanFromSession");
			// A session bean is reused only when getBeanFromSession is "true". Otherwise the bean
			// is rebuilt from the CMS.
			if ((HttpContext.Current.Session["bean"] != null) && getBean != null && getBean.Equals("true"))
			{
				// Handle the case where we move back to this screen, keep declared bean
				bean = (FormatBean)HttpContext.Current.Session["bean"];
			}
			else
			{
				ArrayList docs = new ArrayList();
				// The cast throws if the object is not a Publication.
				Publication pub = (Publication)iObject;
				Documents pubDocs = pub.Documents;
        
				IEnumerator piEnum = pubDocs.GetEnumerator();
				int[] docIDs = new int[pubDocs.Count];
				int counter = 0;

				while (piEnum.MoveNext())
				{ 
					int docID = (int)piEnum.Current;

					// The first document in the publication becomes the current one.
					if (counter == 0)
						bean.Current_docID = docID;
			        
					docIDs[counter++] = docID;
				}

				InfoObjects dInfos = traversalLogic.GetInfoObjects(inStore, docIDs, "SI_ID, SI_CUID, SI_NAME");

				if(dInfos.Count == 0)
				{
					// None of the publication's documents could be found.
					throw new OriginalObjectChangedException();
				}
				
				ReportEngines engines = Utility.getReportEngines(Request, GetEnterpriseSession(Request, Response));
				IReportEngine engine = Utility.getReportEngine(Request, engines, CeProgID.FullClient);

				for(int i=1;i<=dInfos.Count; i++)
				{
					iObject = dInfos[i];
					if(iObject != null)
					{
						int docID = iObject.ID;
						string docName = iObject.Title;
						FormatBean.DocumentWrapper docWrap = null;

						InfoObjects newDocs = inStore.NewInfoObjectCollection();
						// Each document gets a fresh FullClient object as a working copy of its
						// processing info. The newDocs collection is never committed in this
						// method.
						FullClient newDoc = (FullClient)newDocs.Add(CeKind.FullClient);
						if (CeKind.FullClient.Equals(iObject.Kind))
						{
							Properties docPropCollection = pub.GetDocumentProcessingInfo(docID);
							Properties props = null;
							// When the publication holds no processing info for this document, the
							// document's own properties are copied instead.
							if(docPropCollection == null)
							{
								string query = "SELECT " + Utility.DESKI_PROPS + " FROM CI_APPOBJECTS, CI_SYSTEMOBJECTS, CI_INFOOBJECTS WHERE SI_ID=" + docID;
								Query qry = new Query(query);
								InfoObjects iObjs = traversalLogic.GetInfoObjects(GetInfoStore(Request, Response), qry);
								InfoObject iOb = null;
								if(iObjs.Count > 0)
									iOb = iObjs[1];
								props = iOb.Properties;
							}

							IEnumerator eReportProperties;
							if(docPropCollection != null)
								eReportProperties = docPropCollection.GetEnumerator();
							else
								eReportProperties = props.GetEnumerator();

							while(eReportProperties.MoveNext())
							{
								Property currentProperty = (Property)eReportProperties.Current;
								newDoc.ProcessingInfo.Properties.Add(currentProperty.Name, currentProperty.Value);
							}

							// The document is opened only to read its report list, and it is
							// closed right after.
							IDocumentInstance di = engine.OpenDocument(docID);
			
							docWrap = new FormatBean.DocumentWrapper(docID, newDoc, docName, GetReportsFromDoc(di), false);

							di.CloseDocument();
							di = null;
							SetFormats(true, docWrap, rSet, isNew);

						}
						else
						{
							// A document that is not FullClient is wrapped as static, with no
							// reports and no format options.
							docWrap = new FormatBean.DocumentWrapper(docID, newDoc, docName, null, true);
						}
						docs.Add(docWrap);
					}
				}
				// The loop reused iObject, so it is reset to the publication, which the later
				// steps read.
				iObject = infoObjs[1];
				bean.CurrentFormat = CeKind.FullClient;
				bean.Documents = docs;
			}
			// update the bean with parameters
			// nothing has been committed, so any strings added to the bean are temporary
			UpdateBeanFromRequest(tempObj, bean, infoObjs, Request);

			// Submit the info to CMS as desired.
			string okOrCancel = ActionHelper.GetParameter(Request, tempObj, "okOrCancel");

			// "ok" only lets the bean be stored in session below.
			if ("ok".Equals(okOrCancel))
			{
				//done the first time i hit ok, all the values are in vars	
			}
			else if ("schedule".Equals(okOrCancel))
			{
				// The formats are written into the publication before the timestamp check and
				// commit.
				SetFormatsInProcessingInfo(bean, iObject);

				// Without a delta, the publication is committed directly. A changed SI_UPDATE_TS
				// aborts, and long.Parse throws if the timestamp parameter is missing.
				if(tempObj == null)
				{
					//check to make sure objects didnt change on us
					long currentTS = (long)iObject.Properties[PropertyIds.SI_UPDATE_TS].Value;
					long requestTS = long.Parse(Request[ActionHelper.TIMESTAMP_PARAM]);
					if(currentTS != requestTS)
					{
						throw new System.Exception();
					}
				}
				HttpContext.Current.Session.Remove("bean");
				// On the last action outside a singlepage context, the publication is committed
				// and the delta is deleted.
				if ((null == seq.NextAction()) && !"singlepage".Equals(seq.Context))
				{
					inStore.Commit(infoObjs);
					if(tempObj != null)
						tempObj.DeleteNow();		// Do not need traversal logic for delta object

                    
					ActionHelper.OnDoneOrCancelCallback(Response, contextPath, "done", Request[ActionHelper.ACTION_ID_PARAM]);
				}
				else
				{
					// pass delta info through the actions.
					UpdateDelta(iObject, tempObj, isNew);
					inStore.Commit(deltaObjs);
					if (null != seq.NextAction())
					{
						string nextUrl = ActionHelper.CreateActionUrl(Request, rpContext + seq.NextAction().ContextPath + seq.NextAction().Url, seq.NextAction().ID + "", null);
						ClientUtils.RedirectToUrl(Response, nextUrl, 0);
					}
					else if ("singlepage".Equals(seq.Context))
					{
						// Submit the singlepage form from parent to get this parameters
						ActionHelper.CallParentSubmitNext(Response);
					}
				}
				resetBean = true;
			}
			else if ("cancel".Equals(okOrCancel))
			{
				HttpContext.Current.Session.Remove("bean");
				//no need for try to destroy delta obj, cuz it doesnt exist in this case if on existing schedule
				if(tempObj != null)
					tempObj.DeleteNow();	// Do not need traversal logic for delta objs
				ActionHelper.OnDoneOrCancelCallback(Response, contextPath, "cancel", Request[ActionHelper.ACTION_ID_PARAM]);
			}
			else
			{
				// Any other value, such as on a first visit, loads the saved selections from the
				// documents' processing info.
				InitBeanFromCMS(bean);
			}
			
			// flags that there is an external viewer.
			HttpContext.Current.Session["hasExternalViewer"] = "true";
			HttpContext.Current.Session[ActionHelper.CONTEXT_PARAM] = ActionHelper.GetParameter(Request, tempObj, ActionHelper.CONTEXT_PARAM);

			// The delta and the bean go into session for the next request of this page.
			HttpContext.Current.Session["tempObj"] = tempObj;

			HttpContext.Current.Session["bean"] = bean;
		}
		#endregion
		#region Methods
		protected void SetFormats(bool isPublication, FormatBean.DocumentWrapper docWrap, ActionResourceSet rSet, bool isNewPub)
		{
			// Array index equals the format code. UpdateBeanFromRequest, InitBeanFromCMS and
			// SetFormat all rely on this order of 0..5.
			FormatBean.FormatOption[] formats = new FormatBean.FormatOption[6];
			
			formats[0] = new FormatBean.FormatOption(0, CeKind.FullClient, rSet.GetString("schedule.format.FullClient"));
			// Only a new publication starts with FullClient ticked.
			formats[0].IsSelected = isNewPub;

			formats[1] = new FormatBean.FormatOption(1, CeKind.EXCEL, rSet.GetString("schedule.format.excel"));
			formats[2] = new FormatBean.FormatOption(2, CeKind.PDF, rSet.GetString("schedule.format.pdf"));
			formats[3] = new FormatBean.FormatOption(3, CeKind.TEXT, rSet.GetString("schedule.format.text"));
			formats[4] = new FormatBean.FormatOption(4, CeKind.RTF, rSet.GetString("schedule.format.rtf"));
			formats[5] = new FormatBean.FormatOption(5, "HTML", rSet.GetString("schedule.format.mhtml"));

			docWrap.SelectedFormats = formats;
		}
		
		/// <summary>
		/// Manages bean when client selected a new document in the end user destination
		/// </summary>		
		protected void UpdateBeanFromRequest(DeltaStore dstor, FormatBean bean, InfoObjects objs, HttpRequest Request)
		{
			try
			{
				string tmpDocIDStr = null;
				string tmpValue = null;
				tmpDocIDStr  = ActionHelper.GetParameter(Request, dstor, "chgDocId");

				if ((tmpDocIDStr != null) && !(tmpDocIDStr.Equals("")))
				{
					//first update the current document's formats
					FormatBean.DocumentWrapper docWrap = bean.GetCurrentDoc();
					if(!docWrap.IsStatic)
					{
						//Get hold of selected reports from ui and set them to their corresponding Formats
						int ndx = 0;
						// If no format matches CurrentFormat, ndx ends equal to Length and the
						// indexing below throws IndexOutOfRangeException.
						for(;ndx<docWrap.SelectedFormats.Length;ndx++)
						{
							if(docWrap.SelectedFormats[ndx].FormatID.Equals(bean.CurrentFormat))
							{
								break;
							}
						}

						tmpValue  =ActionHelper.GetParameter(Request, dstor, "selectedReportName");
						// An empty report name is stored as null.
						if("".Equals(tmpValue))
							tmpValue = null;
						docWrap.SelectedFormats[ndx].SelectedReportName = tmpValue;
						tmpValue  = ActionHelper.GetParameter(Request, dstor, CeKind.FullClient);

						if (tmpValue != null)
						{
							//if the format is checked
							bool check = "true".Equals(tmpValue);

							//mark it as selected, default values are false in the background
							docWrap.SelectedFormats[0].IsSelected = check;
						}
             
						tmpValue  = ActionHelper.GetParameter(Request, dstor, CeKind.EXCEL);
             
						if (tmpValue != null)
						{
							//if the format is checked
							bool check = "true".Equals(tmpValue);
                 
							//mark it as selected, default values are false in the background
							docWrap.SelectedFormats[1].IsSelected = check;
						}
             
						tmpValue  = ActionHelper.GetParameter(Request, dstor, CeKind.PDF);
             
						if (tmpValue != null)
						{
							//if the format is checked
							bool check = "true".Equals(tmpValue);
                 
							//mark it as selected, default values are false in the background
							docWrap.SelectedFormats[2].IsSelected = check;
						}
             
						tmpValue  = ActionHelper.GetParameter(Request, dstor, CeKind.TEXT);
             
						if (tmpValue != null)
						{
							//if the format is checked
							bool check = "true".Equals(tmpValue);
                 
							//mark it as selected, default values are false in the background
							docWrap.SelectedFormats[3].IsSelected = check;
						}
             
						tmpValue  = ActionHelper.GetParameter(Request, dstor, CeKind.RTF);
             
						if (tmpValue != null)
						{
							//if the format is checked
							bool check = "true".Equals(tmpValue);
                 
							//mark it as selected, default values are false in the background
							docWrap.SelectedFormats[4].IsSelected = check;
						}

						tmpValue  = ActionHelper.GetParameter(Request, dstor, "HTML");
             
						if (tmpValue != null)
						{
							//if the format is checked
							bool check = "true".Equals(tmpValue);
                 
							//mark it as selected, default values are false in the background
							docWrap.SelectedFormats[5].IsSelected = check;
						}
					}
				
					// A non-numeric chgDocId throws FormatException.
					int tmpDocID = int.Parse(tmpDocIDStr);
					bean.Current_docID = tmpDocID;

					// A static document keeps the previous CurrentFormat.
					if(!bean.IsCurrentDocStatic)
					{
						//get the new displayed document's format so we can update bean
						tmpValue = ActionHelper.GetParameter(Request, dstor, "selectedFormat");
						bean.CurrentFormat = tmpValue;
					}
				}
			}
			catch(SDKException e)
			{
				throw e;
			}
		}
		

		/// <summary>
		/// Each stored format code is used directly as an index into SelectedFormats, so it must
		/// fall within 0..5. Only the first selected report of each format is kept.
		/// </summary>
		protected  void InitBeanFromCMS(FormatBean bean)
		{
			try
			{
				IEnumerator docEnum = bean.Documents.GetEnumerator();
				while(docEnum.MoveNext())
				{
					FormatBean.DocumentWrapper docWrap = (FormatBean.DocumentWrapper)docEnum.Current;
					FullClient fcCurrDoc = Utility.GetFullClientProcInfo(docWrap.Doc);
					FormatInfos fmtInfos = fcCurrDoc.FormatInfos;
					bool fullclient=false;
					IEnumerator fmtInfosEnum = fmtInfos.GetEnumerator();
					while (fmtInfosEnum.MoveNext())
					{
						FormatInfo fmtInfo = (FormatInfo)fmtInfosEnum.Current;
                        
						int format = fmtInfo.GetFormat(docWrap.Doc.Kind);
						if  (format==0)
							fullclient=true;
						
						if(!docWrap.SelectedFormats[format].IsSelected)
                        
							docWrap.SelectedFormats[format].IsSelected = true;
						
						IEnumerator repEnum = fmtInfo.GetSelectedDocumentObjects().GetEnumerator();
						if(repEnum.MoveNext())
						{
							string reportID = ((DocumentObject)repEnum.Current).ID; 
							docWrap.SelectedFormats[format].SelectedReportName = reportID;
						}
					}
					
					// The FullClient tick from SetFormats is cleared only when saved formats exist
					// and none is FullClient. With no saved formats, the defaults stay.
					if(!fullclient && fmtInfos.Count != 0)
						docWrap.SelectedFormats[0].IsSelected = false;
				}   
			}
			catch(SDKException e)
			{
				throw e;
			}
		}

		/// <summary>
		/// Updates an object's processing info with format and reports
		/// </summary>
		/// <param name="obj">
		/// object to update
		/// </param>
		public  void SetFormatInProcessingInfo(FormatBean bean, InfoObject obj)
		{
			try
			{
				IEnumerator beanEnum = bean.Documents.GetEnumerator();
				if(!beanEnum.MoveNext())
				{
					return;
				}

				FormatBean.DocumentWrapper docWrap = (FormatBean.DocumentWrapper)beanEnum.Current;
				for(int ndx = 1; ndx < docWrap.SelectedFormats.Length ; ndx++)
				{
					if(docWrap.SelectedFormats[ndx].IsSelected)
					{
						FullClient fcPubDoc = Utility.GetFullClientProcInfo(obj);
						fcPubDoc.FullClientFormatOptions.Format = (CeFullClientFormat)docWrap.SelectedFormats[ndx].Format;
					}
				}
			}
			catch(SDKException e)
			{
				throw e;
			}
		}
		
		/// <summary>
		/// Updates the publication's processing info with format and report
		/// </summary>
		/// <param name="obj">
		/// publication to update
		/// </param>
		public  void SetFormatsInProcessingInfo(FormatBean bean, InfoObject obj)
		{
			try
			{
				Publication pub = (Publication)obj;

				IEnumerator docEnum = pub.Documents.GetEnumerator();
				while(docEnum.MoveNext())
				{
					int docID = (int)docEnum.Current;
	  
					FormatBean.DocumentWrapper docWrap = bean.GetDocFromID(docID);
					if(docWrap.IsStatic)
						continue;
	  
					FullClient fcPubDoc = Utility.GetFullClientProcInfo(docWrap.Doc);
					Properties newProcessinfo = pub.GetDocumentProcessingInfo(docID);
					Properties existingProcessingInfo = docWrap.Doc.ProcessingInfo.Properties;
					if(newProcessinfo != null)
						AddProperties(existingProcessingInfo,newProcessinfo);
					
					//Clean up the FormatInfo collection first ,else the FormatInfo objects in the collection 
					//will be appened,hence populating the SelectedFormat array
					FormatInfos fmtInfos = fcPubDoc.FormatInfos;
					// Index 1 is the first entry in this 1-based collection, so deleting it
					// repeatedly empties the collection.
					while(fmtInfos.Count > 0)
						fmtInfos.Delete(1);
	  
					//Get hold of selected reports from ui and set them to their corresponding Formats
					for(int ndx = 0;ndx < docWrap.SelectedFormats.Length; ndx++)
					{
						if(docWrap.SelectedFormats[ndx].IsSelected)
						{
							FormatInfo fmtInfo = fmtInfos.Add();
							fmtInfo.SetSourceDocumentKind(docWrap.Doc.Kind);
							// ndx is the format code, matching the order set in SetFormats.
							fmtInfo.SetFormat(docWrap.Doc.Kind,ndx);
							string tmpReportID = docWrap.SelectedFormats[ndx].SelectedReportName;
							if(tmpReportID != null && !"".Equals(tmpReportID))
							{
								fmtInfo.GetSelectedDocumentObjects().Add().ID = tmpReportID;
							}
						}
					}
					
					// The rebuilt processing info is written back into the publication for this
					// document.
					pub.SetDocumentProcessingInfo(docWrap.DocID, docWrap.Doc.Kind, docWrap.Doc.ProcessingInfo.Properties);
				}
			}
			catch(SDKException e)
			{
				throw e;
			}
		}

		/// <summary>
		/// A property whose flags differ from cePropFlagContainer becomes a new bag, filled by
		/// recursion. A property flagged exactly cePropFlagContainer is copied by value.
		/// </summary>
		public static void AddProperties(Properties propertiesBag, Properties properties)
		{
			IEnumerator eProperties = properties.GetEnumerator();
			while(eProperties.MoveNext())
			{
				Property currentProperty = (Property)eProperties.Current;
				if(currentProperty.Flags != CePropFlags.cePropFlagContainer)
				{
					Property childPropertyBag = propertiesBag.Add(currentProperty.Name, "",CePropFlags.cePropFlagBag);
					AddProperties(childPropertyBag.Properties, currentProperty.Properties);
				}
				else
				{
					propertiesBag.Add(currentProperty.Name,currentProperty.Value);
				}
			}
		}

		private static FormatBean.ReportHolder[] GetReportsFromDoc(IDocumentInstance di)
		{
			IReports reports = di.Reports;
			int reportNum = reports.Count;

			FormatBean.ReportHolder[] reportArray = new FormatBean.ReportHolder[reportNum];
			
			// IReports is indexed from 0, unlike the 1-based InfoObjects collections.
			for(int i=0;i<reportNum;i++)
			{
				IReport report = reports[i];
				reportArray[i] = new FormatBean.ReportHolder(report.ID, report.Name);
			}
			return reportArray;
		}
		
		/// <summary>
		/// A new object is stored whole in the delta. An existing one stores only its delta under
		/// its CUID, which the next page reads back through GetStoredDelta.
		/// </summary>
		private void UpdateDelta(InfoObject infoObject, DeltaStore deltaStore, bool isNewObject)
		{
			try
			{
				if (isNewObject)
					this.SetNewInfoObjectsToDelta(infoObject, deltaStore);
				else
				{
					string delta = infoObject.Delta;
					deltaStore.SetDeltaParams(infoObject.CUID, delta);
				}
			}
			catch(SDKException e)
			{
				throw e;
			}
		}
		#endregion
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

	}
}
