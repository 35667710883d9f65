// Stand-in for the BusinessObjects Enterprise platform: the page base of the client actions that edit an object
// as a bean: InitBean loads the object (with the changes kept by earlier steps of the sequence), the page sets
// its properties in SetObjectProperties, and Update commits them or hands them on to the next step.
using System;
using System.Globalization;
using System.Web;
using BusinessObjects.Enterprise.Desktop;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.WebUtil.clientaction
{
	/// <summary>The request and the object of a client-action page.</summary>
	public class BasicPage : System.Web.UI.Page
	{
		public static HttpRequest GetRequest { get { return HttpContext.Current.Request; } }

		/// <summary>An HTML error message.</summary>
		public static string CreateErrorMessage(string message) { return "<div class=\"error\">" + HttpUtility.HtmlEncode(message) + "</div>"; }
		public static string CreateErrorMessage(System.Exception e) { return CreateErrorMessage(e.Message); }

		/// <summary>The application service URL that the host passed.</summary>
		public string GetApplicationService() { return GetRequest[ActionHelper.APP_SERVICE_URL_PARAM]; }

		protected InfoObject infoObject;
		public virtual InfoObject GetInfoObject() { return infoObject; }
	}
}

namespace BusinessObjects.Enterprise.WebUtil.components.clientaction
{
	public class ClientActionPage : BasicPage
	{
		protected ValidatedRequestData validatedRequestData;
		private InfoObjects objects;
		private InfoObjects tempObjects;
		private DeltaStore deltaStore;
		private ActionSequence sequence;
		private string lastUpdateTS = "";

		protected override void OnInit(EventArgs e)
		{
			if (ActionHelper.GetEnterpriseSession(Request) == null)
			{
				Response.Redirect(VirtualPathUtility.ToAbsolute(ActionHelper.LOGON_PAGE) + "?return=" + HttpUtility.UrlEncode(Request.RawUrl), true);
				return;
			}
			validatedRequestData = new ValidatedRequestData(Request);
			base.OnInit(e);
		}

		/// <summary>The properties the page queries for its object.</summary>
		public virtual string Properties { get { return "*"; } }

		/// <summary>Whether the page acts on several objects.</summary>
		protected virtual bool IsBulkAction { get { return false; } }

		/// <summary>Loads the temporary object and the sequence, then the object (objId) with the changes kept for it.</summary>
		protected virtual void InitBean(HttpRequest request) { LoadBean(request); }

		/// <summary>Initializes the page's bean: the page's InitBean.</summary>
		public new void Init(HttpRequest request) { InitBean(request); }

		/// <summary>The object, loaded when the page has not loaded it (a page whose InitBean reads its state from
		/// the session on a post).</summary>
		public override InfoObject GetInfoObject()
		{
			if (objects == null) LoadBean(Request);
			return infoObject;
		}

		private void LoadBean(HttpRequest request)
		{
			InfoStore store = getInfoStore(request);
			int tempId;
			int.TryParse(request[ActionHelper.TEMPOBJID_PARAM], out tempId);
			tempObjects = store.Query("SELECT " + ActionHelper.TEMPOBJ_PROPS + " FROM CI_INFOOBJECTS WHERE SI_ID=" + tempId);
			deltaStore = tempObjects.Count > 0 ? tempObjects[1] as DeltaStore : null;
			int actId;
			int.TryParse(ActionHelper.GetParameter(request, deltaStore, ActionHelper.ACTION_ID_PARAM), out actId);
			string context = ActionHelper.GetParameter(request, deltaStore, ActionHelper.CONTEXT_PARAM);
			if (deltaStore != null)
			{
				deltaStore.SetupProperties();
				sequence = new ActionSequence(deltaStore, actId, context);
			}
			else
				sequence = new ActionSequence(actId, context, request[ActionHelper.APP_KIND_PARAM], store, ActionHelper.ParseObjIds(request[ActionHelper.OBJID_PARAM]), GetProductLocale(request));

			int[] ids = ActionHelper.ParseObjIds(ActionHelper.GetParameter(request, deltaStore, ActionHelper.OBJID_PARAM));
			objects = ids.Length == 0 ? store.NewInfoObjectCollection()
				: store.Query("SELECT " + Properties + " FROM CI_INFOOBJECTS, CI_APPOBJECTS, CI_SYSTEMOBJECTS WHERE SI_ID=" + ids[0]);
			if (objects.Count == 0 && deltaStore != null && deltaStore.GetStoredDelta(ActionHelper.NEWINFOOBJECT_DELTA_PARAM) != null)
			{
				InfoObject created = objects.Add(store.PluginManager.GetPluginInfo("CrystalEnterprise." + request[ActionHelper.NEWINFOOBJECT_KIND_PARAM]));
				created.ApplyDelta(deltaStore.GetStoredDelta(ActionHelper.NEWINFOOBJECT_DELTA_PARAM));
			}
			if (objects.Count == 0)
				throw new ClientActionException("The object " + request[ActionHelper.OBJID_PARAM] + " does not exist.");
			infoObject = objects[1];
			object ts = infoObject.Properties.GetValue("SI_UPDATE_TS");
			lastUpdateTS = ts == null ? "" : (ts is DateTime ? ((DateTime)ts).Ticks.ToString() : ts.ToString());
			if (deltaStore != null)
			{
				string delta = deltaStore.GetStoredDelta(infoObject.CUID);
				if (delta != null) infoObject.ApplyDelta(delta);
			}
		}

		/// <summary>Sets the page's values on the object; the page overrides it.</summary>
		protected virtual void SetObjectProperties() { }

		/// <summary>Sets the page's values, then commits the object at the end of the sequence (and tells the host),
		/// or keeps the changes in the temporary object and goes on to the next step.</summary>
		protected void Update()
		{
			if (infoObject == null) InitBean(Request);
			if (objects == null) LoadBean(Request);
			SetObjectProperties();
			InfoStore store = getInfoStore(Request);
			ClientAction next = sequence.NextAction();
			string contextPath = sequence.CurrentAction().ContextPath;
			if (next == null && !"singlepage".Equals(sequence.Context))
			{
				store.Commit(objects);
				if (deltaStore != null) deltaStore.DeleteNow();
				ActionHelper.OnDoneOrCancelCallback(Response, contextPath, "done", Request[ActionHelper.ACTION_ID_PARAM]);
				return;
			}
			if (deltaStore == null)
			{
				deltaStore = (DeltaStore)tempObjects.Add(store.PluginManager.GetPluginInfo("CrystalEnterprise.DeltaStore"));
				deltaStore.ParentID = store.SessionFolderID;
				deltaStore.Title = "temp" + deltaStore.ID;
				sequence.Store(deltaStore, store);
			}
			deltaStore.SetDeltaParams(infoObject.CUID, infoObject.Delta);
			store.Commit(tempObjects);
			HttpContext.Current.Items[ActionHelper.TEMPOBJID_PARAM] = deltaStore.ID;
			if (next != null)
				ClientUtils.RedirectToUrl(Response, ActionHelper.CreateActionUrl(Request, ActionHelper.GetContextPath(Request, next.ContextPath) + next.Url, next.ID.ToString(), null), 0);
			else
				ActionHelper.CallParentSubmitNext(Response);
		}

		public EnterpriseSession GetEnterpriseSession() { return ActionHelper.GetEnterpriseSession(Request); }
		public EnterpriseSession GetEnterpriseSession(HttpRequest request) { return ActionHelper.GetEnterpriseSession(request); }
		public InfoStore getInfoStore(HttpRequest request) { EnterpriseSession es = ActionHelper.GetEnterpriseSession(request); return es == null ? null : es.InfoStore; }
		public CultureInfo GetProductLocale(HttpRequest request) { return ActionHelper.GetLocale(request, ActionHelper.GetEnterpriseSession(request)); }
		public CultureInfo GetPreferredViewingLocale() { return GetPreferredViewingLocale(Request); }
		public CultureInfo GetPreferredViewingLocale(HttpRequest request) { return ActionHelper.GetPreferredViewingLocale(request, ActionHelper.GetEnterpriseSession(request)); }

		/// <summary>The path of the application of the current action.</summary>
		public string GetContextPath() { return ActionHelper.GetContextPath(Request, sequence != null ? sequence.CurrentAction().ContextPath : Request.ApplicationPath); }

		public string GetLastUpdateTS() { return lastUpdateTS; }
		public string GetTempObjectID() { return deltaStore == null ? (Request[ActionHelper.TEMPOBJID_PARAM] ?? "") : deltaStore.ID.ToString(); }
		public string GetHelpURL() { return sequence == null ? "" : sequence.CurrentAction().HelpUrl; }
		public string GetDisplayName() { return sequence == null ? "" : sequence.CurrentAction().DisplayName; }
		/// <summary>A string of the application's resources (res.ARResources in the assembly of the page's code), or the key.</summary>
		public string GetResourceString(string key)
		{
			for (Type t = GetType(); t != typeof(ClientActionPage); t = t.BaseType)
				if (!t.Assembly.IsDynamic && t.Assembly.GetManifestResourceInfo("res.ARResources.resources") != null)
					return new System.Resources.ResourceManager("res.ARResources", t.Assembly).GetString(key, GetProductLocale(Request)) ?? key;
			return key;
		}
		public UserPreference UserPreference { get { return new UserPreference(); } }
	}
}
