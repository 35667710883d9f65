<%@ Page Language="C#" AutoEventWireup="false" Inherits="BusinessObjects.AnalyticalReporting.PlatformActions.webi_applet" %>
<%@ Import Namespace="BusinessObjects.AnalyticalReporting.Shared" %>
<html>
<head>
<title><%= HttpUtility.HtmlEncode(Convert.ToString(docID.Length > 0 ? Session["headerTitle"] : Session["objectName"])) %></title>
<% if (serviceParam.Length > 0) { %><link rel="stylesheet" href="<%= HttpUtility.HtmlAttributeEncode(serviceParam) %>?service=skin"/><% } %>
</head>
<body>
<form id="Form1" runat="server">
<asp:Literal id="beforeUnloadLiteral" runat="server"/>
<applet name="ReportPanel" code="com.businessobjects.wp.tc.TCMain" codebase="<%= HttpUtility.HtmlAttributeEncode(rpContextPath) %>/webiApplet/" archive="ThinCadenza.jar" width="100%" height="95%" mayscript="true">
<param name="type" value="<%= HttpUtility.HtmlAttributeEncode(Convert.ToString(Session[Utility.JRE_PLUGIN_MIMETYPE])) %>"/>
<param name="cache_archive" value="<%= cache_archive %>"/>
<param name="cache_version" value="<%= HttpUtility.HtmlAttributeEncode(appletVer) %>"/>
<param name="WISession" value="<%= HttpUtility.HtmlAttributeEncode(WISession) %>"/>
<param name="CDZSession" value="<%= HttpUtility.HtmlAttributeEncode(CDZSession) %>"/>
<param name="DocumentID" value="<%= HttpUtility.HtmlAttributeEncode(docID) %>"/>
<param name="sEntry" value="<%= HttpUtility.HtmlAttributeEncode(strEntry) %>"/>
<param name="UnivConn" value="<%= UnivConn %>"/>
<param name="NewDoc" value="<%= HttpUtility.HtmlAttributeEncode(NewDoc) %>"/>
<param name="Lang" value="<%= HttpUtility.HtmlAttributeEncode(lang) %>"/>
<param name="TimeoutParameters" value="<%= HttpUtility.HtmlAttributeEncode(timeoutParameters) %>"/>
<%= HttpUtility.HtmlEncode(Utility.GetString("applet.nojava", ProductLocale)) %>
<a href="<%= HttpUtility.HtmlAttributeEncode(Convert.ToString(Session[Utility.JRE_PLUGIN_PATH])) %>">Java <%= HttpUtility.HtmlEncode(Convert.ToString(Session[Utility.JRE_PLUGIN_VERSION])) %></a>
</applet>
</form>
</body>
</html>
