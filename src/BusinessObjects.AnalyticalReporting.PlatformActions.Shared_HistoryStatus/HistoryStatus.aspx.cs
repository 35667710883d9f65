using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Globalization;

using BusinessObjects.AnalyticalReporting.Shared;

using BusinessObjects.Enterprise.WebUtil.components.clientaction;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_HistoryStatus
{
	/// <summary>
	/// The status details of the instance (objId): HistoryStatusHelper's labels and values, those of a
	/// completed run or those of a schedule still to run.
	/// </summary>
	public class HistoryStatus : ClientActionPage
	{
		protected string title = string.Empty;
		protected string styleSheetLink = string.Empty;
		protected string statusDetails = string.Empty;
		private HistoryStatusHelper helper;
		private CultureInfo locale;

		/// <summary>
		/// Builds the rows once per request. The fields title, styleSheetLink and statusDetails are
		/// read by the page markup.
		/// </summary>
		private void Page_Load(object sender, EventArgs e)
		{
			ArrayList details = new ArrayList();
			InitBean(Request);
			InfoObject io = GetInfoObject();
			locale = GetProductLocale(Request);
			helper = new HistoryStatusHelper("", locale, getInfoStore(Request), TimeZone.CurrentTimeZone);
			// The status chooses the rows shown. The label key is derived from it, so status 3
			// looks up "history.status.s3".
			int status = io.SchedulingInfo.Status;
			helper.AddTitle(details, io);
			helper.AddDocumentType(details, io);
			helper.AddParentObjectPath(details, io, TraversalLogic.GetInstance());
			helper.AddOwner(details, io);
			details.Add(new LabelValuePair("history.status.status", "history.status.s" + status, LabelValuePair.KEY));
			helper.AddCreationTime(details, io);
			// Pending and paused instances have not run yet, so this shows the future schedule
			// instead of run times.
			if (status == CeScheduleStatus.pending || status == CeScheduleStatus.paused)
			{
				helper.AddNextRunTime(details, io);
				helper.AddExpiry(details, io);
				helper.AddRecurrence(details, io, Request);
				helper.AddEventsInfo(details, io, Request);
				helper.AddServerGroupInfo(details, io);
			}
			else
			{
				helper.AddStartTime(details, io);
				helper.AddEndTime(details, io);
				helper.AddDuration(details, io, Request);
				helper.AddPID(details, io);
				helper.AddMachineUsedInfo(details, io);
				// An error message row appears only for failed runs.
				if (status == CeScheduleStatus.failure)
					helper.AddErrorMsg(details, io, Request);
			}
			helper.AddDestinations(details, io, Request);
			helper.AddFormats(details, io, locale);
			helper.AddParameters(details, io, locale);

			title = helper.rSet.GetString("history.status.title");
			styleSheetLink = GetApplicationService() + "?service=skinning&resource=stylesheet";
			StringBuilder rows = new StringBuilder();
			// Labels and values are HTML-encoded because the rows are emitted as raw markup.
			foreach (LabelValuePair pair in details)
				rows.Append("<tr><th>").Append(HttpUtility.HtmlEncode(helper.rSet.GetString(Convert.ToString(pair.LabelKey))))
					.Append("</th><td>").Append(HttpUtility.HtmlEncode(Text(pair))).Append("</td></tr>\n");
			statusDetails = rows.ToString();
		}

		/// <summary>A value as text: dates in local time, keys as their resource string.</summary>
		private string Text(LabelValuePair pair)
		{
			// Dates are shown in server local time using the short date-and-time pattern "g" of
			// the page locale.
			if (pair.ValueType == LabelValuePair.DATE)
				return ((DateTime)pair.Value).ToLocalTime().ToString("g", locale);
			// KEY values are resource keys, so their text is looked up rather than shown as is.
			if (pair.ValueType == LabelValuePair.KEY)
				return helper.rSet.GetString(Convert.ToString(pair.Value));
			return Convert.ToString(pair.Value);
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent wires Page_Load before base.OnInit runs.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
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
