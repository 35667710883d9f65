/*
 * Serves a page that chooses how and where a scheduled document is delivered: managed inbox,
 * unmanaged disk, FTP or SMTP, in one of six formats. Page_Load resolves the target object and an
 * ActionSequence, optionally backed by a temp DeltaStore that carries edits between steps, and
 * keeps a FullClientDestinationFormat bean in session state. UpdateBeanFromRequest copies posted
 * values into the bean, and the posted command then refreshes availability, searches inboxes,
 * cancels, or writes the bean into the object's scheduling destinations. LoadDestination and
 * InitBeanFromCMS read stored destinations back into the bean. Destination arrays share the DEST_*
 * slot layout, and format arrays share GetFormatIdx's order.
 */
namespace BusinessObjects.AnalyticalReporting.PlatformActions.DeskI_Destination {
	using System;
	using System.Web;
	using System.Collections;
	using System.Text;

	using BusinessObjects.Enterprise.WebUtil;
	using BusinessObjects.Enterprise.WebUtil.clientaction;
	using BusinessObjects.Enterprise.WebUtil.components.clientaction;
	using CrystalDecisions.Enterprise;
	using CrystalDecisions.Enterprise.Dest;
	using BusinessObjects.Enterprise.Desktop;
	using BusinessObjects.Enterprise.Dest;
	using BusinessObjects.AnalyticalReporting.Shared;
	using BusinessObjects.AnalyticalReporting.tools;

	/// <summary>
	/// ASP.NET page for the destination and format step; its public fields are filled by Page_Load
	/// on each request.
	/// </summary>
	public class DeskiDestinationFormatAction:CheckSessionAction {
	   

	    /// <summary>
	    /// Starts as Request.ApplicationPath; once the action sequence is resolved it is replaced
	    /// by the current action's ContextPath, which the done and cancel callbacks and the second
	    /// rpContext calculation then use.
	    /// </summary>
	    public string contextPath = "";
	    /// <summary>
	    /// Derived from the initial contextPath only, so it keeps the application root even after
	    /// contextPath is replaced.
	    /// </summary>
	    public string strViewerContextPath = "";
	    /// <summary>
	    /// Parent of the application path: for "/a/b" LastIndexOf('/') gives "/a", and for a
	    /// single-segment path such as "/app" the result is the empty string.
	    /// </summary>
	    public string warFilePath = "";

	    /// <summary>
	    /// Raw command parameter from the request; the session entry under the same key is reset at
	    /// the start of Page_Load and may later be set to "showOptions".
	    /// </summary>
	    public string cmd = "";
	    /// <summary>
	    /// Part of the path from ActionHelper.GetContextPath that comes before the context path;
	    /// empty when that path is empty. It prefixes the image URLs and the next action's URL.
	    /// </summary>
	    public string rpContext = "";
	    /// <summary>
	    /// Skinning service URL ending in "img="; imgPlus and imgMinus append an image name to it.
	    /// </summary>
	    public string imgUrl = "";
	    public string imgPlus = "";
	    public string imgMinus = "";
	    /// <summary>
	    /// Language taken from the locale, forced to "en" when that language is not installed.
	    /// </summary>
	    public string strLanguage = "";

	    /// <summary>
	    /// Names and values of hidden inputs; rebuilt on every Page_Load.
	    /// </summary>
	    public Hashtable hiddenInputToRender = null;
        /// <summary>
        /// Localized strings for the resolved locale, used to label the formats and destinations.
        /// </summary>
        protected ActionResourceSet bundle = null;

	    /// <summary>
	    /// Mask shown in place of a stored disk or FTP password. When the bean still holds exactly
	    /// this value on save, SetEachFinalDestination leaves the plugin's password untouched, so
	    /// an unchanged form keeps the stored password.
	    /// </summary>
	    protected static string DEFAULT_PASSWORD = "********";

	    /// <summary>
	    /// Plugin names to load. The length of this array sizes every DestOption array and caps how
	    /// many plugins QueryDestinationPlugins and RemovePasswords read. The slot each plugin gets
	    /// comes from the DEST_* constants, not from the order of this array.
	    /// </summary>
	    protected static string[] pluginsToLoad = {CeProgID.DISKUNMANAGED,
	                                               CeProgID.SMTP,
	                                               CeProgID.FTP,
	                                               CeProgID.MANAGED_DEST
	                                              };
	    /// <summary>
	    /// Slot indexes shared by every DestOption array and by SelectedUseDefaults and
	    /// SelectedDeliverPerUser; GetIndexFromPlugin maps a plugin name to one of them. Position j
	    /// in one document's destinations therefore means the same plugin as position j in
	    /// bean.SelectedDestinations.
	    /// </summary>
	    private static int DEST_MANAGED = 0;
	    private static int DEST_UNMANAGED = 1;
	    private static int DEST_FTP = 2;
	    private static int DEST_SMTP = 3;



        /// <summary>
        /// Runs on each request. In order, it resolves the locale and paths, finds the temp
        /// DeltaStore and the target object and replays stored edits, restores or builds the
        /// ActionSequence, reuses the session bean or builds a new one, applies the posted form,
        /// and then acts on the command. Schedule writes the destinations and either commits the
        /// object or saves a delta and moves to the next action; cancel deletes the temp store.
        /// Except on cancel or a denied schedule, it ends by saving the bean, the temp store and
        /// the display flags in session for the next post.
        /// </summary>
        void Page_Load(object sender, EventArgs e)
        {
            // Clears the session command, so only the chgDest and doSearch branches below, which
            // add "showOptions" again, leave it set for this request.
            HttpContext.Current.Session[ActionHelper.CMD_PARAM] = "";

            Utils utils = new Utils();

            EnterpriseSession enterpriseSession = ActionHelper.GetEnterpriseSession(Request);
            System.Globalization.CultureInfo localeToUse = ActionHelper.GetLocale(Request, enterpriseSession);
	        
            bundle = Utility.GetResourceSet(localeToUse);
            strLanguage = Utility.getSupportedLanguage(localeToUse, 1);
            // Falls back to English when the language derived from the locale is not installed.
            if (false == utils.IsInstalledLanguage(strLanguage))
                strLanguage = "en";

            contextPath = Request.ApplicationPath;
            strViewerContextPath = contextPath + "/Viewer";
            warFilePath = contextPath.Substring(0, contextPath.LastIndexOf('/'));

            cmd = Request[ActionHelper.CMD_PARAM];

			// Get the context we need to render as the base for everything we spiral out
			string cpath = ActionHelper.GetContextPath (Request, contextPath);
			// GetContextPath may return null; treating that as empty leaves rpContext empty.
			if (cpath == null) cpath = "";
			rpContext = "";
			// Keeps the part of cpath before the first occurrence of contextPath: with cpath
			// "/portal/app/x" and contextPath "/app", rpContext becomes "/portal".
			if (cpath.Length > 0)
            {
                // Path including default app name for the preference portal was sliced off
                // return the default app context path and stick the directory in
                rpContext = cpath.Substring( 0, cpath.IndexOf( contextPath ) );
            }

            // Built as rpContext, then the posted service URL, then the query: a prefix "/p" and a
            // service "/svc" give "/p/svc?service=skinning&resource=img&img=".
            imgUrl = rpContext + Request[ActionHelper.APP_SERVICE_URL_PARAM] + "?" +
                       "service=skinning&resource=img&img=";
            imgPlus = imgUrl + "img.list.plus";
            imgMinus = imgUrl + "img.list.minus";


            // Render these as hidden parameters used to resurrect the context through the strange JS 
            // life cycle when submitting the form
            hiddenInputToRender = new Hashtable ();
            // The command is posted back empty and serializedBean is echoed, so the next post
            // carries serializedBean and Page_Load reuses the session bean instead of rebuilding
            // it.
            hiddenInputToRender.Add (ActionHelper.CMD_PARAM, "");
            hiddenInputToRender.Add ("serializedBean", Request["serializedBean"]);


			DeltaStore tempObj = null;
			CrystalDecisions.Enterprise.InfoObject objInfo = null;
			bool isNewDeltaStoreObject = false;
			bool isComponent = false;
			ITraversalLogic traversalLogic = TraversalLogic.GetInstance();
			InfoStore store = GetInfoStore (Request, Response);
			ActionSequence actionSequence;
			CrystalDecisions.Enterprise.InfoObjects tempObjInfo;
			CrystalDecisions.Enterprise.InfoObject tempInfoObject;
			CrystalDecisions.Enterprise.InfoObjects objsInfo = null;
            string objId;


            // A missing temp object ID becomes 0. When the lookup finds nothing, tempObj stays
            // null and the request runs without a delta store.
            int[] tempObjIds = new int[] { int.Parse( Request[ActionHelper.TEMPOBJID_PARAM] ?? "0" ) };
            tempObjInfo = traversalLogic.GetInfoObjects( store, tempObjIds, Utility.TEMPOBJ_PROPS );
            tempInfoObject = null;
            tempObj = null;

            // The InfoObjects collections here are indexed from 1, so [1] is the first object.
            // SetupProperties is called before any stored delta or parameter is read from the
            // store.
            if ( tempObjInfo.Count > 0 )
            {
                tempInfoObject = tempObjInfo[1];
                tempObj = ( DeltaStore ) tempInfoObject;
                tempObj.SetupProperties();
            }

            isNewDeltaStoreObject = false;
            objsInfo = null;

            // The object ID comes through ActionHelper.GetParameter, which is given the delta
            // store as well as the request; every later form value is read the same way.
            objId = ActionHelper.GetParameter( Request, tempObj, ActionHelper.OBJID_PARAM );

            string objectQueryProps = "SI_ID, SI_CUID, SI_NAME, SI_PROCESSINFO, SI_SCHEDULEINFO, SI_COMPONENT, SI_PARENTID, SI_INSTANCE, SI_SCHEDULE_STATUS, SI_OWNERID, SI_PROGID, SI_PROGID_MACHINE, SI_UPDATE_TS, SI_DEFAULT_DESTINATION_PLUGIN_FORMATS, SI_LOC_NAMES, SI_LOC_ORIGINAL_LOCALE ";
            // Searches the application, system and info-object tables for the one ID. Quotes in
            // objId are doubled by EscapeQueryValue so the value stays inside the quoted literal.
            Query query = new Query( objectQueryProps, "CI_APPOBJECTS, CI_SYSTEMOBJECTS, CI_INFOOBJECTS",
                                     String.Concat("SI_ID='", EscapeQueryValue(objId), "'"), null );

            objsInfo = traversalLogic.GetInfoObjects( store, query );
            // no object found
            if( objsInfo.Count==0 ) {

                // An ID that matches no object stops the page with InvalidObjectIDException before
                // any session state is written.
                throw new BusinessObjects.Enterprise.Exception.SDKException.InvalidObjectIDException(objId);
            } //If InfoObject is not Found.

            objInfo = objsInfo[1];
            actionSequence = null;

            // With a delta store, edits saved by earlier steps under this object's CUID are
            // replayed onto the freshly queried object, and the sequence is restored from the
            // store instead of being rebuilt.
            if ( tempInfoObject != null )
            {
                tempObj  = ( DeltaStore ) tempInfoObject;
                string storedDeltaContents = tempObj.GetStoredDelta( objInfo.CUID );
                if ( storedDeltaContents != null )
                    objInfo.ApplyDelta( storedDeltaContents );

                // The action ID must parse as an integer; a missing or non-numeric value makes
                // int.Parse throw.
                actionSequence =
                        new ActionSequence
                            (
                            tempObj,
                            int.Parse( ActionHelper.GetParameter( Request, tempInfoObject, ActionHelper.ACTION_ID_PARAM ) ),
                            ActionHelper.GetParameter( Request, tempInfoObject, ActionHelper.CONTEXT_PARAM )
                            );
            }
            else
            {
                // Without a delta store, the sequence is built from the request: the action ID,
                // the context, the app kind, the parsed object IDs and the page Locale.
                actionSequence =
                    new ActionSequence
                        (
                        int.Parse( ActionHelper.GetParameter( Request, tempInfoObject, ActionHelper.ACTION_ID_PARAM ) ),
                        ActionHelper.GetParameter( Request, tempInfoObject, ActionHelper.CONTEXT_PARAM ),
                        Request.Params.Get( ActionHelper.APP_KIND_PARAM ),
                        store, ActionHelper.ParseObjIds( ActionHelper.GetParameter( Request, tempInfoObject, ActionHelper.OBJID_PARAM ) ),
                        Locale
                        );

                // A temp DeltaStore is created only when later steps need shared state: the
                // sequence has more than one action, or it runs in the "singlepage" context. The
                // store is placed in the session folder, titled "temp" plus its ID, given the
                // sequence and saved before the page continues.
                if ( !actionSequence.IsSingleAction() || "singlepage".Equals(actionSequence.Context) )
                {
                    CrystalDecisions.Enterprise.PluginInfo pinfo = store.PluginManager.GetPluginInfo("CrystalEnterprise.DeltaStore");
                    tempInfoObject = tempObjInfo.Add(pinfo);
                    tempObj = ( DeltaStore ) tempInfoObject;
                    tempObj.ParentID = store.SessionFolderID;
                    tempObj.Title = "temp" + tempObj.ID;
                    actionSequence.Store( tempObj, store );
                    tempObj.Save();
                }
            }

			// get the new context from the current action in the sequence
			contextPath = actionSequence.CurrentAction().ContextPath;

			// Get the context we need to render as the base for everything we spiral out
			cpath = ActionHelper.GetContextPath (Request, contextPath);
			// rpContext is recomputed against the current action's context path with the same
			// prefix rule as above, so later URLs are built from this action's path.
			if (cpath == null) cpath = "";
			rpContext = "";
			if (cpath.Length > 0)
			{
				// Path including default app name for the preference portal was sliced off
				// return the default app context path and stick the directory in
				rpContext = cpath.Substring( 0, cpath.IndexOf( contextPath ) );
			}

            // Stores the current action's help URL in session for this request.
            HttpContext.Current.Session["helpURL"] = actionSequence.CurrentAction().HelpUrl;

            // create destination format for plugins
            FullClientDestinationFormat bean = new FullClientDestinationFormat ();

            //this is a new instance of the destination page. need to make
            //sure we have a bean to work with.
            string serializedBean = ActionHelper.GetParameter (Request, tempObj, "serializedBean");
            // The session bean is reused only when the form posted serializedBean and a bean
            // already exists in session; otherwise a new bean is filled from the object.
            if (serializedBean != null && HttpContext.Current.Session["bean"] != null)
            {
                // only get the PluginInfoWrappers from the seralize bean
                bean = (FullClientDestinationFormat) HttpContext.Current.Session["bean"];
                // On this path isComponent comes from the stored bean, because SI_COMPONENT is
                // read only when a bean is built.
                if (bean != null)
                    isComponent = bean.IsIsComponent;
            }
            else
            {
                // A fresh bean describes exactly one document, the target object, with the six
                // format slots and four destination slots built by SetDestinations.
                ArrayList documents = new ArrayList ();
                int objID = objInfo.ID;
                bean.Current_docID = objID;
                string title = objInfo.Title;
                FullClientDestinationFormat.DocumentWrapper currentDoc = new FullClientDestinationFormat.DocumentWrapper (objID, objInfo, title, null, false);
                SetDestinations (currentDoc, bundle);
                documents.Add (currentDoc);

                // SI_COMPONENT must hold a boolean. A component object later skips
                // SetFinalDestination and may not set a destination.
                if ((bool)objInfo.Properties ["SI_COMPONENT"].Value) 
                    isComponent = true;
                bean.IsComponent = isComponent;

                // Plugins are queried only when the bean has none yet; a bean reused from session
                // keeps the plugins it already holds.
                if (bean.DestinationPlugins == null)
                {
                    QueryDestinationPlugins (bean, Request);
                }

                // set default format, file name
                bean.CurrentFormat = InfoStore.CeKind.FullClient;
                bean.Documents = documents;
                HttpContext.Current.Session.Add ("bean.documents", bean.Documents);
                // When serializedBean was posted but no session bean existed, the stored schedule
                // settings are loaded right away.
                if (serializedBean != null)
                    InitBeanFromCMS (objInfo, bean, Request);
            }
            // Form values are applied to the bean on every request, before the command branches
            // below act on them.
            UpdateBeanFromRequest (tempObj, bean, Request, objsInfo);
            String okOrCancel = ActionHelper.GetParameter(Request, tempObj, "okOrCancel");
            String cmdMultiFormat = ActionHelper.GetParameter(Request, tempObj, "cmdMultiFormat");

            // cmdMultiFormat is checked before okOrCancel, so a document or destination change in
            // the same post takes priority over search, schedule or cancel.
            if ("chgDoc".Equals(cmdMultiFormat))
            {    // Format, destination name settings changed... call new document or format?
                SetAvailableDestinations (bean);
            }
            else if ("chgDest".Equals(cmdMultiFormat))
            {  
                // User just clicked a different destination/format link; assume they really want the options
                HttpContext.Current.Session.Add(ActionHelper.CMD_PARAM, "showOptions");
                SetAvailableDestinations (bean);
            }
            else if ("doSearch".Equals (okOrCancel))
            {
                // User has just clicked search on the destination choice page to use for Inbox
                // Add the cmd parameter back on here, need it to show that we are not on the first page.
                HttpContext.Current.Session.Add(ActionHelper.CMD_PARAM, "showOptions");
                
                // Searching turns off use-defaults and applies the posted inbox filter and
                // selection before users and groups are queried again.
                bean.IsDefaultOption = false;
                // Just handle check box settings on the inbox choose dialog
                string filt = ActionHelper.GetParameter( Request, tempObj, "inboxFilter" );
                if ( filt != null )
                    bean.InboxFilter = filt;

                filt = ActionHelper.GetParameter( Request, tempObj, "inboxSelectedInboxes" );
                if ( filt != null )
                    bean.InboxSelectedInboxes = filt;

                QueryForInboxes(bean, Request);
            }
            else if ("schedule".Equals (okOrCancel))
            {
                //do data validation here because it needs all the info available from the objects
                EnterpriseSession es = GetEnterpriseSession(Request, Response);
                IAdministrationLogic administrationLogic = AdministrationLogic.GetInstance();
                // Without the system right to schedule to destinations the request ends here, so
                // the session values at the end of Page_Load are not written.
                if (!administrationLogic.CanScheduleToDestinationBySystem(es)) {
                    return;
                } else {
                    // Components keep their stored destinations; only the FullClient format option
                    // is written to them.
                    if (!isComponent) SetFinalDestination (bean, objInfo, Request);
                    SetFormatInProcessingInfo (bean, objInfo);
                    // Without a delta store, the object's SI_UPDATE_TS must still equal the
                    // timestamp posted with the form, which must parse as a long. A difference
                    // means the object changed after the page was produced, and
                    // OriginalObjectChangedException is thrown.
                    if(tempObj == null)
                    {

                        long infoObjectTimestamp = (long) objInfo.Properties["SI_UPDATE_TS"].Value;
                        long httpParamTimestamp = Int64.Parse( Request.Params.Get( ActionHelper.TIMESTAMP_PARAM ) );

                        if( infoObjectTimestamp != httpParamTimestamp )
                        {
                            throw new OriginalObjectChangedException();
                        }
                    }
                    // On the last action outside "singlepage", the object itself is committed, the
                    // temp store is deleted and the done callback is sent. Otherwise the object's
                    // edits go into the delta store for a later step to commit.
                    if ( actionSequence.NextAction() == null && !"singlepage".Equals(actionSequence.Context))
                    {
		                store.Commit( objsInfo );
                        if( tempObj != null )
                            tempObj.DeleteNow();
                        ActionHelper.OnDoneOrCancelCallback(
                                Response,
                                contextPath,
                                "done",
                                Request.Params.Get( ActionHelper.ACTION_ID_PARAM ) );
                    }
                    else
                    {
                        // The object's current delta is saved in the temp store, and only the temp
                        // store is committed here.
                        UpdateDelta(objInfo, tempObj, isNewDeltaStoreObject);
                    	store.Commit(tempObjInfo);

                        if (actionSequence.NextAction() != null)       // If the sequence is not over, go to next action
                        {
                            // The action URL argument is the next action's ID as text; the empty
                            // append leaves it unchanged.
                            StringBuilder args = new StringBuilder ();
                            args.Append( "" );
                            args.Append ( actionSequence.NextAction().ID );
                            string url = ActionHelper.CreateActionUrl(
                                Request,
                                rpContext + actionSequence.NextAction().ContextPath + actionSequence.NextAction().Url,
                                args.ToString (),
                                null
                                );
                            ClientUtils.RedirectToUrl( Response,  url, 0 );
                        }
                        else if ("singlepage".Equals( actionSequence.Context ))
                        {
                            // In the single-page context with no next action, the parent page is
                            // told to submit its next step.
                            ActionHelper.CallParentSubmitNext ( Response );
                        }
                    }
                }
            }
            else if ("cancel".Equals (okOrCancel))
            {
                // Cancel deletes any temp store and returns before the session values below are
                // written, leaving the object uncommitted.
                if( tempObj != null )
                    tempObj.DeleteNow();
                ActionHelper.OnDoneOrCancelCallback(
                        Response,
                        contextPath,
                        "cancel",
                        Request.Params.Get( ActionHelper.ACTION_ID_PARAM ) );
                return;
            }
            else
            {
                // With no recognised command, which includes the first display of the page, the
                // bean is refreshed from the object's stored schedule.
                InitBeanFromCMS (objInfo, bean, Request);
            }

            // default settings for FRS dialog
            bean.InboxShowRecipients = true;
            // These display defaults are set after the request was applied, so they override the
            // inboxShowRecipients, showDeliverPerUser and showDirPlaceholders values read by
            // UpdateBeanFromRequest.
            bean.ShowDeliverPerUser = true;
            bean.ShowDirPlaceholders = false;

            HttpContext.Current.Session.Add("hasExternalViewer", "true");
            // Components may not set a destination.
            HttpContext.Current.Session.Add("setDestinationAllowed", !isComponent);
            HttpContext.Current.Session.Add("showCreateUniqueCheckbox", "false");
            // Session.Add replaces an existing item with the same key, so the bean and temp store
            // saved here are the ones the next post reuses; tempObj may be null.
            HttpContext.Current.Session.Add("bean", bean);
            HttpContext.Current.Session.Add ( ActionHelper.CONTEXT_PARAM,
                                              ActionHelper.GetParameter( Request, tempObj, ActionHelper.CONTEXT_PARAM ) );
            HttpContext.Current.Session.Add("tempObj", tempObj);

        }//PageLoad
        
        /// <summary>
        /// Gives a document six format options in the order FullClient, Excel, PDF, Text, RTF,
        /// HTML, with FullClient preselected. Each option's number equals its array position, which
        /// GetFormatIdx and InitBeanFromCMS use as an index. Each format gets its own four-slot
        /// DestOption array, so selecting a destination under one format does not select it under
        /// another.
        /// </summary>
        protected void SetDestinations(FullClientDestinationFormat.DocumentWrapper docWrap,
            ActionResourceSet bundle) {
            int formatOptionSize = 6;
            FullClientDestinationFormat.FormatOption[] myFormats =
            new FullClientDestinationFormat.FormatOption[formatOptionSize];
            myFormats[0] = new FullClientDestinationFormat.FormatOption (0,
                InfoStore.CeKind.FullClient,
                bundle.GetString ( "schedule.format.FullClient"));
            myFormats[0].IsSelected = true;
            myFormats[1] = new FullClientDestinationFormat.FormatOption (1,
                InfoStore.CeKind.EXCEL,
                bundle.GetString( "schedule.format.excel"));
            myFormats[2] = new FullClientDestinationFormat.FormatOption (2,
                InfoStore.CeKind.PDF,
                bundle.GetString( "schedule.format.pdf"));
            myFormats[3] = new FullClientDestinationFormat.FormatOption (3,
                InfoStore.CeKind.TEXT,
                bundle.GetString( "schedule.format.text"));
            myFormats[4] = new FullClientDestinationFormat.FormatOption (4,
                InfoStore.CeKind.RTF,
                bundle.GetString( "schedule.format.rtf"));
            // HTML uses the literal "HTML" as its format ID, the same string that GetFormatIdx and
            // UpdateBeanFromRequest compare against.
            myFormats[5] = new FullClientDestinationFormat.FormatOption (5,
                "HTML",
                bundle.GetString( "schedule.format.html"));

            for (int j = 0; j < formatOptionSize; j++) {
                // Slots are filled by DEST_* index, so position 0 always holds the managed
                // destination whatever the order of pluginsToLoad.
                FullClientDestinationFormat.DestOption[] myDests = new FullClientDestinationFormat.DestOption[pluginsToLoad.Length];
                myDests[DEST_MANAGED] = new FullClientDestinationFormat.DestOption (CeProgID.MANAGED_DEST,
                    bundle.GetString( "schedule.destination.managed"));
                myDests[DEST_FTP] = new FullClientDestinationFormat.DestOption (CeProgID.FTP,
                    bundle.GetString ("schedule.destination.ftp"));
                myDests[DEST_SMTP] = new FullClientDestinationFormat.DestOption (CeProgID.SMTP,
                    bundle.GetString ("schedule.destination.smtp"));
                myDests[DEST_UNMANAGED] = new FullClientDestinationFormat.DestOption (CeProgID.DISKUNMANAGED,
                    bundle.GetString ( "schedule.destination.disk"));
                myFormats[j].SelectedDestinations = myDests;
            }
            docWrap.SelectedFormats = myFormats;
        }

        /// <summary>
        /// Builds the four destination slots, in the same layout as SetDestinations, for a document
        /// marked static; static documents use StaticDestinations instead of per-format options.
        /// </summary>
        protected void SetStaticDestinations(FullClientDestinationFormat.DocumentWrapper docWrap,
            ActionResourceSet bundle) {
            FullClientDestinationFormat.DestOption[] myDests = new FullClientDestinationFormat.DestOption[pluginsToLoad.Length];
            myDests[DEST_MANAGED] = new FullClientDestinationFormat.DestOption (CeProgID.MANAGED_DEST,
                bundle.GetString( "schedule.destination.managed"));
            myDests[DEST_FTP] = new FullClientDestinationFormat.DestOption (CeProgID.FTP,
                bundle.GetString ("schedule.destination.ftp"));
            myDests[DEST_SMTP] = new FullClientDestinationFormat.DestOption (CeProgID.SMTP,
                bundle.GetString ("schedule.destination.smtp"));
            myDests[DEST_UNMANAGED] = new FullClientDestinationFormat.DestOption (CeProgID.DISKUNMANAGED,
                bundle.GetString ( "schedule.destination.disk"));
            docWrap.StaticDestinations = myDests;
        }

        /// <summary>
        /// Copies posted form values into the bean. Text fields and flags are overwritten only when
        /// their parameter is present, so an absent field keeps the bean's earlier value, and flags
        /// become true only for the exact string "true". Destination checkboxes work the other way:
        /// each one not posted as "on" is cleared. The per-document block runs only when chgDocId
        /// is non-empty, that is, on a post from the page rather than on its first display.
        /// </summary>
        protected void UpdateBeanFromRequest (DeltaStore dstor, FullClientDestinationFormat bean, HttpRequest request, CrystalDecisions.Enterprise.InfoObjects objs) {
            string param = null;//destination options
            bean.Obj = objs;

            // isDefaultOption and isDeliverPerUser apply to the slot of the destination that was
            // selected before this post, named by bean.DestinationName.
            param = ActionHelper.GetParameter ( request, dstor, "isDefaultOption");
            if ( param != null ) {
               int index = GetIndexFromPlugin (bean.DestinationName);
               bean.SelectedUseDefaults[index] = "true".Equals (param);
            }

            param = ActionHelper.GetParameter ( request, dstor, "isDeliverPerUser");
            if ( param != null ) {
                int index = GetIndexFromPlugin (bean.DestinationName);
                bean.SelectedDeliverPerUser[index] = "true".Equals (param);
            }

            // An empty or missing chgDocId skips document, format and destination updates
            // entirely; only the field values below are applied.
            string docIDStr = ActionHelper.GetParameter ( request, dstor, "chgDocId");
            if (docIDStr != null && ! docIDStr.Equals("")) {	// If not opening page for first time
                FullClientDestinationFormat.DocumentWrapper doc = bean.CurrentDoc;
                if (! doc.IsStatic) {
                    // Update destinations selected... destination must be selected with a format,
                    // so determine what format this destination is on
                    int formatIdx;
                    // Finds the format slot whose ID equals the current format, leaving formatIdx
                    // at that slot.
                    for (formatIdx = 0; formatIdx < doc.SelectedFormats.Length; formatIdx ++) {
                        if (doc.SelectedFormats[formatIdx].FormatID.Equals (bean.CurrentFormat)) break;
                    }
                    // For each destination slot under that format, the checkbox named after the
                    // plugin decides the selection. When several are on, the last selected one
                    // becomes DestinationName and supplies IsDefaultOption and IsDeliverPerUser
                    // from its slot.
                    for (int j = 0; j < doc.SelectedFormats[formatIdx].SelectedDestinations.Length; j++) {
                        string destName = doc.SelectedFormats[formatIdx].SelectedDestinations[j].DestName;
                        param = ActionHelper.GetParameter ( request, dstor, destName);
                        bool isSelected = "on".Equals (param);
                        doc.SelectedFormats[formatIdx].SelectedDestinations[j].IsSelected = isSelected;
                        if (isSelected) {
                            bean.DestinationName = destName;
                            int index = GetIndexFromPlugin (destName);
                            bean.IsDefaultOption = bean.SelectedUseDefaults[index];
                            bean.IsDeliverPerUser = bean.SelectedDeliverPerUser[index];
                        }
                    }


                    // Format flags are posted under the format IDs; each one is applied to its
                    // fixed slot from SetDestinations only when it is present.
                    param = ActionHelper.GetParameter ( request, dstor, InfoStore.CeKind.FullClient);
                    if ( param != null ) {
                        bool isFullClientSelected = "true".Equals (param);
                        doc.SelectedFormats[0].IsSelected = isFullClientSelected;
                    }
                    param = ActionHelper.GetParameter ( request, dstor, InfoStore.CeKind.EXCEL);
                    if ( param != null ) {
                        bool isExcelSelected = "true".Equals (param);
                        doc.SelectedFormats[1].IsSelected = isExcelSelected;
                    }

                    param = ActionHelper.GetParameter ( request, dstor, InfoStore.CeKind.PDF);
                    if ( param != null ) {
                        bool isPdfSelected = "true".Equals (param);
                        doc.SelectedFormats[2].IsSelected = isPdfSelected;
                    }

                    param = ActionHelper.GetParameter ( request, dstor, InfoStore.CeKind.TEXT);
                    if ( param != null ) {
                        bool isTextSelected = "true".Equals (param);
                        doc.SelectedFormats[3].IsSelected = isTextSelected;
                    }

                    param = ActionHelper.GetParameter ( request, dstor, InfoStore.CeKind.RTF);
                    if ( param != null ) {
                        bool isRtfSelected = "true".Equals (param);
                        doc.SelectedFormats[4].IsSelected = isRtfSelected;
                    }

                    param = ActionHelper.GetParameter ( request, dstor, "HTML");
                    if ( param != null ) {
                        bool isHtmlSelected = "true".Equals (param);
                        doc.SelectedFormats[5].IsSelected = isHtmlSelected;
                    }
                } else {	// Static Doc
                    // Static documents use their single destination array with the same checkbox
                    // rule.
                    for (int j = 0; j < doc.StaticDestinations.Length; j++) {
                        string destName = doc.StaticDestinations[j].DestName;
                        param = ActionHelper.GetParameter ( request, dstor, destName);
                        bool isSelected = "on".Equals (param);
                        doc.StaticDestinations[j].IsSelected = isSelected;
                        if (isSelected) {
                            bean.DestinationName = destName;
                            int index = GetIndexFromPlugin (destName);
                            bean.IsDefaultOption = bean.SelectedUseDefaults[index];
                            bean.IsDeliverPerUser = bean.SelectedDeliverPerUser[index];
                        }
                    }
                }

                // chgDocId must parse as an integer; it becomes the current document before
                // SelectedDestinations is pointed at a new array.
                int docID = int.Parse (docIDStr);
                bean.Current_docID = docID;
                if ( !bean.IsCurrentDocStatic) {
                    // selectedFormat becomes the current format, and SelectedDestinations points
                    // at that format's array; for example, the PDF kind maps through GetFormatIdx
                    // to slot 2.
                    string formatAbbrStr = ActionHelper.GetParameter ( request, dstor, "selectedFormat");
                    bean.CurrentFormat = formatAbbrStr;
                    bean.SelectedDestinations = bean.CurrentDoc.SelectedFormats[GetFormatIdx (formatAbbrStr)].SelectedDestinations;
                } else
                 	bean.SelectedDestinations = bean.CurrentDoc.StaticDestinations;
            }

            // The current document's format array is placed in session on every call.
            this.Session["selectedFormats"] = bean.CurrentDoc.SelectedFormats;
            param = ActionHelper.GetParameter ( request, dstor, "sendToChoice");
            if ( param != null ) bean.SendToChoice = param;

            param = ActionHelper.GetParameter ( request, dstor, "showUnmanagedDestinations");
            if (param != null) bean.ShowUnmanagedDestinations = "true".Equals (param);

            param = ActionHelper.GetParameter ( request, dstor, "diskDirectory");
            if ( param != null ) bean.DiskDirectory = param;

            param = ActionHelper.GetParameter ( request, dstor, "diskFileType");
            if ( param != null ) bean.DiskFileType = param;

            param = ActionHelper.GetParameter ( request, dstor, "diskFilename");
            if ( param != null ) bean.DiskFilename = param;

            param = ActionHelper.GetParameter ( request, dstor, "diskUser");
            if ( param != null ) bean.DiskUser = param;

            param = ActionHelper.GetParameter ( request, dstor, "diskPassword");
            if ( param != null ) bean.DiskPassword = param;

            param = ActionHelper.GetParameter ( request, dstor, "diskAddExtension");
            if ( param != null ) bean.DiskAddExtension = "true".Equals(param);

            param = ActionHelper.GetParameter ( request, dstor, "diskCreateUniqueFileName");
            if ( param != null ) bean.DiskCreateUniqueFileName = "true".Equals(param);


            param = ActionHelper.GetParameter ( request, dstor, "smtpSender");
            if ( param != null ) bean.SmtpSender = param;

            param = ActionHelper.GetParameter ( request, dstor, "smtpTo");
            if ( param != null ) bean.SmtpTo = param;

            param = ActionHelper.GetParameter ( request, dstor, "smtpCc");
            if ( param != null ) bean.SmtpCc = param;

            param = ActionHelper.GetParameter ( request, dstor, "smtpSubject");
            if ( param != null ) bean.SmtpSubject = param;

            param = ActionHelper.GetParameter ( request, dstor, "smtpMessage");
            if ( param != null ) bean.SmtpMessage = param;


            // The attachment checkbox sets SmtpUseAttachment and its inverse,
            // SmtpAttachmentsDisabled; an explicit smtpAttachmentsDisabled value read later
            // overrides the second.
            param = ActionHelper.GetParameter ( request, dstor, "smtpUseAttachmentChk");
            if ( param != null ) {
                bean.SmtpUseAttachment = "on".Equals(param);
                bean.SmtpAttachmentsDisabled = !"on".Equals(param);
            }

            param = ActionHelper.GetParameter ( request, dstor, "smtpFileType");
            if ( param != null ) bean.SmtpFileType = param;

            param = ActionHelper.GetParameter ( request, dstor, "smtpFilename");
            if ( param != null ) bean.SmtpFilename = param;

            param = ActionHelper.GetParameter ( request, dstor, "smtpAddExtension");
            if ( param != null ) bean.SmtpAddExtension = "true".Equals(param);

            param = ActionHelper.GetParameter ( request, dstor, "smtpCreateUniqueFileName");
            if ( param != null ) bean.SmtpCreateUniqueFileName = "true".Equals(param);

            param = ActionHelper.GetParameter ( request, dstor, "smtpAttachmentsDisabled");
            if ( param != null ) bean.SmtpAttachmentsDisabled = "true".Equals(param);

            param = ActionHelper.GetParameter ( request, dstor, "ftpHost");
            if ( param != null ) bean.FtpHost = param;

            // A port that does not parse as an integer is ignored, and the earlier FtpPort is
            // kept.
            try {
	            param = ActionHelper.GetParameter ( request, dstor, "ftpPort");
    	        if ( param != null ) bean.FtpPort = int.Parse (param);
            }
            catch (Exception) {
            }

            param = ActionHelper.GetParameter ( request, dstor, "ftpUser");
            if ( param != null ) bean.FtpUser = param;

            param = ActionHelper.GetParameter ( request, dstor, "ftpPassword");
            if ( param != null ) bean.FtpPassword = param;

            param = ActionHelper.GetParameter ( request, dstor, "ftpAccount");
            if ( param != null ) bean.FtpAccount = param;

            param = ActionHelper.GetParameter ( request, dstor, "ftpDirectory");
            if ( param != null ) bean.FtpDirectory = param;

            param = ActionHelper.GetParameter ( request, dstor, "ftpFileType");
            if ( param != null ) bean.FtpFileType = param;

            param = ActionHelper.GetParameter ( request, dstor, "ftpFilename");
            if ( param != null ) bean.FtpFilename = param;

            param = ActionHelper.GetParameter ( request, dstor, "ftpAddExtension");
            if ( param != null ) bean.FtpAddExtension = "true".Equals(param);

            param = ActionHelper.GetParameter ( request, dstor, "ftpCreateUniqueFileName");
            if ( param != null ) bean.FtpCreateUniqueFileName = "true".Equals(param);

            param = ActionHelper.GetParameter ( request, dstor, "cleanup");
            if ( param != null ) bean.Cleanup = "true".Equals(param);


            // Managed behaviors

            param = ActionHelper.GetParameter ( request, dstor, "inboxUsersOverLimit");
            if (param != null) bean.InboxUsersOverLimit = "true".Equals(param);

            param = ActionHelper.GetParameter ( request, dstor, "inboxGroupsOverLimit");
            if (param != null) bean.InboxGroupsOverLimit = "true".Equals(param);

            param = ActionHelper.GetParameter ( request, dstor, "inboxSelectedInboxes");
            if ( param != null ) bean.InboxSelectedInboxes = param;

            param = ActionHelper.GetParameter ( request, dstor, "inboxSelectedGroups");
            if (param != null) bean.InboxSelectedGroups = param;

            param = ActionHelper.GetParameter ( request, dstor, "inboxFileName");
            if ( param != null ) bean.InboxFileName = param;

            param = ActionHelper.GetParameter ( request, dstor, "inboxFileType");
            if ( param != null ) bean.InboxFileType = param;

            param = ActionHelper.GetParameter ( request, dstor, "inboxFilter");
            if ( param != null ) bean.InboxFilter = param;

            param = ActionHelper.GetParameter ( request, dstor, "oldInboxFilter");
            if ( param != null ) bean.OldInboxFilter = param;

            param = ActionHelper.GetParameter ( request, dstor, "doSearch");
            if (param != null) bean.DoSearch = "true".Equals(param);

            param = ActionHelper.GetParameter ( request, dstor, "inboxShowUsersOrGroups");
            if ( param != null ) bean.InboxShowUsersOrGroups = param;

            param = ActionHelper.GetParameter ( request, dstor, "inboxCurrentlyUsed");
            if ( param != null ) bean.InboxCurrentlyUsed = param;

            param = ActionHelper.GetParameter ( request, dstor, "inboxSendAsShortcut");
            if ( param != null ) bean.InboxSendAsShortcut = "true".Equals(param);

            param = ActionHelper.GetParameter ( request, dstor, "inboxUsersInitDone");
            if ( param != null ) bean.InboxUsersInitDone = "true".Equals(param);

            param = ActionHelper.GetParameter ( request, dstor, "inboxGroupsInitDone");
            if ( param != null ) bean.InboxGroupsInitDone = "true".Equals(param);

            param = ActionHelper.GetParameter ( request, dstor, "inboxShowRecipients");
            if ( param != null ) bean.InboxShowRecipients = "true".Equals(param);

            param = ActionHelper.GetParameter ( request, dstor, "showDeliverPerUser");
            if ( param != null ) bean.ShowDeliverPerUser = "true".Equals(param);

            param = ActionHelper.GetParameter ( request, dstor, "showDirPlaceholders");
            if ( param != null ) bean.ShowDirPlaceholders = "true".Equals(param);
        }

        /// <summary>
        /// Loads the destination plugin objects named in pluginsToLoad from the system objects,
        /// ordered by name, and stores them on the form for QueryDestinationPlugins.
        /// </summary>
        protected void QuerySchedulingDestinationObjects( FullClientDestinationFormat form, HttpRequest Request )
        {

            // query for destination plugins from the CMS
            String select = "SI_ID, SI_NAME,SI_KIND, SI_PROGID, SI_DEST_GLOBALOPTIONS, SI_DEST_SCHEDULEOPTIONS,SI_TYPE, SI_FEATURES";
            String tables = "CI_SYSTEMOBJECTS";
            InfoStore store = GetInfoStore( Request, Response );

            String selIn = "";
            int i;
            // Builds the quoted IN list in reverse array order, separated by commas with none at
            // the end; names A, B, C, D yield 'D', 'C', 'B', 'A'. The order does not matter
            // because the results are sorted by SI_NAME.
            for(i = pluginsToLoad.Length -1; i >= 0; i--) {
                selIn = selIn + "'" + pluginsToLoad[i] +"'";
                if( i != 0) selIn += ", ";
            }


            String where = "SI_PARENTID=29 and SI_NAME in (" + selIn + ")";

            String whereTemplates = "("+where+")";
            String order = "SI_NAME";
            Query query1 = new Query( select, tables, whereTemplates, order );

            ITraversalLogic traversalLogic = TraversalLogic.GetInstance();
            CrystalDecisions.Enterprise.InfoObjects objs = traversalLogic.GetInfoObjects( store, query1 );
            form.DestPluginObjects = objs;
        }

        /// <summary>
        /// Loads the object's stored schedule destination into the bean. Without the system right
        /// to schedule to destinations it only clears DestinationPlugins. Otherwise it fills the
        /// chosen plugin's options, slot flags, static documents and format selections from the
        /// stored destination. It then sets the format selection to the document's own FullClient
        /// format, points SelectedDestinations at that format, refreshes the inbox lists and
        /// finally replaces the bean's use-defaults and deliver-per-user arrays.
        /// </summary>
        protected void InitBeanFromCMS (CrystalDecisions.Enterprise.InfoObject obj, FullClientDestinationFormat bean, HttpRequest Request) {

            EnterpriseSession enterpriseSession = GetEnterpriseSession(Request, Response);
            IAdministrationLogic administrationLogic = AdministrationLogic.GetInstance();
            if (!administrationLogic.CanScheduleToDestinationBySystem(enterpriseSession)) {
                bean.DestinationPlugins = null;
            } else {
	            CrystalDecisions.Enterprise.Destinations dests = obj.SchedulingInfo.Destinations;

	            // Every slot starts as use-defaults and deliver-per-user, and only the slot of a
	            // stored destination is overwritten below. These arrays replace the bean's arrays
	            // only at the end, after QueryForInboxes.
	            bool[] selectedUseDefaults = new bool[]{true, true, true, true};
	            bool[] selectedDeliverPerUser = new bool[]{true, true, true, true};

	            // Stored settings are read only when the object has exactly one destination and
	            // that destination has a non-empty name.
	            if (dests.Count == 1 && !"".Equals (dests[1].Name)) {
	                CrystalDecisions.Enterprise.Destination fromDest = dests[1];
	                string selectedDestPlugin = fromDest.Name;

	                // Plugin options are loaded into the form only when the destination does not
	                // use defaults; otherwise the form keeps its current values.
	                bool useDefaults = GetDestUseDefaults (obj);
	                if (!("".Equals (selectedDestPlugin)) && !useDefaults) {
	                    LoadDestination (bean, selectedDestPlugin, fromDest, Request);
	                }

	                // index is the DEST_* slot of the stored plugin, used for both flag arrays and
	                // for the destination slots selected below.
	                int index = GetIndexFromPlugin (selectedDestPlugin);
	                selectedUseDefaults[index] = useDefaults;
	                selectedDeliverPerUser[index] = fromDest.DeliverPerUser;

	                // Update static docs membership
	                foreach (CrystalDecisions.Enterprise.DestinationStaticDocument dsDoc in fromDest.DestinationStaticDocuments) {
	                    // Each static document listed on the destination gets this plugin's slot
	                    // selected.
	                    int docID = dsDoc.DocumentID;
	                    FullClientDestinationFormat.DocumentWrapper myDoc = bean.GetDocFromID ( docID );
	                    if ( myDoc.IsStatic )
	                        myDoc.StaticDestinations[index].IsSelected = true;
	                }
	                bean.IsDefaultOption = selectedUseDefaults[index];
	                bean.IsDeliverPerUser = selectedDeliverPerUser[index];

	                // DestinationName is taken from the stored plugin only when it is still empty.
	                if ("".Equals (bean.DestinationName)) bean.DestinationName = selectedDestPlugin;

	                CrystalDecisions.Enterprise.DestinationFormats formats = fromDest.DestinationFormats;
	                foreach ( CrystalDecisions.Enterprise.DestinationFormat destfmt in formats ) {
	                    int docID = destfmt.DocumentID;
	                    FullClientDestinationFormat.DocumentWrapper docWrap = bean.GetDocFromID (docID);
	                    if ( docWrap == null ) continue;	// Go on to next (this one does not exist)
	                    foreach ( CrystalDecisions.Enterprise.FormatInfo formatInfo in destfmt.GetFormatInfos (obj) ) {
	                        // The format constant from each FormatInfo is used directly as the
	                        // slot index into SelectedFormats, and both that format slot and its
	                        // destination slot are selected.
	                        int formatInfoIndex = formatInfo.GetFormats ();	// Get the format constant back
	                        docWrap.SelectedFormats[formatInfoIndex].IsSelected = true;
	                        docWrap.SelectedFormats[formatInfoIndex].SelectedDestinations[index].IsSelected = true;
	                    }
	                }
	            }

	            FullClientDestinationFormat.DocumentWrapper myDocWrap = bean.CurrentDoc;
	            FullClient rptDocument =
	                (FullClient) myDocWrap.Doc.GetPluginInterface( "FullClient" );
	            // The document's FullClient format, cast to int, picks the format slot: all slots
	            // are cleared, only that one is selected, and its FormatID becomes the current
	            // format. This runs whether or not a destination was stored, so the document's own
	            // format wins over the format selections made above.
	            int deIndex = (int) rptDocument.FullClientFormatOptions.Format;
	            for (int m = 0; m < myDocWrap.SelectedFormats.Length; m++) {
	                myDocWrap.SelectedFormats[m].IsSelected = false;

	                // if current doc's format index equals to current format, set it selected
	                if (deIndex == m) {
	                    myDocWrap.SelectedFormats[m].IsSelected = true;
	                    bean.CurrentFormat = myDocWrap.SelectedFormats[m].FormatID;
	                }
	            }
	            // SelectedDestinations points at the static destinations for a static document, or
	            // at the chosen format's array for any other.
	            if ( bean.IsCurrentDocStatic)
	                // show destinations for static doc if it's static
	                bean.SelectedDestinations = bean.CurrentDoc.StaticDestinations;
	            else
	                bean.SelectedDestinations = bean.CurrentDoc.SelectedFormats[deIndex].SelectedDestinations;

	            // Slot 0 of the first format, the managed destination by DEST_MANAGED, is always
	            // made available.
	            bean.CurrentDoc.SelectedFormats[0].SelectedDestinations[0].IsAvailable = true; //Inbox - always on

	            QueryForInboxes(bean, Request);

	            bean.SelectedUseDefaults = selectedUseDefaults;
	            bean.SelectedDeliverPerUser = selectedDeliverPerUser;
            }
        }

    /// <summary>
    /// Marks which destination slots are in use by any document and picks DestinationName from
    /// them; Page_Load calls it when the user changes document, format or destination.
    /// </summary>
    protected void SetAvailableDestinations (FullClientDestinationFormat bean) {
        bool found = false;
        // Availability is rebuilt from nothing on each call.
        for (int j = 0; j < bean.SelectedDestinations.Length; j++) {
            bean.SelectedDestinations[j].IsAvailable = false;
        }

        foreach (FullClientDestinationFormat.DocumentWrapper doc in bean.Documents) {
            if ( ! doc.IsStatic ) {
                for ( int i = 0; i < doc.SelectedFormats.Length; i++ ) {
                    if (doc.SelectedFormats[i].IsSelected) {
                        // Matching is by slot position, so the DEST_* layout must be the same in
                        // every array. Each hit overwrites DestinationName, so the last selected
                        // slot of the last non-static document wins.
                        for (int j = 0; j < doc.SelectedFormats[i].SelectedDestinations.Length; j++) {
                            if (doc.SelectedFormats[i].SelectedDestinations[j].IsSelected) {
                                string destName = bean.SelectedDestinations[j].DestName;
                                bean.DestinationName = destName;
                                found = true;
                                bean.SelectedDestinations[j].IsAvailable = true;
                            }
                        }
                    }
                }
            } else {
                for (int j = 0; j < doc.StaticDestinations.Length; j++) {
                    if ( doc.StaticDestinations[j].IsSelected ) {
                          bean.SelectedDestinations[j].IsAvailable = true;
                        // On static documents the name is set only when none has been set yet.
                        if (bean.DestinationName == null)
                            bean.DestinationName = doc.StaticDestinations[j].DestName;
                    }
                }
            }
        }
        // found is set only in the non-static branch, so when no non-static document has a
        // selected destination, DestinationName ends null even if a static document set it.
        if (! found) bean.DestinationName = null;
    }

		/// <summary>
		/// Returns the right cached on the bean. When the cached value is false, the right is
		/// checked again on the first object in bean.Obj and stored, so once it is true it is never
		/// checked again.
		/// </summary>
		protected bool IsSetDestinationAllowed (FullClientDestinationFormat bean) {
			if (!bean.SetDestinationAllowed) {
	        	CrystalDecisions.Enterprise.InfoObjects objs = bean.Obj;
	        	CrystalDecisions.Enterprise.InfoObject obj = objs[1];
				bean.SetDestinationAllowed = obj.SecurityInfo.CheckRight(62);
		     }
		     return bean.SetDestinationAllowed;
		}

	    /// <summary>
	    /// Blanks the disk or FTP password on each loaded plugin's schedule options, except on the
	    /// selected plugin when that plugin does not use defaults. Plugins are taken by position
	    /// from the 1-based collection, at most pluginsToLoad.Length of them, and identified by
	    /// title.
	    /// </summary>
	    protected void RemovePasswords ( string[] pluginsToLoad, CrystalDecisions.Enterprise.InfoObjects plugins, bool useDefaults, string selectedDestPlugin ) {
	        for ( int pluginIdx = 0; pluginIdx < pluginsToLoad.Length && pluginIdx < plugins.Count; pluginIdx++ ) {
	              CrystalDecisions.Enterprise.InfoObject myPlugin = plugins[pluginIdx + 1];
	              string name = myPlugin.Title;
	              CrystalDecisions.Enterprise.DestinationPlugin plugin = (CrystalDecisions.Enterprise.DestinationPlugin) myPlugin;

	              if ( useDefaults || ! selectedDestPlugin.Equals (name ) ) {
	                  if (CeProgID.DISKUNMANAGED.Equals(name)) {
	                      ((DiskUnmanagedOptions) plugin.ScheduleOptions).Password = "";
	                  } else if (CeProgID.FTP.Equals(name)) {
	                      ((FtpOptions) plugin.ScheduleOptions).Password = "";
	                  }
	               }
	        }
	    }

	    /// <summary>
	    /// Copies the stored destination into the cached plugin object of the same name with
	    /// CopyToPlugin, then reads that plugin's schedule options into the form's disk, SMTP, FTP
	    /// or managed fields. Any other plugin name leaves the form unchanged. The plugin must
	    /// already be in form.DestinationPlugins.
	    /// </summary>
	    protected void LoadDestination (FullClientDestinationFormat form, string selectedDestPlugin,
	            CrystalDecisions.Enterprise.Destination destination, HttpRequest request) {
	        if (CeProgID.DISKUNMANAGED.Equals(selectedDestPlugin)) {
	            CrystalDecisions.Enterprise.DestinationPlugin plugin = (CrystalDecisions.Enterprise.DestinationPlugin) form.DestinationPlugins[selectedDestPlugin];
	            destination.CopyToPlugin(plugin);
	            DiskUnmanagedOptions options = (DiskUnmanagedOptions) plugin.ScheduleOptions;

	            form.DiskUser = options.UserName;

	            // A non-empty stored password is shown as DEFAULT_PASSWORD, never as its value.
	            if (options != null && !options.Password.Equals("")) form.DiskPassword = DEFAULT_PASSWORD;
	            else form.DiskPassword = "";
	            // Only the first destination file is read. ParseFile splits it into a directory
	            // and a name, and an empty name means the default file type.
	            DiskUnmanagedDestFiles files = options.DestinationFiles;
	            if ( files.Count > 0 ) {
	                string[] destFile = ParseFile ( files[1]);
	                form.DiskDirectory = destFile[0];
	                form.DiskFilename = destFile[1];
	                if (destFile[1].Length == 0) form.DiskFileType = "default";
	                else form.DiskFileType = "specified";
	            }
	            string filename = form.DiskFilename;
	            if ( filename == null || filename.Length == 0) {
	                form.DiskAddExtension = false;
	                form.DiskCreateUniqueFileName = false;
	            } else {
	                // The flags come from placeholders in the name: "out/%SI_ID%.%EXT%" makes both
	                // add-extension and unique-name true, while "report" makes both false.
	                form.DiskAddExtension = (filename.EndsWith ( ".%EXT%" ));
	                form.DiskCreateUniqueFileName = -1 != filename.IndexOf ( "%SI_ID%" );
	            }
	        } else if (CeProgID.SMTP.Equals(selectedDestPlugin)) {
	            CrystalDecisions.Enterprise.DestinationPlugin plugin = (CrystalDecisions.Enterprise.DestinationPlugin) form.DestinationPlugins[selectedDestPlugin];
	            destination.CopyToPlugin(plugin);
	            SmtpOptions options = (SmtpOptions) plugin.ScheduleOptions;
	            form.SmtpSender = options.SenderAddress;
	            form.SmtpSubject = options.Subject;
	            form.SmtpMessage = options.Message;
	            form.SmtpUseAttachment = options.EnableAttachments;
	            // Address lists are flattened to strings such as "a; b", the format AddAddresses
	            // splits again on save.
	            form.SmtpTo = CreateAddressString ( options.ToAddresses );
	            form.SmtpCc = CreateAddressString ( options.CCAddresses );

	            Attachments attachments = options.Attachments;
	            string embedName = "";
	            // Only the first attachment's embed name is used; an empty name means the default
	            // file type.
	            if ( attachments.Count > 0 )
	                embedName = attachments[1].EmbedName;
	            if (embedName.Length == 0) form.SmtpFileType = "default";
	            else {
	                form.SmtpFileType = "specified";
	                form.SmtpFilename = embedName;
	            }
	            string filename = form.SmtpFilename;
	            if (filename == null || filename.Length == 0) {
	                form.SmtpAddExtension = false;
	                form.SmtpCreateUniqueFileName = false;
	            } else {
	                form.SmtpAddExtension = filename.EndsWith (".%EXT%");
	                form.SmtpCreateUniqueFileName = -1 != filename.IndexOf("%SI_ID%");
	            }

	        } else if (CeProgID.FTP.Equals(selectedDestPlugin)) {
	            CrystalDecisions.Enterprise.DestinationPlugin plugin = (CrystalDecisions.Enterprise.DestinationPlugin) form.DestinationPlugins[selectedDestPlugin];
	            destination.CopyToPlugin(plugin);
	            FtpOptions options = (FtpOptions) plugin.ScheduleOptions;
	            form.FtpAccount = options.Account;
	            form.FtpHost = options.ServerName;
	            form.FtpPort = options.Port;
	            form.FtpUser = options.UserName;
	            if (options.Password != null && !("".Equals(options.Password))) form.FtpPassword = DEFAULT_PASSWORD;
	            else form.FtpPassword = "";
	            FtpDestFiles files = options.DestinationFiles;
	            if ( files.Count > 0 ) {
	                string[] destFile = ParseFile (files[1]);
	                form.FtpDirectory = destFile[0];
	                form.FtpFilename = destFile[1];
	                if ( destFile[1].Length == 0 ) form.FtpFileType = "default";
	                else form.FtpFileType = "specified";
	            }
	            string filename = form.FtpFilename;
	            if ( filename == null || filename.Length == 0 ) {
	                form.FtpAddExtension = false;
	                form.FtpCreateUniqueFileName = false;
	            } else {
	                form.FtpAddExtension = filename.EndsWith (".%EXT%");
	                form.FtpCreateUniqueFileName = -1 != filename.IndexOf("%SI_ID%");
	            }
	        } else if (CeProgID.MANAGED_DEST.Equals(selectedDestPlugin)) {
	            CrystalDecisions.Enterprise.DestinationPlugin plugin = (CrystalDecisions.Enterprise.DestinationPlugin) form.DestinationPlugins[selectedDestPlugin];
	            destination.CopyToPlugin (plugin);
	            ManagedOptions options = (ManagedOptions) plugin.ScheduleOptions;
	            string targetObj = options.TargetObjectName;
	            if (targetObj == null) targetObj = "";
	            form.InboxFileName = targetObj;
	            if ("".Equals(targetObj)) form.InboxFileType = "default";
	            else form.InboxFileType = "specified";
	            // Only a non-shortcut send option changes the form, setting InboxSendAsShortcut to
	            // false; otherwise the form keeps its value.
	            if (options.SendOption != CeManagedSendOption.SEND_AS_SHORTCUT) form.InboxSendAsShortcut = false;
	            ManagedDestinations mgdDest = options.Destinations;
	            StringBuilder idList = new StringBuilder (497);
	            // Builds a comma-separated list of the stored destination IDs, such as "12,15,30",
	            // and queries their names and types only when the list is not empty.
	            System.Collections.IEnumerator e = mgdDest.GetEnumerator();
	            if (e.MoveNext()) {
	                idList.Append( e.Current.ToString() );
	                while (e.MoveNext()) {
	                    idList.Append(',');
	                    idList.Append( e.Current.ToString() );
	                }
	                string filter = "SI_ID in (" + idList.ToString() + ")";

		            Query query = new Query (
		                               "SI_NAME, SI_ID, SI_PROGID",
		                               "CI_SYSTEMOBJECTS",
		                               filter,
		                               "SI_NAME"
		                              );
	                CrystalDecisions.Enterprise.InfoStore store = GetInfoStore(request, Response);
		            ITraversalLogic traversalLogic = TraversalLogic.GetInstance();
		            CrystalDecisions.Enterprise.InfoObjects objs = traversalLogic.GetInfoObjects (store, query);

	                int count = objs.Count;
	                StringBuilder userIDList = new StringBuilder (512);
	                StringBuilder groupIDList = new StringBuilder (514);
	                IList users = form.Inboxes;
	                IList groups = form.InboxGroups;
	                FullClientDestinationFormat.InboxData idata = null;

	                // Each result is sorted into users or groups by ProgID, added as a selected
	                // entry, and its ID appended to the matching comma list; objects of any other
	                // type are skipped.
	                for (int i = 0; i < count; i ++) {
	                   CrystalDecisions.Enterprise.InfoObject obj = objs[i+1];
	                   if (CeProgID.USER.Equals(obj.ProgID)) {
	                       if (userIDList.Length > 0) userIDList.Append(",");
	                       userIDList.Append(obj.ID);
	                       idata = new FullClientDestinationFormat.InboxData(obj.Title, obj.ID);
	                       idata.isSelected = true;
	                       users.Add(idata);
	                   } else if (CeProgID.USERGROUP.Equals(obj.ProgID)) {
	                       if (groupIDList.Length > 0 ) groupIDList.Append(",");
	                       groupIDList.Append(obj.ID);
	                       idata = new FullClientDestinationFormat.InboxData(obj.Title, obj.ID);
	                       idata.isSelected = true;
	                       groups.Add(idata);
	                   }
	                }
	                // The rebuilt ID lists replace the form's selections, which QueryForInboxes
	                // and BuildDestinationInboxIDSet later parse.
	                form.InboxSelectedInboxes = userIDList.ToString();
	                form.InboxSelectedGroups = groupIDList.ToString();
	            } else {
	                form.InboxSelectedInboxes = "";
	                form.InboxSelectedGroups = "";
	            }
	            // The inbox picker opens on the users list.
	            form.InboxShowUsersOrGroups = "users";
	        }
	    }

	    /// <summary>
	    /// Writes the bean's destination choices into the object's scheduling destinations. First
	    /// it marks, in bean.SelectedDestinations, every slot selected on any selected format of a
	    /// non-static document or on a static document, matching slots by position. Selections are
	    /// only added here, never cleared.
	    /// </summary>
	    protected void SetFinalDestination (FullClientDestinationFormat bean, CrystalDecisions.Enterprise.InfoObject obj, HttpRequest Request) {
	        string plugin;

	        // first, set flag indicating whether destination is still available to users
	        foreach (FullClientDestinationFormat.DocumentWrapper doc in bean.Documents) {
	            if ( ! doc.IsStatic) {
	                for (int i = 0; i < doc.SelectedFormats.Length; i++) {
	                    if (doc.SelectedFormats[i].IsSelected) {
	                        for (int j = 0; j < doc.SelectedFormats[i].SelectedDestinations.Length; j++) {
	                            if (doc.SelectedFormats[i].SelectedDestinations[j].IsSelected) {
	                                bean.SelectedDestinations[j].IsSelected = true;
	                            }
	                        }
	                    }
	                }
	            } else {
	                for (int j = 0; j < doc.StaticDestinations.Length; j++) {
	                    if ( doc.StaticDestinations[j].IsSelected )
	                        bean.SelectedDestinations[j].IsSelected = true;
	                }
	            }
	        }

	        CrystalDecisions.Enterprise.Destinations destinations = obj.SchedulingInfo.Destinations;
	        bool[] defaultList = bean.SelectedUseDefaults;
	        bool destEmpty = true;
	        for (int i = 0; i < bean.SelectedDestinations.Length; i++ ) {
	            if (bean.SelectedDestinations[i].IsSelected ) {
	                plugin = bean.SelectedDestinations[i].DestName;
	                bool createDest = false;
	                // Indexing a missing first destination throws, which is how an empty
	                // collection is detected and a new destination requested.
	                try {
	                    CrystalDecisions.Enterprise.Destination throwaway = destinations[1];
	                } catch {
	                    createDest = true;
	                }
	                bool useDefaults = defaultList[GetIndexFromPlugin (plugin)];
	                // Every selected slot is passed on, but SetEachFinalDestination reuses and
	                // renames the first destination when one exists. With several slots selected,
	                // the last one processed is the plugin that remains.
	                SetEachFinalDestination (useDefaults, destinations, createDest, bean, plugin, bean.SelectedDeliverPerUser[i], obj);
	                destEmpty = false;
	            }
	        }
	        // Cleanup is enabled only when at least one destination was written and the bean asks
	        // for it.
	        bool cleanup = bean.IsCleanup;
	        destinations.Cleanup = destEmpty ? false : cleanup;
	    }

    	/// <summary>
    	/// Uses only the first document. Each selected format slot overwrites the object's
    	/// FullClient format, so with several selected the last one wins, and with none the format
    	/// stays as stored.
    	/// </summary>
    	private void SetFormatInProcessingInfo (FullClientDestinationFormat bean, CrystalDecisions.Enterprise.InfoObject obj) {
    		System.Collections.IEnumerator e = bean.Documents.GetEnumerator();
    		if (!e.MoveNext()) return;
    		FullClientDestinationFormat.DocumentWrapper doc =
    			(FullClientDestinationFormat.DocumentWrapper)e.Current;
		    for (int i = 0; i < doc.SelectedFormats.Length; i ++) {
		        if (doc.SelectedFormats[i].IsSelected) {
                    FullClient docInfo = (FullClient) obj.GetPluginInterface("FullClient");
		            docInfo.FullClientFormatOptions.Format = (CeFullClientFormat)(doc.SelectedFormats[i].Format);
		        }
		    }
	    }

        /// <summary>
        /// Linear search by exact, case-sensitive name; returns null when no destination matches.
        /// </summary>
        protected CrystalDecisions.Enterprise.Destination GetDestinationByName
                    ( CrystalDecisions.Enterprise.Destinations destinations, string name ) {
            foreach ( CrystalDecisions.Enterprise.Destination dest in destinations ) {
                if ( name.Equals( dest.Name ) ) return dest;
            }
            return null;
        }// GetDestinationByName

        /// <summary>
        /// Adds each static document that has this destination's slot selected to the destination's
        /// static-document list. It only adds, so entries already on the destination stay.
        /// </summary>
        protected void SetStaticDocuments ( CrystalDecisions.Enterprise.Destination destination, FullClientDestinationFormat bean ) {
            foreach (FullClientDestinationFormat.DocumentWrapper doc in bean.Documents) {
                if ( doc.IsStatic ) {
                    for (int i = 0; i < doc.StaticDestinations.Length; i++) {
                        if (destination.Name.Equals(doc.StaticDestinations[i].DestName))
                            if ( doc.StaticDestinations[i].IsSelected ) {
                                CrystalDecisions.Enterprise.DestinationStaticDocument oDoc = destination.DestinationStaticDocuments.Add( doc.DocID );
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one plugin's settings into the object's destination collection. It picks or
        /// creates the destination, copies the bean's values for that plugin into the plugin's
        /// schedule options, and copies those back with SetFromPlugin. The plugin objects in
        /// bean.DestinationPlugins are changed in place.
        /// </summary>
        protected void SetEachFinalDestination (bool useDefaults,
                    CrystalDecisions.Enterprise.Destinations destinations, bool createDest,
                    FullClientDestinationFormat bean, string plugin, bool deliverPerUser, CrystalDecisions.Enterprise.InfoObject obj ) {
	        // An empty plugin name adds an unnamed destination and does nothing more.
	        if ("".Equals (plugin)) destinations.Add ("");
	        else {
	            CrystalDecisions.Enterprise.Destination destination;
	            // The first existing destination is reused and renamed; a new one is added only
	            // when none exists.
	            if (createDest || destinations.Count == 0) destination = destinations.Add (plugin);
	            else {
	                destination = destinations[1];
	                destination.Name = plugin;
	            }
	            CrystalDecisions.Enterprise.DestinationPlugin destPlugin = (CrystalDecisions.Enterprise.DestinationPlugin) bean.DestinationPlugins[plugin];
	            // Without a loaded plugin of that name, the method returns after the destination
	            // was added or renamed, which skips static documents and DeliverPerUser.
	            if (destPlugin == null) return;
	            // Using defaults clears the destination's own settings. For the managed
	            // destination it also copies the plugin's options back with CreateNewObject forced
	            // to true.
	            if (useDefaults) {
	                destination.Clear ();
	                if (CeProgID.MANAGED_DEST.Equals(plugin)) {
	                	destination.CopyToPlugin(destPlugin);
	                	ManagedOptions destOptions = (ManagedOptions) destPlugin.ScheduleOptions;
	                	destOptions.CreateNewObject = true;
	                	destination.SetFromPlugin(destPlugin);
	                }
	            } else if (plugin.Equals (CeProgID.DISKUNMANAGED)) {
	                DiskUnmanagedOptions options = (DiskUnmanagedOptions) destPlugin.ScheduleOptions;
	                options.UserName = bean.DiskUser;
	                string password = bean.DiskPassword;
	                // A password still equal to the mask is left as stored. Any other value is
	                // written, and the bean then shows the mask, or an empty string for an empty
	                // password.
	                if ( !DEFAULT_PASSWORD.Equals (password)) {
	                    options.Password = password;
	                    if (password.Length == 0) bean.DiskPassword = "";
	                    else bean.DiskPassword = DEFAULT_PASSWORD;
	                }
	                DiskUnmanagedDestFiles files = options.DestinationFiles;
	                AddFile ( bean.DiskDirectory, bean.DiskFileType, bean.DiskFilename, files);
	                destination.SetFromPlugin(destPlugin);
	            } else if (plugin.Equals (CeProgID.SMTP)) {
	                SmtpOptions options = (SmtpOptions)destPlugin.ScheduleOptions;
	                options.SenderAddress = bean.SmtpSender;
	                options.Subject = bean.SmtpSubject;
	                options.Message = bean.SmtpMessage;
	                options.EnableAttachments = bean.IsSmtpUseAttachment;
	                AddAddresses (bean.SmtpTo, options.ToAddresses);
	                AddAddresses (bean.SmtpCc, options.CCAddresses);
	                Attachments attachments = options.Attachments;
	                // All existing attachments are removed and exactly one is added, with an empty
	                // embed name when the file type is "default".
	                foreach (object a in attachments) {
	                    attachments.Delete (a);
	                }
	                string embedName = bean.SmtpFilename;
	                if ("default".Equals (bean.SmtpFileType)) embedName = "";
	                attachments.Add ("", embedName);
	                destination.SetFromPlugin(destPlugin);
	            } else if (plugin.Equals (CeProgID.FTP)) {
	                FtpOptions options = (FtpOptions)destPlugin.ScheduleOptions;
	                options.Account = bean.FtpAccount;
	                options.ServerName = bean.FtpHost;
	                options.Port = bean.FtpPort;
	                options.UserName = bean.FtpUser;
	                string password = bean.FtpPassword;
	                if ( !DEFAULT_PASSWORD.Equals (password))	{
	                    options.Password = password;
	                    if (password.Length == 0) bean.FtpPassword = "";
	                    else bean.FtpPassword = DEFAULT_PASSWORD;
	                }
	                FtpDestFiles files = options.DestinationFiles;
	                AddFtpFile (bean.FtpDirectory, bean.FtpFileType, bean.FtpFilename, files);
	                destination.SetFromPlugin(destPlugin);
	            } else if (CeProgID.MANAGED_DEST.Equals(plugin)) {
	                ManagedOptions options = (ManagedOptions) destPlugin.ScheduleOptions;

	                // The managed destination always uses the specified folder. Sending a shortcut
	                // sets CreateNewObject to false; sending a clone sets it to true.
	                options.DestinationOption = CeManagedDestinationOption.USE_SPECIFIED_FOLDER;
	                if (bean.InboxSendAsShortcut) options.SendOption = CeManagedSendOption.SEND_AS_SHORTCUT;
	                else options.SendOption = CeManagedSendOption.SEND_AS_CLONE;
	                string inboxFileName = bean.InboxFileName;
	                if ( "default".Equals(bean.InboxFileType) ) inboxFileName = "";
	                options.TargetObjectName = inboxFileName;

	                ManagedDestinations mgmtDest = options.Destinations;
	                // The target IDs are replaced with the union of the selected user and group
	                // IDs, and the source objects are cleared.
	                mgmtDest.Clear();
	                BusinessObjects.Enterprise.WebUtil.clientaction.Set idSet = BuildDestinationInboxIDSet (bean);
	                foreach ( int item in idSet) {
	                    mgmtDest.Add(item);
	                }
	                ManagedSourceObjects srcObjs = options.SourceObjects;
	                srcObjs.Clear();

	                if (bean.InboxSendAsShortcut) options.CreateNewObject = false;
	                else options.CreateNewObject = true;
	                destination.SetFromPlugin(destPlugin);
	            }
	            // Static documents and per-user delivery are applied after the plugin options, in
	            // every plugin branch including use-defaults.
	            SetStaticDocuments (destination, bean);
	            destination.DeliverPerUser = deliverPerUser;
	        }
	    }

	    /// <summary>
	    /// Splits a stored path into a directory and a file name using whichever separator it finds
	    /// first. "C:\out\r.pdf" has no '/', so '\' is used, giving "C:\out" and "r.pdf"; "a/b\c"
	    /// is unified to "a/b/c", giving "a/b" and "c". A path with no separator becomes the
	    /// directory with an empty name, and an empty path yields two empty strings.
	    /// </summary>
	    private string[] ParseFile (string file) {
	        string[] destFile = {"", ""};
	        if (file.Length == 0) return destFile;
	        char sep = '/';
	        int index = file.IndexOf ("/");
	        if (index == -1) {
	            index = file.IndexOf ("\\");
	            if (index == -1) {
	                destFile[0] = file;
	                return destFile;
	            }
	            sep = '\\';
	        }
	        file = UnifyAllSlashes ( file, sep );
	        index = file.LastIndexOf (sep);
	        destFile[0] = file.Substring (0, index);
	        destFile[1] = file.Substring (index + 1);
	        return destFile;
	    }

	    /// <summary>
	    /// Replaces every slash of the other kind with the chosen separator.
	    /// </summary>
	    private string UnifyAllSlashes ( string path, char dirSeparator ) {
	        char dirSeparatorInv = ( dirSeparator == '/' ? '\\' : '/' );
	        return ( path.Replace ( dirSeparatorInv, dirSeparator ) );
	    }

	    /// <summary>
	    /// Joins the 1-based address collection with "; " between entries; an empty collection
	    /// gives an empty string.
	    /// </summary>
	    private string CreateAddressString (CrystalDecisions.Enterprise.Dest.SMTPAddresses addresses) {
	        string list = "";
	        for (int i = 0; i < addresses.Count; i++ ) {
	            if (i > 0) list += "; ";
	            list += addresses[i+1];
	        }
	        return list;
	    }

	    /// <summary>
	    /// Rebuilds the disk file list as a single path. An empty directory becomes "./",
	    /// backslashes become slashes and a trailing slash is added if missing: "C:\out" with the
	    /// name "r.%EXT%" gives "C:/out/r.%EXT%". With the "default" file type only the directory
	    /// is stored, for example "C:/out/".
	    /// </summary>
	    private void AddFile ( string directory, string fileType, string filename,
				    CrystalDecisions.Enterprise.Dest.DiskUnmanagedDestFiles files ) {
	        if ( directory.Length == 0 ) directory = "./";
	            directory = directory.Replace ('\\', '/');
	            if ( directory.Substring ( directory.Length - 1, 1 ) != "/" )
	                directory = directory + "/";
	        if ("default".Equals(fileType))
	            filename = "";

	        foreach ( object destFile in files ) {
	            files.Delete ( destFile );
	        }
	        files.Add ( directory + filename );
	    }

	    /// <summary>
	    /// Works like AddFile, applied to the FTP file list.
	    /// </summary>
	    private void AddFtpFile ( string directory, string fileType, string filename,
				    CrystalDecisions.Enterprise.Dest.FtpDestFiles files ) {
	        if ( directory.Length == 0 ) directory = "./";
	            directory = directory.Replace ('\\', '/');
	            if ( directory.Substring ( directory.Length - 1, 1 ) != "/" )
	                directory = directory + "/";
	        if ("default".Equals(fileType))
	            filename = "";

	        foreach ( object destFile in files ) {
	            files.Delete ( destFile );
	        }
	        files.Add ( directory + filename );
	    }

	    /// <summary>
	    /// Replaces the address list with the entries of a ';'-separated string, each one trimmed:
	    /// "a ;b" gives the two addresses "a" and "b".
	    /// </summary>
	    private void AddAddresses (string addresses, CrystalDecisions.Enterprise.Dest.SMTPAddresses addressList) {
	        foreach (object addr in addressList)
	        {
	            addressList.Delete (addr);
	        }
	        Tokenizer tokenizer = new Tokenizer (addresses, ";");
	        while (tokenizer.HasMoreTokens()) {
	            addressList.Add(tokenizer.NextToken().Trim());
	        }
	    }

	    /// <summary>
	    /// Parses the selected user and group ID lists into one set: "12,15" and "30" give {12, 15,
	    /// 30}. Each token must parse as an integer.
	    /// </summary>
	    private BusinessObjects.Enterprise.WebUtil.clientaction.Set BuildDestinationInboxIDSet (FullClientDestinationFormat form) {
	    	// First add the IDs of the selected users
			BusinessObjects.Enterprise.WebUtil.clientaction.Set idset = new BusinessObjects.Enterprise.WebUtil.clientaction.Set ();
	    	string userIDList = form.InboxSelectedInboxes;
	    	string groupIDList = form.InboxSelectedGroups;
	    	Tokenizer tokenizer = new Tokenizer ( userIDList, "," );
	    	while (tokenizer.HasMoreTokens() ) {
	    		idset.Add(int.Parse(tokenizer.NextToken()));
	    	}

	    	// Now add the IDs of the selected user groups
	    	tokenizer = new Tokenizer ( groupIDList, "," );
	    	while (tokenizer.HasMoreTokens() ) {
	    		idset.Add(int.Parse(tokenizer.NextToken()));
	    	}


	        return idset;
	    }

    	/// <summary>
    	/// Reads the first stored destination's schedule options. Missing or empty options mean
    	/// defaults. For the managed destination, options without SI_OUTPUT_FILES also mean
    	/// defaults, and every other case returns false. It reads dests[1], so it expects at least
    	/// one destination, which InitBeanFromCMS checks before calling it.
    	/// </summary>
    	protected bool GetDestUseDefaults ( CrystalDecisions.Enterprise.InfoObject obj ) {
    		bool useDefaults = false;

	        CrystalDecisions.Enterprise.Property options =
		        obj.SchedulingInfo.Properties[ "SI_DESTINATIONS" ].
		            Properties[ "1" ].
		                Properties[ "SI_DEST_SCHEDULEOPTIONS" ];
	        CrystalDecisions.Enterprise.Destinations dests = obj.SchedulingInfo.Destinations;
            CrystalDecisions.Enterprise.Destination dest = dests[1];

	        if ( options == null || options.Properties == null || options.Properties.Count == 0 ) {
	            useDefaults = true;
	        } else if (CeProgID.MANAGED_DEST.Equals(dest.Name)) {
				CrystalDecisions.Enterprise.Properties props = options.Properties;
				CrystalDecisions.Enterprise.Property schedOption = null;
				if (Utility.ifPropExists( props.GetEnumerator(), "SI_OUTPUT_FILES") )
					schedOption = props["SI_OUTPUT_FILES"];

				//technically the user just cleared the value. Let's get rid of this value and
				//use the defaults
				if( schedOption == null)
					useDefaults = true;
	        }
	        return useDefaults;
	    }


        /// <summary>
        /// Builds the name-to-plugin table from the plugin objects, querying them first when the
        /// form has none. Entries are keyed by object title, and at most pluginsToLoad.Length are
        /// taken; a repeated title would make Hashtable.Add throw.
        /// </summary>
        protected void QueryDestinationPlugins( FullClientDestinationFormat form, HttpRequest request )
        {
            //query the objects
	        form.DestinationPlugins = new Hashtable (pluginsToLoad.Length);
            CrystalDecisions.Enterprise.InfoObjects plugins = form.DestPluginObjects;
            if (plugins == null) {
                QuerySchedulingDestinationObjects(form, request);
                plugins = form.DestPluginObjects;
            }

            //create the hashtable with the destination plugins
            for (int pluginIdx = 0; pluginIdx < pluginsToLoad.Length && pluginIdx < plugins.Count; pluginIdx++) {
                  CrystalDecisions.Enterprise.InfoObject myPlugin = plugins[pluginIdx + 1];
                  string name = myPlugin.Title;
                  CrystalDecisions.Enterprise.DestinationPlugin plugin = (CrystalDecisions.Enterprise.DestinationPlugin) myPlugin;
                  form.DestinationPlugins.Add (name, plugin);
            }
        }


	    /// <summary>
	    /// Refreshes the user list on the first pass and the group list on the second. Each pass
	    /// drops entries whose ID is no longer selected, marks the rest selected, queries at most
	    /// 100 matching system objects by name, records whether more exist, stores the raw results
	    /// in session and appends the unselected results. selectedIDs is never cleared, so the
	    /// group pass also sees the selected user IDs.
	    /// </summary>
	    private void QueryForInboxes (FullClientDestinationFormat form, HttpRequest request) {

	        String where = null;
	        IList dataList = null;

	        //Get the IDs of the currently selected users and groups
	        BusinessObjects.Enterprise.WebUtil.clientaction.Set selectedIDs = new BusinessObjects.Enterprise.WebUtil.clientaction.Set ();

	        for (int loop = 0; loop < 2; loop ++) {
	            if (loop == 0) {
	                //User Stuff
	                selectedIDs.AddAll(BuildSelectedUsersOrGroupsIDSet(form, "users"));
	                where = "(SI_PROGID = '"+CeProgID.USER+"')";
	                dataList = form.InboxUsers;
	            } else {
	                //Group Stuff
	                selectedIDs.AddAll(BuildSelectedUsersOrGroupsIDSet(form, "groups"));
	                where = "(SI_PROGID = '"+CeProgID.USERGROUP+"')";
	                dataList = form.InboxGroups;
	            }

	            //remove entries that are no longer selected, mark the others as selected
	            IEnumerator it = dataList.GetEnumerator();
	            // After a removal the enumeration restarts from the first entry, so entries
	            // already marked are simply marked again.
	            while (it.MoveNext()) {
	                FullClientDestinationFormat.InboxData idata = (FullClientDestinationFormat.InboxData) it.Current;
	                if (!selectedIDs.Contains(idata.ID)) {
	                    dataList.Remove(idata);

						//The only way to use Forward-only IEnumerators is to re-initialize what
						//you are working on. There is no way to set it back to the first item.
	                    it = dataList.GetEnumerator();
	                } else {
	                    idata.IsSelected = true;
	                }
	            }

	            String filter = form.InboxFilter;
	            // A non-empty filter becomes a LIKE on the name: LogicUtils wraps any wildcard
	            // characters in it, quotes are doubled, and the result goes between % signs.
	            if (filter != null && filter.Length > 0) {
	                where += " AND (SI_NAME like '%"+ EscapeQueryValue(LogicUtils.WrapWildCardCharsFromString(filter)) +"%')";
	            }



                // At most 100 rows are returned, ordered by name; ResultCount is compared with 100
                // below to flag that more objects match.
                String query = "select top 100 SI_ID, SI_NAME from CI_SYSTEMOBJECTS where "+where+" ORDER BY SI_NAME";

	            CrystalDecisions.Enterprise.InfoObjects objs = GetInfoStore(request, Response).Query(query);

	            if (loop==1)
	                HttpContext.Current.Session["bean.inboxGroups"] = objs;
	            else
	                HttpContext.Current.Session["bean.inboxUsers"] = objs;

	            if (loop == 1)
	                form.InboxGroupsOverLimit = objs.ResultCount > 100;
	            else
	                form.InboxUsersOverLimit = objs.ResultCount > 100;

	            int objsCount = objs.Count;
	            for (int i = 0; i < objsCount; i++) {
	                CrystalDecisions.Enterprise.InfoObject obj = objs[i + 1];
	                int objID = obj.ID;
	                // Selected objects are already in the list, so only unselected ones are added,
	                // going to users or groups by their runtime type.
	                if (!selectedIDs.Contains(objID)) {
	                    FullClientDestinationFormat.InboxData idata = new FullClientDestinationFormat.InboxData(obj.Title, obj.ID);

	                    if (obj is CrystalDecisions.Enterprise.Desktop.User)
	                        form.InboxUsers.Add(idata);
	                    else if (obj is CrystalDecisions.Enterprise.Desktop.UserGroup)
	                        form.InboxGroups.Add(idata);
	                }
	            }
	        }
	    }

	    /// <summary>
	    /// Parses the comma list of selected groups for "groups", or of selected users for any
	    /// other value, into a set of integers.
	    /// </summary>
	    private BusinessObjects.Enterprise.WebUtil.clientaction.Set BuildSelectedUsersOrGroupsIDSet (FullClientDestinationFormat form, String usersOrGroups) {
	    	//first build the string that we need to tokenize
	    	BusinessObjects.Enterprise.WebUtil.clientaction.Set myset = new BusinessObjects.Enterprise.WebUtil.clientaction.Set();
	        String list = null;
	        if (usersOrGroups.Equals("groups"))
	            list = form.InboxSelectedGroups;
	        else
	            list = form.InboxSelectedInboxes;

	     	Tokenizer tokenizer = new Tokenizer ( list, "," );
	     	while (tokenizer.HasMoreTokens() ) {
	     		myset.Add(int.Parse(tokenizer.NextToken()));
	     	}
	     	return myset;
	    }


        /// <summary>
        /// Maps a plugin name to its DEST_* slot; any other name gives -1.
        /// </summary>
        private static int GetIndexFromPlugin( string plugin ) {
            int i = -1;
            if (CeProgID.MANAGED_DEST.Equals (plugin)) i = DEST_MANAGED;
            else if (CeProgID.FTP.Equals (plugin)) i = DEST_FTP;
            else if (CeProgID.SMTP.Equals (plugin)) i = DEST_SMTP;
            else if (CeProgID.DISKUNMANAGED.Equals (plugin)) i = DEST_UNMANAGED;
            return i;
        }

        /// <summary>
        /// Maps a format ID to its slot in SetDestinations' order: FullClient 0, Excel 1, PDF 2,
        /// Text 3, RTF 4, "HTML" 5. AGNOSTIC and unknown IDs give -1.
        /// </summary>
        private static int GetFormatIdx (string format) {
            if (InfoStore.CeKind.FullClient.Equals (format)) return 0;
            else if (InfoStore.CeKind.PDF.Equals (format)) return 2;
            else if (InfoStore.CeKind.EXCEL.Equals (format)) return 1;
            else if (InfoStore.CeKind.TEXT.Equals (format)) return 3;
            else if (InfoStore.CeKind.RTF.Equals (format)) return 4;
            else if ("HTML".Equals (format)) return 5;
            else if (InfoStore.CeKind.AGNOSTIC.Equals (format)) return -1;
            else return -1;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted query literal: it's becomes
        /// it''s. A null value is returned as null.
        /// </summary>
        private static string EscapeQueryValue( string value ) {
            return value == null ? null : value.Replace( "'", "''" );
        }

            /// <summary>
            /// For a new object, the whole object is written to the delta store. Otherwise the
            /// object's current Delta is stored under its CUID, the same key Page_Load reads back
            /// with GetStoredDelta.
            /// </summary>
            private void UpdateDelta(CrystalDecisions.Enterprise.InfoObject infoObject, DeltaStore deltaStore,
						bool isNewObject)
			{
				if(isNewObject) {
					this.SetNewInfoObjectsToDelta(infoObject, deltaStore);
					return;
				}
				string curDelta = infoObject.Delta;
				deltaStore.SetupProperties();
				deltaStore.SetDeltaParams( infoObject.CUID, curDelta );
			}


	        #region Web Form Designer generated code
			/// <summary>
			/// InitializeComponent attaches Page_Load to Load before base.OnInit runs, so the
			/// handler is in place when the page raises Load.
			/// </summary>
			override protected void OnInit(EventArgs e)
			{
                InitializeComponent();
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
