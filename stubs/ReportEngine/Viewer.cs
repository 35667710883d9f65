// Stand-in for the BusinessObjects Enterprise platform: the document viewer (Viewer/viewDocument.aspx) that the
// view actions open; it renders a Web Intelligence or Desktop Intelligence document plainly: title, prompt values,
// and each report with the rows of its data provider.
using System;
using System.Data;
using System.Text;
using System.Web;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.ReportEngine;

namespace CrystalDecisions.Enterprise.Host
{
	/// <summary>Viewer/viewDocument.aspx: the document of the id parameter (else objId), or the opened document of the
	/// sEntry storage token; kind (Webi, FullClient) picks the report engine; entSession names the HTTP session's
	/// enterprise session; the storage token is kept in the HTTP session under iventrystore.</summary>
	public class ViewDocumentHandler : HostHandler
	{
		public override void ProcessRequest(HttpContext context)
		{
			HttpRequest req = context.Request;
			EnterpriseSession es = context.Session[req["entSession"] ?? "CE_ENTERPRISESESSION"] as EnterpriseSession ?? ActionHelper.GetEnterpriseSession(req);
			if (es == null)
			{
				context.Response.Redirect(Url(ActionHelper.LOGON_PAGE) + "?return=" + HttpUtility.UrlEncode(req.RawUrl), false);
				return;
			}
			ReportEngines engines = context.Session[ReportEngines.SESSION_KEY] as ReportEngines;
			if (engines == null || engines.IsClosed)
				context.Session[ReportEngines.SESSION_KEY] = engines = (ReportEngines)es.GetService(ReportEngines.SESSION_KEY).Interface;

			DocumentInstance doc;
			try
			{
				string sEntry = req.QueryString["sEntry"];
				string[] ids = req.QueryString.GetValues("id");
				string id = ids != null && ids[0].Length > 0 ? ids[0] : req.QueryString[ActionHelper.OBJID_PARAM];
				int docId;
				if (!string.IsNullOrEmpty(sEntry))
					doc = (DocumentInstance)engines.getDocumentFromStorageToken(sEntry);
				else if (int.TryParse(id, out docId))
				{
					string kind = req["kind"];
					if (string.IsNullOrEmpty(kind))
						foreach (InfoObject o in es.InfoStore.Query("SELECT SI_KIND FROM CI_INFOOBJECTS WHERE SI_ID=" + docId)) kind = o.Kind;
					doc = (DocumentInstance)engines.getService("FullClient".Equals(kind, StringComparison.OrdinalIgnoreCase) ? ReportEngineType.DesktopIntelligence : ReportEngineType.WebIntelligence).OpenDocument(docId);
				}
				else
					throw new REException("No document to view: the id or sEntry parameter is missing.");
			}
			catch (REException ex)
			{
				context.Response.StatusCode = 404;
				Write(context, "Document not found", "<p class=\"error\">" + H(ex.Message) + "</p>");
				return;
			}
			if (!string.IsNullOrEmpty(req["iventrystore"])) context.Session[req["iventrystore"]] = doc.StorageToken;

			StringBuilder sb = new StringBuilder();
			if (doc.prompts.Count > 0)
			{
				sb.Append("<table class=\"prompts\"><tr><th>Prompt</th><th>Values</th></tr>");
				foreach (Prompt p in doc.prompts)
					sb.Append("<tr><td>" + H(p.Name) + "</td><td>" + H(string.Join("; ", p.EffectiveValues)) + "</td></tr>");
				sb.Append("</table>");
			}
			foreach (DocumentReport r in doc.reports)
			{
				sb.Append("<h2>" + H(r.Name) + "</h2>");
				DataProvider dp = r.DataProvider == null ? null : doc.FindDataProvider(r.DataProvider);
				if (dp != null) sb.Append(Table(dp.GetResult()));
			}
			Write(context, doc.Title, sb.ToString());
		}

		private static string Table(DataTable t)
		{
			StringBuilder sb = new StringBuilder("<table class=\"data\"><tr>");
			foreach (DataColumn c in t.Columns) sb.Append("<th>" + H(c.ColumnName) + "</th>");
			sb.Append("</tr>");
			foreach (DataRow row in t.Rows)
			{
				sb.Append("<tr>");
				foreach (object v in row.ItemArray) sb.Append("<td>" + H(Convert.ToString(v)) + "</td>");
				sb.Append("</tr>");
			}
			return sb.Append("</table>").ToString();
		}
	}
}
