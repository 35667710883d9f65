<%@ Page Language="C#" AutoEventWireup="false" Inherits="BusinessObjects.AnalyticalReporting.Shared.Prompts.Shared_Prompts" %>
<%@ Import Namespace="BusinessObjects.Enterprise.WebUtil.clientaction" %>
<html>
<head>
<title><%= rSet.GetString("schedule.prompts.title") %></title>
<link rel="stylesheet" href="<%= styleSheetLink %>"/>
<script type="text/javascript">
function doCmd(cmd) { document.getElementById("promptsForm").cmd.value = cmd; return true; }
// the viewer's prompt page enters the new values into the document, then comes back with cmd=updatePrompt
function setPrompts(sentry, i) {
	window.location = "<%= BusinessObjects.Enterprise.WebUtil.Encoder.EncodeJS(rpContextPath + "/Viewer/enterPrompts.aspx?sEntry=") %>" + encodeURIComponent(sentry)
		+ "&back=" + encodeURIComponent("<%= BusinessObjects.Enterprise.WebUtil.Encoder.EncodeJS(ActionHelper.CreateActionUrl(Request, Request.Path, null, "cmd=updatePrompt")) %>");
}
</script>
</head>
<body>
<form id="promptsForm" runat="server" action="Shared_Prompts.aspx">
<%= hiddenFields %>
<% PopulateUI(promptsBean); %>
<p><asp:Button id="hiddenSubmit" runat="server" Text="OK" OnClientClick="return doCmd('submit')"/> <asp:Button id="hiddenCancel" runat="server" Text="Cancel" OnClientClick="return doCmd('cancel')"/></p>
</form>
</body>
</html>
