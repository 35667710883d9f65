<%@ Page Language="C#" AutoEventWireup="false" Inherits="BusinessObjects.AnalyticalReporting.PlatformActions.Deski_DeliveryRule.Delivery" %>
<html>
<head>
<title><%= HttpUtility.HtmlEncode(rSet.GetString("deliveryrule.title")) %></title>
<link rel="stylesheet" href="<%= styleSheetCssUrl %>"/>
<script type="text/javascript">
function openDeliverySelect()
{
	window.open("<%= HttpUtility.JavaScriptStringEncode(strUrl + Request.QueryString) %>", "DeliverySelect", "width=640,height=480,resizable=yes,scrollbars=yes");
	return false;
}
// called by DeliverySelect with the chosen document
function setGlobalReport(id, name)
{
	document.getElementById("globalReportID").value = id;
	document.getElementById("globalReportName").value = name;
}
</script>
</head>
<body>
<form id="deliveryForm" runat="server">
<input type="hidden" id="deltaId" runat="server"/>
<input type="hidden" id="ts" runat="server"/>
<input type="hidden" id="reportName" runat="server"/>
<input type="hidden" id="globalReportID" runat="server"/>
<input type="hidden" name="isFormSubmit" value="true"/>
<h3><%= HttpUtility.HtmlEncode(rSet.GetString("deliveryrule.documents")) %></h3>
<% PopulateStaticItems(); %>
<h3><%= HttpUtility.HtmlEncode(rSet.GetString("deliveryrule.global")) %></h3>
<% if (deliveryBean.GlobalReportID == "") { %><p><%= HttpUtility.HtmlEncode(deliveryBean.GlobalDeliveryRuleExpression) %></p><% } %>
<table border="0" cellpadding="4" cellspacing="2">
<tr><td><%= HttpUtility.HtmlEncode(rSet.GetString("deliveryrule.document.name.colon")) %></td>
<td><input type="text" id="globalReportName" name="globalReportName" readonly="readonly" size="40" value="<%= HttpUtility.HtmlAttributeEncode(deliveryBean.GlobalReportName) %>"/>
<button type="button" onclick="return openDeliverySelect();"><%= HttpUtility.HtmlEncode(rSet.GetString("deliveryrule.browse")) %></button></td></tr>
<tr><td><%= HttpUtility.HtmlEncode(rSet.GetString("deliveryrule.condition.colon")) %></td>
<td><input type="text" name="globalReportFormula" size="40" value="<%= deliveryBean.GlobalReportID == "" ? "" : HttpUtility.HtmlAttributeEncode(deliveryBean.GlobalDeliveryRuleExpression) %>"/></td></tr>
</table>
<asp:Button id="hiddenSubmit" runat="server" Text="OK"/>
</form>
</body>
</html>
