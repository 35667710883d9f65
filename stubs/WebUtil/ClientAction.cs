// Stand-in for the BusinessObjects Enterprise platform: client actions (CI_APPOBJECTS of kind ClientAction), the
// sequences the host runs them in (kind ClientActionSequence: SI_NAME is the context, SI_ACTIONS the ordered ids
// of its client actions) and the client-side helpers of the client-action framework.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;
using BusinessObjects.Enterprise.Desktop;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.WebUtil.clientaction
{
	using Properties = CrystalDecisions.Enterprise.Properties;
	/// <summary>A client action: a page of an application that applies to some kinds of object.</summary>
	[Kind("ClientAction")]
	public class ClientAction : InfoObject
	{
		public string DisplayName { get { return Title; } }
		public string ContextPath { get { return Convert.ToString(Properties.GetValue("SI_CONTEXT_PATH")); } }
		public string Url { get { return Convert.ToString(Properties.GetValue("SI_URL")); } }
		public string HelpUrl { get { return Convert.ToString(Properties.GetValue("SI_HELP_URL") ?? ""); } }
		public string Type { get { return Convert.ToString(Properties.GetValue("SI_ACTION_TYPE") ?? ""); } }

		internal static ClientAction Find(InfoStore store, int id)
		{
			InfoObjects o = store.Query("SELECT * FROM CI_APPOBJECTS WHERE SI_KIND='ClientAction' AND SI_ID=" + id);
			if (o.Count == 0) throw new ClientActionException("Client action " + id + " not found.");
			return (ClientAction)o[1];
		}
	}

	/// <summary>The client actions that run one after the other for an object, and the position of the current one.</summary>
	public class ActionSequence
	{
		public const string ACTIONS = "SI_ACTIONS";
		private readonly List<int> actions = new List<int>();
		private readonly int current;
		private readonly string context;
		private readonly InfoStore store;

		/// <summary>A new sequence: the registered sequence of that context holding the action, else the action alone.</summary>
		public ActionSequence(int actionId, string context, string appKind, InfoStore store, int[] objIds, CultureInfo locale)
		{
			this.current = actionId;
			this.context = context ?? "";
			this.store = store;
			string kind = null;
			if (objIds != null && objIds.Length > 0)
				foreach (InfoObject o in store.Query("SELECT SI_KIND FROM CI_INFOOBJECTS, CI_APPOBJECTS, CI_SYSTEMOBJECTS WHERE SI_ID=" + objIds[0])) kind = o.Kind;
			if (this.context.Length > 0)
				foreach (InfoObject seq in store.Query("SELECT * FROM CI_APPOBJECTS WHERE SI_KIND='ClientActionSequence' AND SI_NAME='" + LogicUtils.QuoteObjectProp(this.context) + "'"))
				{
					List<int> ids = Ids(Convert.ToString(seq.Properties.GetValue(ACTIONS)));
					if (ids.Contains(actionId) && (kind == null || Array.IndexOf(Convert.ToString(seq.Properties.GetValue("SI_ACTION_KINDS") ?? kind).Split(','), kind) >= 0)) { actions = ids; break; }
				}
			if (actions.Count == 0) actions.Add(actionId);
		}

		/// <summary>A new sequence, whatever the application.</summary>
		public ActionSequence(int actionId, string context, InfoStore store, int[] objIds, CultureInfo locale) : this(actionId, context, null, store, objIds, locale) { }

		/// <summary>The sequence kept in the delta store by Store.</summary>
		public ActionSequence(DeltaStore deltaStore, int actionId, string context)
		{
			this.current = actionId;
			Properties p = deltaStore.SequenceParameters;
			this.context = context ?? Convert.ToString(p.GetValue(ActionHelper.CONTEXT_PARAM) ?? "");
			this.store = deltaStore.store;
			actions = Ids(Convert.ToString(p.GetValue(ACTIONS)));
			if (!actions.Contains(actionId)) { actions.Clear(); actions.Add(actionId); }
		}

		private static List<int> Ids(string list)
		{
			List<int> ids = new List<int>();
			foreach (string s in (list ?? "").Split(','))
			{
				int id;
				if (int.TryParse(s.Trim(), out id)) ids.Add(id);
			}
			return ids;
		}

		public string Context { get { return context; } }
		public bool IsSingleAction() { return actions.Count == 1; }
		public ClientAction CurrentAction() { return ClientAction.Find(store, current); }

		/// <summary>The action after the current one, or null at the end.</summary>
		public ClientAction NextAction()
		{
			int i = actions.IndexOf(current);
			return i < 0 || i + 1 >= actions.Count ? null : ClientAction.Find(store, actions[i + 1]);
		}

		/// <summary>Keeps the sequence and the request's parameters in the delta store; the next steps get its id.</summary>
		public void Store(DeltaStore deltaStore, InfoStore infoStore)
		{
			deltaStore.SetupProperties();
			Properties p = deltaStore.SequenceParameters;
			p.Add(ACTIONS, string.Join(",", actions.ConvertAll(i => i.ToString()).ToArray()));
			p.Add(ActionHelper.CONTEXT_PARAM, context);
			HttpContext ctx = HttpContext.Current;
			if (ctx != null)
			{
				foreach (string name in ActionHelper.PASSED_PARAMS)
					if (ctx.Request[name] != null && name != ActionHelper.ACTION_ID_PARAM && name != ActionHelper.TEMPOBJID_PARAM) p.Add(name, ctx.Request[name]);
				ctx.Items[ActionHelper.TEMPOBJID_PARAM] = deltaStore.ID;
			}
		}
	}

	public class ClientActionException : System.Exception
	{
		public ClientActionException(string message) : base(message) { }
	}

	/// <summary>A request parameter that passed validation.</summary>
	public class ValidParameter
	{
		private readonly string value;
		public ValidParameter(string value) { this.value = value; }
		public string StringValue { get { return value; } }
	}

	/// <summary>The request's parameters, each as a ValidParameter.</summary>
	public class ValidatedRequestData
	{
		private readonly Hashtable values = new Hashtable();
		public ValidatedRequestData(HttpRequest request)
		{
			foreach (string key in request.Params.AllKeys)
				if (key != null && !values.ContainsKey(key)) values[key] = new ValidParameter(request.Params[key]);
		}
		public bool ContainsKey(string key) { return values.ContainsKey(key); }
		public object Get(string key) { return values[key]; }
	}

	/// <summary>The user's list preferences (objects per page), from the userPref parameter ("name=value" pairs).</summary>
	public class UserPreferenceData
	{
		public string Max_Page_Objects_Ure = "10";
		public string Max_Page_Objects_Ure_Tree = "50";
	}

	/// <summary>Reads the user preference parameter.</summary>
	public class UserPreference
	{
		public UserPreferenceData GetUserPrefParameters(HttpRequest request) { return GetUserPrefParameters(request, ActionHelper.USER_PREF_PARAM); }

		public UserPreferenceData GetUserPrefParameters(HttpRequest request, string name)
		{
			UserPreferenceData data = new UserPreferenceData();
			foreach (string pair in (request[name] ?? "").Split('&', ';'))
			{
				string[] kv = pair.Split('=');
				if (kv.Length != 2 || kv[1].Length == 0) continue;
				if (kv[0] == "Max_Page_Objects_Ure") data.Max_Page_Objects_Ure = kv[1];
				else if (kv[0] == "Max_Page_Objects_Ure_Tree") data.Max_Page_Objects_Ure_Tree = kv[1];
			}
			return data;
		}
	}

	/// <summary>A client action that creates a new object.</summary>
	public interface ICreateAction { }

	/// <summary>A client action that schedules or edits an existing object.</summary>
	public interface IScheduleOrEditExistingObject { }
}

namespace BusinessObjects.Enterprise.WebUtil
{
	using BusinessObjects.Enterprise.WebUtil.clientaction;

	public class ClientUtils
	{
		public static InfoStore GetInfoStore(EnterpriseSession session) { return session == null ? null : session.InfoStore; }

		/// <summary>Sends the browser to the URL after the delay (seconds), by a script.</summary>
		public static void RedirectToUrl(HttpResponse response, string url, int delay)
		{
			response.Clear();
			response.Write("<html><head><script type=\"text/javascript\">setTimeout(function(){window.location.href=\"" + Encoder.EncodeJS(url) + "\";}," + (delay * 1000) + ");</script></head>"
				+ "<body><a id=\"next\" href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\">Continue</a></body></html>");
			response.End();
		}
	}
}

namespace BusinessObjects.Enterprise.WebUtil.clientaction
{
	/// <summary>How a column's client action is found: by the kind of the row's object.</summary>
	public class ClientActionKind
	{
		public const string ACTIONTYPE_KIND = "kind";
	}
}
