/*
 * Runs as an ASP.NET page where a user picks the output format and the delivery destination for
 * scheduling one document object, and keeps those choices in a session-held bean across postbacks.
 * Page_Load reads the target object and an optional temporary delta-store object from the info
 * store. It then builds or restores the bean, merges the posted fields into it through
 * UpdateBeanFromRequest, and branches on the cmdMultiFormat and okOrCancel parameters.
 * InitBeanFromCMS and LoadDestination copy the stored scheduling destination into the bean. On
 * "schedule", SetFinalDestination and SetFormatInProcessingInfo write the bean back into the
 * object, which is then committed directly or recorded as a delta for later actions in the
 * sequence. Destination slots use one fixed order everywhere (managed 0, unmanaged disk 1, FTP 2,
 * SMTP 3), and the three format slots are WEBI 0, Excel 1 and PDF 2.
 */
namespace BusinessObjects.AnalyticalReporting.PlatformActions.WebI_Destination
{
    using CrystalDecisions.Enterprise.Desktop;
    using CrystalDecisions.Enterprise;
    using CeKind = CrystalDecisions.Enterprise.InfoStore.CeKind;
    using System;
    using System.Web;
    using System.Collections;
    using BusinessObjects.Enterprise.WebUtil;
    using BusinessObjects.Enterprise.WebUtil.components.clientaction;
    using BusinessObjects.Enterprise.WebUtil.clientaction;
    using BusinessObjects.Enterprise.Desktop;
    using InvalidObjectIDException = BusinessObjects.Enterprise.Exception.SDKException.InvalidObjectIDException;
    using BusinessObjects.Enterprise.Dest;
    using System.Text;
    using CrystalDecisions.Enterprise.Dest;
    using System.Collections.Generic;
    using Microsoft.Win32;
    using BusinessObjects.AnalyticalReporting.Shared;
    using BusinessObjects.AnalyticalReporting.tools;
    using System.Globalization;
    using System.Resources;
    using System.Security.Principal;

    public class WebiDestinationFormatAction : CheckSessionAction
    {
        /// <summary>
        /// Mask shown in the form instead of a stored password. SetEachFinalDestination treats a
        /// posted value equal to this mask as "unchanged" and leaves the plugin's real password as
        /// it is.
        /// </summary>
        protected static string DEFAULT_PASSWORD = "********";

        /// <summary>
        /// Right number passed to SecurityInfo.CheckRight in IsSetDestinationAllowed.
        /// </summary>
        private const int RIGHT_SET_DESTINATION = 62;

        /// <summary>
        /// Localized strings for the request's culture. Page_Load sets it before any format or
        /// destination label is built, and SetDestinations reads every label from it.
        /// </summary>
        protected ActionResourceSet bundle = null;
        /// <summary>
        /// The path and URL fields are filled in Page_Load. contextPath is first the application
        /// path and is later replaced by the current action's context path.
        /// </summary>
        public string contextPath = "";
        public string strViewerContextPath = "";
        public string warFilePath = "";
        public string cmd = "";
        public string rpContext = "";
        public string imgUrl = "";
        public string imgPlus = "";
        public string imgMinus = "";
        public string strLanguage = "";
        /// <summary>
        /// Name/value pairs for hidden inputs. Page_Load fills them with an empty command entry and
        /// the posted serializedBean value.
        /// </summary>
        public Hashtable hiddenInputToRender = null;

        /// <summary>
        /// Slot of each destination in every DestOption array and in the bean's SelectedUseDefaults
        /// and SelectedDeliverPerUser arrays. GetIndexFromPlugin maps a plugin name to one of these
        /// four values.
        /// </summary>
        private static int DEST_MANAGED = 0;

        private static int DEST_UNMANAGED = 1;

        private static int DEST_FTP = 2;

        private static int DEST_SMTP = 3;

        /// <summary>
        /// Its length (four) sizes every destination array and bounds the loops over queried
        /// plugins. Its order differs from the DEST_ slot order and is used only to build the name
        /// list in QuerySchedulingDestinationObjects.
        /// </summary>
        protected static string[] pluginsToLoad = new string[] { CeProgID.DISKUNMANAGED, CeProgID.SMTP, CeProgID.FTP, CeProgID.MANAGED_DEST };

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Clears the command entry left by an earlier request. The chgDest and doSearch
            // branches below set it to "showOptions" again when the options panel must stay open.
            HttpContext.Current.Session[ActionHelper.CMD_PARAM] = "";

            // Picks the culture from the request and session, then loads the matching resource
            // strings before any labels are created.
            Utils utils = new Utils();
            EnterpriseSession enterpriseSession = ActionHelper.GetEnterpriseSession(Request);
            CultureInfo ci = ActionHelper.GetLocale(Request, enterpriseSession);
            bundle = Utility.GetResourceSet(ci);

            // If the language for this culture is not installed, English is used instead.
            strLanguage = Utility.getSupportedLanguage(ci, 1);
            if (!utils.IsInstalledLanguage(strLanguage))
                strLanguage = "en";

            // For an application path of "/a/b", strViewerContextPath becomes "/a/b/Viewer" and
            // warFilePath becomes "/a", the part before the last slash.
            contextPath = Request.ApplicationPath;
            strViewerContextPath = contextPath + "/Viewer";
            warFilePath = (contextPath.Substring(0, contextPath.LastIndexOf('/')));
            cmd = Request[ActionHelper.CMD_PARAM];

            // rpContext is whatever precedes the application path inside the full context path.
            // For example, "/x/app" with contextPath "/app" gives "/x". A null or empty context
            // path leaves it empty.
            string cp = ActionHelper.GetContextPath(Request, contextPath);
            if (cp == null) cp = "";
            rpContext = "";
            if (cp.Length > 0) rpContext = cp.Substring(0, cp.IndexOf(contextPath));
            // imgUrl ends in "img=" so a skin resource name can be appended directly, as imgPlus
            // and imgMinus do.
            imgUrl = rpContext + Request[ActionHelper.APP_SERVICE_URL_PARAM]
                    + "?service=skinning&resource=img&img=";
            imgPlus = imgUrl + "img.list.plus";
            imgMinus = imgUrl + "img.list.minus";

            // A new table on every request. The command value is always empty, and serializedBean
            // echoes whatever was posted (possibly null).
            hiddenInputToRender = new Hashtable();
            hiddenInputToRender.Add(ActionHelper.CMD_PARAM, "");
            hiddenInputToRender.Add("serializedBean", Request["serializedBean"]);

            DeltaStore deltaStore = null;

            InfoObject infoObject = null;

            bool isComponent = false;

            // Both store names below refer to this same InfoStore instance.
            InfoStore infoStore = GetInfoStore(Request, Response);

            /********** for Crystal Reports Server and 3.0 interChange with plugins ************/
            ITraversalLogic logic = TraversalLogic.GetInstance();
            InfoStore store = infoStore;
            /********** for Crystal Reports Server and 3.0 interChange with plugins ************/

            WebIDestinationFormat bean = new WebIDestinationFormat();

            // A missing temp-object parameter becomes id 0. When no object has that id,
            // objectsInDelta is empty and deltaInfo stays null, which later selects the path that
            // builds a fresh action sequence. A non-numeric value makes int.Parse throw.
            int[] tempIds = new int[] { int.Parse(Request[ActionHelper.TEMPOBJID_PARAM] ?? "0") };
            InfoObjects objectsInDelta = logic.GetInfoObjects(store, tempIds, Utility.TEMPOBJ_PROPS);
            InfoObject deltaInfo = null;
            deltaStore = null;
            // Info-store collections are indexed from 1 throughout this class, so [1] is the first
            // result. SetupProperties runs before the store's stored deltas are read.
            if (objectsInDelta.Count > 0)
            {
                deltaInfo = objectsInDelta[1];
                deltaStore = (DeltaStore)deltaInfo;
                deltaStore.SetupProperties();
            }

            // Never set to true in this method, so UpdateDelta below always takes the path that
            // stores the object's delta under its CUID.
            bool isNewObject = false;


            /********** for Crystal Reports Server and platform interChange with plugins ************/
            InfoObjects objs = null;

            // The object id comes from the request or from the delta store. GetParameter receives
            // deltaInfo, which is still null when no temporary store was found.
            string objID = ActionHelper.GetParameter(Request, deltaInfo, ActionHelper.OBJID_PARAM);

            // SI_UPDATE_TS is fetched for the schedule branch's timestamp check, and SI_COMPONENT
            // decides whether the object is a component.
            string queryCols = "SI_ID, SI_CUID, SI_NAME, SI_PROCESSINFO, SI_SCHEDULEINFO, "
               + "SI_COMPONENT, SI_PARENTID, SI_INSTANCE, SI_SCHEDULE_STATUS, SI_OWNERID, "
               + "SI_PROGID, SI_PROGID_MACHINE, SI_UPDATE_TS, "
               + Utility.SI_DEFAULT_DESTINATION_PLUGIN_FORMATS + ", "
               + Utility.SI_LOC_NAMES + ", " + Utility.SI_LOC_ORIGINAL_LOCALE + " ";

            int objIDValue;
            // The id is parsed before it is placed in the where clause, so the query only ever
            // receives an integer. A non-numeric id throws InvalidObjectIDException.
            if (!int.TryParse(objID, out objIDValue))
            {
                throw (new InvalidObjectIDException(objID));
            }
            // Searches the application, system and ordinary object tables together for the single
            // id.
            Query query = new Query(queryCols, "CI_APPOBJECTS, CI_SYSTEMOBJECTS, CI_INFOOBJECTS",
               "SI_ID='" + objIDValue + "'", null);
            objs = logic.GetInfoObjects(infoStore, query);
            // An id that matches no object is reported the same way as an id that cannot be
            // parsed.
            if (objs.Count == 0)
            {
                throw (new InvalidObjectIDException(objID));
            }
            infoObject = objs[1];
            ActionSequence seq = null;
            // With a delta store present, any changes stored earlier for this object's CUID are
            // applied to the freshly read object. The page then works on the object as edited so
            // far, and the action sequence is restored from the same store.
            if (deltaInfo != null)
            {
                deltaStore = (DeltaStore)deltaInfo;
                string delta = deltaStore.GetStoredDelta(infoObject.CUID);
                if (delta != null)
                    infoObject.ApplyDelta(delta);

                seq = new ActionSequence(deltaStore,
                    int.Parse(ActionHelper.GetParameter(Request, deltaInfo, ActionHelper.ACTION_ID_PARAM)),
                    ActionHelper.GetParameter(Request, deltaInfo, ActionHelper.CONTEXT_PARAM));
            }
            else
            {
                // Without a delta store, the sequence is built from the request's action id,
                // context, application kind and object ids, plus the page locale.
                seq = new ActionSequence(int.Parse(ActionHelper.GetParameter(Request, deltaInfo, ActionHelper.ACTION_ID_PARAM)),
                    ActionHelper.GetParameter(Request, deltaInfo, ActionHelper.CONTEXT_PARAM), Request.Params.Get(ActionHelper.APP_KIND_PARAM),
                    infoStore, ActionHelper.ParseObjIds(ActionHelper.GetParameter(Request, deltaInfo, ActionHelper.OBJID_PARAM)), Locale);
                // A temporary store is created only when several actions are chained or the
                // context is "singlepage". A lone action commits straight to the object and needs
                // no store.
                if (!seq.IsSingleAction() || "singlepage".Equals(seq.Context))
                {
                    // The new delta store is added to objectsInDelta and placed in the session's
                    // folder. It is titled "temp" plus its id, given the sequence, and saved at
                    // once, so its id exists before the page finishes.
                    PluginInfo deltaStorePluginInfo = infoStore.PluginManager.GetPluginInfo("CrystalEnterprise.DeltaStore");
                    deltaInfo = objectsInDelta.Add(deltaStorePluginInfo);

                    deltaStore = (DeltaStore)deltaInfo;
                    deltaStore.ParentID = infoStore.SessionFolderID;

                    deltaStore.Title = "temp" + deltaStore.ID;
                    seq.Store(deltaStore, infoStore);
                    deltaStore.Save();
                }
            }


            /********** for CRS and platform interChange with plugins ************/

            contextPath = seq.CurrentAction().ContextPath;
            cp = ActionHelper.GetContextPath(Request, contextPath);
            if (cp == null) cp = "";
            rpContext = "";
            if (cp.Length > 0) rpContext = cp.Substring(0, cp.IndexOf(contextPath));

            HttpContext.Current.Session["helpURL"] = seq.CurrentAction().HelpUrl;

            // A posted serializedBean together with a bean already in session marks a postback of
            // this form. The session bean is reused unchanged, and only isComponent is read back
            // from it.
            string serializedBean = ActionHelper.GetParameter(Request, deltaInfo, "serializedBean");
            if (serializedBean != null && HttpContext.Current.Session["bean"] != null)
            {
                bean = (WebIDestinationFormat)HttpContext.Current.Session["bean"];
                if (bean != null)
                    isComponent = bean.IsIsComponent;
            }
            else
            {
                // Otherwise a new bean is built around a single document wrapper for the object.
                // That wrapper holds all three formats, and each format has its own four
                // destination slots.
                IList docs = new ArrayList();

                int did = infoObject.ID;
                bean.Current_docID = did;
                string docName = infoObject.Title;
                WebIDestinationFormat.DocumentWrapper d = new WebIDestinationFormat.DocumentWrapper(did, infoObject, docName, null, false);
                SetDestinations(d, bundle);
                docs.Add(d);
                // For component objects, SetFinalDestination is skipped on schedule, and the
                // session's setDestinationAllowed flag is set to false.
                if ((bool)infoObject.Properties[Utility.SI_COMPONENT].Value)
                {
                    isComponent = true;
                }
                bean.IsComponent = isComponent;
                // Loads the destination plugin objects only when the bean does not already hold a
                // plugin table.
                if (bean.DestinationPlugins == null)
                    QueryDestinationPlugins(bean, Request);

                // WEBI is the starting format. InitBeanFromCMS may replace it with the format
                // stored in the object's processing info.
                bean.CurrentFormat = CeKind.WEBI;

                bean.Documents = docs;
                HttpContext.Current.Session.Add("bean.documents", bean.Documents);
                // When serializedBean was posted but no bean was in session, the bean is filled
                // from the stored scheduling info at once. The fallback branch below may fill it
                // again when no command was posted.
                if (serializedBean != null)
                    InitBeanFromCMS(infoObject, bean, Request);
            }

            // Posted fields are merged on every request, for both fresh and restored beans, before
            // any command is handled. The commands below therefore see the user's latest edits.
            UpdateBeanFromRequest(deltaStore, bean, Request, objs);

            string okOrCancel = ActionHelper.GetParameter(Request, deltaInfo, "okOrCancel");
            string cmdMultiFormat = ActionHelper.GetParameter(Request, deltaInfo, "cmdMultiFormat");
            // Switching document or destination recomputes which destination slots are available.
            // Changing destination also keeps the options panel open.
            if ("chgDoc".Equals(cmdMultiFormat))
            {
                SetAvailableDestinations(bean);
            }
            else if ("chgDest".Equals(cmdMultiFormat))
            {
                HttpContext.Current.Session.Add(ActionHelper.CMD_PARAM, "showOptions");
                SetAvailableDestinations(bean);
            }
            else if ("doSearch".Equals(okOrCancel))
            {
                // Search keeps the options panel open, turns off default options, and rebuilds
                // both inbox lists using the posted filter.
                HttpContext.Current.Session.Add(ActionHelper.CMD_PARAM, "showOptions");
                bean.IsDefaultOption = false;
                //fill in back the destination information that user has filled
                //since the search box will not return that data
                string tempString;
                tempString = ActionHelper.GetParameter(Request, deltaInfo, "inboxFilter");
                if (tempString != null)
                    bean.InboxFilter = tempString;
                tempString = ActionHelper.GetParameter(Request, deltaInfo, "inboxSelectedInboxes");
                if (tempString != null)
                    bean.InboxSelectedInboxes = tempString;
                QueryForInboxes(bean, Request);
            }
            else if ("schedule".Equals(okOrCancel))
            {
                /********** for Crystal Reports Server and 3.0 interChange with plugins ************/
                EnterpriseSession es = GetEnterpriseSession(Request, Response);
                // Without the system-level right to schedule to a destination, the request ends
                // here. Nothing is written, and the session keys at the end are not refreshed.
                if (!AdministrationLogic.GetInstance().CanScheduleToDestinationBySystem(es))
                    return;
                /********** for Crystal Reports Server and 3.0 interChange with plugins ************/
                if (!isComponent)
                {
                    SetFinalDestination(bean, infoObject, Request);
                }

                // The format is written into the object even for components, whose destinations
                // are left untouched above.
                SetFormatInProcessingInfo(bean, infoObject);
                // The timestamp check only runs without a delta store. If SI_UPDATE_TS no longer
                // equals the timestamp posted with the form, OriginalObjectChangedException is
                // thrown before anything is committed.
                if (deltaInfo == null)
                {
                    long origTime = (long)infoObject.Properties[Utility.SI_UPDATE_TS].Value;
                    long currentTime = long.Parse(Request.Params.Get(ActionHelper.TIMESTAMP_PARAM));
                    if (origTime != currentTime)
                    {
                        throw new OriginalObjectChangedException();
                    }
                }

                // For the last action outside "singlepage", the edited object itself is committed,
                // the temporary store is deleted, and "done" is reported. In every other case the
                // change is recorded as a delta and only the temporary store is committed.
                if (seq.NextAction() == null)
                {
                    if (!"singlepage".Equals(seq.Context))
                    {
                        store.Commit(objs);
                        if (deltaInfo != null)
                            deltaInfo.DeleteNow();

                        ActionHelper.OnDoneOrCancelCallback(Response, contextPath, "done", Request.Params.Get(ActionHelper.ACTION_ID_PARAM));
                    }
                    else
                    {
                        UpdateDelta(infoObject, deltaStore, isNewObject);
                        store.Commit(objectsInDelta);
                    }
                }
                else
                {
                    UpdateDelta(infoObject, deltaStore, isNewObject);
                    store.Commit(objectsInDelta);
                }

                // The next action's URL is built from rpContext, that action's context path and
                // its URL, and the browser is redirected there immediately.
                if (seq.NextAction() != null)
                {
                    string nextActionUrl = ActionHelper.CreateActionUrl(Request,
                        rpContext + seq.NextAction().ContextPath + seq.NextAction().Url, seq.NextAction().ID + "", null);
                    ClientUtils.RedirectToUrl(Response, nextActionUrl, 0);
                }
                else
                {
                    // The last action in "singlepage" context hands control back to the parent
                    // page instead of reporting done.
                    if ("singlepage".Equals(seq.Context))
                        ActionHelper.CallParentSubmitNext(Response);
                }
            }
            else if ("cancel".Equals(okOrCancel))
            {
                // Cancel drops the temporary store, reports "cancel", and returns before the bean
                // or any session key is updated.
                if (deltaInfo != null)
                    deltaInfo.DeleteNow();
                ActionHelper.OnDoneOrCancelCallback(Response, contextPath, "cancel", Request.Params.Get(ActionHelper.ACTION_ID_PARAM));
                return;
            }
            else
            {
                // With no recognised command, typically the first display, the bean is loaded from
                // the object's stored scheduling info.
                InitBeanFromCMS(infoObject, bean, Request);
            }

            // Set on every request after the commands have run, so these values replace whatever
            // UpdateBeanFromRequest read from the posted fields.
            bean.InboxShowRecipients = true;
            bean.ShowDeliverPerUser = true;
            bean.ShowDirPlaceholders = false;

            // Session values for the rendering step. "bean" is what the postback check near the
            // top looks for, and "tempObj" may be null when no delta store exists.
            HttpContext.Current.Session.Add("hasExternalViewer", "true");
            HttpContext.Current.Session.Add("setDestinationAllowed", !isComponent);
            HttpContext.Current.Session.Add("showCreateUniqueCheckbox", "false");

            HttpContext.Current.Session.Add("bean", bean);
            HttpContext.Current.Session.Add(ActionHelper.CONTEXT_PARAM, ActionHelper.GetParameter(Request, deltaInfo, ActionHelper.CONTEXT_PARAM));
            HttpContext.Current.Session.Add("tempObj", deltaStore);
        }

        /// <summary>
        /// Sets the list of available output formats in the wrapper.
        /// </summary>
        /// <param name="docWrap"></param>
        /// <param name="bundle"></param>
        protected void SetDestinations(WebIDestinationFormat.DocumentWrapper docWrap, ActionResourceSet bundle)
        {
            // Format slots are fixed as 0 WEBI (selected by default), 1 Excel and 2 PDF. These
            // match GetFormatIdx and the hard-coded indexes in UpdateBeanFromRequest and
            // InitBeanFromCMS.
            int numFormats = 3;
            WebIDestinationFormat.FormatOption[] formats = new WebIDestinationFormat.FormatOption[numFormats];
            formats[0] = new WebIDestinationFormat.FormatOption(0, CeKind.WEBI, bundle.GetString("schedule.format.webi"));
            formats[0].IsSelected = true;
            formats[1] = new WebIDestinationFormat.FormatOption(1, CeKind.EXCEL, bundle.GetString("schedule.format.excel"));
            formats[2] = new WebIDestinationFormat.FormatOption(2, CeKind.PDF, bundle.GetString("schedule.format.pdf"));

            for (int i = 0; i < numFormats; i++)
            {
                // Each format gets its own array of four DestOption objects, so ticking a
                // destination under one format does not tick it under another. Slots follow the
                // DEST_ constants, not the order of pluginsToLoad.
                WebIDestinationFormat.DestOption[] selectedDestinations = new WebIDestinationFormat.DestOption[pluginsToLoad.Length];
                selectedDestinations[DEST_MANAGED] = new WebIDestinationFormat.DestOption(CeProgID.MANAGED_DEST, bundle.GetString("schedule.destination.managed"));
                selectedDestinations[DEST_FTP] = new WebIDestinationFormat.DestOption(CeProgID.FTP, bundle.GetString("schedule.destination.ftp"));
                selectedDestinations[DEST_SMTP] = new WebIDestinationFormat.DestOption(CeProgID.SMTP, bundle.GetString("schedule.destination.smtp"));
                selectedDestinations[DEST_UNMANAGED] = new WebIDestinationFormat.DestOption(CeProgID.DISKUNMANAGED, bundle.GetString("schedule.destination.disk"));
                formats[i].SelectedDestinations = selectedDestinations;
            }

            docWrap.SelectedFormats = formats;
        }

        /// <summary>
        /// Populates a set of destinations in the wrapper that should be displayed when the
        /// document is static.
        /// </summary>
        /// <param name="docWrap"></param>
        /// <param name="bundle"></param>
        protected void SetStaticDestinations(WebIDestinationFormat.DocumentWrapper docWrap, ActionResourceSet bundle)
        {
            // Uses the same four slots as SetDestinations, but as a single array per document
            // rather than one per format.
            WebIDestinationFormat.DestOption[] selectedDestinations = new WebIDestinationFormat.DestOption[pluginsToLoad.Length];
            selectedDestinations[DEST_MANAGED] = new WebIDestinationFormat.DestOption(CeProgID.MANAGED_DEST, bundle.GetString("schedule.destination.managed"));
            selectedDestinations[DEST_FTP] = new WebIDestinationFormat.DestOption(CeProgID.FTP, bundle.GetString("schedule.destination.ftp"));
            selectedDestinations[DEST_SMTP] = new WebIDestinationFormat.DestOption(CeProgID.SMTP, bundle.GetString("schedule.destination.smtp"));
            selectedDestinations[DEST_UNMANAGED] = new WebIDestinationFormat.DestOption(CeProgID.DISKUNMANAGED, bundle.GetString("schedule.destination.disk"));
            docWrap.StaticDestinations = selectedDestinations;
        }

        /// <summary>
        /// Any updates the user has made are contained in the request.  This function updates
        /// the memory-based bean with this information.
        /// </summary>
        /// <param name="dstor"></param>
        /// <param name="bean"></param>
        /// <param name="request"></param>
        /// <param name="objs"></param>
        protected void UpdateBeanFromRequest(DeltaStore dstor, WebIDestinationFormat bean, HttpRequest request, InfoObjects objs)
        {
            string param = null;
            // Keeps the queried objects on the bean. IsSetDestinationAllowed later reads the first
            // of them.
            bean.Obj = objs;
            // isDefaultOption and isDeliverPerUser apply to the destination already named in the
            // bean, which is the name from before this request's checkboxes are read. That name
            // must be one of the four plugins whenever these fields are posted, since
            // GetIndexFromPlugin returns -1 otherwise.
            param = ActionHelper.GetParameter(request, dstor, "isDefaultOption");
            if (param != null)
            {
                int index = GetIndexFromPlugin(bean.DestinationName);
                bean.SelectedUseDefaults[index] = "true".Equals(param);
            }
            param = ActionHelper.GetParameter(request, dstor, "isDeliverPerUser");
            if (param != null)
            {
                int index = GetIndexFromPlugin(bean.DestinationName);
                bean.SelectedDeliverPerUser[index] = "true".Equals(param);
            }

            // A non-empty chgDocId means the form was posted while switching documents. The edits
            // are written into the document that was current, and then the bean moves to the new
            // one.
            string chgDocId = ActionHelper.GetParameter(request, dstor, "chgDocId");
            if (chgDocId != null && !chgDocId.Equals(""))
            {
                // if "chgDocId" is not null, we want to update the setting of the document that
                // has been edited.

                WebIDestinationFormat.DocumentWrapper cd = bean.CurrentDoc;

                if (!cd.IsStatic)
                {

                    //retrieve the state of the destinations for this document
                    //at this time, we don't know the destination plugin that will be used
                    //by the user, but we need to make sure that we've all of the formats
                    //as written to the requestset
                    for (int iFormat = 0; iFormat < cd.SelectedFormats.Length; iFormat++)
                    {
                        // Only the destination checkboxes of the current format are read. A ticked
                        // box posts "on" under its plugin name, and a missing parameter clears the
                        // selection.
                        if (cd.SelectedFormats[iFormat].FormatID.Equals(bean.CurrentFormat))
                        {
                            for (int iDest = 0; iDest < cd.SelectedFormats[iFormat].SelectedDestinations.Length; iDest++)
                            {
                                string dest = cd.SelectedFormats[iFormat].SelectedDestinations[iDest].DestName;
                                param = ActionHelper.GetParameter(request, dstor, dest);
                                bool selected = "on".Equals(param);
                                cd.SelectedFormats[iFormat].SelectedDestinations[iDest].IsSelected = selected;
                                if (selected)
                                {
                                    // Each ticked destination becomes the bean's destination and
                                    // loads that slot's default and deliver-per-user flags. If
                                    // several are ticked, the last in slot order wins.
                                    bean.DestinationName = dest;
                                    int iPlugin = GetIndexFromPlugin(dest);

                                    bean.IsDefaultOption = bean.SelectedUseDefaults[iPlugin];
                                    bean.IsDeliverPerUser = bean.SelectedDeliverPerUser[iPlugin];

                                }
                            }
                        }
                    }

                    // Format flags arrive as "true"/"false" under the kind name and map to slots
                    // 0, 1 and 2. Unlike the destination boxes, a missing parameter leaves the
                    // flag unchanged.
                    param = ActionHelper.GetParameter(request, dstor, CeKind.WEBI);
                    if (param != null)
                    {
                        bool selected = "true".Equals(param);
                        cd.SelectedFormats[0].IsSelected = selected;
                    }
                    param = ActionHelper.GetParameter(request, dstor, CeKind.EXCEL);
                    if (param != null)
                    {
                        bool selected = "true".Equals(param);
                        cd.SelectedFormats[1].IsSelected = selected;
                    }
                    param = ActionHelper.GetParameter(request, dstor, CeKind.PDF);
                    if (param != null)
                    {
                        bool selected = "true".Equals(param);
                        cd.SelectedFormats[2].IsSelected = selected;
                    }
                }
                else
                {
                    // Static documents have one destination array. It is read the same way: "on"
                    // ticks a slot, and anything else clears it.
                    for (int iDest = 0; iDest < cd.StaticDestinations.Length; iDest++)
                    {
                        string dest = cd.StaticDestinations[iDest].DestName;
                        param = ActionHelper.GetParameter(request, dstor, dest);
                        bool selected = "on".Equals(param);
                        cd.StaticDestinations[iDest].IsSelected = selected;
                        if (selected)
                        {
                            bean.DestinationName = dest;
                            int iPlugin = GetIndexFromPlugin(dest);

                            bean.IsDefaultOption = bean.SelectedUseDefaults[iPlugin];
                            bean.IsDeliverPerUser = bean.SelectedDeliverPerUser[iPlugin];
                        }
                    }
                }

                // A non-numeric chgDocId makes int.Parse throw, after the previous document has
                // already been updated.
                int actualDocID = int.Parse(chgDocId);
                bean.Current_docID = actualDocID;

                if (!bean.IsCurrentDocStatic)
                {
                    // selectedFormat must name WEBI, Excel or PDF. GetFormatIdx returns -1 or 12
                    // for other kinds, and neither is one of the three format slots.
                    string format = ActionHelper.GetParameter(request, dstor, "selectedFormat");
                    bean.CurrentFormat = format;
                    bean.SelectedDestinations = bean.CurrentDoc.SelectedFormats[GetFormatIdx(format)].SelectedDestinations;
                }
                else
                {
                    bean.SelectedDestinations = bean.CurrentDoc.StaticDestinations;
                }
            }

            // Publishes the current document's format options to the session on every call,
            // whether or not a document switch happened.
            this.Session["selectedFormats"] = bean.CurrentDoc.SelectedFormats;

            // Each remaining field is copied only when posted, so a field absent from the request
            // keeps its earlier bean value. Boolean fields compare with "true", except
            // smtpUseAttachmentChk, which compares with "on".
            param = ActionHelper.GetParameter(request, dstor, "sendToChoice");
            if (param != null)
                bean.SendToChoice = param;


            param = ActionHelper.GetParameter(request, dstor, "showUnmanagedDestinations");
            if (param != null)
                bean.ShowUnmanagedDestinations = "true".Equals(param);

            // dynamic part

            param = ActionHelper.GetParameter(request, dstor, "diskDirectory");
            if (param != null)
                bean.DiskDirectory = param;


            param = ActionHelper.GetParameter(request, dstor, "diskFileType");
            if (param != null)
                bean.DiskFileType = param;


            param = ActionHelper.GetParameter(request, dstor, "diskFilename");
            if (param != null)
                bean.DiskFilename = param;


            param = ActionHelper.GetParameter(request, dstor, "diskUser");
            if (param != null)
                bean.DiskUser = param;


            // The posted value may be the password mask. SetEachFinalDestination recognises the
            // mask and keeps the stored password.
            param = ActionHelper.GetParameter(request, dstor, "diskPassword");
            if (param != null)
                bean.DiskPassword = param;


            param = ActionHelper.GetParameter(request, dstor, "diskAddExtension");
            if (param != null)
                bean.DiskAddExtension = "true".Equals(param);


            param = ActionHelper.GetParameter(request, dstor, "diskCreateUniqueFileName");
            if (param != null)
                bean.DiskCreateUniqueFileName = "true".Equals(param);


            param = ActionHelper.GetParameter(request, dstor, "smtpSender");
            if (param != null)
                bean.SmtpSender = param;


            param = ActionHelper.GetParameter(request, dstor, "smtpTo");
            if (param != null)
                bean.SmtpTo = param;


            param = ActionHelper.GetParameter(request, dstor, "smtpCc");
            if (param != null)
                bean.SmtpCc = param;


            param = ActionHelper.GetParameter(request, dstor, "smtpSubject");
            if (param != null)
                bean.SmtpSubject = param;


            param = ActionHelper.GetParameter(request, dstor, "smtpMessage");
            if (param != null)
                bean.SmtpMessage = param;


            param = ActionHelper.GetParameter(request, dstor, "smtpUseAttachmentChk");
            if (param != null)
                bean.SmtpUseAttachment = "on".Equals(param);

            param = ActionHelper.GetParameter(request, dstor, "smtpFileType");
            if (param != null)
                bean.SmtpFileType = param;


            param = ActionHelper.GetParameter(request, dstor, "smtpFilename");
            if (param != null)
                bean.SmtpFilename = param;

            param = ActionHelper.GetParameter(request, dstor, "smtpAddExtension");
            if (param != null)
                bean.SmtpAddExtension = "true".Equals(param);


            param = ActionHelper.GetParameter(request, dstor, "smtpCreateUniqueFileName");
            if (param != null)
                bean.SmtpCreateUniqueFileName = "true".Equals(param);


            param = ActionHelper.GetParameter(request, dstor, "smtpAttachmentsDisabled");
            if (param != null)
                bean.SmtpAttachmentsDisabled = "true".Equals(param);


            param = ActionHelper.GetParameter(request, dstor, "ftpHost");
            if (param != null)
                bean.FtpHost = param;


            // A port that does not parse as an integer is ignored, and the previous FtpPort stays
            // in place.
            try
            {
                param = ActionHelper.GetParameter(request, dstor, "ftpPort");
                if (param != null)
                    bean.FtpPort = int.Parse(param);
            }
            catch (Exception) { }


            param = ActionHelper.GetParameter(request, dstor, "ftpUser");
            if (param != null)
                bean.FtpUser = param;


            // Like the disk password, this may be the mask rather than a real password.
            param = ActionHelper.GetParameter(request, dstor, "ftpPassword");
            if (param != null)
                bean.FtpPassword = param;


            param = ActionHelper.GetParameter(request, dstor, "ftpAccount");
            if (param != null)
                bean.FtpAccount = param;


            param = ActionHelper.GetParameter(request, dstor, "ftpDirectory");
            if (param != null)
                bean.FtpDirectory = param;


            param = ActionHelper.GetParameter(request, dstor, "ftpFileType");
            if (param != null)
                bean.FtpFileType = param;


            param = ActionHelper.GetParameter(request, dstor, "ftpFilename");
            if (param != null)
                bean.FtpFilename = param;


            param = ActionHelper.GetParameter(request, dstor, "ftpAddExtension");
            if (param != null)
                bean.FtpAddExtension = "true".Equals(param);


            param = ActionHelper.GetParameter(request, dstor, "ftpCreateUniqueFileName");
            if (param != null)
                bean.FtpCreateUniqueFileName = "true".Equals(param);

            // Stored on the bean. SetFinalDestination copies it into the destinations only when at
            // least one destination was written.
            param = ActionHelper.GetParameter(request, dstor, "cleanup");
            if (param != null)
                bean.Cleanup = "true".Equals(param);

            // The over-limit flags are posted back here, but QueryForInboxes recomputes them
            // whenever it runs.
            param = ActionHelper.GetParameter(request, dstor, "inboxUsersOverLimit");
            if (param != null)
                bean.InboxUsersOverLimit = "true".Equals(param);

            param = ActionHelper.GetParameter(request, dstor, "inboxGroupsOverLimit");
            if (param != null)
                bean.InboxGroupsOverLimit = "true".Equals(param);

            param = ActionHelper.GetParameter(request, dstor, "inboxSelectedInboxes");
            if (param != null)
                bean.InboxSelectedInboxes = param;

            param = ActionHelper.GetParameter(request, dstor, "inboxSelectedGroups");
            if (param != null)
                bean.InboxSelectedGroups = param;

            param = ActionHelper.GetParameter(request, dstor, "inboxFileName");
            if (param != null)
                bean.InboxFileName = param;

            param = ActionHelper.GetParameter(request, dstor, "inboxFileType");
            if (param != null)
                bean.InboxFileType = param;

            param = ActionHelper.GetParameter(request, dstor, "inboxFilter");
            if (param != null)
                bean.InboxFilter = param;

            param = ActionHelper.GetParameter(request, dstor, "oldInboxFilter");
            if (param != null)
                bean.OldInboxFilter = param;

            param = ActionHelper.GetParameter(request, dstor, "doSearch");
            if (param != null)
                bean.DoSearch = "true".Equals(param);

            param = ActionHelper.GetParameter(request, dstor, "inboxShowUsersOrGroups");
            if (param != null)
                bean.InboxShowUsersOrGroups = param;

            param = ActionHelper.GetParameter(request, dstor, "inboxCurrentlyUsed");
            if (param != null)
                bean.InboxCurrentlyUsed = param;

            param = ActionHelper.GetParameter(request, dstor, "inboxSendAsShortcut");
            if (param != null)
                bean.InboxSendAsShortcut = "true".Equals(param);

            param = ActionHelper.GetParameter(request, dstor, "inboxUsersInitDone");
            if (param != null)
                bean.InboxUsersInitDone = "true".Equals(param);

            param = ActionHelper.GetParameter(request, dstor, "inboxGroupsInitDone");
            if (param != null)
                bean.InboxGroupsInitDone = "true".Equals(param);

            // These three flags are read here, but Page_Load sets them again after every command,
            // so the posted values do not survive the request.
            param = ActionHelper.GetParameter(request, dstor, "inboxShowRecipients");
            if (param != null)
                bean.InboxShowRecipients = "true".Equals(param);

            param = ActionHelper.GetParameter(request, dstor, "showDeliverPerUser");
            if (param != null)
                bean.ShowDeliverPerUser = "true".Equals(param);

            param = ActionHelper.GetParameter(request, dstor, "showDirPlaceholders");
            if (param != null)
                bean.ShowDirPlaceholders = "true".Equals(param);

        }

        /// <summary>
        /// Obtains the destination plugins to be set for the specified form bean.
        /// </summary>
        /// <param name="form"></param>
        protected void QuerySchedulingDestinationObjects(WebIDestinationFormat form, HttpRequest Request)
        {
            // Fetches the plugin objects with both their global and schedule options, which
            // LoadDestination and SetEachFinalDestination later read and write.
            string cols = "SI_ID, SI_NAME,SI_KIND, SI_PROGID, SI_DEST_GLOBALOPTIONS, SI_DEST_SCHEDULEOPTIONS,"
                + "SI_TYPE, SI_FEATURES";
            string cmsObjsType = "CI_SYSTEMOBJECTS";

            InfoStore store = GetInfoStore(Request, Response);

            string tempString = "";
            // Builds a quoted, comma-separated name list from pluginsToLoad in reverse order. For
            // two names A and B this gives "'B', 'A'", and the order does not matter to the IN
            // clause.
            for (int i = pluginsToLoad.Length - 1; i >= 0; i--)
            {
                tempString = tempString + "'" + pluginsToLoad[i] + "'";
                if (i != 0)
                    tempString = tempString + ", ";
            }
            // Matches system objects under parent id 29 whose names are in the list. Results are
            // sorted by SI_NAME, so their order is not the pluginsToLoad order, and
            // QueryDestinationPlugins keys them by title.
            string where = "SI_PARENTID=29 and SI_NAME in (" + tempString + ")";
            string condition = "(" + where + ")";

            string sortKey = "SI_NAME";

            Query query = new Query(cols, cmsObjsType, condition, sortKey);
            ITraversalLogic logic = TraversalLogic.GetInstance();

            InfoObjects objs = logic.GetInfoObjects(store, query);

            // Cached on the form, so QueryDestinationPlugins only runs this query while
            // DestPluginObjects is null.
            form.DestPluginObjects = objs;
        }

        /// <summary>
        /// Takes information from CMS and fills in a blank bean to be used in rendering
        /// HTML and JavaScript.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="bean"></param>
        /// <param name="Request"></param>
        protected void InitBeanFromCMS(InfoObject obj, WebIDestinationFormat bean, HttpRequest Request)
        {
            //Action needs right of set destination rights
            EnterpriseSession es = GetEnterpriseSession(Request, Response);
            // Without the system-level right, the plugin table is cleared, and no other bean
            // field, format or inbox list is touched.
            if (!AdministrationLogic.GetInstance().CanScheduleToDestinationBySystem(es))
            {
                bean.DestinationPlugins = null;
            }
            else
            {
                Destinations destinations = obj.SchedulingInfo.Destinations;

                // whether or not we've set the options for the destinations
                bool[] destUseDefaults = new bool[] { true, true, true, true };
                bool[] destDeliverPerUser = new bool[] { true, true, true, true };

                // at this time it seems that there is a 1-1 correspondence between
                // destinations and formats, but this may grow to one to many
                if (destinations.Count == 1 && !"".Equals(destinations[1].Name))
                {
                    Destination destination = destinations[1];
                    string dest = destination.Name;
                    // Plugin fields are copied into the bean only when the stored destination has
                    // its own options. With defaults, the bean's disk, FTP, SMTP and inbox fields
                    // stay as they were.
                    bool useDefaults = this.GetDestUseDefaults(obj);
                    if (!"".Equals(dest) && !useDefaults)
                    {
                        LoadDestination(bean, dest, destination, Request);
                    }
                    // The stored destination name must be one of the four plugins, since its slot
                    // index is used directly in the arrays below.
                    int index = GetIndexFromPlugin(dest);
                    destUseDefaults[index] = useDefaults;
                    destDeliverPerUser[index] = destination.DeliverPerUser;
                    // determine which documents the destination should be applied to
                    IEnumerator statIt = destination.DestinationStaticDocuments.GetEnumerator();
                    // Each static document listed on the destination gets this destination's slot
                    // ticked in its wrapper.
                    while (statIt.MoveNext())
                    {
                        int docID = ((DestinationStaticDocument)statIt.Current).DocumentID;
                        WebIDestinationFormat.DocumentWrapper d = bean.GetDocFromID(docID);
                        if (d.IsStatic)
                            d.StaticDestinations[index].IsSelected = true;
                    }

                    // DestinationName is filled only when it is the empty string. A non-empty name
                    // already on the bean is kept.
                    bean.IsDefaultOption = destUseDefaults[index];
                    bean.IsDeliverPerUser = destDeliverPerUser[index];
                    if ("".Equals(bean.DestinationName)) bean.DestinationName = dest;

                    // determine which formats the destination should be applied to

                    DestinationFormats df = destination.DestinationFormats;

                    // Each destination format names a document and the formats it is delivered in.
                    // GetFormats() is used directly as a slot into SelectedFormats, so it must be
                    // 0, 1 or 2.
                    IEnumerator dfIt = df.GetEnumerator();
                    while (dfIt.MoveNext())
                    {
                        DestinationFormat format = (DestinationFormat)dfIt.Current;

                        int docID = format.DocumentID;
                        WebIDestinationFormat.DocumentWrapper d = bean.GetDocFromID(docID);
                        // Formats that refer to a document not held by the bean are skipped.
                        if (d == null)
                        {
                            // hmm, inconsistent stuff
                            continue;
                        }

                        IEnumerator fmtIt = format.GetFormatInfos(obj).GetEnumerator();
                        while (fmtIt.MoveNext())
                        {
                            FormatInfo f = (FormatInfo)fmtIt.Current;
                            int formatIndex = f.GetFormats();

                            // Ticks the format and, within that format, this destination's slot.
                            // The format ticks are reset just below, but the destination ticks
                            // remain.
                            d.SelectedFormats[formatIndex].IsSelected = true;
                            d.SelectedFormats[formatIndex].SelectedDestinations[index].IsSelected = true;
                        }
                    }
                }

                // populate the formats with chosen values
                WebIDestinationFormat.DocumentWrapper currDoc = bean.CurrentDoc;
                // The default format comes from SI_FORMAT inside SI_FORMAT_INFO of the processing
                // info, lower-cased and compared with the three kinds. For example, a value
                // matching Excel gives slot 1. A missing property is swallowed and leaves WEBI at
                // slot 0.
                int dfltFormatIndex = 0;
                //temp format info is stored in processing info of the object
                string output = "";
                try
                {
                    output = obj.ProcessingInfo.Properties[Utility.SI_FORMAT_INFO].Properties[Utility.SI_FORMAT].Value.ToString().ToLower();
                }
                catch { }
                if (output.Equals(CeKind.EXCEL.ToLower())) dfltFormatIndex = 1;
                else if (output.Equals(CeKind.PDF.ToLower())) dfltFormatIndex = 2;
                else if (output.Equals(CeKind.WEBI.ToLower())) dfltFormatIndex = 0;

                // Only the default format stays selected and becomes CurrentFormat. This replaces
                // any format ticks set from the stored destination formats above.
                for (int formatIndex = 0; formatIndex < currDoc.SelectedFormats.Length; formatIndex++)
                {
                    currDoc.SelectedFormats[formatIndex].IsSelected = false;

                    if (dfltFormatIndex == formatIndex)
                    {
                        currDoc.SelectedFormats[formatIndex].IsSelected = true;
                        bean.CurrentFormat = currDoc.SelectedFormats[formatIndex].FormatID;
                    }
                }

                // The visible destination list is the static array for static documents, or else
                // the array of the default format.
                if (bean.IsCurrentDocStatic)
                    bean.SelectedDestinations = bean.CurrentDoc.StaticDestinations;
                else
                    bean.SelectedDestinations = bean.CurrentDoc.SelectedFormats[dfltFormatIndex].SelectedDestinations;

                // Slot [0][0] is the managed destination under WEBI, which is always marked
                // available.
                bean.CurrentDoc.SelectedFormats[0].SelectedDestinations[0].IsAvailable = true;

                // content for the Inbox portion
                QueryForInboxes(bean, Request);

                // The per-slot flags are stored on the bean last, after the inbox lists have been
                // queried.
                bean.SelectedUseDefaults = destUseDefaults;
                bean.SelectedDeliverPerUser = destDeliverPerUser;
            }
        }

        /// <summary>
        /// Sets which destinations should be visible in the view based on the formats the
        /// user has selected.
        /// </summary>
        /// <param name="bean"></param>
        protected void SetAvailableDestinations(WebIDestinationFormat bean)
        {
            // Every slot is first made unavailable. A slot becomes available again when any
            // document ticks it, under a selected format for dynamic documents or directly for
            // static ones.
            bool foundSelected = false;
            // set which destinations are available for selection
            for (int i = 0; i < bean.SelectedDestinations.Length; i++)
                bean.SelectedDestinations[i].IsAvailable = false;

            IEnumerator it = bean.Documents.GetEnumerator();
            while (it.MoveNext())
            {
                WebIDestinationFormat.DocumentWrapper d = (WebIDestinationFormat.DocumentWrapper)it.Current;
                if (!d.IsStatic)
                {
                    for (int j = 0; j < d.SelectedFormats.Length; j++)
                    {
                        if (d.SelectedFormats[j].IsSelected)
                        {
                            for (int k = 0; k < d.SelectedFormats[j].SelectedDestinations.Length; k++)
                            {
                                if (d.SelectedFormats[j].SelectedDestinations[k].IsSelected)
                                {
                                    // The name is taken from the bean's own array at the same slot
                                    // k, so slot numbering must agree across all destination
                                    // arrays. The last ticked slot found decides DestinationName.
                                    string dest = bean.SelectedDestinations[k].DestName;
                                    bean.DestinationName = dest;
                                    foundSelected = true;
                                    bean.SelectedDestinations[k].IsAvailable = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < d.StaticDestinations.Length; j++)
                    {
                        if (d.StaticDestinations[j].IsSelected)
                        {
                            bean.SelectedDestinations[j].IsAvailable = true;
                            // For static documents the name is only filled in when none is set
                            // yet.
                            if (bean.DestinationName == null)
                                bean.DestinationName = d.StaticDestinations[j].DestName;
                        }
                    }
                }
            }
            // foundSelected is set only in the dynamic branch, so without a ticked destination on
            // a dynamic document the name ends up null, even if a static document supplied one.
            if (!foundSelected)
                bean.DestinationName = null;
        }

        /// <summary>
        /// Return true if user has the right to start set destination dialogs
        /// </summary>
        /// <param name="bean">The data bean which contains setdestination rights</param>
        /// <returns></returns>
        protected bool IsSetDestinationAllowed(WebIDestinationFormat bean)
        {
            // The right is checked on the first object in bean.Obj, which UpdateBeanFromRequest
            // sets, and only while the cached flag is false. Once true, it is not checked again.
            if (!bean.SetDestinationAllowed)
            {
                InfoObjects objs = bean.Obj;
                InfoObject obj = objs[1];
                bean.SetDestinationAllowed = obj.SecurityInfo.CheckRight(RIGHT_SET_DESTINATION);
            }
            return bean.SetDestinationAllowed;
        }

        /// <summary>
        /// Blanks the stored password of the disk and FTP plugins, either for every plugin when
        /// defaults are used or for every plugin other than the selected one. The plugins are
        /// walked in the collection's own order, up to the length of the pluginsToLoad parameter,
        /// which hides the static field of the same name.
        /// </summary>
        protected void RemovePasswords(string[] pluginsToLoad, InfoObjects plugins, bool useDefaults, string selectedDestPlugin)
        {

            for (int i = 0; i < pluginsToLoad.Length && i < plugins.Count; i++)
            {
                InfoObject plugin = plugins[i + 1];
                string name = plugin.Title;
                DestinationPlugin destPlugin = (DestinationPlugin)plugin;
                if (useDefaults || !selectedDestPlugin.Equals(name))
                {
                    // need to scrub passwords here...
                    if (CeProgID.DISKUNMANAGED.Equals(name))
                    {
                        ((DiskUnmanagedOptions)destPlugin.ScheduleOptions).Password = "";
                    }
                    else if (CeProgID.FTP.Equals(name))
                    {
                        ((FtpOptions)destPlugin.ScheduleOptions).Password = "";
                    }
                }
            }
        }

        /// <summary>
        /// Copies the stored destination into the plugin object of the same name from the bean's
        /// plugin table, then reads that plugin's schedule options into the bean's fields for the
        /// destination. A name that is not one of the four plugins changes nothing.
        /// </summary>
        protected void LoadDestination(WebIDestinationFormat form, string selectedDestPlugin, Destination destination, HttpRequest request)
        {
            // for the chosen destination
            // update the schedule options with what's in the dest plugin
            if (CeProgID.DISKUNMANAGED.Equals(selectedDestPlugin))
            {
                DestinationPlugin plugin
                   = (DestinationPlugin)form.DestinationPlugins[selectedDestPlugin];
                // inflate the correct values
                destination.CopyToPlugin(plugin);

                DiskUnmanagedOptions scheduleOptions = (DiskUnmanagedOptions)plugin.ScheduleOptions;
                form.DiskUser = scheduleOptions.UserName;
                // The stored password is never sent to the form. A non-empty one appears as the
                // mask, and an empty one stays empty.
                if (scheduleOptions != null && !scheduleOptions.Password.Equals(""))
                    form.DiskPassword = DEFAULT_PASSWORD;
                else
                    form.DiskPassword = "";
                DiskUnmanagedDestFiles files = scheduleOptions.DestinationFiles;
                // The first destination file is split into directory and name. An empty name means
                // the default file name type, and anything else means a specified name. For
                // example, "/out/r.%EXT%" gives "/out" and "r.%EXT%".
                if (files.Count > 0)
                {
                    string[] path = ParseFile(files[1]);
                    form.DiskDirectory = path[0];
                    form.DiskFilename = path[1];
                    if (path[1].Length == 0)
                        form.DiskFileType = "default";
                    else
                        form.DiskFileType = "specified";
                }
                string currFileName = form.DiskFilename;
                if (currFileName == null || currFileName.Length == 0)
                {
                    form.DiskAddExtension = false;
                    form.DiskCreateUniqueFileName = false;
                }
                else
                {
                    // Placeholders in the file name drive two checkboxes. A name ending in
                    // ".%EXT%" sets add-extension, and a name containing "%SI_ID%" sets
                    // create-unique-name.
                    form.DiskAddExtension = currFileName.EndsWith(".%EXT%");
                    form.DiskCreateUniqueFileName = !(-1 == currFileName.IndexOf("%SI_ID%"));
                }
            }
            else if (CeProgID.SMTP.Equals(selectedDestPlugin))
            {
                DestinationPlugin plugin
                   = (DestinationPlugin)form.DestinationPlugins[selectedDestPlugin];
                // inflate the correct values
                destination.CopyToPlugin(plugin);

                SmtpOptions scheduleOptions = (SmtpOptions)plugin.ScheduleOptions;
                form.SmtpSender = scheduleOptions.SenderAddress;
                form.SmtpSubject = scheduleOptions.Subject;
                form.SmtpMessage = scheduleOptions.Message;
                form.SmtpUseAttachment = scheduleOptions.EnableAttachments;
                // Addresses are joined with "; ", the same separator AddAddresses splits on when
                // writing them back.
                form.SmtpTo = CreateAddressString(scheduleOptions.ToAddresses);
                form.SmtpCc = CreateAddressString(scheduleOptions.CCAddresses);
                CrystalDecisions.Enterprise.Dest.Attachments files = scheduleOptions.Attachments;
                string filename = "";
                if (files.Count > 0)
                {
                    // Only the first attachment's embed name is read, and no attachment counts as
                    // the default name.
                    filename = files[1].EmbedName;
                }
                if (filename.Length == 0)
                    form.SmtpFileType = "default";
                else
                {
                    form.SmtpFileType = "specified";
                    form.SmtpFilename = filename;
                }
                // When the default type was chosen, SmtpFilename is not assigned here, so any
                // earlier bean value decides the two checkboxes below.
                string currFileName = form.SmtpFilename;
                if (currFileName == null || currFileName.Length == 0)
                {
                    form.SmtpAddExtension = false;
                    form.SmtpCreateUniqueFileName = false;
                }
                else
                {
                    form.SmtpAddExtension = currFileName.EndsWith(".%EXT%");
                    form.SmtpCreateUniqueFileName = !(-1 == currFileName.IndexOf("%SI_ID%"));
                }
            }
            else if (CeProgID.FTP.Equals(selectedDestPlugin))
            {
                DestinationPlugin plugin
                   = (DestinationPlugin)form.DestinationPlugins[selectedDestPlugin];
                // inflate the correct values
                destination.CopyToPlugin(plugin);

                FtpOptions scheduleOptions = (FtpOptions)plugin.ScheduleOptions;
                form.FtpAccount = scheduleOptions.Account;
                form.FtpHost = scheduleOptions.ServerName;
                // FTP password, directory and filename checkboxes follow the same rules as for
                // disk delivery above.
                form.FtpPort = scheduleOptions.Port;
                form.FtpUser = scheduleOptions.UserName;
                if (scheduleOptions.Password != null && !scheduleOptions.Password.Equals(""))
                    form.FtpPassword = DEFAULT_PASSWORD;
                else
                    form.FtpPassword = "";
                FtpDestFiles files = scheduleOptions.DestinationFiles;
                if (files.Count > 0)
                {
                    string[] path = ParseFile(files[1]);
                    form.FtpDirectory = path[0];
                    form.FtpFilename = path[1];
                    if (path[1].Length == 0)
                        form.FtpFileType = "default";
                    else
                        form.FtpFileType = "specified";
                }
                string currFileName = form.FtpFilename;
                if (currFileName == null || currFileName.Length == 0)
                {
                    form.FtpAddExtension = false;
                    form.FtpCreateUniqueFileName = false;
                }
                else
                {
                    form.FtpAddExtension = currFileName.EndsWith(".%EXT%");
                    form.FtpCreateUniqueFileName = !(-1 == currFileName.IndexOf("%SI_ID%"));
                }
            }
            else if (CeProgID.MANAGED_DEST.Equals(selectedDestPlugin))
            {
                DestinationPlugin plugin
                   = (DestinationPlugin)form.DestinationPlugins[selectedDestPlugin];
                // inflate the correct values
                destination.CopyToPlugin(plugin);

                ManagedOptions scheduleOptions = (ManagedOptions)plugin.ScheduleOptions;
                // A null target name is treated as empty, which selects the default inbox file
                // name type.
                string filename = scheduleOptions.TargetObjectName;
                if (filename == null) filename = "";
                form.InboxFileName = filename;
                if ("".Equals(filename))
                    form.InboxFileType = "default";
                else
                    form.InboxFileType = "specified";

                // This only turns InboxSendAsShortcut off. With the shortcut option stored, the
                // bean keeps its earlier or posted value.
                if (CeManagedSendOption.SEND_SHORTCUT != scheduleOptions.SendOption)
                {
                    form.InboxSendAsShortcut = false;
                }

                // Managed destinations hold only ids, so names are fetched with one IN query. The
                // loop appends the first id, then a comma before each further id, so ids 5 and 9
                // give "5,9".
                ManagedDestinations managedDestinations = scheduleOptions.Destinations;
                // this is very tricky.  Need to query cms in order to retrieve the names
                // corresponding to the ids
                StringBuilder ids = new StringBuilder(497);
                IEnumerator it = managedDestinations.GetEnumerator();
                if (it.MoveNext())
                {
                    ids.Append(it.Current.ToString());
                    for (; it.MoveNext(); ids.Append(it.Current.ToString()))
                    {
                        ids.Append(',');
                    }

                    string where = "SI_ID in (" + ids.ToString() + ")";
                    Query query = new Query("SI_NAME, SI_ID, SI_PROGID", "CI_SYSTEMOBJECTS",
                       where, "SI_NAME");

                    InfoStore store = GetInfoStore(request, Response);

                    ITraversalLogic logic = TraversalLogic.GetInstance();
                    InfoObjects destObjs = logic.GetInfoObjects(store, query);
                    int size = destObjs.Count;
                    StringBuilder selectedUsers = new StringBuilder(512);
                    StringBuilder selectedGroups = new StringBuilder(514);
                    // Each returned user or group is appended to the bean's list as selected, and
                    // its id goes into the comma list of selected users or groups. Objects of any
                    // other kind are ignored.
                    IList users = form.Inboxes;
                    IList groups = form.InboxGroups;
                    WebIDestinationFormat.InboxData inboxData = null;
                    for (int i = 0; i < size; i++)
                    {
                        InfoObject obj = destObjs[i + 1];
                        if (CeProgID.USER.Equals(obj.ProgID))
                        {
                            if (selectedUsers.Length > 0)
                                selectedUsers.Append(",");
                            selectedUsers.Append(obj.ID);
                            inboxData = new WebIDestinationFormat.InboxData(obj.Title, obj.ID);
                            inboxData.isSelected = true;
                            users.Add(inboxData);
                        }
                        else if (CeProgID.USERGROUP.Equals(obj.ProgID))
                        {
                            if (selectedGroups.Length > 0)
                                selectedGroups.Append(",");
                            selectedGroups.Append(obj.ID);
                            inboxData = new WebIDestinationFormat.InboxData(obj.Title, obj.ID);
                            inboxData.isSelected = true;
                            groups.Add(inboxData);
                        }
                    }
                    form.InboxSelectedInboxes = selectedUsers.ToString();
                    form.InboxSelectedGroups = selectedGroups.ToString();
                }
                else
                {
                    // nothing previous selected
                    form.InboxSelectedInboxes = "";
                    form.InboxSelectedGroups = "";
                }
                // The inbox panel always opens on the users list after loading.
                form.InboxShowUsersOrGroups = "users";
            }
        }

        protected void SetFinalDestination(WebIDestinationFormat bean, InfoObject obj, HttpRequest Request)
        {
            // which destinations should we set up at the end?
            string dest;
            // First merges every document's ticks into the bean's SelectedDestinations by slot,
            // for dynamic documents under selected formats only and for static documents directly.
            IEnumerator it = bean.Documents.GetEnumerator();

            // form all the destinations
            while (it.MoveNext())
            {
                WebIDestinationFormat.DocumentWrapper d = (WebIDestinationFormat.DocumentWrapper)it.Current;
                if (!d.IsStatic)
                {
                    for (int formatIndex = 0; formatIndex < d.SelectedFormats.Length; formatIndex++)
                    {
                        if (d.SelectedFormats[formatIndex].IsSelected)
                        {
                            for (int j = 0; j < d.SelectedFormats[formatIndex].SelectedDestinations.Length; j++)
                            {
                                if (d.SelectedFormats[formatIndex].SelectedDestinations[j].IsSelected)
                                    bean.SelectedDestinations[j].IsSelected = true;
                            }
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < d.StaticDestinations.Length; j++)
                    {
                        if (d.StaticDestinations[j].IsSelected)
                            bean.SelectedDestinations[j].IsSelected = true;
                    }
                }
            }

            Destinations destinations = obj.SchedulingInfo.Destinations;
            bool[] isDefUsed = bean.SelectedUseDefaults;
            bool destEmpty = true;

            // at this point, it would seem 1-n SelectedDestinations <-> 1-n Destinations
            // only the first destination is reused for every selected destination;
            // it holds the different document/format/destination associations
            //
            for (int i = 0; i < bean.SelectedDestinations.Length; i++)
                if (bean.SelectedDestinations[i].IsSelected)
                {
                    // Every selected slot reconfigures the same first destination. For example,
                    // with FTP (slot 2) and SMTP (slot 3) ticked, the first destination ends up as
                    // SMTP.
                    dest = bean.SelectedDestinations[i].DestName;
                    bool createDest = false;
                    Destination existingDest;
                    // Indexing [1] throws when the object has no destination yet. That case sets
                    // createDest, so SetEachFinalDestination adds a destination instead of reusing
                    // the first.
                    try
                    {
                        existingDest = destinations[1];
                    }
                    catch (Exception)
                    {
                        createDest = true;
                    }
                    // The use-defaults flag is looked up by plugin name, while deliver-per-user
                    // uses i directly. Both give the same slot.
                    bool useDefault = isDefUsed[GetIndexFromPlugin(dest)];
                    SetEachFinalDestination(useDefault, destinations, createDest,
                        bean, dest, bean.SelectedDeliverPerUser[i], obj);
                    destEmpty = false;
                }

            // we need to keep track of this for cleanup in the chain of actions...
            bool cleanup = bean.IsCleanup;
            // Cleanup is written only when at least one destination was set up. With nothing
            // selected it is forced to false.
            destinations.Cleanup = destEmpty ? false : cleanup;
        }

        private void SetFormatInProcessingInfo(WebIDestinationFormat bean, InfoObject obj)
        {
            // Reads only the first document. Each selected format writes the Webi format option in
            // turn, so with several selected the highest slot wins, for example PDF over Excel.
            IEnumerator it = bean.Documents.GetEnumerator();
            if (!it.MoveNext())
                return;

            WebIDestinationFormat.DocumentWrapper d = (WebIDestinationFormat.DocumentWrapper)it.Current;
            for (int formatIndex = 0; formatIndex < d.SelectedFormats.Length; formatIndex++)
            {
                if (d.SelectedFormats[formatIndex].IsSelected)
                {
                    Webi webi = (Webi)obj.GetPluginInterface("Webi");
                    webi.WebiFormatOptions.Format = (CeWebiFormat)d.SelectedFormats[formatIndex].Format;
                }
            }
        }

        protected Destination GetDestinationByName(Destinations destinations, string name)
        {
            // Linear search by exact name. The first match is returned, or null when none matches.
            IEnumerator destItr = destinations.GetEnumerator();
            Destination dest = null;
            while (destItr.MoveNext())
            {
                dest = (Destination)destItr.Current;
                if (name.Equals(dest.Name))
                {
                    return dest;
                }
            }
            return null;
        }

        protected void SetStaticDocuments(Destination destination, WebIDestinationFormat bean)
        {
            // Adds to the destination the id of every static document whose matching slot is
            // ticked under this destination's name.
            IEnumerator docItr = bean.Documents.GetEnumerator();
            while (docItr.MoveNext())
            {
                WebIDestinationFormat.DocumentWrapper d = (WebIDestinationFormat.DocumentWrapper)docItr.Current;
                if (d.IsStatic)
                {
                    for (int i = 0; i < d.StaticDestinations.Length; i++)
                    {
                        if (destination.Name.Equals(d.StaticDestinations[i].DestName)

                           && d.StaticDestinations[i].IsSelected)
                        {
                            DestinationStaticDocument docToAdd = destination.DestinationStaticDocuments.Add(d.DocID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one destination from the bean into the object's destinations. It reuses the first
        /// destination unless createDest is set or none exists, fills the plugin's schedule options
        /// from the bean, and copies them back with SetFromPlugin.
        /// </summary>
        protected void SetEachFinalDestination(bool useDefaults,
           Destinations destinations, bool createDest, WebIDestinationFormat bean,
           string plugin, bool deliverPerUser, InfoObject obj)
        {
            // an empty plugin name tells the schedule step that no destination is set
            if ("".Equals(plugin))
                destinations.Add("");
            else
            {

                Destination destination;
                if (createDest || destinations.Count == 0)
                    destination = destinations.Add(plugin);
                else
                {
                    destination = destinations[1];
                    destination.Name = plugin;
                }
                DestinationPlugin destPlugin
                   = (DestinationPlugin)bean.DestinationPlugins[plugin];
                // A plugin missing from the table returns after the destination was added or
                // renamed, leaving that destination's options as they were.
                if (destPlugin == null)	// sanity check...
                    return;

                // With defaults, the destination's own options are cleared. For managed delivery
                // the plugin's options are then loaded, set to create a new object, and written
                // back.
                if (useDefaults)
                {
                    destination.Clear();
                    if (CeProgID.MANAGED_DEST.Equals(plugin))
                    {
                        destination.CopyToPlugin(destPlugin);
                        ManagedOptions managedOptions = (ManagedOptions)destPlugin.ScheduleOptions;
                        managedOptions.CreateNewObject = true;
                        destination.SetFromPlugin(destPlugin);
                    }
                }
                else if (plugin.Equals(CeProgID.DISKUNMANAGED))
                {
                    DiskUnmanagedOptions diskOptions
                       = (DiskUnmanagedOptions)destPlugin.ScheduleOptions;
                    diskOptions.UserName = bean.DiskUser;
                    string pass = bean.DiskPassword;
                    // A posted value equal to the mask keeps the plugin's password. Any other
                    // value, including empty, replaces it, and the bean then gets the mask back,
                    // or empty if the value was empty.
                    if (!DEFAULT_PASSWORD.Equals(pass))
                    {
                        diskOptions.Password = pass;
                        if (pass.Length == 0)
                            bean.DiskPassword = "";
                        else
                            bean.DiskPassword = DEFAULT_PASSWORD;
                    }
                    DiskUnmanagedDestFiles files = diskOptions.DestinationFiles;
                    AddFile(bean.DiskDirectory, bean.DiskFileType, bean.DiskFilename, files);
                    destination.SetFromPlugin(destPlugin);
                }
                else if (plugin.Equals(CeProgID.SMTP))
                {
                    SmtpOptions smtpOptions = (SmtpOptions)destPlugin.ScheduleOptions;
                    smtpOptions.SenderAddress = bean.SmtpSender;
                    smtpOptions.Subject = bean.SmtpSubject;
                    smtpOptions.Message = bean.SmtpMessage;
                    smtpOptions.EnableAttachments = bean.IsSmtpUseAttachment;
                    AddAddresses(bean.SmtpTo, smtpOptions.ToAddresses);
                    AddAddresses(bean.SmtpCc, smtpOptions.CCAddresses);
                    CrystalDecisions.Enterprise.Dest.Attachments files = smtpOptions.Attachments;
                    // All existing attachments are removed, then one is added with an empty first
                    // argument and the chosen name. A "default" file type adds an empty name.
                    IEnumerator it = files.GetEnumerator();
                    while (it.MoveNext())
                        files.Delete(it.Current);
                    string filename = bean.SmtpFilename;
                    if ("default".Equals(bean.SmtpFileType))
                        filename = "";
                    files.Add("", filename);
                    destination.SetFromPlugin(destPlugin);
                }
                else if (plugin.Equals(CeProgID.FTP))
                {
                    FtpOptions ftpOptions = (FtpOptions)destPlugin.ScheduleOptions;
                    ftpOptions.Account = bean.FtpAccount;
                    ftpOptions.ServerName = bean.FtpHost;
                    ftpOptions.Port = bean.FtpPort;
                    ftpOptions.UserName = bean.FtpUser;
                    string pass = bean.FtpPassword;
                    if (!DEFAULT_PASSWORD.Equals(pass))
                    {
                        ftpOptions.Password = pass;
                        if (pass.Length == 0)
                            bean.FtpPassword = "";
                        else
                            bean.FtpPassword = DEFAULT_PASSWORD;
                    }
                    FtpDestFiles files = ftpOptions.DestinationFiles;
                    AddFtpFile(bean.FtpDirectory, bean.FtpFileType, bean.FtpFilename, files);
                    destination.SetFromPlugin(destPlugin);
                }
                else if (CeProgID.MANAGED_DEST.Equals(plugin))
                {
                    ManagedOptions managedOptions = (ManagedOptions)destPlugin.ScheduleOptions;
                    // Managed delivery always uses the ADD_PLATFORM_SERVER option and posts a copy
                    // unless shortcuts were chosen.
                    managedOptions.DestinationOption = CeManagedDestinationOption.ADD_PLATFORM_SERVER;
                    if (bean.InboxSendAsShortcut)
                        managedOptions.SendOption = CeManagedSendOption.SEND_SHORTCUT;
                    else
                        managedOptions.SendOption = CeManagedSendOption.SEND_POST;
                    string filename = bean.InboxFileName;
                    if ("default".Equals(bean.InboxFileType))
                        filename = "";
                    managedOptions.TargetObjectName = filename;

                    ManagedDestinations managedDestination = managedOptions.Destinations;
                    managedDestination.Clear();
                    // The inbox list is rebuilt from the ids in the bean's comma lists of selected
                    // users and groups.
                    Set destinationInboxIDSet = BuildDestinationInboxIDSet(bean);
                    foreach (int id in destinationInboxIDSet)
                        managedDestination.Add(id);

                    ManagedSourceObjects managedSourceObjects
                       = managedOptions.SourceObjects;
                    managedSourceObjects.Clear();
                    // A new object is created only when a copy is sent, not when a shortcut is
                    // sent.
                    if (bean.InboxSendAsShortcut)
                        managedOptions.CreateNewObject = false;
                    else
                        managedOptions.CreateNewObject = true;
                    destination.SetFromPlugin(destPlugin);
                }

                // Static documents and deliver-per-user are written for every non-empty plugin
                // name, including when defaults are used.
                SetStaticDocuments(destination, bean);
                destination.DeliverPerUser = deliverPerUser;
            }

        }

        /// <summary>
        /// Splits a stored path at its last separator into directory and name. Examples:
        /// "/out/r.pdf" gives "/out" and "r.pdf"; "C:\x\r" gives "C:\x" and "r"; "r.pdf" has no
        /// slash and is returned whole as the directory with an empty name; "/out/" gives "/out"
        /// and "".
        /// </summary>
        private string[] ParseFile(string file)
        {
            string[] retValue = { "", "" };

            if (file.Length == 0)
                return retValue;

            // start with forward slash
            char dirSeparator = '/';
            // A forward slash anywhere makes '/' the separator, and backslashes are then converted
            // to it. For example, "a/b\c" becomes "a/b/c" and splits into "a/b" and "c".
            int where = file.IndexOf("/");
            // maybe just back slash then...
            if (where == -1)
            {
                where = file.IndexOf(@"\");
                if (where == -1)
                {
                    retValue[0] = file;
                    return retValue;
                }
                dirSeparator = '\\';
            }

            // we know there must be a slash
            file = UnifyAllSlashes(file, dirSeparator);
            where = file.LastIndexOf(dirSeparator);
            retValue[0] = file.Substring(0, where);
            retValue[1] = file.Substring(where + 1);

            return retValue;
        }

        private string UnifyAllSlashes(string path, char dirSeparator)
        {
            // Replaces the other kind of slash with the chosen separator, so the last-index search
            // in ParseFile sees only one kind.
            char crossSeparator = (dirSeparator == '/' ? '\\' : '/');

            return path.Replace(crossSeparator, dirSeparator);
        }

        private string CreateAddressString(SMTPAddresses addresses)
        {
            string str = "";
            // Joins the 1-based collection with "; ". Two addresses a and b give "a; b", and an
            // empty collection gives "".
            for (int i = 0; i < addresses.Count; i++)
            {
                if (i > 0)
                    str += "; ";
                str += addresses[i + 1];
            }
            return str;
        }

        private void AddFile(string directory, string fileType, string filename, DiskUnmanagedDestFiles files)
        {
            // An empty directory becomes "./". Backslashes turn into forward slashes and a
            // trailing slash is ensured, so "C:\out" with "r.pdf" gives "C:/out/r.pdf", or
            // "C:/out/" for the default type. Existing entries are deleted before the new path is
            // added.
            if (directory.Length == 0)
                directory = "./";

            directory = directory.Replace('\\', '/');

            if (directory.Substring(directory.Length - 1, 1) != "/")
                directory = directory + "/";

            if ("default".Equals(fileType))
                filename = "";

            IEnumerator it = files.GetEnumerator();
            while (it.MoveNext())
                files.Delete(it.Current);
            files.Add(directory + filename);
        }

        private void AddFtpFile(string directory, string fileType, string filename, FtpDestFiles files)
        {
            // Same path rules as AddFile, applied to the FTP file list.
            if (directory.Length == 0)
                directory = "./";

            directory = directory.Replace('\\', '/');

            if (directory.Substring(directory.Length - 1, 1) != "/")
                directory = directory + "/";

            if ("default".Equals(fileType))
                filename = "";

            IEnumerator it = files.GetEnumerator();
            while (it.MoveNext())
                files.Delete(it.Current);
            files.Add(directory + filename);
        }

        private void AddAddresses(string addresses, SMTPAddresses addressList)
        {
            // The list is cleared, then each ";"-separated token is added trimmed, so "a; b"
            // yields the two entries a and b.
            IEnumerator it = addressList.GetEnumerator();
            while (it.MoveNext())
                addressList.Delete(it.Current);

            Tokenizer tokenizer = new Tokenizer(addresses, ";");
            while (tokenizer.HasMoreTokens())
                addressList.Add(tokenizer.NextToken().Trim());
        }

        private Set BuildDestinationInboxIDSet(WebIDestinationFormat form)
        {
            // Union of the ids in the selected users and groups lists. Duplicate ids collapse in
            // the Set, and a non-numeric token makes int.Parse throw FormatException.
            Set destinationInboxIDSet = new Set();
            string selectedUsers = form.InboxSelectedInboxes;
            string selectedGroups = form.InboxSelectedGroups;
            Tokenizer tokenizer = new Tokenizer(selectedUsers, ",");
            while (tokenizer.HasMoreTokens())
            {
                destinationInboxIDSet.Add(int.Parse(tokenizer.NextToken()));
            }

            tokenizer = new Tokenizer(selectedGroups, ",");
            while (tokenizer.HasMoreTokens())
            {
                destinationInboxIDSet.Add(int.Parse(tokenizer.NextToken()));
            }
            return destinationInboxIDSet;
        }

        protected bool GetDestUseDefaults(InfoObject obj)
        {
            bool retVal = false;
            // Reads the schedule options of the first stored destination through SI_DESTINATIONS
            // and its entry "1". Defaults are reported when those options are null or empty.
            Property scheduleOptions
               = obj.SchedulingInfo.Properties[Utility.SI_DESTINATIONS].Properties["1"].Properties[Utility.SI_DEST_SCHEDULEOPTIONS];

            var destinations = obj.SchedulingInfo.Destinations;
            var destination = destinations[1];

            if ((scheduleOptions == null) || (scheduleOptions.Properties == null)
               || (scheduleOptions.Properties.Count == 0))
            {
                retVal = true;
            }
            else if (CeProgID.MANAGED_DEST.Equals(destination.Name))
            {
                // For managed delivery, options without SI_OUTPUT_FILES also count as defaults.
                // Any other destination with options reports false.
                var optionsProperties = scheduleOptions.Properties;
                // returns null if the property isn't in the collection
                Property outputFiles = null;

                if (Utility.ifPropExists(optionsProperties.GetEnumerator(), Utility.SI_OUTPUT_FILES))
                {
                    outputFiles = optionsProperties[Utility.SI_OUTPUT_FILES];
                }

                if (outputFiles == null)
                {
                    retVal = true;
                }
            }

            return retVal;
        }

        protected void QueryDestinationPlugins(WebIDestinationFormat form, HttpRequest request)
        {
            // create a destination plugin object... maybe should keep one around?
            Hashtable destinationPluginTable = new Hashtable(pluginsToLoad.Length);
            // A fresh table replaces any previous one on the form before it is filled.
            form.DestinationPlugins = destinationPluginTable;

            // Uses the cached plugin query results when present, and otherwise queries and caches
            // them first.
            InfoObjects pluginResults = form.DestPluginObjects;
            if (pluginResults == null)
            {
                QuerySchedulingDestinationObjects(form, request);
                pluginResults = form.DestPluginObjects;
            }

            // Keys are object titles. The query matched SI_NAME against the plugin names, and
            // LoadDestination and SetEachFinalDestination look plugins up by those names. A
            // duplicate title would make Hashtable.Add throw.
            for (int i = 0; i < pluginsToLoad.Length && i < pluginResults.Count; i++)
            {
                InfoObject plugin = pluginResults[i + 1];
                string name = plugin.Title;
                DestinationPlugin destPlugin = (DestinationPlugin)plugin;
                destinationPluginTable.Add(name, destPlugin);
            }
        }

        private void QueryForInboxes(WebIDestinationFormat form, HttpRequest request)
        {
            string where = null;
            IList inboxes = null;
            // The set is not cleared between passes, so during the group pass it still holds the
            // selected user ids as well.
            Set alreadySelectedPlatformIDs = new Set();
            // the first time through we deal with users, the second time through with groups;
            // both queries are limited to 100 results.
            for (int i = 0; i < 2; i++)
            {
                if (i == 0)
                {
                    alreadySelectedPlatformIDs.AddAll(BuildSelectedUsersOrGroupsIDSet(form, "users"));
                    where = "(SI_PROGID = '" + CeProgID.USER + "')";
                    inboxes = form.InboxUsers;
                }
                else
                {
                    alreadySelectedPlatformIDs.AddAll(BuildSelectedUsersOrGroupsIDSet(form, "groups"));
                    where = "(SI_PROGID = '" + CeProgID.USERGROUP + "')";
                    inboxes = form.InboxGroups;
                }

                // keep only the entries that are still selected and mark them as selected
                IEnumerator it = inboxes.GetEnumerator();
                // Drops list entries whose id is no longer selected and marks the rest selected.
                // After each removal, enumeration restarts from the start of the list.
                while (it.MoveNext())
                {
                    WebIDestinationFormat.InboxData inbox = (WebIDestinationFormat.InboxData)it.Current;
                    if (!alreadySelectedPlatformIDs.Contains(inbox.ID))
                    {
                        inboxes.Remove(inbox);
                        it = inboxes.GetEnumerator();
                    }
                    else
                        inbox.IsSelected = true;
                }

                // The filter field is under user scheduling page.
                string filterString = form.InboxFilter;
                // The filter has its wildcard characters wrapped and single quotes doubled, for
                // example O'Neil becomes O''Neil, and is matched anywhere in the name with LIKE.
                if (filterString != null && filterString.Length > 0)
                {
                    where += " AND (SI_NAME like '%" + LogicUtils.WrapWildCardCharsFromString(filterString).Replace("'", "''") + "%')";
                }
                // At most 100 objects are fetched, ordered by name.
                string query = "select top 100 SI_ID, SI_NAME from CI_SYSTEMOBJECTS where " + where + " ORDER BY SI_NAME";


                // query for users or groups
                // and for each one not yet selected, add it to the list
                InfoStore store = GetInfoStore(request, Response);
                InfoObjects results = store.Query(query);
                // The raw query results are kept in the session, separately for users and groups.
                if (i == 1)
                {
                    this.Session["bean.inboxGroups"] = results;
                }
                else
                {
                    this.Session["bean.inboxUsers"] = results;
                }
                if (i == 1)
                    form.InboxGroupsOverLimit = (results.ResultCount > 100);
                else
                    form.InboxUsersOverLimit = (results.ResultCount > 100);

                int size = results.Count;
                for (int k = 0; k < size; k++)
                {
                    InfoObject result = results[k + 1];
                    int id = result.ID;
                    // Already selected ids are skipped so they are not listed twice. The object's
                    // type, not the pass number, decides which list receives it.
                    if (!alreadySelectedPlatformIDs.Contains(id))
                    {
                        WebIDestinationFormat.InboxData data = new WebIDestinationFormat.InboxData(result.Title, result.ID);
                        if (result is User)
                            form.InboxUsers.Add(data);
                        else if (result is UserGroup)
                            form.InboxGroups.Add(data);
                    }
                }
            }
        }

        private Set BuildSelectedUsersOrGroupsIDSet(WebIDestinationFormat form, string usersOrGroups)
        {
            Set alreadySelectedPlatformIDs = new Set();
            string selectedPlatformIDs = null;
            // Any value other than "groups" reads the users list.
            if (usersOrGroups.Equals("groups"))
            {
                selectedPlatformIDs = form.InboxSelectedGroups;
            }
            else
            {
                selectedPlatformIDs = form.InboxSelectedInboxes;
            }
            Tokenizer tokenizer = new Tokenizer(selectedPlatformIDs, ",");
            while (tokenizer.HasMoreTokens())
            {
                alreadySelectedPlatformIDs.Add(int.Parse(tokenizer.NextToken()));
            }
            return alreadySelectedPlatformIDs;
        }

        private static int GetIndexFromPlugin(string plugin)
        {
            // Returns -1 for a null or unknown name. Callers use the result directly as an array
            // index.
            int index = -1;
            if (CeProgID.MANAGED_DEST.Equals(plugin))
                index = DEST_MANAGED;
            else if (CeProgID.FTP.Equals(plugin))
                index = DEST_FTP;
            else if (CeProgID.SMTP.Equals(plugin))
                index = DEST_SMTP;
            else if (CeProgID.DISKUNMANAGED.Equals(plugin))
                index = DEST_UNMANAGED;
            return index;
        }

        private static int GetFormatIdx(string format)
        {
            // Maps a format kind to its slot: WEBI 0, Excel 1 and PDF 2, as laid out by
            // SetDestinations. MHTML gives 12 and anything else gives -1.
            if (CeKind.WEBI.Equals(format))
                return 0;
            else if (CeKind.PDF.Equals(format))
                return 2;
            else if (CeKind.EXCEL.Equals(format))
                return 1;
            else if ("MHTML".Equals(format))
                return 12;
            else if (CeKind.AGNOSTIC.Equals(format))
                return -1;
            else
                return -1;
        }

        private void UpdateDelta(InfoObject infoObject, DeltaStore deltaStore, bool isNewObject)
        {
            // New objects go through SetNewInfoObjectsToDelta. Otherwise the object's accumulated
            // change set is stored in the delta store under its CUID, after SetupProperties, as
            // before every store read in Page_Load.
            if (isNewObject)
            {
                this.SetNewInfoObjectsToDelta(infoObject, deltaStore);
            }
            else
            {
                string delta = infoObject.Delta;
                deltaStore.SetupProperties();


                deltaStore.SetDeltaParams(infoObject.CUID, delta);
            }

        }

        /// <summary>
        /// Attaches Page_Load to the Load event. Without InitializeComponent, nothing in this class
        /// runs when the page loads.
        /// </summary>
        protected override void OnInit(EventArgs e)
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
    }




}
