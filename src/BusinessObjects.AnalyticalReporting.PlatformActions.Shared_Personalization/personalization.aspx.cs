/*
 * Lets a user view and change how a publication's documents are personalized: which global
 * profiles target each document, and which report fields map to an enterprise profile or to a
 * dynamic-recipient provider column. On a first request, InitBean reads all profiles and the
 * publication's documents from the InfoStore. It builds one PublicationReport per document
 * together with its saved field mappings, and keeps that model, the field visibility state and two
 * explorer models in the ASP.NET Session. On a request whose isFormSubmit parameter is exactly
 * true, it restores them from Session instead. Page_Load then fills labels and hidden inputs and
 * configures two UniversalRepositoryExplorer controls from the stored explorer models.
 * UpdateInternalModel folds posted combo values and add, change and remove actions into the
 * session model, and UpdateInfoObject then rewrites the publication's profile targets and
 * dynamic-recipient mappings from it.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Resources;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using BusinessObjects.Enterprise.WebReports.Controllers;
using BusinessObjects.ReportEngine;
using BusinessObjects.AnalyticalReporting.Shared;
using BusinessObjects.WebControls.Explorer.Components;
using BusinessObjects.WebControls.Explorer.Events;
using BusinessObjects.Components.Explorer.UI;
using BusinessObjects.Components.Explorer.Utils;
using BusinessObjects.Explorer.ListFormat;
using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.Enterprise.WebUtil.components.clientaction;
using BusinessObjects.Enterprise.WebUtil.components.model;
using BusinessObjects.Enterprise.Exception;
using BusinessObjects.Enterprise.LanguageTools;
using BusinessObjects.Enterprise.LanguageTools.Locales;
using CrystalDecisions.Enterprise;
using CeKind = CrystalDecisions.Enterprise.InfoStore.CeKind;
using BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Personalization
{
	/// <summary>
	/// ASP.NET creates a fresh page instance per request, so every model field below starts null.
	/// InitBean either builds those fields or copies them back from Session, and every later method
	/// assumes that has already happened.
	/// </summary>
	public class personalization : ClientActionPage, ICreateAction
	{
		/// <summary>
		/// Backs the one-argument GetString. Text is read from res.ARResources in the assembly
		/// holding this page, separately from the locale-based rSet used elsewhere.
		/// </summary>
		public static ResourceManager rm = new ResourceManager("res.ARResources", System.Reflection.Assembly.GetExecutingAssembly());
		/// <summary>
		/// Table kind that UpdateInternalModel hands to the combo-id builders, so posted mapping
		/// combos are looked up under this kind.
		/// </summary>
		public static string FILTER_TABLE_KIND = "f";
		public static string TRUE_STRING = "true";
		/// <summary>
		/// Request parameter checked by IsFormSubmit. Only the exact, case-sensitive value
		/// TRUE_STRING makes InitBean reuse the Session model instead of rebuilding it.
		/// </summary>
		public static string IS_FORM_SUBMIT_STRING = "isFormSubmit";
		/// <summary>
		/// Chooses which SI_KIND PopulateRptsFromInfostore queries. InitBean sets it to
		/// CeKind.FullClient just before that call; any other value leads to the Webi query.
		/// </summary>
		private string m_currentObjKind = "";

		/// <summary>
		/// Locale-specific resources chosen in InitializeParameters. They supply labels, error
		/// prefixes, and the not-specified and remove strings that posted values and current
		/// mappings are compared against.
		/// </summary>
		public ActionResourceSet rSet = null;


		/// <summary>
		/// Explorer models built once in InitBean and restored from Session on form submits;
		/// PopulateUREControl copies their settings into the two explorer controls.
		/// </summary>
		private GlobalTargetURE globalTargetURE = null;
		private FilterRecipientMappingURE filterRecipientMappingURE = null;
		/// <summary>
		/// Records which report fields are shown for each report. CreateFilterState marks mapped
		/// fields visible, and the add, change and remove handlers update it afterwards.
		/// </summary>
		private FilterViewState filterState;

		protected HtmlGenericControl StyleSheetLink;
		protected HtmlInputHidden deltaId;
		protected HtmlInputHidden ts;
		protected HtmlInputHidden helpURL;
		protected Label parametersLabel;
		protected Label noprofilerightsLabel;
		protected Label localProfilesLabel;
		protected CultureInfo locale;

		protected UniversalRepositoryExplorer Parameter_Recipient_Mapping_URE;
        protected UniversalRepositoryExplorer Filter_Recipient_Mapping_URE;
		/// <summary>
		/// Report ID to PublicationReport, used by the handlers that receive a document ID in the
		/// request. It is filled alongside publicationReports from the same PublicationReport
		/// objects.
		/// </summary>
		private Hashtable publicationReportMap;
		private IList publicationReports;
		/// <summary>
		/// Profile ID to profile name, loaded from the InfoStore. GetProfileID and GetProfileName
		/// translate between the two through this table, so it must be loaded before any mapping is
		/// read or written.
		/// </summary>
		private Hashtable globalProfiles;
		/// <summary>
		/// Choice lists for the enterprise and dynamic mapping combos, each beginning with the
		/// not-specified string. Both are recomputed for every report in CreatePublicationReport
		/// from the same publication and profile table.
		/// </summary>
		private IList entMappingChoicesForFilter;
		private IList dynMappingChoices;

		private int itemsPerPage;
		
		protected string contextPath;

        /// <summary>
        /// Comma-separated property names handed to the base ClientActionPage. The publication
        /// fields read in this class, such as documents, profile targets and dynamic recipient
        /// mappings, are among them.
        /// </summary>
        override public string Properties
        {
            get
            {
                return "SI_PUBLICATION_DOCUMENTS, SI_PRINCIPALS, SI_EXCLUDED_PRINCIPALS, SI_PUBLICATION_PROFILES, SI_PROFILE_TARGETS, SI_NAME, SI_CUID, SI_TYPE, SI_UPDATE_TS, SI_PUBLICATION_DOCUMENTPROFILE_TARGETS, SI_DYNAMIC_RECIPIENTS, SI_DYNAMIC_RECIPIENTS_PROFILE_VALUE_MAPPINGS, SI_DYNAMIC_RECIPIENTS_RERUN, SI_EXCLUDED_DYNAMIC_RECIPIENTS, SI_PUBLICATION_EVENT_HANDLERS";
            }
        }

        protected Button hiddenSubmit;

		private void Page_Load(object sender, EventArgs e)
		{
			// An expiry of zero minutes marks the response as already stale, so a client should
			// not reuse a cached copy of this session-dependent page.
			Response.Expires = 0;
			InitializeParameters();

            // Must follow InitializeParameters, because PopulateUREControl dereferences
            // globalTargetURE and filterRecipientMappingURE, and only InitBean assigns those.
            PopulateUREControl();

		}

		/// <summary>
		/// Copies root nodes, session, view mode, columns, locales and toolbars from the two
		/// session models into the explorer controls. It then fixes the remaining display options,
		/// the style class names and the client callback names onObjSelect, cafAction and search
		/// for both controls.
		/// </summary>
		private void PopulateUREControl() 
		{
            // GlobalTargetURE 
            Parameter_Recipient_Mapping_URE.CommunicationMode           =   globalTargetURE.CommunicationMode;
            Parameter_Recipient_Mapping_URE.EnterpriseSession           =   globalTargetURE.EnterpriseSession;
            Parameter_Recipient_Mapping_URE.RootNodes                   =   globalTargetURE.RootNodes;
            Parameter_Recipient_Mapping_URE.ViewMode                    =   globalTargetURE.ViewMode;
            // The parameter explorer gets a page size of 0; only the filter explorer is later
            // given the page's ItemsPerPage.
            Parameter_Recipient_Mapping_URE.ItemsPerPage                =   0;
            Parameter_Recipient_Mapping_URE.TreeChildrenThreshold       =   globalTargetURE.TreeChildrenThreshold;
            Parameter_Recipient_Mapping_URE.CacheQueryResults           =   true;
            Parameter_Recipient_Mapping_URE.Toolbars                    =   globalTargetURE.Toolbar;
            Parameter_Recipient_Mapping_URE.ShowSuperRootNode           =   false;
            Parameter_Recipient_Mapping_URE.ShowOnlyContainerKindsInTree      =   true;
            Parameter_Recipient_Mapping_URE.ListColumns                 =   globalTargetURE.ListColumns;
            Parameter_Recipient_Mapping_URE.PreferredViewingLocale      =   globalTargetURE.PreferredViewingLocale;
            Parameter_Recipient_Mapping_URE.ProductLocale               =   globalTargetURE.ProductLocale;
            Parameter_Recipient_Mapping_URE.ShowScrollBars              =   true;
            Parameter_Recipient_Mapping_URE.ShowToolbar                 =   true;
            Parameter_Recipient_Mapping_URE.ShowSearch                  =   false;
            Parameter_Recipient_Mapping_URE.ShowNavigation              =   false;
            
            Parameter_Recipient_Mapping_URE.OnSelect                    =   "onObjSelect";
            Parameter_Recipient_Mapping_URE.AllowMultipleSelection      =   true;
            Parameter_Recipient_Mapping_URE.OnCafInvocation             =   "cafAction";
            Parameter_Recipient_Mapping_URE.OnAdvancedSearch            =    "search";
            // AppKind comes straight from the request's app-kind parameter, so a request without
            // that parameter leaves CafApplicationKind null for both explorers.
            Parameter_Recipient_Mapping_URE.CafApplicationKind          =   AppKind;
            Parameter_Recipient_Mapping_URE.RetainSelection             =   true;

            Parameter_Recipient_Mapping_URE.TableStyleClass              =    "table";
            Parameter_Recipient_Mapping_URE.RowStyleClass                =    "row";
            Parameter_Recipient_Mapping_URE.RowAlternatingStyleClass     =    "alternateRow";
            Parameter_Recipient_Mapping_URE.RowSelectedFocusedStyleClass   = "selectedFocusedRow";
            Parameter_Recipient_Mapping_URE.RowSelectedUnfocusedStyleClass =    "selectedUnfocusedRow";
            Parameter_Recipient_Mapping_URE.HeadingRowStyleClass         =    "headingRow1";
            Parameter_Recipient_Mapping_URE.CellStyleClass               =    "cell";
            Parameter_Recipient_Mapping_URE.HeaderStyleClass             =    "headingRowCell";
            Parameter_Recipient_Mapping_URE.AjaxMode                     = BusinessObjects.Ajax.Util.AjaxMode.NavigationOnly;
            Parameter_Recipient_Mapping_URE.CachingMode                  = CachingMode.AllExceptCurrent;
            Parameter_Recipient_Mapping_URE.SuperRootTitle               =   "none";

            // FilterRecipientMappingURE
            Filter_Recipient_Mapping_URE.CommunicationMode = filterRecipientMappingURE.CommunicationMode;
            Filter_Recipient_Mapping_URE.EnterpriseSession = filterRecipientMappingURE.EnterpriseSession;
            Filter_Recipient_Mapping_URE.ViewMode = filterRecipientMappingURE.ViewMode;
            Filter_Recipient_Mapping_URE.RootNodes = filterRecipientMappingURE.RootNodes;
            Filter_Recipient_Mapping_URE.ItemsPerPage = 0;    // We want ItemsPerScreen - bUt passing ItemsPerScreen below
            Filter_Recipient_Mapping_URE.TreeChildrenThreshold = filterRecipientMappingURE.TreeChildrenThreshold;
            Filter_Recipient_Mapping_URE.CacheQueryResults = true;
            Filter_Recipient_Mapping_URE.Toolbars = filterRecipientMappingURE.Toolbar;
            Filter_Recipient_Mapping_URE.ShowSuperRootNode = false;
            Filter_Recipient_Mapping_URE.ShowOnlyContainerKindsInTree       =   true;
            Filter_Recipient_Mapping_URE.ListColumns = filterRecipientMappingURE.ListColumns;
            Filter_Recipient_Mapping_URE.PreferredViewingLocale = filterRecipientMappingURE.PreferredViewingLocale;
            Filter_Recipient_Mapping_URE.ProductLocale = filterRecipientMappingURE.ProductLocale;
            Filter_Recipient_Mapping_URE.ShowToolbar = true;
            Filter_Recipient_Mapping_URE.ShowSearch = false;
            Filter_Recipient_Mapping_URE.ShowNavigation = false;
            Filter_Recipient_Mapping_URE.ShowScrollBars         =   true;
            
            Filter_Recipient_Mapping_URE.OnSelect = "onObjSelect";
            // This second assignment replaces the 0 set above, so the filter explorer ends up with
            // the page's ItemsPerPage value.
            Filter_Recipient_Mapping_URE.ItemsPerPage = ItemsPerPage;
            Filter_Recipient_Mapping_URE.AllowMultipleSelection = true;
            Filter_Recipient_Mapping_URE.OnCafInvocation = "cafAction";
            Filter_Recipient_Mapping_URE.OnAdvancedSearch = "search";
            Filter_Recipient_Mapping_URE.CafApplicationKind = AppKind;
            Filter_Recipient_Mapping_URE.RetainSelection        =   true;
            Filter_Recipient_Mapping_URE.TableStyleClass = "table";
            Filter_Recipient_Mapping_URE.RowStyleClass = "row";
            Filter_Recipient_Mapping_URE.RowAlternatingStyleClass = "alternateRow";
            Filter_Recipient_Mapping_URE.RowSelectedFocusedStyleClass = "selectedFocusedRow";
            Filter_Recipient_Mapping_URE.RowSelectedUnfocusedStyleClass = "selectedUnfocusedRow";
            Filter_Recipient_Mapping_URE.HeadingRowStyleClass = "headingRow1";
            Filter_Recipient_Mapping_URE.CellStyleClass = "cell";
            Filter_Recipient_Mapping_URE.HeaderStyleClass = "headingRowCell";
            Filter_Recipient_Mapping_URE.AjaxMode = BusinessObjects.Ajax.Util.AjaxMode.NavigationOnly;
            Filter_Recipient_Mapping_URE.CachingMode = CachingMode.AllExceptCurrent;
            Filter_Recipient_Mapping_URE.SuperRootTitle = "none";
            
		}
		
		/// <summary>
		/// The steps run in this order because each one depends on the previous. The locale is
		/// resolved first since rSet depends on it. InitBean needs rSet for sentinel strings and
		/// error text. PopulateStaticItems reads its labels from rSet.
		/// </summary>
		private void InitializeParameters() {
            
			locale = GetProductLocale(Request);
			rSet = Utility.GetResourceSet(locale);
			InitBean(Request);
			PopulateStaticItems();
		}

		private void PopulateStaticItems() {
			
			// Keeps the part of ContextPath before /AnalyticalReporting; for example,
			// /apps/AnalyticalReporting/x gives /apps. If the marker is absent, IndexOf returns -1
			// and Substring throws, so ContextPath must contain it.
			String servURL = ContextPath.Substring(0,ContextPath.IndexOf("/AnalyticalReporting"));
			// The app service URL parameter is appended as given. If it is missing, concatenating
			// null adds nothing and only the prefix remains.
			String styleSheetPath = servURL + Request[ActionHelper.APP_SERVICE_URL_PARAM];
			// The href is only added when the combined path passes IsServerRelativePath; otherwise
			// no href attribute is set here.
			if (IsServerRelativePath(styleSheetPath))
				StyleSheetLink.Attributes.Add("href",  styleSheetPath + "?service=skinning&resource=stylesheet");
			helpURL.Value = GetHelpURL();
			ts.Value = GetLastUpdateTS();
			deltaId.Value = GetTempObjectID();
			parametersLabel.Text = rSet.GetString("personalization.parameters");
			localProfilesLabel.Text = rSet.GetString("personalization.localprofiles");

		}
		
		/// <summary>
		/// Returns true only for host-relative paths. After turning backslashes into slashes, it
		/// rejects any control character or colon, which also rules out schemes such as http:, and
		/// any path that starts with // after leading spaces. Examples: /app/skin returns true;
		/// \\host\share becomes //host/share and returns false; javascript:x returns false.
		/// </summary>
		private static bool IsServerRelativePath(string url)
		{
			string path = url.Replace("\\", "/");
			foreach (char c in path)
			{
				if (char.IsControl(c) || c == ':')
					return false;
			}
			return !path.TrimStart().StartsWith("//");
		}
		
		/// <summary>
		/// On a first request, builds the whole editing model and stores it in Session. On a form
		/// submit it skips that and relies on the restore at the end. Either way, any field still
		/// null afterwards is copied from Session, so the handlers can use every field.
		/// </summary>
		protected override void InitBean(HttpRequest request)
		{
			if(!IsFormSubmit(request))
			{
				base.InitBean(request);
				EnterpriseSession session = null;
				try
				{
					// A failure to get the enterprise session is posted on the page and rethrown,
					// which stops the build before any model is stored.
					session = ActionHelper.GetEnterpriseSession(request);
				}
				catch (SDKException ee)
				{
					CreateErrorMessage(ee.Message);
					throw;
				}	
				
				// Profiles must load first, because the choice lists and DocumentGlobalTargets
				// built in CreatePublicationReport both read globalProfiles.
				GetProfilesFromInfostore(request);
                Publication pubObj = (Publication)GetInfoObject();
				ObjectRelativeIDs docIds = pubObj.Documents;
				m_currentObjKind = CeKind.FullClient;
				// Returns null when the publication has no documents. The iterator below then
				// stays null, and the report list and map end up empty but not null.
				InfoObjects reports = PopulateRptsFromInfostore(docIds, request);

				publicationReportMap = new Hashtable();

				ReportEngines fcEngines = Utility.getReportEngines(request, GetEnterpriseSession());
				IReportEngine engine = Utility.getReportEngine(request, fcEngines, BusinessObjects.Enterprise.WebUtil.CeProgID.FullClient);

				// Populate the map and list with PublicationReport objects.
				publicationReports = new ArrayList();
				
				IEnumerator iter = null;
				if (reports != null) iter = reports.GetEnumerator();
				
				while (iter != null && iter.MoveNext())
				{
					InfoObject objInfo =(InfoObject) iter.Current;
					// A report that fails to open is posted as an error, returns null and is left
					// out; the remaining documents still load.
					PublicationReport rpt = CreatePublicationReport(engine, objInfo.ID, pubObj);
					if (rpt != null)
					{
						publicationReports.Add(rpt);
						// Hashtable.Add throws on a repeated key, so each document ID must appear
						// only once in the query result.
						publicationReportMap.Add(rpt.ID, rpt);
					}
				}
				// Each part of the model is kept under its own Session key; on a later form
				// submit, InitBean reads them back by these same names.
				if (publicationReports != null) Session["publicationReports"] = publicationReports;
				if (publicationReportMap != null) Session["publicationReportMap"] = publicationReportMap;
				
				// Runs after the report list is complete because it walks publicationReports to
				// attach saved field mappings, and CreateFilterState in turn needs those fields to
				// decide visibility.
				PopulateSavedRecipientMappings();
				
				CreateFilterState();
				
				// The explorer models receive the report IDs and the map. The filter model also
				// receives filterState, so it has to be created after CreateFilterState.
				globalTargetURE = new GlobalTargetURE(request, publicationReportMap.Keys,
					publicationReportMap);
				filterRecipientMappingURE = new FilterRecipientMappingURE(request, publicationReportMap.Keys,
					publicationReportMap, filterState);
			
				if (globalTargetURE != null) Session["globalTargetURE"] = globalTargetURE;
				if (filterRecipientMappingURE != null) Session["filterRecipientMappingURE"] = filterRecipientMappingURE;
				if (filterState != null) Session["filterState"] = filterState;
				if (globalProfiles != null) Session["globalProfiles"] = globalProfiles;
			}
			
			// On a form submit every field is still null here, so the whole model comes from the
			// Session entries written on the first load. A missing entry leaves its field null.
			if (globalTargetURE == null) globalTargetURE = (GlobalTargetURE) Session["globalTargetURE"];
			if (filterRecipientMappingURE == null) filterRecipientMappingURE = (FilterRecipientMappingURE) Session["filterRecipientMappingURE"];
			if (publicationReports == null) publicationReports = (IList) Session["publicationReports"];
			if (filterState == null) filterState = (FilterViewState) Session["filterState"];
			if (publicationReportMap == null) publicationReportMap = (Hashtable) Session["publicationReportMap"];
			if (globalProfiles == null) globalProfiles = (Hashtable) Session["globalProfiles"];
			if (entMappingChoicesForFilter == null) entMappingChoicesForFilter = (IList) Session["entMappingChoicesForFilter"];
			if (dynMappingChoices == null) dynMappingChoices = (IList) Session["dynMappingChoices"];
		}
		
		/// <summary>
		/// Loads every Profile system object into globalProfiles as ID to title. The InfoObjects
		/// collection is indexed from 1, hence the loop bounds. A repeated ID would make
		/// Hashtable.Add throw, and SDK errors propagate to the caller.
		/// </summary>
		protected void GetProfilesFromInfostore(HttpRequest request)
		{
			try
			{
				globalProfiles = new Hashtable();
				InfoStore store = ClientUtils.GetInfoStore(GetEnterpriseSession(Request));
				InfoObjects profilesInfoObjects = store.Query("SELECT SI_ID, SI_NAME, SI_KIND FROM CI_SYSTEMOBJECTS WHERE SI_KIND = 'Profile'");
				for (int counter = 1; counter <= profilesInfoObjects.Count; counter++)
				{
					InfoObject profileObj = profilesInfoObjects[counter];
					int id = profileObj.ID;
					string name = profileObj.Title;
					globalProfiles.Add(id , name);
				}
			}
			catch (SDKException e)
			{
				throw e;
			}
		}
		
		/// <summary>
		/// Builds a comma-separated ID list and queries the matching report objects. For IDs 12 and
		/// 34: MoveNext, no comma on the empty string, append 12; MoveNext, add a comma, append 34;
		/// the result is 12,34. An empty ID collection returns null instead of issuing a query with
		/// an empty IN clause.
		/// </summary>
		protected InfoObjects PopulateRptsFromInfostore(ObjectRelativeIDs docIds, HttpRequest request) {
			try
			{
				InfoObjects infoObjects = null;

				if (docIds.Count == 0) return infoObjects;

				string repIds = "";
				
				for(IEnumerator iter = docIds.GetEnumerator(); iter.MoveNext(); repIds += iter.Current.ToString())
				{
					if (!repIds.Equals(""))
						repIds += ",";
				}

				if (m_currentObjKind == CeKind.FullClient)
					infoObjects = ClientUtils.GetInfoStore(GetEnterpriseSession()).Query("SELECT SI_ID, SI_NAME, SI_KIND, SI_PROCESSINFO FROM CI_INFOOBJECTS WHERE SI_KIND = 'FullClient' AND SI_ID IN (" + repIds + ")");
				else
					infoObjects = ClientUtils.GetInfoStore(GetEnterpriseSession()).Query("SELECT SI_ID, SI_NAME, SI_KIND, SI_PROCESSINFO FROM CI_INFOOBJECTS WHERE SI_KIND = 'Webi' AND SI_ID IN (" + repIds + ")");
				
				return infoObjects;
			}
			catch (SDKException e)
			{
				throw e;
			}
		}
		
		/// <summary>
		/// Wraps one document in a PublicationReport holding its selected global targets and an
		/// initially empty field list, which PopulateSavedRecipientMappings fills later. The
		/// document is opened through the engine and closed before returning. A
		/// ClientActionException or SDKException is posted on the page and yields null.
		/// </summary>
		private PublicationReport CreatePublicationReport(IReportEngine engine, int infoObjectId, Publication pubObj) {
			try {
				IDocumentInstance rpt = engine.OpenDocument(infoObjectId);
				IList reportFields = new ArrayList();

				string defaultString = rSet.GetString("personalization.not.specified");
                // Both choice lists are rebuilt for each report and saved to Session, so the
                // entries restored on a form submit are those from the last report processed.
                entMappingChoicesForFilter = CreateEnterpriseRecipientMapping(pubObj, defaultString);
                dynMappingChoices = CreateDynamicRecipientMapping(pubObj, defaultString);

				if (entMappingChoicesForFilter != null) Session["entMappingChoicesForFilter"] = entMappingChoicesForFilter;
				if (dynMappingChoices != null) Session["dynMappingChoices"] = dynMappingChoices;
				
				DocumentGlobalTargets targets = CreateDocumentGlobalTargets(pubObj, infoObjectId);
				
				rpt.CloseDocument();
				return new PublicationReport(infoObjectId, targets, reportFields);
			}
			catch (ClientActionException ce) {
				if (ce.Message == null)
					BasicPage.CreateErrorMessage(rSet.GetString("general.error.update") + ce.ToString());
				else
					BasicPage.CreateErrorMessage(ce.Message);
			}
			catch (SDKException ee)
			{
				BasicPage.CreateErrorMessage(ee.Message);
			}
			return null;
		}

        /// <summary>
        /// Returns the dynamic combo choices: the not-specified string first, then each non-null
        /// provider column name in collection order. On an SDK error the message is posted and the
        /// list built so far is returned, so the list always holds at least the default.
        /// </summary>
        protected IList CreateDynamicRecipientMapping(Publication pubObj, string defaultString)
        {
			
			IList choices = new ArrayList();
			try
			{
                choices.Add(defaultString);
				PublicationDynaRecipientProfileValueMappings mappings                       =   pubObj.GetDynamicRecipientsProfileValueMappings();
				DynamicRecipientProviderColumns colNames                                   =   mappings.getProviderColumns();
				
				System.Collections.IEnumerator iter                                               =   colNames.GetEnumerator();
				while (iter.MoveNext())
				{
					DynamicRecipientProviderColumn providerColumn                          =   (DynamicRecipientProviderColumn) iter.Current;
					String columnName                                                       =   providerColumn.ProviderColumnName;
					if (columnName != null) 
						choices.Add(columnName);
				}
			}
			catch (SDKException e)
			{
				if (e.Message == null)
					BasicPage.CreateErrorMessage(rSet.GetString("general.error.update") + e.ToString());
				else
					BasicPage.CreateErrorMessage(e.Message);
			}
			return choices;
		}
		
		/// <summary>
		/// For each report, fetches the saved enterprise and dynamic mappings for that document and
		/// turns them into ReportField entries. The two get-or-create helpers add empty entries to
		/// the publication object for documents that had none, so the later lookups never receive
		/// null.
		/// </summary>
		private void PopulateSavedRecipientMappings()
		{
			Publication pubObj =  (Publication)  GetInfoObject();
            PublicationDynaRecipientProfileValueMappings dynamicValueMappings       =   pubObj.GetDynamicRecipientsProfileValueMappings();
            DynamicRecipientPerDocProfileMappings dynamicPerDocMappings             =   dynamicValueMappings.getPerDocProfileValueMappings();
            
            
			// This is the retrieved saved profiles mappings
			PublicationDocumentProfileTargets targets = pubObj.DocProfileTargets;
			
			IEnumerator iter = publicationReports.GetEnumerator();
			while(iter.MoveNext())
			{
				PublicationReport rpt = (PublicationReport) iter.Current;
				
				int reportID = rpt.ID;
				// Get fields and mappings from dynamic recipient maps
                DynamicRecipientPerDocProfileMapping dynamicPerDocMap       =   GetDynamicRecipientPerDocProfileMapping(dynamicPerDocMappings, reportID);
                DynamicRecipientProfileValueMappings dynamicVarMappings     =   dynamicPerDocMap.GetDynamicRecipientVariableMappings();

                /////// Get Enterprise Recipients mappings from PublicationDocumentProfileTargets
                PublicationDocumentProfileTarget target                     =   GetEnterpriseRecipientProfileTarget(targets,reportID);

                PubDocumentVariableMappings staticMappings                  =   target.PublicationDocumentVariableMappings;
				PopulateSavedMapping(pubObj, reportID, staticMappings, dynamicVarMappings, rpt.ReportFields);
			}
		}
		
		/**
		 * 
		 * Create FilterState, which contains list of recipients report fields that are initially visually hidden. 
		 * A report field is determined to be hidden if it has no enterprise recipients mapping nor dynamic recipients mapping.
		 */
		private void CreateFilterState()
		{
			filterState = new FilterViewState();
            
			IEnumerator reportIter = publicationReports.GetEnumerator();
			while(reportIter.MoveNext())
			{
				PublicationReport rpt = (PublicationReport) reportIter.Current;
				
				IEnumerator fieldIter = rpt.ReportFields.GetEnumerator();
				while(fieldIter.MoveNext())
				{
					ReportField rptField = (ReportField) fieldIter.Current;
					
					// The test is a plain string comparison with the localized not-specified text
					// from rSet. An unmapped side therefore counts as unmapped only when it reads
					// back as exactly that text.
					if (rptField.GetCurrentDynamicRecipientMapping().Equals(rSet.GetString("personalization.not.specified")) &&
					    rptField.GetCurrentEnterpriseRecipientMapping().Equals(rSet.GetString("personalization.not.specified")))
					    {
						    // Do nothing
					    }
					else 
					    filterState.MakeFieldVisible(rpt.ID, rptField.Name);
				}
			}
		}
		
		/// <summary>
		/// Builds a ReportField whose current enterprise and dynamic mappings are read from the
		/// saved publication for this report and name. ClientActionException and SDKException are
		/// posted on the page and give null.
		/// </summary>
		private ReportField CreateReportField(Publication pubObj, int reportID, string displayName, String unvCuid, String dsObjectID, String dpObjectID, IList entMappingChoices, IList dynMappingChoices)
		{
			try
			{
				string currentEntFieldMapping = GetCurrentEnterpriseRecipientMapping(reportID, displayName);
				string currentDynFieldMapping = GetCurrentDynamicRecipientMapping(reportID, dpObjectID);
		
				return new ReportField(displayName, unvCuid, dsObjectID, dpObjectID, entMappingChoices, currentEntFieldMapping, dynMappingChoices, currentDynFieldMapping);
			}
			catch (ClientActionException ce) {
				if (ce.Message == null)
					BasicPage.CreateErrorMessage(rSet.GetString("general.error.update") + ce.ToString());
				else
					BasicPage.CreateErrorMessage(ce.Message);
			}
			catch (SDKException ee) {
				BasicPage.CreateErrorMessage(ee.Message);
			}
			return null;
		}

		/// <summary>
		/// Collects the document's global profile targets. Saved variable mappings with no variable
		/// name count as global targets, and each one's profile name is selected once. A
		/// VariableName read that throws counts as no name, and a profile ID missing from
		/// globalProfiles is skipped because its name is null.
		/// </summary>
		private DocumentGlobalTargets CreateDocumentGlobalTargets(Publication pubObj, int documentID)
		{
			
			DocumentGlobalTargets docGlobalTargets = new DocumentGlobalTargets(globalProfiles);
			try
			{
				PublicationDocumentProfileTargets docProfileTargets = pubObj.DocProfileTargets;
				PublicationDocumentProfileTarget docProfileTarget = GetEnterpriseRecipientProfileTarget(docProfileTargets, documentID);
				PubDocumentVariableMappings variableMappings = docProfileTarget.PublicationDocumentVariableMappings;
				
				IEnumerator iter = variableMappings.GetEnumerator();
				while (iter.MoveNext())
				{
					PubDocumentVariableMapping variableMapping = (PubDocumentVariableMapping) iter.Current;
					
					string variableName = null;
					try
					{
						variableName = variableMapping.VariableName;
					}
					catch (Exception)
					{
					}

					if (variableName == null || variableName.Equals(""))
					{
						// Don't display the global target if it's also a filter field.
						// We don't want to treat global targets as dynamic recipients filters.

						int profileID = variableMapping.ProfileID;
						string profileName = GetProfileName(pubObj, profileID);
						if (profileName != null && !docGlobalTargets.IsSelectedAlready(profileName))
							docGlobalTargets.Select(profileName);						
					}				
				}

			}
			catch (SDKException e)
			{
				BasicPage.CreateErrorMessage(e.Message);
			}
			return docGlobalTargets;
		}
		
		/// <summary>
		/// Returns the not-specified string followed by every profile name. The names come in
		/// Hashtable enumeration order, which is not guaranteed to be sorted.
		/// </summary>
		protected IList CreateEnterpriseRecipientMapping(Publication pubObj, string defaultString)
		{
			
			IList targets = new ArrayList();
			try
			{
				targets.Add(defaultString);

				foreach (String profileName in  globalProfiles.Values)
				{
						targets.Add(profileName);
				}
			}
			catch (Exception e)
			{
				if (e.Message == null)
					BasicPage.CreateErrorMessage(rSet.GetString("general.error.update") + e.ToString());
				else
					BasicPage.CreateErrorMessage(e.Message);
			}
			return targets;
		}
		
		/// <summary>
		/// True only when the parameter is exactly the lowercase string true; a value of True, or a
		/// missing parameter, counts as a first load.
		/// </summary>
		private bool IsFormSubmit(HttpRequest request)
		{
			return TRUE_STRING.Equals(request.Params[IS_FORM_SUBMIT_STRING]);
		}

		/// <summary>
		/// Reverse lookup of globalProfiles by name, ignoring case under current-culture rules.
		/// Returns 0 when nothing matches, which UpdateInfoObject treats as no profile. A null name
		/// throws once a stored name is compared; the exception is posted as a page error and 0 is
		/// returned.
		/// </summary>
		protected int GetProfileID(Publication pubObj, string profileName)
		{
			int profileID = 0;
			try
			{
				foreach (int profileId in globalProfiles.Keys)
				{
					string name = (string)globalProfiles[profileId];
					if ((name != null) && (name.ToLower().Equals(profileName.ToLower())))
					{
						profileID = profileId;
						break;
					}
				}
			}
			catch (Exception e)
			{
				if (e.Message == null)
					BasicPage.CreateErrorMessage(rSet.GetString("general.error.update") + e.ToString());
				else
					BasicPage.CreateErrorMessage(e.Message);
			}
			return profileID;
		}
		
		/// <summary>
		/// Hashtable lookup by ID: an unknown ID gives null rather than an exception.
		/// </summary>
		protected string GetProfileName(Publication pubObj, int profileID)
		{
			string profileName = null;
			try
			{
				profileName = (string)globalProfiles[profileID];
			}
			catch (Exception e)
			{
				if (e.Message == null)
					BasicPage.CreateErrorMessage(rSet.GetString("general.error.update") + e.ToString());
				else
					BasicPage.CreateErrorMessage(e.Message);
			}
			return profileName;
		}
		
		/// <summary>
		/// Finds the provider column index for a combo value, or -1. The value matches when it
		/// equals the stored name exactly or in lowercase, so Email matches a stored Email or
		/// email, but not EMAIL. The not-specified string yields -1 unless a column carries that
		/// exact name.
		/// </summary>
		protected int GetDynamicRecipientProviderColumnIndex(Publication pubObj, string columnName)
		{
			int columnIndex = -1;
			try
			{
				PublicationDynaRecipientProfileValueMappings mappings = pubObj.GetDynamicRecipientsProfileValueMappings();
				DynamicRecipientProviderColumns colNames = mappings.getProviderColumns();
				
				IEnumerator iter = colNames.GetEnumerator();
				while (iter.MoveNext())
				{
					DynamicRecipientProviderColumn providerColumn = (DynamicRecipientProviderColumn) iter.Current;
					if (columnName.ToLower().Equals(providerColumn.ProviderColumnName) ||
					    columnName.Equals(providerColumn.ProviderColumnName))
					{
						columnIndex = providerColumn.Index;
						break;
					}
				}
			}
			catch (SDKException e)
			{
				if (e.Message == null)
					BasicPage.CreateErrorMessage(rSet.GetString("general.error.update") + e.ToString());
				else
					BasicPage.CreateErrorMessage(e.Message);
			}
			return columnIndex;
		}
		
		/// <summary>
		/// Inverse of the lookup above: returns the name of the column whose Index equals the given
		/// one, or null if none does.
		/// </summary>
		protected string GetDynamicRecipientProviderColumnName(Publication pubObj, int columnIndex)
		{
			string columnName = null;
			try
			{
				PublicationDynaRecipientProfileValueMappings mappings = pubObj.GetDynamicRecipientsProfileValueMappings();
				DynamicRecipientProviderColumns colNames = mappings.getProviderColumns();
				
				IEnumerator iter = colNames.GetEnumerator();
				while (iter.MoveNext())
				{
					DynamicRecipientProviderColumn providerColumn = (DynamicRecipientProviderColumn) iter.Current;
					if (providerColumn.Index == columnIndex)
					{
						columnName = providerColumn.ProviderColumnName;
						break;
					}
				}
			}
			catch (SDKException e)
			{
				if (e.Message == null)
					BasicPage.CreateErrorMessage(rSet.GetString("general.error.update") + e.ToString());
				else
					BasicPage.CreateErrorMessage(e.Message);
			}
			return columnName;
		}
		
		/// <summary>
		/// Runs UpdateInfoObject on the current request, so posted values are folded into the model
		/// and written to the publication. Any exception is posted as a page error rather than
		/// propagated.
		/// </summary>
		protected override void SetObjectProperties()
		{
			try
			{
				UpdateInfoObject(GetRequest);
			}
			catch (Exception e)
			{
				if (e.Message == null)
					BasicPage.CreateErrorMessage(rSet.GetString("general.error.update") + e.ToString());
				else
					BasicPage.CreateErrorMessage(e.Message);
			}
		}
		
		/// <summary>
		/// Adds a field when both add parameters are present. The submitted name is replaced by an
		/// empty string, so the new row starts with an empty name, takes mappings read for that
		/// empty name, and is made visible. A non-numeric document ID makes int.Parse throw.
		/// </summary>
		private void HandleAddField(HttpRequest request)
		{
			string docIdString = request.Params.Get("addFilterFieldDocId");
			string newFieldName = request.Params.Get("addFilterFieldNewFieldName");
			
			if (docIdString != null && newFieldName != null)
			{
				newFieldName = "";
                Publication		pubObj 					= (Publication)GetInfoObject();

				string defaultString		=	rSet.GetString("personalization.not.specified");
				
				PublicationReport rpt		=	(PublicationReport) publicationReportMap[int.Parse(docIdString)];
				ReportField field			=	CreateReportField(pubObj, int.Parse(docIdString), newFieldName, null, null, null, entMappingChoicesForFilter, dynMappingChoices);
				rpt.ReportFields.Add(field);
				filterState.MakeFieldVisible(int.Parse(docIdString), newFieldName);
			}
		}
		
		/// <summary>
		/// Selects one more global profile for a document. Missing parameters or an unknown
		/// document ID leave the model unchanged.
		/// </summary>
		private void HandleAddGlobalProfile(HttpRequest request)
		{
			string docIdString = request.Params.Get("addGlobalTargetDocId");
			string newProfileName = request.Params.Get("addGlobalTargetNewName");
			
			if (docIdString == null || newProfileName == null) {
				return;
			}
			
			PublicationReport rpt = (PublicationReport) publicationReportMap[int.Parse(docIdString)];
			
			if (rpt == null)
				return;
				
			rpt.DocGlobalTargets.Select(newProfileName);
		}
		
		/// <summary>
		/// Choosing the localized remove entry unselects the old profile; any other value replaces
		/// the old profile with the new one through Reselect. Missing parameters or an unknown
		/// document are ignored.
		/// </summary>
		private void HandleChangeGlobalProfile(HttpRequest request)
		{
			string docIdString = request.Params.Get("changeGlobalTargetDocId");
			string oldProfileName = request.Params.Get("changeGlobalTargetOldName");
			string newProfileName = request.Params.Get("changeGlobalTargetNewName");
			if (docIdString == null || newProfileName == null || oldProfileName == null) {
				return;
			}
			PublicationReport rpt = (PublicationReport) publicationReportMap[int.Parse(docIdString)];
			if (rpt == null) return;
			DocumentGlobalTargets docGlobalTargets = rpt.DocGlobalTargets;
			if (newProfileName.Equals(rSet.GetString("personalization.remove"))) {
				docGlobalTargets.Unselect(oldProfileName);
			} else {
				docGlobalTargets.Reselect(oldProfileName, newProfileName);
			}
		}
		
		/// <summary>
		/// Handles two cases. The localized remove entry clears both mappings of the old field and
		/// hides it. Any other name moves both mappings from the old field to the new one, creating
		/// the new field when the report lacks it, and swaps the names in filterState. An unknown
		/// report or old field is ignored.
		/// </summary>
		private void HandleChangeField(HttpRequest request)
		{
			string docIdString = request.Params.Get("changeFilterFieldDocId");
			string oldFieldName = request.Params.Get("changeFilterFieldOldFieldName");
			string newFieldName = request.Params.Get("changeFilterFieldNewFieldName");
			
			if (docIdString == null || newFieldName == null || oldFieldName == null) {
				return;
			}
			if (newFieldName.Equals(rSet.GetString("personalization.remove"))) {
				PublicationReport rpt = (PublicationReport) publicationReportMap[int.Parse(docIdString)];
				
				if (rpt != null) 
				{
					ReportField field = (ReportField) rpt.ReportFieldsMap[oldFieldName];
					
					if (field == null) 
						return;

					field.SetCurrentEnterpriseRecipientMapping(null);
					field.SetCurrentDynamicRecipientMapping(null);
					filterState.MakeFieldHidden(int.Parse(docIdString), oldFieldName);
				}
			} else {
				PublicationReport	rpt	=	(PublicationReport) publicationReportMap[int.Parse(docIdString)];
				
				if (rpt != null) 
				{
						// Both fields are found by name in ReportFieldsMap; a field created below
						// is added through ReportFields instead.
						ReportField newField  = (ReportField) rpt.ReportFieldsMap[newFieldName];
						ReportField oldField  = (ReportField) rpt.ReportFieldsMap[oldFieldName];
						
						if (oldField == null) 
							return;
						
						if (newField == null) 
						{
                            Publication		pubObj 					= (Publication)GetInfoObject();

						    
							newField = 	CreateReportField(pubObj, int.Parse(docIdString), 
								newFieldName, 
								null, 
								null, 
								null, 
								entMappingChoicesForFilter, dynMappingChoices);
							rpt.ReportFields.Add(newField);
						}
						
						// The mappings are copied before the old field is cleared; in the opposite
						// order, empty mappings would be transferred.
						newField.SetCurrentEnterpriseRecipientMapping(oldField.GetCurrentEnterpriseRecipientMapping());
						newField.SetCurrentDynamicRecipientMapping(oldField.GetCurrentDynamicRecipientMapping());
						
						oldField.SetCurrentEnterpriseRecipientMapping(null);
						oldField.SetCurrentDynamicRecipientMapping(null);

						filterState.ReplaceField(int.Parse(docIdString), oldFieldName, newFieldName);
					
				}
			}
		}

		protected void hiddenSubmit_Click(object sender, EventArgs e)
		{
			// The hidden button's postback starts the base page's Update flow.
			Update();		
		}
		
		/// <summary>
		/// Walks each report's currently visible fields in retriever order. The position i becomes
		/// part of each combo ID, so posted values are matched to fields by their place in that
		/// visible list.
		/// </summary>
		private void UpdateMappingsFromRequest(HttpRequest request, FieldRetriever fieldRetriever, string tableKind)
		{
			IEnumerator reportIter = publicationReports.GetEnumerator();
			while (reportIter.MoveNext())
			{
				PublicationReport rpt = (PublicationReport) reportIter.Current;

				IList reportFields = fieldRetriever.GetVisibleFields(rpt);
				for (int i = 0; i < reportFields.Count; i++)
				{
					UpdateMappingsFromRequest(request, rpt.ID, i, (ReportField) reportFields[i], tableKind);
				}
			}
		}

		/// <summary>
		/// Posted combo values are applied before the add and change handlers run, because those
		/// handlers change which fields are visible. Run afterwards, the positional combo IDs would
		/// be read against a shifted field list.
		/// </summary>
		public void UpdateInternalModel(HttpRequest request) 
		{
			UpdateMappingsFromRequest(request, new ReportFieldRetriever(filterState), FILTER_TABLE_KIND);
			
			HandleAddGlobalProfile(request);
			HandleChangeGlobalProfile(request);
			HandleAddField(request);
			HandleChangeField(request);
		}
		
		
		/// <summary>
		/// Reads the two combos for one field. A parameter that is not posted keeps the field's
		/// current value, so only combos actually present in the request change the model.
		/// </summary>
		private void UpdateMappingsFromRequest(HttpRequest request, int reportId, int fieldOrder, ReportField field, String tableKind)
		{
			string entComboId = EnterpriseRecipientMappingColumn.GetComboId(tableKind, reportId, fieldOrder);
			string dynComboId = DynamicRecipientMappingColumn.GetComboId(tableKind, reportId, fieldOrder);
			
			string dynMapping = request.Params.Get(dynComboId);
			if (dynMapping != null) 
			{
				field.SetCurrentDynamicRecipientMapping(dynMapping);
			}
			
			string entMapping = request.Params.Get(entComboId);
			if (entMapping != null) 
			{
			    field.SetCurrentEnterpriseRecipientMapping(entMapping);
			}
		}
		
		/// <summary>
		/// Builds the ReportField entries for one report from saved data. Named enterprise mappings
		/// come first, each taking its own profile name as the enterprise choice. Dynamic mappings
		/// then add fields only for names not already present, compared case-sensitively, with an
		/// empty enterprise mapping. Example: an enterprise mapping on Region plus dynamic mappings
		/// on Region and City give two fields, Region and City.
		/// </summary>
		private void PopulateSavedMapping(Publication pubObj, int reportID, PubDocumentVariableMappings mappings, DynamicRecipientProfileValueMappings varMappings, IList fields)
		{
			IEnumerator iter = mappings.GetEnumerator();
			
			while(iter.MoveNext())
			{
				PubDocumentVariableMapping mapping = (PubDocumentVariableMapping) iter.Current;
				int profileID = mapping.ProfileID;

				string varName = null;
				try
				{
					varName = mapping.VariableName;
				}
				catch (Exception)
				{
				}
			
				if (varName != null && !varName.Equals(""))
				{
					string profileName = GetProfileName(pubObj, profileID);
 					string currentEntFieldMapping = GetCurrentEnterpriseRecipientMapping(reportID, varName);
					string currentDynFieldMapping = GetCurrentDynamicRecipientMapping(reportID, varName);
					ReportField reportField =   new ReportField(varName, null, null, null, entMappingChoicesForFilter, currentEntFieldMapping, dynMappingChoices, currentDynFieldMapping);
					// The mapping's own profile name overrides the enterprise value returned by
					// the case-insensitive lookup above.
					reportField.SetCurrentEnterpriseRecipientMapping(profileName);
					fields.Add(reportField);
				}
			}
			
			iter = varMappings.GetEnumerator();
			while(iter.MoveNext())
			{
				DynamicRecipientProfileValueMapping varMapping = (DynamicRecipientProfileValueMapping) iter.Current;
			
				string varName = varMapping.VariableName;

				bool exists = false;
				IEnumerator fieldIter = fields.GetEnumerator();
				while (fieldIter.MoveNext())
				{
					ReportField field = (ReportField) fieldIter.Current;
					if (field.Name.Equals(varName))
					    exists = true;
				}
				
				if (!exists && varName != null && !varName.Equals(""))
				{
					string currentDynFieldMapping = GetCurrentDynamicRecipientMapping(reportID, varName);
					ReportField reportField =   new ReportField(varName, null, null, null, entMappingChoicesForFilter, "", dynMappingChoices, currentDynFieldMapping);
					fields.Add(reportField);
				}
			}
		}
		
        /// <summary>
        /// Rewrites the publication's mappings from the model, report by report. It clears the
        /// saved dynamic and static mappings, re-adds the selected global targets, then re-adds
        /// each field's enterprise and dynamic mappings, and finally drops the per-document dynamic
        /// entry if it ended up empty. Failures to clear are ignored.
        /// </summary>
        private void UpdateInfoObject(HttpRequest request)
        {
			// Posted values are folded into the model first, so what gets written reflects this
			// request.
			UpdateInternalModel(request);

			Publication pubObj = (Publication) GetInfoObject();			

            PublicationDynaRecipientProfileValueMappings dynamicValueMappings       =   pubObj.GetDynamicRecipientsProfileValueMappings();
            DynamicRecipientPerDocProfileMappings dynamicPerDocMappings             =   dynamicValueMappings.getPerDocProfileValueMappings();
            
			PublicationDocumentProfileTargets targets = pubObj.DocProfileTargets;
			
			IEnumerator iter = publicationReports.GetEnumerator();
			while(iter.MoveNext())
			{
				PublicationReport rpt = (PublicationReport) iter.Current;
				
				int reportID = rpt.ID;
				
                //////// Get field maps from PublicationDynRecipientMaps
                DynamicRecipientPerDocProfileMapping dynamicPerDocMap       =   GetDynamicRecipientPerDocProfileMapping(dynamicPerDocMappings, reportID);
                DynamicRecipientProfileValueMappings dynamicVarMappings     =   dynamicPerDocMap.GetDynamicRecipientVariableMappings();
                try
                {
                    dynamicVarMappings.Clear();
                }
                catch(Exception)
                {
                    // ignore
                }
                
				// Remove old profiles targets
				PublicationDocumentProfileTarget target                     =   GetEnterpriseRecipientProfileTarget(targets,reportID);
                PubDocumentVariableMappings staticMappings                  =   target.PublicationDocumentVariableMappings;
				try   
				{
				    staticMappings.Clear();
				}
				catch(Exception)
				{
				    // ignore
				}

                // Static profile targets
                //////// Add new profiles targets
				IEnumerator targetIter = rpt.DocGlobalTargets.GetSelected().GetEnumerator();
				while (targetIter.MoveNext())
				{
					string selected = (string) targetIter.Current;

					// Names not found in globalProfiles give 0 and are skipped. These static
					// mappings carry only a profile ID and no variable name, which is how
					// CreateDocumentGlobalTargets recognises global targets on the next load.
					int profileID = GetProfileID(pubObj, selected);
					if ( profileID != 0 ) {
                        PubDocumentVariableMapping mapping                       =   staticMappings.Add();
                        mapping.ProfileID                                       =   profileID;
					}
				}
				
                //////// Add (or remove) per job field maps.
				IEnumerator fieldIter = rpt.ReportFields.GetEnumerator();
				while (fieldIter.MoveNext())
				{
					ReportField field = (ReportField) fieldIter.Current;
					
					string varName = field.Name;
					string parentID = field.DpObjectID;
  					string currentEntFieldMapping = field.GetCurrentEnterpriseRecipientMapping();
					string currentDynFieldMapping = field.GetCurrentDynamicRecipientMapping();
                    
                    // Find an available field map key.
                    int nextAvailableMapIndex = GetNextAvailableMapIndex(dynamicVarMappings, varName);
                    
                    // After the Clear above the collection starts empty, so successive mapped
                    // fields get indexes 1, 2, 3 as Count grows. A field whose dynamic combo holds
                    // the not-specified text gets -1 here and takes the delete branch.
                    int providerColumnIndex = GetDynamicRecipientProviderColumnIndex(pubObj, currentDynFieldMapping);
                    DynamicRecipientProfileValueMapping dynamicMapping;
                    if (providerColumnIndex > -1) {
                        dynamicMapping                                              =   dynamicVarMappings.Add();
                        dynamicMapping.Index                                        =   nextAvailableMapIndex;
                        dynamicMapping.VariableName                                 =   varName;
                        dynamicMapping.ProviderColumnIndex                          =   providerColumnIndex;
                    } else {
                        try {
                            // When no mapping has this name the lookup returns null, and any
                            // failure from Delete is swallowed.
                            dynamicVarMappings.Delete(GetNextAvailableDynamicRecipientProfileMapping(dynamicVarMappings,varName));     // Nuke old mapping.
                        } catch(Exception) {
                        }
                    }
                    
					// The enterprise side follows the same add-or-delete pattern, keyed by a
					// positive profile ID. An existing mapping for the name is reused, and the
					// field's universe CUID and data source object ID are stored with it.
					int entProfileID                                                    =   GetProfileID(pubObj, currentEntFieldMapping);
					PubDocumentVariableMapping mapping                                  =   GetAvailableDocumentVariableMapping(staticMappings, varName);
                    if (entProfileID > 0) {
					    if (mapping == null)
						    mapping                                                     =   staticMappings.Add();

						mapping.ProfileID                                               =   entProfileID;
						mapping.VariableName                                            =   varName;
						mapping.MultilingualUniverseCUID                                =   field.UnvCuid;
						mapping.MultilingualVariableID                                  =   field.DsObjectID;
                    } else {
						try
						{
						    staticMappings.Delete(mapping);           // Nuke old mapping.
						}
						catch(Exception)
						{
						}
					}
				}
				
				// If there are no mappings for a report, remove it completely, 
				if (dynamicVarMappings.Count == 0)
				{
					try
					{
						// Removes the per-document dynamic entry that
						// GetDynamicRecipientPerDocProfileMapping may have created, so a report
						// without dynamic mappings leaves no entry behind; errors are ignored.
						dynamicPerDocMappings.Delete(dynamicPerDocMap);
					}
					catch(Exception)
					{
					}
				}
				
			}
		}

		/// <summary>
		/// Finds the saved enterprise mapping for a field name, ignoring case, and returns its
		/// profile name. It returns null when no named mapping matches or the profile ID is not
		/// positive. Fetching the target creates an empty one for the document if it was missing.
		/// </summary>
		private string GetCurrentEnterpriseRecipientMapping(int reportID, string fieldName)
		{
			string currentEntFieldMapping = null;
			int profileID = 0;
            Publication pubObj = (Publication)GetInfoObject();

			PublicationDocumentProfileTargets targets = pubObj.DocProfileTargets;
			
				PublicationDocumentProfileTarget target = GetEnterpriseRecipientProfileTarget(targets, reportID);
				PubDocumentVariableMappings mappings = target.PublicationDocumentVariableMappings;
				IEnumerator iter = mappings.GetEnumerator();
				while (iter.MoveNext())
				{
					PubDocumentVariableMapping mapping = (PubDocumentVariableMapping) iter.Current;
										
					string varName = null;
					try
					{
						varName = mapping.VariableName;
					}
					catch (Exception)
					{
					}
				
					if (varName != null && varName.ToLower().Equals(fieldName.ToLower()))
					{
						profileID = mapping.ProfileID;
						break;
					}
				}
			
			if ( profileID > 0)
				currentEntFieldMapping = GetProfileName(pubObj, profileID);
			
			return currentEntFieldMapping;
		}
		
		/// <summary>
		/// Finds the saved dynamic mapping for a field name, ignoring case, and turns its provider
		/// column index into a column name. A Find that throws, a null name or no match returns
		/// null.
		/// </summary>
		private string GetCurrentDynamicRecipientMapping(int reportID, string fieldName)
		{
			string currentDynFieldMapping = null;
			int columnIndex = -1;
			Publication pubObj = (Publication)GetInfoObject();
			PublicationDynaRecipientProfileValueMappings mappings = pubObj.GetDynamicRecipientsProfileValueMappings();
			
			DynamicRecipientPerDocProfileMappings docRecipientProfileMappings = mappings.getPerDocProfileValueMappings();
			DynamicRecipientPerDocProfileMapping docRecipientProfileMapping = null;
			try
			{
				docRecipientProfileMapping = docRecipientProfileMappings.Find(reportID);
			}
			catch (Exception)
			{
				docRecipientProfileMapping = null;
			}
			
			if (docRecipientProfileMapping != null && fieldName != null)
			{
				DynamicRecipientProfileValueMappings varMappings = docRecipientProfileMapping.GetDynamicRecipientVariableMappings();
				IEnumerator iter = varMappings.GetEnumerator();
				while (iter.MoveNext())
				{
					DynamicRecipientProfileValueMapping varMapping = (DynamicRecipientProfileValueMapping) iter.Current;
					
					if (varMapping.VariableName.ToLower().Equals(fieldName.ToLower()))
					{
						columnIndex = varMapping.ProviderColumnIndex;
						break;
					}
				}
			}
			
			if (columnIndex > -1)
				currentDynFieldMapping = GetDynamicRecipientProviderColumnName(pubObj, columnIndex);
			
			return currentDynFieldMapping;
		}

		/// <summary>
		/// Get-or-create: a document without a profile target gets a new one added to the
		/// publication and tagged with its document ID, so callers never receive null.
		/// </summary>
		private PublicationDocumentProfileTarget GetEnterpriseRecipientProfileTarget (PublicationDocumentProfileTargets targets, int reportID) 
		{
            PublicationDocumentProfileTarget target                	=   targets.getDocProfileTarget(reportID);
            if ( target == null ) {    
				target = targets.Add(reportID);
				target.DocumentID		=	reportID;
			}
            return target;
		}

        /// <summary>
        /// Get-or-create for the per-document dynamic mapping. A Find that throws is treated as not
        /// found, and the new entry records the report as its source document.
        /// </summary>
        private DynamicRecipientPerDocProfileMapping GetDynamicRecipientPerDocProfileMapping(DynamicRecipientPerDocProfileMappings dynamicMappings, int reportID)
        {
			DynamicRecipientPerDocProfileMapping dynamicMapping;
			try
			{
                dynamicMapping                                              =   dynamicMappings.Find(reportID);
			}
			catch (Exception)
			{
               dynamicMapping                                               =   null;
			}
			
			if (dynamicMapping == null)
			{
                dynamicMapping											    =	dynamicMappings.Add();
                dynamicMapping.SourceDocumentID								=	reportID;
			}
            return dynamicMapping;
        }
        
        /// <summary>
        /// Returns the Index of an existing mapping with the same name, ignoring case, or Count +
        /// 1. With Region at 1 and Country at 2, region gives 1 and City gives 3. A matching
        /// mapping whose Index is 0 is treated as not found.
        /// </summary>
        private int GetNextAvailableMapIndex(DynamicRecipientProfileValueMappings varMappings, string variableName)
        {
            int nextIndex                                               =   0;
			IEnumerator iter = varMappings.GetEnumerator();
			while (iter.MoveNext())
			{
				DynamicRecipientProfileValueMapping varMapping = (DynamicRecipientProfileValueMapping) iter.Current;
					
				// It exists, so we replace it.
				if (varMapping.VariableName.ToLower().Equals(variableName.ToLower()))
				{
					nextIndex	=	varMapping.Index;
					break;
				}
			}
			                 

			// Not found, return the next highest field map number.
			if (nextIndex > 0)
			    return nextIndex;
            else
            {
			    return varMappings.Count + 1;
            }
        }

		/// <summary>
		/// Returns the first mapping whose name matches, ignoring case, or null; UpdateInfoObject
		/// uses it to pick the dynamic entry to delete.
		/// </summary>
		private DynamicRecipientProfileValueMapping GetNextAvailableDynamicRecipientProfileMapping(DynamicRecipientProfileValueMappings varMappings, string variableName)
		{
			DynamicRecipientProfileValueMapping mappingFound                =   null;
			IEnumerator iter = varMappings.GetEnumerator();
			while (iter.MoveNext())
			{
				DynamicRecipientProfileValueMapping varMapping = (DynamicRecipientProfileValueMapping) iter.Current;
					
				// It exists, so we replace it.
				if (varMapping.VariableName.ToLower().Equals(variableName.ToLower()))
				{
					mappingFound	=	varMapping;
					break;
				}
			}
			return mappingFound;
		}

		/// <summary>
		/// Same search over static mappings, except that a VariableName read that throws or yields
		/// null counts as no match.
		/// </summary>
		private PubDocumentVariableMapping GetAvailableDocumentVariableMapping(PubDocumentVariableMappings varMappings, string variableName)
		{
			PubDocumentVariableMapping mappingFound = null;
			IEnumerator iter = varMappings.GetEnumerator();
			while (iter.MoveNext())
			{
				PubDocumentVariableMapping varMapping = (PubDocumentVariableMapping) iter.Current;
				
				string varName = null;
				try
				{
					varName = varMapping.VariableName;
				}
				catch (Exception)
				{
				}
				
				// It exists, so we replace it.
				if (varName != null && varName.ToLower().Equals(variableName.ToLower()))
				{
					mappingFound = varMapping;
					break;
				}
			}
			return mappingFound;
		}
		
		/// <summary>
		/// Defaults to the publication kind unless the validated request data carries a new-object
		/// kind parameter.
		/// </summary>
		public string GetObjectKind() {
			string objectKind = CeKind.PUBLICATION;
			if (validatedRequestData.ContainsKey(ActionHelper.NEWINFOOBJECT_KIND_PARAM))
				objectKind = ((ValidParameter) validatedRequestData.Get(ActionHelper.NEWINFOOBJECT_KIND_PARAM)).StringValue;
			return objectKind;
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
		/// Looks the ID up in res.ARResources and decodes it with StringFromCSharpLiteral. When
		/// Session holds a PersonalizationBean under personBean, that resolved text, not the ID, is
		/// passed to its GetResourceString; otherwise the text is returned as is.
		/// </summary>
		public static new string GetString(string resourceId)
		{
			resourceId = Utility.StringFromCSharpLiteral(rm.GetString(resourceId));
			
			object req = System.Web.HttpContext.Current.Request;
			if (!(req is HttpRequest))
				return resourceId;
			
			object bean = System.Web.HttpContext.Current.Session["personBean"];
			if (!(bean is PersonalizationBean))
				return resourceId;
			
			return ((PersonalizationBean) bean).GetResourceString(resourceId);
		}
		
		/// <summary>
		/// Same flow, but the text comes from the locale's ActionResourceSet and is not
		/// literal-decoded.
		/// </summary>
		public static new string GetString(string resourceId, CultureInfo locale)
		{
			ActionResourceSet rSet = Utility.GetResourceSet(locale);
			resourceId = rSet.GetString(resourceId);
			
			object req = System.Web.HttpContext.Current.Request;
			if (!(req is HttpRequest))
				return resourceId;
			object bean = System.Web.HttpContext.Current.Session["personBean"];
			if (!(bean is PersonalizationBean))
				return resourceId;
			
			return ((PersonalizationBean) bean).GetResourceString(resourceId);
		}
		
		/// <summary>
		/// HelpUrl, DeltaID and TS wrap hidden inputs that PopulateStaticItems fills on every load.
		/// </summary>
		public string HelpUrl
		{
			get
			{
				return helpURL.Value;
			}
			set
			{
				this.helpURL.Value = value;
			}
		}
		
		public string DeltaID
		{
			get
			{
				return deltaId.Value;
			}
			set
			{
				this.deltaId.Value = value;
			}
		}
		
		public string TS
		{
			get
			{
				return ts.Value;
			}
			set
			{
				this.ts.Value = value;
			}
		}

		public BusinessObjects.Components.Explorer.UI.CommunicationModeEnum CommunicationMode
		{
			get
			{
				// Always HTTP, whereas the explorer controls take their communication mode from
				// the session models.
				return CommunicationModeEnum.HTTP;		
			}
		}
		
		
		public int ItemsPerPage
		{
			get
			{
				return itemsPerPage;
			}
		}


		/// <summary>
		/// Returns the same page-size field as ItemsPerPage, not a separate threshold; the
		/// explorers take their thresholds from the session models.
		/// </summary>
		public int TreeChildrenThreshold
		{
			get
			{
				return itemsPerPage;
			}
		}
		
		public string AppKind {
			get {
				// Read from the current request on each access; null when the app-kind parameter
				// is absent.
				return BasicPage.GetRequest.Params[ActionHelper.APP_KIND_PARAM]; 
			}
		}
		
		protected bool IsBulkAction
		{
			get
			{
				return false;
			}
		}
		
		public string Title
		{
			get
			{
				// Title and TitleLabel both return the publication object's title.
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
		
		public IList PublicationReports {
			get {
				return publicationReports;
			}
			// The setter replaces only the field; the Session entry keeps the list stored in
			// InitBean.
			set {
				publicationReports = value;
			}
		}
		
		public string ContextPath {
			get {
				return GetContextPath();
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{	//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// The handlers are wired before base initialization. The Load handler is what triggers
			// InitializeParameters and the explorer setup.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
			this.Parameter_Recipient_Mapping_URE.Error += new BusinessObjects.WebControls.Explorer.Events.ErrorEventHandler(this.Parameter_Recipient_Mapping_URE_Error);
			this.hiddenSubmit.Click += new EventHandler(this.hiddenSubmit_Click);
			this.Parameter_Recipient_Mapping_URE.Refresh += new BusinessObjects.WebControls.Explorer.Events.BasicRepositoryExplorerHandler(this.Parameter_Recipient_Mapping_URE_Refresh);
			
			this.Filter_Recipient_Mapping_URE.Error += new BusinessObjects.WebControls.Explorer.Events.ErrorEventHandler(this.Filter_Recipient_Mapping_URE_Error);
			this.Filter_Recipient_Mapping_URE.Refresh += new BusinessObjects.WebControls.Explorer.Events.BasicRepositoryExplorerHandler(this.Filter_Recipient_Mapping_URE_Refresh);
        }
		#endregion
		
		
		private void Parameter_Recipient_Mapping_URE_Error(object source, ErrorEventArgs e)
		{
		}
        private void Filter_Recipient_Mapping_URE_Error(object source, ErrorEventArgs e)
        {
        }
		private void Parameter_Recipient_Mapping_URE_Refresh(object sender, BasicRepositoryExplorerEventArgs args)
		{
			// A refresh of either explorer folds the posted combo values and add, change and
			// remove actions into the session model, without writing anything to the publication.
			UpdateInternalModel(this.Request);
		}

        private void Filter_Recipient_Mapping_URE_Refresh(object sender, BasicRepositoryExplorerEventArgs args)
        {
            UpdateInternalModel(this.Request);
        
        }
    }
}
