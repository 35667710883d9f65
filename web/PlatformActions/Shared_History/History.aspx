<%@ Page Language="C#" AutoEventWireup="false" Inherits="BusinessObjects.AnalyticalReporting.PlatformActions.Shared_History.History" %>
<%@ Register TagPrefix="bo" Namespace="BusinessObjects.WebControls.Explorer.Components" Assembly="BusinessObjects.Platform" %>
<%@ Register TagPrefix="ar" TagName="Calendar" Src="~/PlatformActions/Controls/Calendar.ascx" %>
<html>
<head>
<title><%= HttpUtility.HtmlEncode(title) %></title>
<link rel="stylesheet" type="text/css" href="<%= applicationServicePath %>"/>
<script type="text/javascript">
function onObjSelect(value, checked, kind) { }
function search() { }
function doCompletedFilter(item) { document.forms[0].submit(); return true; }
// pause and resume are the page's own actions on the selected instances; the host opens the others on the instance
function cafAction(action, ids) {
	if (action == 'Shared_Pause_PlatformServices') return UniversalRepositoryExplorer1_post('custom:PauseCustomAction');
	if (action == 'Shared_Resume_PlatformServices') return UniversalRepositoryExplorer1_post('custom:ResumeCustomAction');
	if (!ids || ids.length == 0) return false;
	var f = document.forms[0], names = ['appKind', 'service', 'containerId'];
	var url = '../../InfoView/caf.aspx?action=' + encodeURIComponent(action) + '&objId=' + encodeURIComponent(ids[0]);
	for (var i = 0; i < names.length; i++) if (f[names[i]]) url += '&' + names[i] + '=' + encodeURIComponent(f[names[i]].value);
	window.location.href = url;
	return false;
}
</script>
</head>
<body>
<form id="historyForm" runat="server">
<h1 id="logonTitleBar" runat="server"></h1>
<p><b><%= HttpUtility.HtmlEncode(title) %></b></p>
<%= renderedString %>
<input type="hidden" id="deltaId" runat="server"/><input type="hidden" id="ts" runat="server"/><input type="hidden" id="helpURL" runat="server"/>
<p><input type="radio" name="rbdList" value="all" onclick="doCompletedFilter(this)"<%= showAllRadioItem.Checked ? " checked=\"checked\"" : "" %>/><%= showAllRadioItem.Text %>
<input type="radio" name="rbdList" value="completed" onclick="doCompletedFilter(this)"<%= showCompletedRadioItem.Checked ? " checked=\"checked\"" : "" %>/><%= showCompletedRadioItem.Text %></p>
<p><asp:CheckBox id="filterByOwnerCheck" runat="server"/><asp:Label id="onlyUserLabel" runat="server"/></p>
<p><asp:CheckBox id="filterByTimeCheck" runat="server"/><asp:Label id="filterByTimeLabel" runat="server"/>
<ar:Calendar id="timeFilterDateStart" runat="server"/> - <ar:Calendar id="timeFilterDateEnd" runat="server"/></p>
<p><input type="submit" value="<%= buttontext %>"/></p>
<bo:UniversalRepositoryExplorer id="UniversalRepositoryExplorer1" runat="server"/>
</form>
</body>
</html>
