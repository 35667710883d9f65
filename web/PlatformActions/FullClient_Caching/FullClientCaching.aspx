<%@ Page Language="C#" AutoEventWireup="false" Inherits="BusinessObjects.AnalyticalReporting.PlatformActions.FullClientCaching" %>
<html>
<head>
<title><%= rSet.GetString("schedule.precaching.title") %></title>
<link rel="stylesheet" href="<%= styleSheetLink %>"/>
<script type="text/javascript">
function doCmd(cmd) {
	var f = document.getElementById("cachingPage");
	f.cmd.value = cmd;
	f.isPreCacheHtml.value = document.getElementById("htmlBox").checked;
	f.isPreCachePdf.value = document.getElementById("pdfBox").checked;
	f.isPreCacheXls.value = document.getElementById("xlsBox").checked;
	return true;
}
</script>
</head>
<body>
<form id="cachingPage" runat="server" action="FullClientCaching.aspx">
<%= hiddenFields %>
<input type="hidden" name="isPreCacheHtml"/><input type="hidden" name="isPreCachePdf"/><input type="hidden" name="isPreCacheXls"/>
<p><asp:CheckBox id="htmlBox" runat="server"/> <asp:CheckBox id="pdfBox" runat="server"/> <asp:CheckBox id="xlsBox" runat="server"/></p>
<p><input type="submit" value="OK" onclick="return doCmd('submit')"/> <input type="submit" value="Cancel" onclick="return doCmd('cancel')"/></p>
</form>
</body>
</html>
