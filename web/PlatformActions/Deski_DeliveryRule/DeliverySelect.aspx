<%@ Page Language="C#" AutoEventWireup="false" Inherits="BusinessObjects.AnalyticalReporting.PlatformActions.Deski_DeliveryRule.DeliverySelect" %>
<%@ Register TagPrefix="bo" Namespace="BusinessObjects.WebControls.Explorer.Components" Assembly="BusinessObjects.Platform" %>
<html>
<head>
<title><%= HttpUtility.HtmlEncode(rSet.GetString("deliveryrule.select.title")) %></title>
<link rel="stylesheet" href="<%= styleSheetCssUrl %>"/>
<script type="text/javascript">
var selectedId = null, selectedName = null;
// called by the explorer when a document is selected
function selectItem(id, checked, kind)
{
	if (!checked)
		return;
	var box = document.querySelector("input[type=radio][value='" + id + "']");
	var name = box == null ? null : box.parentNode.parentNode.querySelector(".URENormalText");
	selectedId = id;
	selectedName = name == null ? id : name.textContent;
}
function done()
{
	if (selectedId != null && window.opener && window.opener.setGlobalReport)
		window.opener.setGlobalReport(selectedId, selectedName);
	window.close();
}
</script>
</head>
<body>
<form id="selectForm" runat="server">
<input type="hidden" id="deltaId" runat="server"/>
<input type="hidden" id="ts" runat="server"/>
<bo:UniversalRepositoryExplorer id="UREPubSource" runat="server" Width="100%"/>
<button type="button" onclick="done();"><%= HttpUtility.HtmlEncode(rSet.GetString("deliveryrule.select.ok")) %></button>
<button type="button" onclick="window.close();"><%= HttpUtility.HtmlEncode(rSet.GetString("deliveryrule.select.cancel")) %></button>
</form>
</body>
</html>
