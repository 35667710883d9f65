<%@ Page Language="C#" AutoEventWireup="false" Inherits="BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider.SharedDataProvider" %>
<%@ Import Namespace="BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider" %>
<%@ Register TagPrefix="bo" Namespace="BusinessObjects.WebControls.Explorer.Components" Assembly="BusinessObjects.Platform" %>
<html>
<head>
<title><%= HttpUtility.HtmlEncode(Bundle.GetString("dataprovider.title")) %></title>
<link rel="stylesheet" type="text/css" href="<%= HttpUtility.HtmlAttributeEncode(strApplicationURL) %>" />
<script type="text/javascript">
var useEntireList = <%= UseEntireList ? "true" : "false" %>;
function recipientsForm() { return document.getElementById("recipientsForm"); }
function setField(name, value) { var c = document.getElementById(name); c.name = name; c.value = value; }
function postRecipients(refresh, command) { var f = recipientsForm(); f.refresh.value = refresh; if (command) setField("command", command); f.submit(); }
function onBrowse() { recipientsForm().showURE.value = "true"; postRecipients("browse"); }
function onChooseReportSelect(value, checked, kind) { if (checked) { setField("reportId", value); setField("reportName", ""); postRecipients("changeReport"); } }
function onDPNameChange(list) { postRecipients("changeReport", "changedpName"); }
function onColumnChange(list, field, message) {
  var f = recipientsForm();
  if (!useEntireList && !confirm(message)) { list.value = f[field].value; return; }
  f[field].value = list.value; postRecipients("changeColumn");
}
function onRecipientIdColumnChange(list) { onColumnChange(list, "recipientIdColumn", "<%= idColumnChange %>"); }
function onRecipientFullNameColumnChange(list) { onColumnChange(list, "recipientFullNameColumn", "<%= fullNameColumnChange %>"); }
function onRecipientEmailColumnChange(list) { onColumnChange(list, "recipientEmailColumn", "<%= emailColumnChange %>"); }
function onEntireListChange(box) { recipientsForm().useEntireList.value = box.checked ? "true" : "false"; postRecipients("changeEntireList"); }
function moveRows(from, field, command, to) {
  var rows = window[from + "_selection"]();
  if (rows.length == 0) return;
  recipientsForm()[field].value = rows.join("\t"); setField("command", command);
  window[to + "_post"]("refresh");
}
function onAvailableSelect(value, checked, kind) { }
function onSelectedSelect(value, checked, kind) { }
function onExcludedSelect(value, checked, kind) { }
function onOK() {
  var f = recipientsForm();
  if (f.recipientIdColumn.value == "") { alert("<%= columnNotSelected %>"); return; }
  f.refresh.value = "changeEntireList";
  document.getElementById("hiddenSubmit").click();
}
</script>
</head>
<body>
<form id="recipientsForm" runat="server" action="SharedDataProvider.aspx">
<%= renderedString %>
<input type="hidden" name="class" value="<%= HttpUtility.HtmlAttributeEncode(DataProvider) %>" />
<input type="hidden" name="documentEnabled" value="<%= DocumentEnabled ? "true" : "false" %>" />
<input type="hidden" name="rerun" value="<%= IsRerun ? "true" : "false" %>" />
<input type="hidden" name="showURE" value="<%= IsShowReportURE ? "true" : "false" %>" />
<input type="hidden" name="refresh" value="<%= IsShowReportURE ? "" : "changeEntireList" %>" />
<input type="hidden" id="command" value="" />
<input type="hidden" id="reportId" value="" />
<input type="hidden" id="reportName" value="" />
<input type="hidden" name="recipientIdColumn" value="<%= HttpUtility.HtmlAttributeEncode(RecipientIdColumn) %>" />
<input type="hidden" name="recipientFullNameColumn" value="<%= HttpUtility.HtmlAttributeEncode(RecipientFullNameColumn) %>" />
<input type="hidden" name="recipientEmailColumn" value="<%= HttpUtility.HtmlAttributeEncode(RecipientEmailColumn) %>" />
<input type="hidden" name="useEntireList" value="<%= UseEntireList ? "true" : "false" %>" />
<input type="hidden" name="availableSelection" value="" />
<input type="hidden" name="selectedSelection" value="" />
<input type="hidden" name="excludedSelection" value="" />
<h3><%= HttpUtility.HtmlEncode(Bundle.GetString("dataprovider.title")) %></h3>
<p class="error"><%= HttpUtility.HtmlEncode(ReportError) %></p>
<p><%= HttpUtility.HtmlEncode(Bundle.GetString("dataprovider.report")) %> <b id="reportTitle"><%= HttpUtility.HtmlEncode(ReportName) %></b>
<% if (!IsShowReportURE) { %><a href="#" onclick="onBrowse(); return false;"><%= HttpUtility.HtmlEncode(Bundle.GetString("dataprovider.browse")) %></a><% } %></p>
<% if (IsShowReportURE) { %>
<p><%= HttpUtility.HtmlEncode(Bundle.GetString("dataprovider.choosereport")) %></p>
<bo:UniversalRepositoryExplorer id="UREPubSource" runat="server" ShowToolbar="true" />
<% } else { %>
<% if (IsShowlistDPName) { %>
<p><%= HttpUtility.HtmlEncode(Bundle.GetString("dataprovider.dpname")) %> <select name="dpName" onchange="onDPNameChange(this)">
<% foreach (DPNameWrapper dpName in ReportDPNames) { %><%= CreateSelectControl(dpName.Name, dpName.Name, dpName.Name == ReportDPName) %><% } %>
</select></p>
<% } %>
<% if (IsShowMapping) { %>
<p><%= HttpUtility.HtmlEncode(Bundle.GetString("dataprovider.mapping")) %></p>
<table>
<tr><td><%= HttpUtility.HtmlEncode(Bundle.GetString("dataprovider.mapping.id")) %></td><td><%= strSelectRecipientIdColumn %></td></tr>
<tr><td><%= HttpUtility.HtmlEncode(Bundle.GetString("dataprovider.mapping.fullname")) %></td><td><%= strSelectRecipientFullNameColumn %></td></tr>
<tr><td><%= HttpUtility.HtmlEncode(Bundle.GetString("dataprovider.mapping.email")) %></td><td><%= strSelectRecipientEmailColumn %></td></tr>
</table>
<p><input type="checkbox" id="entireList" onclick="onEntireListChange(this)"<%= UseEntireList ? " checked=\"checked\"" : "" %> /> <label for="entireList"><%= HttpUtility.HtmlEncode(Bundle.GetString("dataprovider.useentirelist")) %></label></p>
<% } %>
<% if (IsShowMapping && !UseEntireList) { %>
<p class="error"><%= HttpUtility.HtmlEncode(SelectedExcludedError) %></p>
<table>
<tr><td valign="top" rowspan="2"><b><%= HttpUtility.HtmlEncode(Bundle.GetString("dataprovider.available")) %></b>
<bo:UniversalRepositoryExplorer id="URE_Available" runat="server" ShowToolbar="true" /></td>
<td valign="middle">
<input type="button" value="<%= HttpUtility.HtmlAttributeEncode(Bundle.GetString("dataprovider.add")) %>" onclick="moveRows('URE_Available', 'availableSelection', 'addToSelected', 'URE_Selected')" /><br />
<input type="button" value="<%= HttpUtility.HtmlAttributeEncode(Bundle.GetString("dataprovider.remove")) %>" onclick="moveRows('URE_Selected', 'selectedSelection', 'removeFromSelected', 'URE_Selected')" /></td>
<td valign="top"><b><%= HttpUtility.HtmlEncode(Bundle.GetString("dataprovider.selected")) %></b>
<bo:UniversalRepositoryExplorer id="URE_Selected" runat="server" /></td></tr>
<tr><td valign="middle">
<input type="button" value="<%= HttpUtility.HtmlAttributeEncode(Bundle.GetString("dataprovider.exclude")) %>" onclick="moveRows('URE_Available', 'availableSelection', 'addToExclude', 'URE_Excluded')" /><br />
<input type="button" value="<%= HttpUtility.HtmlAttributeEncode(Bundle.GetString("dataprovider.include")) %>" onclick="moveRows('URE_Excluded', 'excludedSelection', 'removeFromExclude', 'URE_Excluded')" /></td>
<td valign="top"><b><%= HttpUtility.HtmlEncode(Bundle.GetString("dataprovider.excluded")) %></b>
<bo:UniversalRepositoryExplorer id="URE_Excluded" runat="server" /></td></tr>
</table>
<% } %>
<% if (IsShowMapping) { %>
<p><input type="button" value="<%= HttpUtility.HtmlAttributeEncode(Bundle.GetString("common.ok")) %>" onclick="onOK()" />
<% if (ShowCancel) { %><input type="button" value="<%= HttpUtility.HtmlAttributeEncode(Bundle.GetString("common.cancel")) %>" onclick="onBrowse()" /><% } %></p>
<% } %>
<% } %>
<input type="submit" id="hiddenSubmit" runat="server" style="display:none" />
</form>
</body>
</html>
