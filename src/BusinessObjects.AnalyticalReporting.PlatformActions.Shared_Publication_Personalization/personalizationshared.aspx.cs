namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization
{	
	using System;
	using System.Resources;
	using System.Collections;
	using System.Data;
	using System.Reflection;
	using System.Web;
	using System.Web.UI.HtmlControls;
	using System.Globalization;
	using BusinessObjects.Enterprise.WebUtil;	
	using BusinessObjects.Enterprise.WebUtil.components.model;
	using BusinessObjects.Enterprise.WebUtil.components.clientaction;
	using BusinessObjects.Enterprise.WebUtil.clientaction;
	using clientaction=BusinessObjects.Enterprise.WebUtil.clientaction;
	using BusinessObjects.AnalyticalReporting.Shared;
	using BusinessObjects.AnalyticalReporting.DynamicRecipients;
	using BusinessObjects.ReportEngine;
	using BusinessObjects.Enterprise.Desktop;
	using CrystalDecisions.Enterprise;
	using CeKind = CrystalDecisions.Enterprise.InfoStore.CeKind;
	using InfoObjects=CrystalDecisions.Enterprise.InfoObjects;
	using BusinessObjects.Enterprise.WebUtil.clientaction.ajax.components;
	using BusinessObjects.Enterprise.WebUtil.RepositoryDataProvider;
	using BusinessObjects.Components.Explorer.ViewModel;
	using BusinessObjects.Components.Explorer.Model.Sdk;
	using BusinessObjects.Components.Explorer.UI;
	using BusinessObjects.Ajax.Util;
	using de= BusinessObjects.Components.Explorer.Model;
		
	/// <summary>
	/// Implements ICreateAction through GetObjectKind. Every field below that holds model state is
	/// rebuilt only on a first load and restored from Session on submits, because each request gets
	/// a new page instance.
	/// </summary>
	public class personalizationshared: ClientActionPage, ICreateAction
	{

		/// <summary>
		/// Gets an href only when the built stylesheet URL passes IsRelativeUrl; otherwise the link
		/// is left without one.
		/// </summary>
		protected HtmlGenericControl StyleSheetLink;


		/// <summary>
		/// deltaId, ts and helpURL round-trip the temporary object ID, the last update stamp and
		/// the help URL through the form. PopulateStaticItems fills them, and DeltaID, TS and
		/// HelpUrl expose them.
		/// </summary>
		protected HtmlInputHidden deltaId;
		protected HtmlInputHidden ts;
		protected HtmlInputHidden helpURL;
		/// <summary>
		/// The three labels get localized text from rSet in PopulateStaticItems.
		/// </summary>
		protected System.Web.UI.WebControls.Label parametersLabel;
		protected System.Web.UI.WebControls.Label noprofilerightsLabel;
		protected System.Web.UI.WebControls.Label localProfilesLabel;
		protected CultureInfo locale;
		/// <summary>
		/// Reset to false at the start of each first load. CreateDocumentGlobalTargets sets it when
		/// a profile the publication lists cannot be resolved to a name. Once set,
		/// CreatePublicationReport returns null for that report and for every later report in the
		/// same load.
		/// </summary>
		private bool hasNoAccessRights = false;


		///////////////
		// constants //
		///////////////

		public static ResourceManager rm = new ResourceManager("res.ARResources", Assembly.GetExecutingAssembly());
		
		/// <summary>
		/// Passed as tableKind when building combo IDs, so the posted names for filter-table combos
		/// are derived from this value.
		/// </summary>
		public static string FILTER_TABLE_KIND = "f";
		
		/// <summary>
		/// A request counts as a form submit only when the isFormSubmit parameter equals this text
		/// exactly, using an ordinal, case-sensitive comparison.
		/// </summary>
		public static string TRUE_STRING = "true";


		//Hidden form parameters
		public static string IS_FORM_SUBMIT_STRING = "isFormSubmit";


		private string m_currentObjKind = "";

		/// <summary>
		/// Enterprise mapping choices: the "not specified" resource text first, then every profile
		/// title. The list is rebuilt for each report in CreatePublicationReport and cached in
		/// Session.
		/// </summary>
		private IList entMappingChoicesForFilter=null;

		/// <summary>
		/// Dynamic mapping choices: the "not specified" text first, then each non-null provider
		/// column name. The list is cached in Session like the enterprise choices.
		/// </summary>
		private IList dynMappingChoices=null;

		/// <summary>
		/// Localized resources for the product locale. The list must be set before InitBean,
		/// because report creation and filter state compare field mappings against its "not
		/// specified" and "remove" strings.
		/// </summary>
		public clientaction.ActionResourceSet rSet= null;

		/// <summary>
		/// The parameter explorer control takes its settings from globalTargetURE and the filter
		/// explorer control from filterRecipientMappingURE. Both are built from the report map on a
		/// first load and restored from Session on submits.
		/// </summary>
		private GlobalTargetURE globalTargetURE = null;

		private FilterRecipientMappingURE filterRecipientMappingURE = null;
	
		///<summary>Flag which indicates presentation view state for filter tables.</summary>
		private FilterViewState filterState;

		/// <summary>
		/// PublicationReport objects in the order the repository query returned the documents.
		/// Reports that failed or lacked access rights are left out.
		/// </summary>
		private IList publicationReports;

		/// <summary>
		/// The same reports keyed by their integer document ID. The Handle* methods look reports up
		/// here using IDs parsed from posted parameters.
		/// </summary>
		private Hashtable publicationReportMap;

		/// <summary>
		/// Maps profile ID (int) to profile title for every profile object the query returned.
		/// Name-to-ID and ID-to-name lookups both go through this table.
		/// </summary>
		private Hashtable globalProfiles;

		/// <summary>
		/// Both ItemsPerPage and TreeChildrenThreshold return this value.
		/// </summary>
		private int itemsPerPage;

		protected string contextPath; 

		protected BusinessObjects.WebControls.Explorer.Components.UniversalRepositoryExplorer Parameter_Recipient_Mapping_URE;

        protected BusinessObjects.WebControls.Explorer.Components.UniversalRepositoryExplorer Filter_Recipient_Mapping_URE;

		protected System.Web.UI.WebControls.Button hiddenSubmit;

		/// <summary>
		/// Lists the publication properties the base page works with. The code here reads the
		/// documents, profiles, document profile targets and dynamic recipient mappings from among
		/// them.
		/// </summary>
		public override string Properties 
		{
			get {return "SI_PUBLICATION_DOCUMENTS, SI_PRINCIPALS, SI_EXCLUDED_PRINCIPALS, SI_PUBLICATION_PROFILES, SI_PROFILE_TARGETS, SI_NAME, SI_CUID, SI_TYPE, SI_UPDATE_TS, SI_PUBLICATION_DOCUMENTPROFILE_TARGETS, SI_DYNAMIC_RECIPIENTS, SI_DYNAMIC_RECIPIENTS_PROFILE_VALUE_MAPPINGS, SI_DYNAMIC_RECIPIENTS_RERUN, SI_EXCLUDED_DYNAMIC_RECIPIENTS, SI_PUBLICATION_EVENT_HANDLERS";}
		}
	
		/// <summary>
		/// The response is marked to expire immediately. InitializeParameters must run before
		/// PopulateUREControl, because the latter dereferences globalTargetURE and
		/// filterRecipientMappingURE, which InitBean sets.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			Response.Expires = 0;
			InitializeParameters();	
			PopulateUREControl();
			
		}
		
		/// <summary>
		/// Copies data-source settings (session, root nodes, view mode, columns, locales, toolbars)
		/// from each model object onto its explorer control. The display settings, callbacks and
		/// style classes are set identically on both controls.
		/// </summary>
		private void PopulateUREControl()
		{
			Parameter_Recipient_Mapping_URE.CommunicationMode	= globalTargetURE.CommunicationMode;
			Parameter_Recipient_Mapping_URE.EnterpriseSession	= globalTargetURE.EnterpriseSession;
			Parameter_Recipient_Mapping_URE.RootNodes			= globalTargetURE.RootNodes;
			Parameter_Recipient_Mapping_URE.ViewMode			= globalTargetURE.ViewMode;
			// The parameter explorer uses 0 items per page. The filter explorer's first 0 is
			// overwritten further down by ItemsPerPage.
			Parameter_Recipient_Mapping_URE.ItemsPerPage		= 0;
			Parameter_Recipient_Mapping_URE.TreeChildrenThreshold = globalTargetURE.TreeChildrenThreshold;
			Parameter_Recipient_Mapping_URE.CacheQueryResults	= true;
			Parameter_Recipient_Mapping_URE.Toolbars			= globalTargetURE.Toolbar;
			Parameter_Recipient_Mapping_URE.ShowSuperRootNode	= false;
			Parameter_Recipient_Mapping_URE.ShowOnlyContainerKindsInTree = true;
			Parameter_Recipient_Mapping_URE.ListColumns			= globalTargetURE.ListColumns;
			Parameter_Recipient_Mapping_URE.PreferredViewingLocale	= globalTargetURE.PreferredViewingLocale;
			Parameter_Recipient_Mapping_URE.ProductLocale			= globalTargetURE.ProductLocale;
			Parameter_Recipient_Mapping_URE.ShowScrollBars			= true;
			Parameter_Recipient_Mapping_URE.ShowToolbar				= true;
			Parameter_Recipient_Mapping_URE.ShowSearch				= false;
			Parameter_Recipient_Mapping_URE.ShowNavigation			= false;
			// The select, CAF invocation and advanced-search callbacks are given to the control by
			// name as strings.
			Parameter_Recipient_Mapping_URE.OnSelect				= "onObjSelect";
			Parameter_Recipient_Mapping_URE.AllowMultipleSelection	= true;
			Parameter_Recipient_Mapping_URE.OnCafInvocation			= "cafAction";
			Parameter_Recipient_Mapping_URE.OnAdvancedSearch		= "search";
			// The application kind comes from the APP_KIND request parameter through AppKind, so
			// it is null when the request omits that parameter.
			Parameter_Recipient_Mapping_URE.CafApplicationKind		= this.AppKind;
			Parameter_Recipient_Mapping_URE.RetainSelection			= true;
			
			Parameter_Recipient_Mapping_URE.TableStyleClass						= "table";
			Parameter_Recipient_Mapping_URE.RowStyleClass						= "row";
			Parameter_Recipient_Mapping_URE.RowAlternatingStyleClass			= "alternateRow";
			Parameter_Recipient_Mapping_URE.RowSelectedFocusedStyleClass		= "selectedFocusedRow";
			Parameter_Recipient_Mapping_URE.RowSelectedUnfocusedStyleClass		= "selectedUnfocusedRow";
			Parameter_Recipient_Mapping_URE.HeadingRowStyleClass				= "headingRow1";
			Parameter_Recipient_Mapping_URE.CellStyleClass						= "cell";
			Parameter_Recipient_Mapping_URE.HeaderStyleClass					= "headingRowCell";
			
			// AJAX is limited to navigation, and caching keeps everything except the current item.
			Parameter_Recipient_Mapping_URE.AjaxMode = AjaxMode.NavigationOnly;
			Parameter_Recipient_Mapping_URE.CachingMode = CachingMode.AllExceptCurrent;
			Parameter_Recipient_Mapping_URE.SuperRootTitle = "none";

			

			Filter_Recipient_Mapping_URE.CommunicationMode	= filterRecipientMappingURE.CommunicationMode;
			Filter_Recipient_Mapping_URE.EnterpriseSession	= filterRecipientMappingURE.EnterpriseSession;
			Filter_Recipient_Mapping_URE.ViewMode			= filterRecipientMappingURE.ViewMode;
			Filter_Recipient_Mapping_URE.RootNodes			= filterRecipientMappingURE.RootNodes;
			Filter_Recipient_Mapping_URE.ItemsPerPage		= 0;
			Filter_Recipient_Mapping_URE.TreeChildrenThreshold = filterRecipientMappingURE.TreeChildrenThreshold;
			Filter_Recipient_Mapping_URE.CacheQueryResults	= true;
			Filter_Recipient_Mapping_URE.Toolbars			= filterRecipientMappingURE.Toolbar;
			Filter_Recipient_Mapping_URE.ShowSuperRootNode	= false;
			Filter_Recipient_Mapping_URE.ShowOnlyContainerKindsInTree = true;
			Filter_Recipient_Mapping_URE.ListColumns			= filterRecipientMappingURE.ListColumns;
			Filter_Recipient_Mapping_URE.PreferredViewingLocale	= filterRecipientMappingURE.PreferredViewingLocale;
			Filter_Recipient_Mapping_URE.ProductLocale			= filterRecipientMappingURE.ProductLocale;
			Filter_Recipient_Mapping_URE.ShowToolbar				= true;
			Filter_Recipient_Mapping_URE.ShowSearch				= false;
			Filter_Recipient_Mapping_URE.ShowNavigation			= false;
			Filter_Recipient_Mapping_URE.ShowScrollBars			= true;
			Filter_Recipient_Mapping_URE.OnSelect				= "onObjSelect";		
			// Replaces the 0 set earlier with this page's ItemsPerPage value.
			Filter_Recipient_Mapping_URE.ItemsPerPage			= ItemsPerPage;
			Filter_Recipient_Mapping_URE.AllowMultipleSelection	= true;
			Filter_Recipient_Mapping_URE.OnCafInvocation			= "cafAction";
			Filter_Recipient_Mapping_URE.OnAdvancedSearch		= "search";
			Filter_Recipient_Mapping_URE.CafApplicationKind		= this.AppKind;
			Filter_Recipient_Mapping_URE.RetainSelection			= true;
			
			Filter_Recipient_Mapping_URE.TableStyleClass						= "table";
			Filter_Recipient_Mapping_URE.RowStyleClass						= "row";
			Filter_Recipient_Mapping_URE.RowAlternatingStyleClass			= "alternateRow";
			Filter_Recipient_Mapping_URE.RowSelectedFocusedStyleClass		= "selectedFocusedRow";
			Filter_Recipient_Mapping_URE.RowSelectedUnfocusedStyleClass		= "selectedUnfocusedRow";
			Filter_Recipient_Mapping_URE.HeadingRowStyleClass				= "headingRow1";
			Filter_Recipient_Mapping_URE.CellStyleClass						= "cell";
			Filter_Recipient_Mapping_URE.HeaderStyleClass					= "headingRowCell";
			
			Filter_Recipient_Mapping_URE.AjaxMode = AjaxMode.NavigationOnly;
			Filter_Recipient_Mapping_URE.CachingMode = CachingMode.AllExceptCurrent;
			Filter_Recipient_Mapping_URE.SuperRootTitle = "none";
		}

		/// <summary>
		/// Order matters here: the locale is needed for the resource set, the resource set is used
		/// inside InitBean, and PopulateStaticItems reads both the resource set and the model.
		/// </summary>
		private void InitializeParameters()
		{
			
			locale = GetProductLocale( Request );
			
			rSet = Utility.GetResourceSet( locale );
			
			InitBean(Request);
			
			PopulateStaticItems();

		}		
		
		private void PopulateStaticItems()
		{
			// Keeps ContextPath up to the "/AnalyticalReporting" segment; for example,
			// "/web/AnalyticalReporting/x" becomes "/web". If the segment is missing, IndexOf
			// returns -1 and Substring throws.
			string appUrl = ContextPath.Substring(0, ContextPath.IndexOf("/AnalyticalReporting"));
			
			// Appends the posted application service URL and a skinning stylesheet query to the
			// application root.
			string styleSheetUrl = appUrl + Request[clientaction.ActionHelper.APP_SERVICE_URL_PARAM] + "?service=skinning&resource=stylesheet";
			if ( IsRelativeUrl( styleSheetUrl ) )
				StyleSheetLink.Attributes.Add("href", styleSheetUrl);
			// The help URL, update stamp and temporary object ID come from base-page helpers and
			// travel back through the hidden inputs.
			helpURL.Value = this.GetHelpURL();
			ts.Value = this.GetLastUpdateTS();
			deltaId.Value = this.GetTempObjectID();

			//Populate all the strings
			this.parametersLabel.Text = rSet.GetString("personalization.parameters");
			this.noprofilerightsLabel.Text = rSet.GetString("personalization.noprofilerights");
			this.localProfilesLabel.Text = rSet.GetString("personalization.localprofiles");
		}

		private static bool IsRelativeUrl( string url )
		{
			foreach ( char c in url )
			{
				if ( c < ' ' || c == '\\' )
					return false;
			}
			if ( url.StartsWith("//") )
				return false;
			int end = url.IndexOfAny( new char[] { '/', '?', '#' } );
			string first = end < 0 ? url : url.Substring( 0, end );
			return first.IndexOf(':') < 0;
		}

		/// <summary>
		/// The first load builds the full model and saves it to Session. Every request, including
		/// submits, then fills any still-null field from Session; if a Session key is missing, that
		/// field stays null.
		/// </summary>
		protected override void InitBean( HttpRequest request )
		{
			if ( !IsFormSubmit( request ) )
			{
				// The base bean is initialized only on the first load.
				base.InitBean( request );
				
				hasNoAccessRights = false;

				EnterpriseSession enterpriseSession  = null;
				
				try
				{
					// Failing to obtain the session is reported through an error message and then
					// rethrown, which ends the load.
					enterpriseSession = clientaction.ActionHelper.GetEnterpriseSession( request );
				}
				catch(BusinessObjects.Enterprise.Exception.SDKException e)
				{
					BasicPage.CreateErrorMessage(e.Message);
					throw;
				}
								
				// Profiles must be loaded before reports are built, because global target
				// selection, the enterprise choices and profile name lookups all read
				// globalProfiles.
				GetProfilesFromInfostore(request);

				Publication pubObj = (Publication) GetInfoObject();

				ObjectRelativeIDs docIds = pubObj.Documents;

				// Returns null when the publication has no documents, which leaves
				// publicationReports empty.
				InfoObjects reportObjs = PopulateRptsFromInfostore( docIds, request );

				publicationReportMap = new Hashtable();

				ReportEngines engines = Utility.getReportEngines( request,GetEnterpriseSession() );
				
				// The engine is picked by program ID from the engines available for this request
				// and session.
				IReportEngine engine = Utility.getReportEngine( request, engines, CeProgID.WEBI );

				publicationReports = new ArrayList();

				if( reportObjs != null )
				{
					foreach ( CrystalDecisions.Enterprise.InfoObject reportObj in reportObjs)
					{
						// Returns null on an SDK or client-action error, or when access rights are
						// missing. Such reports are skipped from both the list and the map.
						PublicationReport report = CreatePublicationReport( engine, reportObj.ID, pubObj );

						if ( report != null )
						{
							publicationReports.Add( report );

							publicationReportMap.Add( report.ID, report );
						}
					}
				}

				if(publicationReports!=null)
					this.Session["publicationReports"] = publicationReports;
				
				if(publicationReportMap!=null)
					this.Session["publicationReportMap"] = this.publicationReportMap;
							
				// Must run after the reports exist, because it fills their fields from the saved
				// mappings. It also adds empty per-document entries to the in-memory publication
				// where none exist.
				PopulateSavedRecipientMappings();
			
				// Built after saved mappings are loaded, because a field starts out visible only
				// when one of its mappings is already set.
				CreateFilterState();
				
				// Both explorer models take the report IDs and the report map, and the filter
				// model also takes the filter view state.
				globalTargetURE = new GlobalTargetURE(request, publicationReportMap.Keys, publicationReportMap);
				filterRecipientMappingURE = new FilterRecipientMappingURE(request, publicationReportMap.Keys, publicationReportMap, filterState);

				if(globalTargetURE!=null)
					this.Session["globalTargetURE"] = this.globalTargetURE;
				
				if(filterRecipientMappingURE!=null)
					this.Session["filterRecipientMappingURE"] = this.filterRecipientMappingURE;
				
				if(filterState!=null)
					this.Session["filterState"] = this.filterState;
							
				if(globalProfiles != null)
					this.Session["globalProfiles"] = globalProfiles;
			}

			// On a submit these fields are all null in the new page instance, so each is restored
			// from its Session key. On a first load the checks find the freshly built values and
			// do nothing.
			if(globalTargetURE==null)
				globalTargetURE = (GlobalTargetURE)Session["globalTargetURE"];

			if(filterRecipientMappingURE==null)
				filterRecipientMappingURE = (FilterRecipientMappingURE)Session["filterRecipientMappingURE"];
				
			if(publicationReports == null)
				publicationReports = (IList)Session["publicationReports"];

			if(filterState == null)
				filterState = (FilterViewState)Session["filterState"];
			
			if(publicationReportMap == null)
				publicationReportMap = (Hashtable)Session["publicationReportMap"];
			
			if(globalProfiles == null)
				globalProfiles = (Hashtable)Session["globalProfiles"];

			if(entMappingChoicesForFilter == null)
				entMappingChoicesForFilter = (IList) Session["entMappingChoicesForFilter"];

			if(dynMappingChoices == null)
				dynMappingChoices = (IList) Session["dynMappingChoices"];


		}

		/// <summary>
		/// Queries all profile system objects and rebuilds globalProfiles from their IDs and
		/// titles. An SDK failure propagates to InitBean.
		/// </summary>
		protected void GetProfilesFromInfostore( HttpRequest request )
		{										
			try
			{
				string query = "SELECT SI_ID, SI_NAME, SI_KIND FROM CI_SYSTEMOBJECTS WHERE SI_KIND = 'Profile'";

				globalProfiles = new Hashtable();

				CrystalDecisions.Enterprise.InfoObjects enterpriseProfiles 
					= ClientUtils.GetInfoStore(GetEnterpriseSession(Request)).Query(query);

		        // The query result is indexed from 1 to Count inclusive.
		        for(int i=1;i<=enterpriseProfiles.Count;i++)
				{
					CrystalDecisions.Enterprise.InfoObject enterpriseProfile = enterpriseProfiles[i];

					int profileId = enterpriseProfile.ID;

					string enterpriseProfileName = enterpriseProfile.Title;
					globalProfiles.Add(profileId, enterpriseProfileName);
				}			
			}
			catch(BusinessObjects.Enterprise.Exception.SDKException e)
			{
				throw e;
			}
		}

		/// <summary>
		/// Returns null when docIds is empty. Otherwise it queries only documents whose kind
		/// matches the query filter, so publication documents of other kinds are not returned and
		/// get no report.
		/// </summary>
		protected InfoObjects PopulateRptsFromInfostore( ObjectRelativeIDs docIds, HttpRequest request )
		{										
			try
			{
				InfoObjects repObjs = null;
				
				if ( docIds.Count == 0)
					return repObjs;

				string queryIDString = "";
				// Joins the IDs with commas; for example, IDs 101 and 205 give "101,205" and then
				// "SI_ID IN (101,205)".
				foreach(object id in docIds)
				{
					if(!(queryIDString.Equals("")))
						queryIDString+=",";
					queryIDString+=id;
				}

				string query = "SELECT SI_ID, SI_NAME, SI_KIND, SI_PROCESSINFO FROM CI_INFOOBJECTS WHERE SI_KIND = 'Webi' AND SI_ID IN (" + queryIDString + ")";
				repObjs = ClientUtils.GetInfoStore(GetEnterpriseSession()).Query(query);
				
				return repObjs;
			}
			catch(BusinessObjects.Enterprise.Exception.SDKException ex)
			{
				throw ex;
			}
	
		}
			
		//create a publication report object from an info object id
		private PublicationReport CreatePublicationReport( IReportEngine engine, int infoObjectId, Publication pubObj )
		{
			// Builds one report model: resolves its global targets, opens the document, refreshes
			// the choice lists, then turns each distinct dictionary expression into a ReportField.
			// Any client-action or SDK error is shown as a message and yields null.
			try
			{
				// Resolving the global targets can set hasNoAccessRights, so the check must come
				// after it and before the document is opened.
				DocumentGlobalTargets globalTargets = CreateDocumentGlobalTargets( pubObj, infoObjectId );

				if ( hasNoAccessRights )
				{
					return null;
				}

				IDocumentInstance report = engine.OpenDocument( infoObjectId );	
				
				IList reportFields = new ArrayList();
	
				String unSpec = rSet.GetString("personalization.not.specified");
				
				// Both choice lists depend only on the publication and globalProfiles, so every
				// report rebuilds the same lists, and Session ends up holding the copy from the
				// last report.
				entMappingChoicesForFilter = CreateEnterpriseRecipientMapping( pubObj, unSpec);
				
				dynMappingChoices = CreateDynamicRecipientMapping( pubObj, unSpec );

				if(entMappingChoicesForFilter != null)
					Session["entMappingChoicesForFilter"] = entMappingChoicesForFilter;

				if(dynMappingChoices != null)
					Session["dynMappingChoices"] = dynMappingChoices;

				//this code is used to combine recipient mapping for reportfields with same name.
				BusinessObjects.Enterprise.WebUtil.clientaction.Set distinctReportFieldsNames = new BusinessObjects.Enterprise.WebUtil.clientaction.Set();
				IReportDictionary reportDict = report.GetDictionary();
				
				int reportDictCount = reportDict.ChildCount;
				for( int ii = 0; ii < reportDictCount; ii++ )
				{
					IReportExpression reportExp = reportDict.GetChildAt( ii );
														
					if ( reportExp != null )
					{
						string unvCuid = reportExp.ID;

						string infoObjectName = reportExp.Name;
							
						string dsObjectID = "";								
							
						// Expressions qualified as duplicate dimensions are skipped.
						if ( reportExp != null && !( reportExp.Qualification == ObjectQualification.DIMENSION_DUPLICATE ) )
						{
							if( reportExp is BusinessObjects.ReportEngine.IDPExpression )
							{
								// Expressions that belong to a data provider get " - " and the
								// provider name appended, so the same object in two providers gets
								// two names, for example "Country - Query 1" and "Country - Query
								// 2". The data source ID is also recorded.
								infoObjectName = infoObjectName + " - " + ((BusinessObjects.ReportEngine.IDPExpression)reportExp).DP.Name;
								
								dsObjectID = reportExp.DataSource.ID;
							}

							// A field is created only when Add on the name set returns a
							// non-negative result, keyed by the display name built above.
							if ( distinctReportFieldsNames.Add(infoObjectName)>=0 )
							{
								// Arguments bind by position. The data source ID fills the unvCuid
								// parameter, null fills dsObjectID, and the expression's ID fills
								// dpObjectID, which UpdateInfoObject later writes as the
								// MultilingualVariableID.
								ReportField field = CreateReportField( pubObj, infoObjectId, infoObjectName, dsObjectID, null, unvCuid, entMappingChoicesForFilter, dynMappingChoices );
								
								reportFields.Add(field);
							}
						}	
					}
				}
				
				// Closed only on the normal path; an exception after OpenDocument skips this call.
				report.CloseDocument();
				
				return new PublicationReport(infoObjectId, globalTargets, reportFields);
			}
			catch (ClientActionException e)
			{
				if(e.Message==null)
					BasicPage.CreateErrorMessage(GetResourceString("general.error.update") + e.ToString());
				else
					BasicPage.CreateErrorMessage(e.Message);
			}
			catch(BusinessObjects.Enterprise.Exception.SDKException ex)
			{
				BasicPage.CreateErrorMessage(ex.Message);
			}
			
			return null;
		}
		
		/// <summary>
		/// Returns the "not specified" default followed by each provider column name that is not
		/// null. If the SDK throws partway through, the error is shown and the columns collected so
		/// far are still returned.
		/// </summary>
		protected IList CreateDynamicRecipientMapping( Publication pubObj, string defaultString )
		{
			IList dataSourceChoices = new ArrayList();

			//This is good in case the mapping does not exist
			dataSourceChoices.Add( defaultString );

			try
			{
				PublicationDynaRecipientProfileValueMappings dynamicRecipientMappings = pubObj.GetDynamicRecipientsProfileValueMappings();

				DynamicRecipientProviderColumns providerColumns = dynamicRecipientMappings.getProviderColumns();

				foreach(DynamicRecipientProviderColumn currProvider in providerColumns )
				{
					string providerColumnName = currProvider.ProviderColumnName;

					if ( providerColumnName != null )
					{								
						dataSourceChoices.Add( providerColumnName );
					}
				}
			}
			catch(BusinessObjects.Enterprise.Exception.SDKException ex)
			{
				if(ex.Message==null)
					BasicPage.CreateErrorMessage(GetResourceString("general.error.update") + ex.ToString());
				else
					BasicPage.CreateErrorMessage(ex.Message);
			}

			return dataSourceChoices;
		}

		//PopulateSavedRecipientMappings
		private void PopulateSavedRecipientMappings()
		{
			// Walks every report and fills its fields from the mappings saved on the publication,
			// both the enterprise profile mappings and the dynamic variable mappings for that
			// document ID.
			Publication pubObj = (Publication) GetInfoObject();

			PublicationDynaRecipientProfileValueMappings dynamicRecipientMappings = pubObj.GetDynamicRecipientsProfileValueMappings();
			//Extract the per-document mappings from the dynamic mapping structure
			DynamicRecipientPerDocProfileMappings dynamicRecipientPerDocMappings = dynamicRecipientMappings.getPerDocProfileValueMappings();

			PublicationDocumentProfileTargets documentProfileTargets = pubObj.DocProfileTargets;
						
			IEnumerator theEnum = publicationReports.GetEnumerator();
			//Add all the per-profile mappings
			while ( theEnum.MoveNext() )
			{
				PublicationReport report = (PublicationReport) theEnum.Current;
				
				int infoObjectId = report.ID;

				// Adds a new per-document dynamic mapping to the publication object when the
				// document has none, so this read also changes the in-memory publication.
				DynamicRecipientPerDocProfileMapping dynamicRecipientPerDocProfileMapping = GetDynamicRecipientPerDocProfileMapping( dynamicRecipientPerDocMappings, infoObjectId );
				
				DynamicRecipientProfileValueMappings variableMappings = dynamicRecipientPerDocProfileMapping.GetDynamicRecipientVariableMappings();
				
				// Likewise adds a profile target for the document if one is missing.
				PublicationDocumentProfileTarget enterpriseRecipientProfileTarget = GetEnterpriseRecipientProfileTarget( documentProfileTargets, infoObjectId );

				PubDocumentVariableMappings enterpriseProfileMappings = enterpriseRecipientProfileTarget.PublicationDocumentVariableMappings;
				
				PopulateSavedMapping( pubObj, enterpriseProfileMappings, variableMappings, report.ReportFields );
			}
		}
		
		/// <summary>
		/// Makes a field visible when its dynamic or its enterprise mapping differs from the
		/// localized "not specified" text. All other fields start hidden.
		/// </summary>
		private void CreateFilterState()
		{
			filterState = new FilterViewState();
			
			foreach( PublicationReport report in publicationReports )
			{
				foreach( ReportField field in report.ReportFields )
				{
					if ( !field.GetCurrentDynamicRecipientMapping().Equals(rSet.GetString("personalization.not.specified")) 
						|| !field.GetCurrentEnterpriseRecipientMapping().Equals(rSet.GetString("personalization.not.specified")))
						filterState.MakeFieldVisible( report.ID, field.Name );
				}
			}
		}

		private ReportField CreateReportField( Publication pubObj, int reportID, string displayName, string unvCuid, string dsObjectID, string dpObjectID, IList entMappingChoices, IList dynMappingChoices )
		{
			try
			{
				// Looks up the saved enterprise mapping by display name. It is null when no named
				// entry or profile matches.
				string entMapping = GetCurrentEnterpriseRecipientMapping( reportID, displayName );

				// Passes dpObjectID as the name to match. The lookup compares it,
				// case-insensitively, with the saved VariableName values of this document's
				// dynamic mappings.
				string dynMapping = GetCurrentDynamicRecipientMapping( reportID, dpObjectID );
			
				return new ReportField( displayName, unvCuid, dsObjectID, dpObjectID, entMappingChoices, entMapping, dynMappingChoices, dynMapping );
			}
			catch(clientaction.ClientActionException e)
			{
				if(e.Message==null)
					BasicPage.CreateErrorMessage(GetResourceString("general.error.update") +e.ToString());
				else
					BasicPage.CreateErrorMessage(e.Message);
			}
			catch(BusinessObjects.Enterprise.Exception.SDKException ex)
			{
				BasicPage.CreateErrorMessage(ex.Message);
			}

			return null;
		}
		
		/// <summary>
		/// Returns a DocumentGlobalTargets built over globalProfiles, with a profile selected for
		/// each variable mapping of this document that has no variable name. An SDK error is shown
		/// and the selections made so far are returned.
		/// </summary>
		private DocumentGlobalTargets CreateDocumentGlobalTargets( Publication pubObj, int documentID )
		{
			DocumentGlobalTargets docGlobalTargets = new DocumentGlobalTargets(globalProfiles);

			try
			{
				ObjectRelativeIDs profileIDs = pubObj.Profiles;

				int profileCount = profileIDs.Count;

				IEnumerator profileIDEnum = profileIDs.GetEnumerator();

				Set profileIDSet = new Set();

				// Copies the publication's profile IDs into a set. The enumerator yields boxed
				// ints, and it is advanced exactly Count times.
				for (int i = 1; i <= profileCount; i++)
				{
					profileIDEnum.MoveNext();

					int currProfileID = (int) profileIDEnum.Current;
					
					profileIDSet.Add(currProfileID);
				}

				PublicationDocumentProfileTargets docProfileTargets = pubObj.DocProfileTargets;

				// Creates the document's profile target on the publication if it does not exist
				// yet.
				PublicationDocumentProfileTarget docProfileTarget = GetEnterpriseRecipientProfileTarget( docProfileTargets, documentID );

				PubDocumentVariableMappings varMappings = docProfileTarget.PublicationDocumentVariableMappings;

				IEnumerator varMappingIter = varMappings.GetEnumerator();

				while ( varMappingIter.MoveNext() )
				{
					CrystalDecisions.Enterprise.PubDocumentVariableMapping varMapping = (CrystalDecisions.Enterprise.PubDocumentVariableMapping) varMappingIter.Current;

					string varName = null;
					// Entries whose VariableName getter throws are treated the same as entries
					// with no name.
					try
					{
						varName = varMapping.VariableName;
					}catch(System.Exception ex){}

					// Entries with no variable name are whole-document (global) targets; entries
					// that have a name are per-field mappings and are ignored here.
					if ( varName == null || varName.Equals( "" ) )
					{
						int profileID = varMapping.ProfileID;

						string profileName = GetProfileName( pubObj, profileID );

						// If the profile has no known name and the publication lists that ID,
						// access rights are flagged as missing. In both cases the scan stops, so
						// later targets for this document are not selected.
						if(profileName == null)
						{
							if(profileIDSet.Contains(profileID))

								hasNoAccessRights = true;
							
							break;
						}

						docGlobalTargets.Select(profileName);
					}				
				}
			}
			catch( BusinessObjects.Enterprise.Exception.SDKException sdke)
			{
				BasicPage.CreateErrorMessage(sdke.Message);
			}

			return docGlobalTargets;
		}

		/// <summary>
		/// Returns the "not specified" default followed by every profile title, in the Hashtable's
		/// unspecified order. Any exception is shown, and the list built so far is returned.
		/// </summary>
		protected IList CreateEnterpriseRecipientMapping( Publication pubObj, string defaultString )
		{
			IList entMappingChoices = new ArrayList();

			try
			{
				entMappingChoices.Add( defaultString );

				foreach(string profileName in globalProfiles.Values)
				{
					entMappingChoices.Add( profileName );
				}
			}
			catch(Exception e)
			{
				if(e.Message==null)
					BasicPage.CreateErrorMessage(GetResourceString("general.error.update") +e.ToString());
				else
					BasicPage.CreateErrorMessage(e.Message);
			}

			return entMappingChoices;
		}

		private bool IsFormSubmit( HttpRequest request )
		{
			return TRUE_STRING.Equals( request.Params[IS_FORM_SUBMIT_STRING] );
		}
		
		/// <summary>
		/// Finds the first profile, in Hashtable order, whose title equals the name
		/// case-insensitively after ToLower; for example, "region" matches a profile titled
		/// "Region". Returns 0 when nothing matches, and callers treat 0 as "no profile".
		/// </summary>
		protected int GetProfileID( Publication pubObj, string profileName )
		{
			int profileID = 0;

			try
			{
				IEnumerator profileIDIter = globalProfiles.Keys.GetEnumerator();

				while ( profileIDIter.MoveNext() )
				{
					int currProfileID = (int) profileIDIter.Current;

					string currProfileName = (string)globalProfiles[currProfileID];

					if(currProfileName != null && currProfileName.ToLower().Equals(profileName.ToLower()))
					{
						profileID = currProfileID;
						break;
					}
				}
			}
			catch(Exception e)
			{
				if(e.Message==null)
					BasicPage.CreateErrorMessage(GetResourceString("general.error.update") +e.ToString());
				else
					BasicPage.CreateErrorMessage(e.Message);
			}

			return profileID;
		}

		/// <summary>
		/// The Hashtable indexer returns null for an unknown ID, so a profile that was not loaded
		/// yields null rather than an exception.
		/// </summary>
		protected string GetProfileName( Publication pubObj, int profileID )
		{
			string profileName = null;

			try
			{
				profileName = (string)globalProfiles[profileID];
			}
			catch(Exception e)
			{
				if(e.Message==null)
					BasicPage.CreateErrorMessage(GetResourceString("general.error.update") +e.ToString());
				else
					BasicPage.CreateErrorMessage(e.Message);
			}

			return profileName;
		}

		/// <summary>
		/// Returns the index of the first provider column whose name equals the given name
		/// lowercased or equals it exactly; for example, "Email" matches column "email" but not
		/// "EMAIL". Returns -1 when none matches, and UpdateInfoObject reads -1 as "no dynamic
		/// mapping".
		/// </summary>
		protected int GetDynamicRecipientProviderColumnIndex( Publication pubObj, string columnName )
		{
			int columnIndex = -1;

			try
			{
				PublicationDynaRecipientProfileValueMappings dynamicRecipientMappings = pubObj.GetDynamicRecipientsProfileValueMappings();

				DynamicRecipientProviderColumns providerColumns = dynamicRecipientMappings.getProviderColumns();

				foreach(DynamicRecipientProviderColumn dpc in providerColumns)
				{
					if ( columnName.ToLower().Equals( dpc.ProviderColumnName ) || columnName.Equals( dpc.ProviderColumnName ) )
					{	
						columnIndex = dpc.Index;
						break;
					}
				}
			}
			catch(BusinessObjects.Enterprise.Exception.SDKException e)
			{
				if(e.Message==null)
					BasicPage.CreateErrorMessage(GetResourceString("general.error.update") +e.ToString());
				else
					BasicPage.CreateErrorMessage(e.Message);
			}

			return columnIndex;
		}
		
		/// <summary>
		/// Reverse lookup from a column index to its provider name. Returns null when no column has
		/// that index or when the SDK throws.
		/// </summary>
		protected string GetDynamicRecipientProviderColumnName( Publication pubObj, int columnIndex )
		{
			string providerName = null;

			try
			{
				PublicationDynaRecipientProfileValueMappings dynamicRecipientMappings = pubObj.GetDynamicRecipientsProfileValueMappings();

				DynamicRecipientProviderColumns providerColumns = dynamicRecipientMappings.getProviderColumns();

				foreach(DynamicRecipientProviderColumn dpc in providerColumns)
				{
					if ( dpc.Index == columnIndex )
					{	
						providerName = dpc.ProviderColumnName;
						break;
					}
				}
			}
			catch(BusinessObjects.Enterprise.Exception.SDKException e)
			{
				if(e.Message==null)
					BasicPage.CreateErrorMessage(GetResourceString("general.error.update") +e.ToString());
				else
					BasicPage.CreateErrorMessage(e.Message);
			}

			return providerName;
		}						
	
		/// <summary>
		/// Any exception from writing the model back is turned into an error message instead of
		/// propagating, so changes already made to the in-memory publication before the failure
		/// remain.
		/// </summary>
		protected override void SetObjectProperties() 
		{
			try
			{
				UpdateInfoObject( GetRequest );
			}
			catch (Exception e)
			{
				if(e.Message==null)
					BasicPage.CreateErrorMessage(GetResourceString("general.error.update") +e.ToString());
				else
					BasicPage.CreateErrorMessage(e.Message);
			}
		}
						
		/// <summary>
		/// Acts only when both parameters are posted. The document ID must parse as an int, or
		/// int.Parse throws.
		/// </summary>
		private void HandleAddField( HttpRequest request )
		{
			string addFilterFieldDocID = request.Params.Get("addFilterFieldDocId");

			string newFilterFieldName = request.Params.Get("addFilterFieldNewFieldName");

			if ( addFilterFieldDocID != null && newFilterFieldName != null )
			{
				filterState.MakeFieldVisible( int.Parse( addFilterFieldDocID ), newFilterFieldName );
			}
		}
		
		/// <summary>
		/// Selects the named profile as a global target of the posted document. Missing parameters
		/// or an unknown document ID leave the model unchanged.
		/// </summary>
		private void HandleAddGlobalProfile( HttpRequest request )
		{
			string addGlobalTargetDocID = request.Params.Get("addGlobalTargetDocId");

			string newGlobalTargetName = request.Params.Get("addGlobalTargetNewName");

			if ( addGlobalTargetDocID == null || newGlobalTargetName == null )
			{
				return;
			}

			PublicationReport report = (PublicationReport) publicationReportMap[int.Parse(addGlobalTargetDocID)];
			
			if ( report == null )
			{
				return;
			}
              
			report.DocGlobalTargets.Select(newGlobalTargetName);
		}
		
		/// <summary>
		/// If the new name equals the localized "remove" text, the old target is unselected;
		/// otherwise the old target is replaced by the new one.
		/// </summary>
		private void HandleChangeGlobalProfile( HttpRequest request )
		{
			string changeGlobalTargetDocID = request.Params.Get("changeGlobalTargetDocId");

			string oldGlobalTargetName = request.Params.Get("changeGlobalTargetOldName");

			string newGlobalTargetName = request.Params.Get("changeGlobalTargetNewName");

			if ( changeGlobalTargetDocID == null || newGlobalTargetName == null || oldGlobalTargetName == null )
			{
				return;
			}
			
			PublicationReport report = (PublicationReport) publicationReportMap[int.Parse(changeGlobalTargetDocID)];

			if ( report == null )
			{
				return;
			}

			DocumentGlobalTargets tgt = report.DocGlobalTargets;

			// The comparison uses the localized string, so the posted value must be in the same
			// locale as rSet.
			if ( newGlobalTargetName.Equals(rSet.GetString("personalization.remove")) )
			{
				tgt.Unselect( oldGlobalTargetName );
			}
			else
			{
				tgt.Reselect( oldGlobalTargetName, newGlobalTargetName );
			}
		}

		/// <summary>
		/// Handles a field change for one document. Removing a field clears both of its mappings
		/// and hides it; swapping fields moves both mappings from the old field to the new one,
		/// clears the old field, and replaces the old field in the filter state.
		/// </summary>
		private void HandleChangeField( HttpRequest request )
		{
			string changeFilterFieldDocID = request.Params.Get("changeFilterFieldDocId");

			string oldFilterFieldName = request.Params.Get("changeFilterFieldOldFieldName");

			string newFilterFieldName = request.Params.Get("changeFilterFieldNewFieldName");

			if ( changeFilterFieldDocID == null || newFilterFieldName == null || oldFilterFieldName == null )
			{
				return;
			}
		
			if ( newFilterFieldName.Equals(rSet.GetString("personalization.remove")) )
			{
				PublicationReport report = (PublicationReport) publicationReportMap[int.Parse(changeFilterFieldDocID)];

				if(report != null)
				{
					// ReportFieldsMap is keyed by the field's display name. A name that is not
					// found ends the request without changes.
					ReportField field = (ReportField)report.ReportFieldsMap[oldFilterFieldName];
				
					if( field == null )
					{
						return;
					}

					field.SetCurrentEnterpriseRecipientMapping( null );

					field.SetCurrentDynamicRecipientMapping( null );

					filterState.MakeFieldHidden( int.Parse(changeFilterFieldDocID), oldFilterFieldName );	
				}
			}
			else
			{
				PublicationReport report = (PublicationReport) publicationReportMap[int.Parse(changeFilterFieldDocID)];

				if(report != null)
				{
					ReportField newField = (ReportField)report.ReportFieldsMap[newFilterFieldName];

					ReportField oldField = (ReportField)report.ReportFieldsMap[oldFilterFieldName];
				
					if( newField == null || oldField == null )
					{
						return;
					}

					newField.SetCurrentEnterpriseRecipientMapping( oldField.GetCurrentEnterpriseRecipientMapping() );
				
					newField.SetCurrentDynamicRecipientMapping( oldField.GetCurrentDynamicRecipientMapping() );

					oldField.SetCurrentEnterpriseRecipientMapping( null );
					
					oldField.SetCurrentDynamicRecipientMapping( null );
					
					filterState.ReplaceField( int.Parse(changeFilterFieldDocID), oldFilterFieldName, newFilterFieldName );
				}
			}
		}
		
		/// <summary>
		/// Runs the base page's Update when the hidden submit button posts.
		/// </summary>
		protected void hiddenSubmit_Click( Object sender, EventArgs e )
		{
			 Update();
		}
		
		/// <summary>
		/// The combo index is the field's position in the visible list of each report, so the order
		/// returned by the retriever decides which posted value lands on which field.
		/// </summary>
		private void UpdateMappingsFromRequest( HttpRequest request, FieldRetriever fieldRetriever, string tableKind )
		{
						
			foreach( PublicationReport report in publicationReports )
			{
				// Get the fields we want to update
				IList fields = fieldRetriever.GetVisibleFields( report );

				for ( int fieldNo = 0; fieldNo < fields.Count; ++fieldNo )
				{
					UpdateMappingsFromRequest( request, report.ID, fieldNo, (ReportField) fields[fieldNo], tableKind );
				}
			}
		}
		
		/// <summary>
		/// Posted combo values are applied first, to the fields visible before this request's add
		/// or change. Those changes then run, so a field swap carries over any combo edits just
		/// made to the old field.
		/// </summary>
		public void UpdateInternalModel( HttpRequest request )
		{
			UpdateMappingsFromRequest( request, new ReportFieldRetriever( filterState ), FILTER_TABLE_KIND );

			HandleAddGlobalProfile( request );
			
			HandleChangeGlobalProfile( request );

			HandleAddField( request );

			HandleChangeField( request );
		}

		/// <summary>
		/// Combo names come from the table kind, report ID and field position, for example table
		/// "f", report 205, position 0. Only parameters that are actually posted overwrite a
		/// mapping, so a missing combo keeps the field's current value.
		/// </summary>
		private void UpdateMappingsFromRequest( HttpRequest request, int reportId, int fieldOrder, ReportField field, string tableKind )
		{
			string entmapName = EnterpriseRecipientMappingColumn.GetComboId( tableKind, reportId, fieldOrder );

			string dynName = DynamicRecipientMappingColumn.GetComboId( tableKind, reportId, fieldOrder );
			
			string dynMapping = request.Params.Get( dynName );
		
			if(dynMapping != null)
				field.SetCurrentDynamicRecipientMapping( dynMapping );

			string entMapping = request.Params.Get( entmapName );

			if(entMapping != null)
				field.SetCurrentEnterpriseRecipientMapping( entMapping );
		}

		/// <summary>
		/// For each ReportField, the saved enterprise mapping is found by variable name and turned
		/// into a profile title, and the saved dynamic mapping is turned into a provider column
		/// name. Each is applied only when it resolves to a non-null value; entries that are not
		/// ReportFields are skipped.
		/// </summary>
		private void PopulateSavedMapping( Publication pubObj, PubDocumentVariableMappings mappings, DynamicRecipientProfileValueMappings varMappings, IList fields)
		{
			if ( fields == null )
			{
				return;
			}

			foreach( object field in fields )
			{
				if( field is ReportField )
				{
					ReportField curField = (ReportField) field;						

					string fieldName = curField.Name;
					
					string globalProfileName = null;

					string dataSource = null;

					PubDocumentVariableMapping availEntMapping = GetAvailableDocumentVariableMapping( mappings, fieldName );

					if(availEntMapping != null)
					{
						globalProfileName = GetProfileName( pubObj, availEntMapping.ProfileID );

						if(globalProfileName != null)
							curField.SetCurrentEnterpriseRecipientMapping( globalProfileName );
					}

					//get the saved dynamic recipient mapping
					DynamicRecipientProfileValueMapping availDynMapping = 
						GetNextAvailableDynamicRecipientProfileMapping( varMappings, fieldName );

					if(availDynMapping != null)
					{
						dataSource = GetDynamicRecipientProviderColumnName( pubObj, availDynMapping.ProviderColumnIndex );

						if(dataSource != null)
							curField.SetCurrentDynamicRecipientMapping(dataSource);
					}
				}
			}
		}

		/// <summary>
		/// Applies the request to the model, then rewrites each report's saved mappings from
		/// scratch: it clears both collections, adds one unnamed target entry per selected global
		/// profile, writes each field's dynamic and enterprise mapping, and removes the
		/// per-document dynamic entry if it ends up empty.
		/// </summary>
		private void UpdateInfoObject( HttpRequest request )
		{
			UpdateInternalModel(request);

			Publication pubObj = (Publication) GetInfoObject();

			PublicationDynaRecipientProfileValueMappings dynamicRecipientMappings = pubObj.GetDynamicRecipientsProfileValueMappings();

			DynamicRecipientPerDocProfileMappings dynamicRecipientPerDocMappings = dynamicRecipientMappings.getPerDocProfileValueMappings();

			PublicationDocumentProfileTargets documentProfileTargets = pubObj.DocProfileTargets;

			IEnumerator reportIter = publicationReports.GetEnumerator();

			while ( reportIter.MoveNext() )
			{
				PublicationReport pubReport = (PublicationReport) reportIter.Current;

				int reportID = pubReport.ID;

				DynamicRecipientPerDocProfileMapping dynamicRecipientPerDocProfileMapping = GetDynamicRecipientPerDocProfileMapping( dynamicRecipientPerDocMappings, reportID );

				DynamicRecipientProfileValueMappings variableMappings = dynamicRecipientPerDocProfileMapping.GetDynamicRecipientVariableMappings();

				try 
				{
					// Clearing first means the later lookups by name only see entries added during
					// this pass. Failures of Clear are ignored.
					variableMappings.Clear();
				} catch (Exception ex) {}

				PublicationDocumentProfileTarget enterpriseRecipientProfileTarget = GetEnterpriseRecipientProfileTarget( documentProfileTargets, reportID );

				PubDocumentVariableMappings enterpriseProfileMappings = enterpriseRecipientProfileTarget.PublicationDocumentVariableMappings;

				try 
				{
					enterpriseProfileMappings.Clear();
				} catch (Exception ex) {}
				
				IEnumerator theEnum = pubReport.DocGlobalTargets.GetSelected().GetEnumerator();
			
                //Create the targets - need to be done per-var shared across all vars in a report
				while ( theEnum.MoveNext() )
				{
					string currSelected = (string) theEnum.Current;
						
					int profileID = GetProfileID( pubObj, currSelected );
									
					// Selected names that match no profile get no target entry.
					if ( profileID != 0 )
					{	
						// Only ProfileID is set, so the entry has no variable name, which is how
						// CreateDocumentGlobalTargets recognizes global targets when the page
						// loads again.
						CrystalDecisions.Enterprise.PubDocumentVariableMapping enterpriseProfileMapping = enterpriseProfileMappings.Add();

						enterpriseProfileMapping.ProfileID = profileID;
					}
				}

				//Create the locals - need to be created per-var shared across all vars in a profile
				IEnumerator reportFieldIter = pubReport.ReportFields.GetEnumerator();

				while ( reportFieldIter.MoveNext() ) 
				{
					ReportField rField = (ReportField) reportFieldIter.Current;

					string fieldName = rField.Name;
					string dpObjectID = rField.DpObjectID;							
					
					string enterpriseProfileName = rField.GetCurrentEnterpriseRecipientMapping();
					string dynamicProfileName = rField.GetCurrentDynamicRecipientMapping();

					// There is an equivalent for unspecified for dynamic recipients so need to take care here too!
					int varNameIndex = GetNextAvailableMapIndex( variableMappings, fieldName );
					
					// The "not specified" text, or any name that is not a column, gives -1 and
					// takes the delete branch.
					int providerColumnIndex = GetDynamicRecipientProviderColumnIndex( pubObj, dynamicProfileName );

					if ( providerColumnIndex > -1 )
					{		
						DynamicRecipientProfileValueMapping dynamicRecipientProfileValueMapping = variableMappings.Add();

												
						dynamicRecipientProfileValueMapping.Index = varNameIndex;
					
						dynamicRecipientProfileValueMapping.VariableName = fieldName;
												
						dynamicRecipientProfileValueMapping.ProviderColumnIndex = providerColumnIndex;

						dynamicRecipientProfileValueMapping.MultilingualVariableID = dpObjectID;
					}
					else
					{
                        try
							{
								// Deletes any entry left for this field. Errors, including there
								// being no entry to delete, are ignored.
								variableMappings.Delete( GetNextAvailableDynamicRecipientProfileMapping( variableMappings, fieldName ) );
							} catch ( System.Exception ex ) {}
					}

					// Despite the variable's name, this holds a profile ID, and it is 0 when the
					// name matches no profile.
					int enterpriseProfileIndex = GetProfileID( pubObj, enterpriseProfileName );

					// Reuses the field's existing named entry so that each field keeps at most one
					// enterprise mapping. Unnamed global target entries never match here.
					PubDocumentVariableMapping availMappingForVar = GetAvailableDocumentVariableMapping( enterpriseProfileMappings, fieldName );

					if ( enterpriseProfileIndex > 0 )
					{
						if(availMappingForVar == null)
							availMappingForVar = enterpriseProfileMappings.Add();

						availMappingForVar.ProfileID = enterpriseProfileIndex;
				
						availMappingForVar.VariableName = fieldName;

						availMappingForVar.MultilingualVariableID = rField.DpObjectID;
					}
					else
					{
						try
						{
							// Removes the field's entry when no profile is chosen. A failed
							// delete, including when there is no entry, is ignored.
							enterpriseProfileMappings.Delete( availMappingForVar );
						} catch ( System.Exception ex ) {}
					}
				}
				
				// A per-document dynamic entry left empty is deleted from the publication.
				if ( variableMappings.Count == 0 )
				{
					try
					{
						// Since we created it for this var (since none were there before) then it
						// should be deleted since no mappings were chosen
						dynamicRecipientPerDocMappings.Delete( dynamicRecipientPerDocProfileMapping );
					} catch (Exception ex) {}
				}
			}
		}
	
		// Get the currently select global target
		private string GetCurrentEnterpriseRecipientMapping( int reportID, string fieldName )
		{
			// Finds the first mapping in the document's profile target whose variable name matches
			// case-insensitively, and returns that profile's title. Returns null when nothing
			// matches or the profile ID is not positive; the lookup may also create the target.
			string value = null;
			int profileId = 0;

			Publication pubObj = (Publication) GetInfoObject();

			PublicationDocumentProfileTargets docProfileTargets = pubObj.DocProfileTargets;

			PublicationDocumentProfileTarget docProfileTarget = GetEnterpriseRecipientProfileTarget(docProfileTargets, reportID);

			PubDocumentVariableMappings varMappings = docProfileTarget.PublicationDocumentVariableMappings;
		
			IEnumerator varMappingsIter = varMappings.GetEnumerator();
			
			while ( varMappingsIter.MoveNext() )
			{	
				CrystalDecisions.Enterprise.PubDocumentVariableMapping varMapping = (CrystalDecisions.Enterprise.PubDocumentVariableMapping) varMappingsIter.Current;

				string varName = null;
				// since this may not be an error let's catch this
				try
				{
					varName = varMapping.VariableName;
				}catch(System.Exception ex){}

				if( varName != null && varName.ToLower().Equals( fieldName.ToLower() ) )
				{
					profileId = varMapping.ProfileID; 
					break;
				}
			}
			
			if ( profileId > 0 )
			{
				value = GetProfileName( pubObj, profileId );
			}

			return value;
		}

		// Gets the currently selected global target
		private string GetCurrentDynamicRecipientMapping( int reportID, string fieldName )
		{
			// Unlike the enterprise lookup, this does not create a per-document entry: a failing
			// Find is treated as no entry. A matched column index must be greater than 0 to be
			// resolved to a column name, so index 0 counts as unset.
			string value = null;
			int validColumnIndex = 0;

			Publication pubObj = (Publication) GetInfoObject();

			PublicationDynaRecipientProfileValueMappings dynamicRecipientMappings = pubObj.GetDynamicRecipientsProfileValueMappings();

			DynamicRecipientPerDocProfileMappings dynamicRecipientPerDocMappings = dynamicRecipientMappings.getPerDocProfileValueMappings();

			DynamicRecipientPerDocProfileMapping dynamicRecipientPerDocProfileMapping = null;
			
			try
			{
				dynamicRecipientPerDocProfileMapping = dynamicRecipientPerDocMappings.Find( reportID );
			}
			catch(System.Exception e1)
			{
				dynamicRecipientPerDocProfileMapping = null;
			}
			

			if ( dynamicRecipientPerDocProfileMapping != null)
			{
				DynamicRecipientProfileValueMappings variableMappings = dynamicRecipientPerDocProfileMapping.GetDynamicRecipientVariableMappings();
			
				IEnumerator variableMappingsIter = variableMappings.GetEnumerator();

				while ( variableMappingsIter.MoveNext() )
				{
					CrystalDecisions.Enterprise.DynamicRecipientProfileValueMapping valueMapping = (CrystalDecisions.Enterprise.DynamicRecipientProfileValueMapping) variableMappingsIter.Current;

					if ( valueMapping.VariableName.ToLower().Equals( fieldName.ToLower() ) ) 
					{
						validColumnIndex = valueMapping.ProviderColumnIndex;

						break;
					}
				}
			}	

			if ( validColumnIndex > 0 )
			{
				value = GetDynamicRecipientProviderColumnName( pubObj, validColumnIndex );
			}

			return value;
		}
		
		
		/// <summary>
		/// Get-or-create: a missing target is added to the publication with its DocumentID set, so
		/// callers never receive null.
		/// </summary>
		private PublicationDocumentProfileTarget GetEnterpriseRecipientProfileTarget( PublicationDocumentProfileTargets targets, int reportID ) 
		{
			PublicationDocumentProfileTarget profileTarget = targets.getDocProfileTarget( reportID );
			
			if ( profileTarget == null )
			{
				profileTarget = targets.Add(reportID);

				profileTarget.DocumentID = reportID;
			}

			return profileTarget;
		}

		/// <summary>
		/// Get-or-create for the per-document dynamic mapping. Exceptions from Find count as "not
		/// found", and the new entry gets SourceDocumentID set.
		/// </summary>
		private DynamicRecipientPerDocProfileMapping GetDynamicRecipientPerDocProfileMapping( DynamicRecipientPerDocProfileMappings dynamicMappings, int reportID )
		{
			DynamicRecipientPerDocProfileMapping profileMapping;

			try
			{
				profileMapping = dynamicMappings.Find( reportID );
			}
			catch(System.Exception e1)
			{
				profileMapping = null;
			}

			if ( profileMapping == null )
			{
				profileMapping = dynamicMappings.Add();

				profileMapping.SourceDocumentID = reportID;
			}

			return profileMapping;
		}

		/// <summary>
		/// Reuses the index of an existing entry with the same case-insensitive name when that
		/// index is above 0; otherwise it returns Count + 1. For example, with entries A:1 and B:2,
		/// "b" gives 2 and "C" gives 3.
		/// </summary>
		private int GetNextAvailableMapIndex( DynamicRecipientProfileValueMappings varMappings, string variableName )
		{
			int varNameIndex = 0;
			
			IEnumerator mappingsEnum = varMappings.GetEnumerator();
			
			// Get the one that is used for this variable
			while ( mappingsEnum.MoveNext() )
			{
				DynamicRecipientProfileValueMapping valueMapping = (DynamicRecipientProfileValueMapping) mappingsEnum.Current;

				if ( valueMapping.VariableName.ToLower().Equals(variableName.ToLower()) )
				{
					varNameIndex = valueMapping.Index;
					break;
				}
			}

			if ( varNameIndex > 0 )
			{
				return varNameIndex;
			}
			else
			{
				// Create a new one
				return varMappings.Count + 1;
			}	
		}

		/// <summary>
		/// Returns the first entry whose name matches case-insensitively, or null when none does.
		/// </summary>
		private DynamicRecipientProfileValueMapping GetNextAvailableDynamicRecipientProfileMapping( DynamicRecipientProfileValueMappings varMappings, string variableName )
		{
			DynamicRecipientProfileValueMapping valueMapping = null;

			IEnumerator mappingsEnum = varMappings.GetEnumerator();
			
			// Get the one that is used for this variable
			while ( mappingsEnum.MoveNext() )
			{
				DynamicRecipientProfileValueMapping currMapping = (DynamicRecipientProfileValueMapping) mappingsEnum.Current;

				if ( currMapping.VariableName.ToLower().Equals(variableName.ToLower()) )
				{
					valueMapping = currMapping;
					break;
				}
			}

			return valueMapping;
		}


		/// <summary>
		/// Same search over enterprise mappings. Entries without a readable name, such as global
		/// targets, are skipped.
		/// </summary>
		private PubDocumentVariableMapping GetAvailableDocumentVariableMapping( PubDocumentVariableMappings varMappings, string variableName )
		{
			PubDocumentVariableMapping valueMapping = null;

			IEnumerator mappingsEnum = varMappings.GetEnumerator();
			
			// Get the one that is used for this variable
			while ( mappingsEnum.MoveNext() )
			{
				PubDocumentVariableMapping currMapping = (PubDocumentVariableMapping) mappingsEnum.Current;

				string varName = null;
				// this is not an error so don't throw an exception
				try
				{
					varName = currMapping.VariableName;
				}catch(System.Exception e){}
				
				if ( varName != null && varName.ToLower().Equals(variableName.ToLower()) )
				{
					valueMapping = currMapping;
					break;
				}
			}

			return valueMapping;
		}
				
		/// <summary>
		/// Defaults to the publication kind, and the validated request parameter for a new object's
		/// kind overrides it when present.
		/// </summary>
		public string GetObjectKind()
		{
			string kind = CeKind.PUBLICATION;

            if (validatedRequestData.ContainsKey(clientaction.ActionHelper.NEWINFOOBJECT_KIND_PARAM))
            {
                kind = ((ValidParameter)validatedRequestData.Get(clientaction.ActionHelper.NEWINFOOBJECT_KIND_PARAM)).StringValue;
            }

			return kind;
		}		
	
		public GlobalTargetURE GetGlobalTargetURE()
		{
			return globalTargetURE;
		}
		
		public FilterRecipientMappingURE GetFilterRecipientMappingURE()
		{
			return filterRecipientMappingURE;
		}

		/// <summary>
		/// Resolves the ID from the assembly's resource file and converts it from C# literal form.
		/// If the session holds a PersonalizationSharedBean under "personCRBean", the resolved
		/// text, not the ID, is then passed to the bean's GetResourceString.
		/// </summary>
		public static string GetString( string resourceId )
		{		
			resourceId = Utility.StringFromCSharpLiteral( rm.GetString( resourceId ) );

			object request = HttpContext.Current.Request;
	
			if ( !(request is HttpRequest ) )
			{
				return resourceId;
			}
			
			object bean = HttpContext.Current.Session["personCRBean"];

			if ( !(bean is PersonalizationSharedBean ) )
			{
				return resourceId; 
			}	

			return ( (PersonalizationSharedBean) bean ).GetResourceString( resourceId );
		}
		
		/// <summary>
		/// Same as the other overload, but the text comes from the resource set for the given
		/// locale and gets no literal conversion.
		/// </summary>
		public static string GetString( string resourceId, CultureInfo locale )
		{
			clientaction.ActionResourceSet resources = Utility.GetResourceSet( locale );
			
			resourceId = resources.GetString( resourceId );
			
			object request = HttpContext.Current.Request;
		
			if ( !(request is HttpRequest) )
			{	
				return resourceId;
			}

			object bean = HttpContext.Current.Session["personCRBean"];

			if ( !(bean is PersonalizationSharedBean) )
			{	
				return resourceId; 
			}

			return ( (PersonalizationSharedBean) bean ).GetResourceString( resourceId );
		}

		public string HelpUrl
		{
			get {return helpURL.Value;}
			set {helpURL.Value = value;}
		}
	
		public string DeltaID
		{
			get {return deltaId.Value;}
			set {deltaId.Value = value;}
		}
	
		public string TS
		{
			get {return ts.Value;}
			set {ts.Value = value;}
		}
	
		/// <summary>
		/// Exposes the flag set during report loading.
		/// </summary>
		public bool HasNoAccesRights
		{
			get{return hasNoAccessRights;}
		}

		public CommunicationModeEnum CommunicationMode
		{
			// Always returns the Dsp mode.
			get { return CommunicationModeEnum.Dsp; }
		}

		public int ItemsPerPage
		{
			get { return itemsPerPage; }
		}

		/// <summary>
		/// Returns the same value as ItemsPerPage.
		/// </summary>
		public int TreeChildrenThreshold
		{
			get { return itemsPerPage; }
		}

		/// <summary>
		/// Null when the request has no application kind parameter.
		/// </summary>
		public string AppKind
		{
			get { return GetRequest.Params.Get(BusinessObjects.Enterprise.WebUtil.clientaction.ActionHelper.APP_KIND_PARAM); }
		}
	
		protected bool IsBulkAction
		{
			get 
			{
				return false;
			}
		}
		
		/// <summary>
		/// Title and TitleLabel both return the edited object's title.
		/// </summary>
		public string Title 
		{
			get 
			{ 
				return GetInfoObject().Title; 
			}
		}
	
		public string TitleLabel 
		{
			get 
			{
				return GetInfoObject().Title;
			}
		}
		
		public IList PublicationReports
		{
			get { return publicationReports; }
			set { publicationReports = value; }
		}
					
		/// <summary>
		/// Read by PopulateStaticItems, which requires the path to contain "/AnalyticalReporting".
		/// </summary>
		public string ContextPath
		{
			get { return GetContextPath(); }
		}

		#region Web Form Designer generated code

		/// <summary>
		/// Handlers for Load, the explorer Error and Refresh events and the hidden button are
		/// attached before the base OnInit runs, so they are in place for this request's later
		/// events.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.

			InitializeComponent();

			base.OnInit(e);
		}

		/// <summary>
		/// The error handler for the URE
		/// </summary>
		/// <param name="source">Object that fired the error event</param>
		/// <param name="e">The error information</param>
		private void Parameter_Recipient_Mapping_URE_Error(object source, 
			BusinessObjects.WebControls.Explorer.Events.ErrorEventArgs e) {
		}

		/// <summary>
		/// The error handler for the URE
		/// </summary>
		/// <param name="source">Object that fired the error event</param>
		/// <param name="e">The error information</param>
		private void Filter_Recipient_Mapping_URE_Error(object source, 
			BusinessObjects.WebControls.Explorer.Events.ErrorEventArgs e) {
		}

		/// <summary>
		/// The refresh handler of the URE
		/// </summary>
		/// <param name="sender">The URE object that is refreshing</param>
		/// <param name="args">The information for the refresh</param>
		private void Parameter_Recipient_Mapping_URE_Refresh(object sender, 
			BusinessObjects.WebControls.Explorer.Events.BasicRepositoryExplorerEventArgs args)
		{
			// Tell the model to update its internal state
			UpdateInternalModel(Request);
		}

		/// <summary>
		/// The refresh handler of the URE
		/// </summary>
		/// <param name="sender">The URE object that is refreshing</param>
		/// <param name="args">The information for the refresh</param>
		private void Filter_Recipient_Mapping_URE_Refresh(object sender, 
			BusinessObjects.WebControls.Explorer.Events.BasicRepositoryExplorerEventArgs args)
		{
			// Tell the model to update its internal state
			UpdateInternalModel(Request);
		}
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
			Parameter_Recipient_Mapping_URE.Error += new BusinessObjects.WebControls.Explorer.Events.ErrorEventHandler(this.Parameter_Recipient_Mapping_URE_Error);
			Filter_Recipient_Mapping_URE.Error += new BusinessObjects.WebControls.Explorer.Events.ErrorEventHandler(this.Filter_Recipient_Mapping_URE_Error);
			Parameter_Recipient_Mapping_URE.Refresh += new BusinessObjects.WebControls.Explorer.Events.BasicRepositoryExplorerHandler(this.Parameter_Recipient_Mapping_URE_Refresh);
			Filter_Recipient_Mapping_URE.Refresh += new BusinessObjects.WebControls.Explorer.Events.BasicRepositoryExplorerHandler(this.Filter_Recipient_Mapping_URE_Refresh);
			this.hiddenSubmit.Click += new System.EventHandler(this.hiddenSubmit_Click);

		}
		#endregion
	}
}
