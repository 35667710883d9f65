// Stand-in for the BusinessObjects Enterprise platform: the prompts kept in a processing info, read by place as the
// schedule steps do, and the viewer's prompt page (Viewer/enterPrompts.aspx) that enters new values into an opened
// document and hands back to the page that opened it.
using System;
using System.Text;
using System.Web;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.ReportEngine;

namespace BusinessObjects.Enterprise.Desktop
{
	public partial class PromptValues
	{
		/// <summary>The value at a place, numbered from 1.</summary>
		public object this[object index] { get { int i = 0; foreach (object v in this) if (++i == Convert.ToInt32(index)) return v; throw new ArgumentOutOfRangeException("index"); } }
	}

	public partial class WebiPrompts
	{
		/// <summary>The prompt at a place, numbered from 1.</summary>
		public WebiPrompt this[object index] { get { int i = 0; foreach (object p in this) if (++i == Convert.ToInt32(index)) return (WebiPrompt)p; throw new ArgumentOutOfRangeException("index"); } }
	}

	public partial class FullClientPrompts
	{
		public new FullClientPrompt this[object index] { get { return (FullClientPrompt)base[index]; } }
	}
}

namespace CrystalDecisions.Enterprise
{
	public partial class InfoObjects
	{
		/// <summary>The object at a place, numbered from 1.</summary>
		public InfoObject this[object index] { get { return this[Convert.ToInt32(index)]; } }
	}
}

namespace CrystalDecisions.Enterprise.Host
{
	/// <summary>Viewer/enterPrompts.aspx: the prompts of the opened document of the sEntry storage token, each with its
	/// values separated by ";"; posted, it enters the values into the document and sends the browser to the back URL
	/// (a path of this server) with sentry added.</summary>
	public class EnterPromptsHandler : HostHandler
	{
		public override void ProcessRequest(HttpContext context)
		{
			HttpRequest req = context.Request;
			ReportEngines engines = context.Session[ReportEngines.SESSION_KEY] as ReportEngines;
			string sEntry = req["sEntry"], back = req["back"] ?? "";
			IDocumentInstance doc;
			try
			{
				if (engines == null || ActionHelper.GetEnterpriseSession(req) == null) throw new REException("No report engines in this session.");
				doc = engines.getDocumentFromStorageToken(sEntry);
			}
			catch (REException ex)
			{
				context.Response.StatusCode = 404;
				Write(context, "Document not found", "<p class=\"error\">" + H(ex.Message) + "</p>");
				return;
			}
			if (!back.StartsWith("/") || back.StartsWith("//")) back = Url(START_PAGE);
			IPrompts prompts = doc.GetPrompts();
			if (req.HttpMethod == "POST")
			{
				for (int i = 0; i < prompts.Count; i++)
				{
					string[] values = Array.ConvertAll((req.Form["prompt" + i] ?? "").Split(';'), v => v.Trim());
					prompts[i].EnterValues(Array.FindAll(values, v => v.Length > 0));
				}
				context.Response.Redirect(back + (back.IndexOf('?') >= 0 ? "&" : "?") + "sentry=" + HttpUtility.UrlEncode(sEntry), false);
				return;
			}
			StringBuilder sb = new StringBuilder("<form method=\"post\" action=\"" + Url("~/Viewer/enterPrompts.aspx") + "\">");
			sb.Append("<input type=\"hidden\" name=\"sEntry\" value=\"" + H(sEntry) + "\"/><input type=\"hidden\" name=\"back\" value=\"" + H(back) + "\"/><table>");
			for (int i = 0; i < prompts.Count; i++)
			{
				string[] values = prompts[i].GetCurrentValues();
				if (values.Length == 0) values = prompts[i].GetPreviousValues();
				sb.Append("<tr><td><label for=\"prompt" + i + "\">" + H(prompts[i].Name) + "</label></td><td><input id=\"prompt" + i + "\" name=\"prompt" + i + "\" value=\"" + H(string.Join("; ", values)) + "\"/></td></tr>");
			}
			sb.Append("</table><p><input type=\"submit\" value=\"OK\"/></p></form>");
			Write(context, "Prompts", sb.ToString());
		}
	}
}
