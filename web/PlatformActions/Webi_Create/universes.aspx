<%@ Page Language="C#" AutoEventWireup="false" Inherits="BusinessObjects.AnalyticalReporting.PlatformActions.universes" %>
<%@ Import Namespace="BusinessObjects.AnalyticalReporting.Shared" %>
<%@ Import Namespace="System.Collections" %>
<html>
<head>
<title><%= HttpUtility.HtmlEncode(Utility.GetString("universes.title", ProductLocale)) %></title>
<link rel="stylesheet" href="<%= HttpUtility.HtmlAttributeEncode(Request[BusinessObjects.Enterprise.WebUtil.clientaction.ActionHelper.APP_SERVICE_URL_PARAM]) %>?service=skin"/>
<script type="text/javascript">
	// back to the create action with the chosen universe
	function selectUniverse(cuid)
	{
		var f = document.getElementById("unvForm");
		f.selectedcuid.value = cuid;
		f.submit();
	}
</script>
</head>
<body>
<h1><img src="<%= HttpUtility.HtmlAttributeEncode(unvImageUrl) %>" alt=""/> <%= HttpUtility.HtmlEncode(Utility.GetString("universes.title", ProductLocale)) %></h1>
<form id="unvForm" method="post" action="<%= HttpUtility.HtmlAttributeEncode(Request.RawUrl) %>">
<% foreach (DictionaryEntry h in hiddenInputToRender) { %><input type="hidden" name="<%= HttpUtility.HtmlAttributeEncode(Convert.ToString(h.Key)) %>" value="<%= HttpUtility.HtmlAttributeEncode(Convert.ToString(h.Value)) %>"/><% } %>
<input type="hidden" name="selectedcuid" value=""/>
<table>
<tr><th><%= Utility.GetString("universes.name", ProductLocale) %></th><th><%= Utility.GetString("universes.description", ProductLocale) %></th><th><%= Utility.GetString("universes.folder", ProductLocale) %></th><th><%= Utility.GetString("universes.owner", ProductLocale) %></th></tr>
<% UniverseItem[] list = (UniverseItem[])Session["unvlist"];
   if (list == null || list.Length == 0) { %><tr><td colspan="4"><%= Utility.GetString("universes.none", ProductLocale) %></td></tr><% }
   else foreach (UniverseItem u in list) { %>
<tr><td><img src="<%= HttpUtility.HtmlAttributeEncode(universeIconUrl) %>" alt=""/> <a class="universe" href="javascript:selectUniverse('<%= HttpUtility.HtmlAttributeEncode(BusinessObjects.Enterprise.WebUtil.Encoder.EncodeJS(u.Connection)) %>')"><%= HttpUtility.HtmlEncode(u.Name) %></a></td><td><%= HttpUtility.HtmlEncode(u.Description) %></td><td><%= HttpUtility.HtmlEncode(u.Domain) %></td><td><%= HttpUtility.HtmlEncode(u.Owner) %></td></tr>
<% } %>
</table>
</form>
</body>
</html>
