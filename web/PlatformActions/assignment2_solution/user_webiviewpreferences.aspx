<%@ Page Language="C#" AutoEventWireup="false" Inherits="BusinessObjects.AnalyticalReporting.PlatformActions.User_WebiViewPreferences" %>
<%@ Import Namespace="BusinessObjects.AnalyticalReporting.Shared" %>
<html>
<head>
<title><%= rSet.GetString("preferences.webi.title") %></title>
<link rel="stylesheet" type="text/css" href="<%= styleSheetLink %>"/>
<script type="text/javascript">
function submitCmd(cmd) { var f = document.forms[0]; f.cmd.value = cmd; f.submit(); }
function selectUniverse(name) { document.forms[0].defaultunvName.value = name; }
function cancelUniverse() { document.forms[0].reset(); submitCmd('unvlist_cancel'); }
</script>
</head>
<body>
<form id="webiPreferences" method="post" runat="server">
<%= hiddenFields %>
<input type="hidden" name="cmd" value=""/>
<input type="hidden" name="ts" value="<%= arrp.getUserObj().Properties[BusinessObjects.Enterprise.Properties.Internal.PropertyIds.SI_UPDATE_TS].Value %>"/>
<% if (prefForm.webiMainContent) { %>
<h1><%= rSet.GetString("preferences.webi.title") %></h1>
<p><%= rSet.GetString("preferences.viewmode.label") %><br/>
<asp:RadioButton id="viewhtml" GroupName="viewMode" runat="server"/><br/>
<asp:RadioButton id="viewpdf" GroupName="viewMode" runat="server"/></p>
<p><%= rSet.GetString("preferences.reportpanel.label") %><br/>
<asp:RadioButton id="reportPanelJava" GroupName="reportPanel" runat="server"/><br/>
<asp:RadioButton id="reportPanelOffline" GroupName="reportPanel" runat="server"/></p>
<p><%= rSet.GetString("preferences.useUCL.label") %><br/>
<asp:RadioButton id="useUCL" GroupName="useUCL" runat="server"/><br/>
<asp:RadioButton id="useDCL" GroupName="useUCL" runat="server"/></p>
<p><%= rSet.GetString("preferences.default.universe.label") %>
<span id="defaultUniverse"><%= HttpUtility.HtmlEncode(prefForm.M_DefaultUnvName) %></span>
<input type="hidden" name="defaultunvConnection" value="<%= HttpUtility.HtmlAttributeEncode(prefForm.M_DefaultUnvConn) %>"/>
<input type="hidden" name="defaultunvName" value="<%= HttpUtility.HtmlAttributeEncode(prefForm.M_DefaultUnvName) %>"/>
<input type="button" value="<%= rSet.GetString("preferences.default.universe.browse") %>" onclick="submitCmd('unvlist')"/></p>
<p><%= rSet.GetString("preferences.drill.label") %><br/>
<asp:CheckBox id="drillPrompt" runat="server"/><br/>
<asp:CheckBox id="drillSync" runat="server"/><br/>
<asp:CheckBox id="hideDrillBar" runat="server"/></p>
<p><%= rSet.GetString("preferences.drillsession.label") %><br/>
<asp:RadioButton id="duplicate" GroupName="drillSession" runat="server"/><br/>
<asp:RadioButton id="existing" GroupName="drillSession" runat="server"/></p>
<p><%= rSet.GetString("preferences.excelformat.label") %><br/>
<asp:RadioButton id="userFriendly" GroupName="saveAsXLSOptimized" runat="server"/><br/>
<asp:RadioButton id="data" GroupName="saveAsXLSOptimized" runat="server"/></p>
<p><input type="button" value="<%= rSet.GetString("preferences.button.ok") %>" onclick="submitCmd('ok')"/>
<input type="button" value="<%= rSet.GetString("preferences.button.cancel") %>" onclick="submitCmd('cancel')"/></p>
<% } else { %>
<h1><%= rSet.GetString("preferences.universe.list") %></h1>
<input type="hidden" name="viewMode" value="<%= prefForm.M_ViewMode %>"/>
<input type="hidden" name="reportPanel" value="<%= prefForm.M_ReportPanel %>"/>
<input type="hidden" name="useUCL" value="<%= prefForm.M_UseUCL %>"/>
<input type="hidden" name="drillSession" value="<%= prefForm.M_DrillSession %>"/>
<input type="hidden" name="saveAsXLSOptimized" value="<%= prefForm.M_SaveAsXLSOptimized %>"/>
<% if (prefForm.M_DrillPrompt) { %><input type="hidden" name="drillPrompt" value="on"/><% } %>
<% if (prefForm.M_DrillSync) { %><input type="hidden" name="drillSync" value="on"/><% } %>
<% if (prefForm.M_HideDrillBar) { %><input type="hidden" name="hideDrillBar" value="on"/><% } %>
<input type="hidden" name="defaultunvName" value="<%= HttpUtility.HtmlAttributeEncode(prefForm.M_DefaultUnvName) %>"/>
<table>
<tr><th></th><th><%= rSet.GetString("preferences.universe.name") %></th><th><%= rSet.GetString("preferences.universe.folder") %></th><th><%= rSet.GetString("preferences.universe.description") %></th></tr>
<tr><td><input type="radio" name="defaultunvConnection" value="<%= PreferenceConstants.WEBI_DEFAULT_UNIVERSE_DEFAULT %>" onclick="selectUniverse(this.title)" title="<%= HttpUtility.HtmlAttributeEncode(rSet.GetString("preferences.default.universe.none")) %>"<%= PreferenceConstants.WEBI_DEFAULT_UNIVERSE_DEFAULT.Equals(prefForm.M_DefaultUnvConn) ? " checked=\"checked\"" : "" %>/></td>
<td colspan="3"><%= rSet.GetString("preferences.default.universe.none") %></td></tr>
<% foreach (UniverseItem unv in prefForm.unvlist) { %>
<tr><td><input type="radio" name="defaultunvConnection" value="<%= HttpUtility.HtmlAttributeEncode(unv.Connection) %>" onclick="selectUniverse(this.title)" title="<%= HttpUtility.HtmlAttributeEncode(unv.Name) %>"<%= unv.Connection.Equals(prefForm.M_DefaultUnvConn) ? " checked=\"checked\"" : "" %>/></td>
<td><%= HttpUtility.HtmlEncode(unv.Name) %></td><td><%= HttpUtility.HtmlEncode(unv.Domain) %></td><td><%= HttpUtility.HtmlEncode(unv.Description) %></td></tr>
<% } %>
</table>
<p><input type="button" value="<%= rSet.GetString("preferences.button.ok") %>" onclick="submitCmd('unvlist_ok')"/>
<input type="button" value="<%= rSet.GetString("preferences.button.cancel") %>" onclick="cancelUniverse()"/></p>
<% } %>
<%-- declared by the page, not filled by it --%>
<asp:RadioButtonList id="drillSession" runat="server" Visible="false"/>
<asp:RadioButtonList id="reportPanel" runat="server" Visible="false"/>
<asp:RadioButton id="unvConnection" runat="server" Visible="false"/>
</form>
</body>
</html>
