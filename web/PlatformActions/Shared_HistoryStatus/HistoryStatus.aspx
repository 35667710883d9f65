<%@ Page Language="C#" Inherits="BusinessObjects.Enterprise.WebUtil.components.clientaction.ClientActionPage" %>
<%@ Import Namespace="System.Collections" %>
<%@ Import Namespace="System.Globalization" %>
<%@ Import Namespace="CrystalDecisions.Enterprise" %>
<%@ Import Namespace="BusinessObjects.AnalyticalReporting.Shared" %>
<%@ Import Namespace="BusinessObjects.AnalyticalReporting.PlatformActions.Shared_HistoryStatus" %>
<script runat="server">
	private readonly ArrayList details = new ArrayList();
	private HistoryStatusHelper helper;
	private CultureInfo locale;

	/// <summary>The status details of the instance (objId): HistoryStatusHelper's labels and values, those of a
	/// completed run or those of a schedule still to run.</summary>
	private void Page_Load(object sender, EventArgs e)
	{
		InitBean(Request);
		InfoObject io = GetInfoObject();
		locale = GetProductLocale(Request);
		helper = new HistoryStatusHelper("", locale, getInfoStore(Request), TimeZone.CurrentTimeZone);
		int status = io.SchedulingInfo.Status;
		helper.AddTitle(details, io);
		helper.AddDocumentType(details, io);
		helper.AddParentObjectPath(details, io, TraversalLogic.GetInstance());
		helper.AddOwner(details, io);
		details.Add(new LabelValuePair("history.status.status", "history.status.s" + status, LabelValuePair.KEY));
		helper.AddCreationTime(details, io);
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
			if (status == CeScheduleStatus.failure)
				helper.AddErrorMsg(details, io, Request);
		}
		helper.AddDestinations(details, io, Request);
		helper.AddFormats(details, io, locale);
		helper.AddParameters(details, io, locale);
	}

	/// <summary>A value as text: dates in local time, keys as their resource string.</summary>
	private string Text(LabelValuePair pair)
	{
		if (pair.ValueType == LabelValuePair.DATE)
			return ((DateTime)pair.Value).ToLocalTime().ToString("g", locale);
		if (pair.ValueType == LabelValuePair.KEY)
			return helper.rSet.GetString(Convert.ToString(pair.Value));
		return Convert.ToString(pair.Value);
	}
</script>
<html>
<head>
<title><%= HttpUtility.HtmlEncode(helper.rSet.GetString("history.status.title")) %></title>
<link rel="stylesheet" type="text/css" href="<%= HttpUtility.HtmlAttributeEncode(GetApplicationService() + "?service=skinning&resource=stylesheet") %>"/>
</head>
<body>
<h1><%= HttpUtility.HtmlEncode(helper.rSet.GetString("history.status.title")) %></h1>
<table id="statusDetails">
<% foreach (LabelValuePair pair in details) { %>
<tr><th><%= HttpUtility.HtmlEncode(helper.rSet.GetString(Convert.ToString(pair.LabelKey))) %></th><td><%= HttpUtility.HtmlEncode(Text(pair)) %></td></tr>
<% } %>
</table>
<p><a href="javascript:history.back()">Back</a></p>
</body>
</html>
