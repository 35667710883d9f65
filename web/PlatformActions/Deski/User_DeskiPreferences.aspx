<%@ Page Language="C#" AutoEventWireup="false" Inherits="BusinessObjects.AnalyticalReporting.PlatformActions.User_DeskiPreferences" %>
<html>
<head>
<title><%= rSet.GetString("preferences.deski.title") %></title>
<link rel="stylesheet" type="text/css" href="<%= styleSheetLink %>"/>
<script type="text/javascript">
function submitCmd(value) { var f = document.forms[0]; f.cmd.value = value; f.submit(); return false; }
</script>
</head>
<body>
<form id="deskiPreferences" method="post" runat="server">
<%= hiddenFields %>
<input type="hidden" id="cmd" runat="server"/>
<h1><%= rSet.GetString("preferences.deski.title") %></h1>
<p><%= rSet.GetString("preferences.viewmode.label") %></p>
<asp:RadioButtonList id="viewmode" runat="server"/>
<p class="help"><%= helpMsg %></p>
<p><input type="button" value="<%= rSet.GetString("preferences.button.ok") %>" onclick="submitCmd('ok')"/>
<input type="button" value="<%= rSet.GetString("preferences.button.cancel") %>" onclick="submitCmd('cancel')"/></p>
<%-- pressing Enter submits the form as OK --%>
<asp:Button id="hiddenSubmit" runat="server" style="display:none" OnClientClick="return submitCmd('ok');"/>
<asp:Button id="hiddenCancel" runat="server" style="display:none" OnClientClick="return submitCmd('cancel');"/>
</form>
</body>
</html>
