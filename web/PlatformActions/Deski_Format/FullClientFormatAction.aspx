<%@ Page Language="C#" AutoEventWireup="false" Inherits="BusinessObjects.AnalyticalReporting.PlatformActions.Deski_Format.FullClientFormatAction" %>
<%@ Import Namespace="BusinessObjects.AnalyticalReporting.PlatformActions.Deski_Format" %>
<%@ Import Namespace="BusinessObjects.Enterprise.WebUtil.clientaction" %>
<script runat="server">
	/// <summary>The document's name and its chosen formats, each with its report when one is chosen.</summary>
	string Summary(FormatBean.DocumentWrapper d)
	{
		if (d.IsStatic) return d.DocName;
		System.Collections.Generic.List<string> chosen = new System.Collections.Generic.List<string>();
		foreach (FormatBean.FormatOption o in d.SelectedFormats)
			if (o.IsSelected) chosen.Add(o.DisplayName + ReportName(d, o.SelectedReportName));
		return d.DocName + ": " + string.Join(", ", chosen.ToArray());
	}

	string ReportName(FormatBean.DocumentWrapper d, string id)
	{
		foreach (FormatBean.ReportHolder r in d.Reports)
			if (r.ID == id) return " [" + r.Name + "]";
		return "";
	}
</script>
<html>
<head>
<title>Formats</title>
<script type="text/javascript">
function submitForm(okOrCancel)
{
	var f = document.forms["formatForm"];
	f.okOrCancel.value = okOrCancel;
	if (f.reportList) f.selectedReportName.value = f.reportChoice[0].checked ? "" : f.reportList.value;
	f.submit();
}
function checkFormat(box) { document.getElementById(box.value).value = box.checked ? "true" : "false"; }
</script>
</head>
<body>
<h3>Desktop Intelligence formats</h3>
<form name="formatForm" method="post" action="FullClientFormatAction.aspx">
<%= ActionHelper.RenderParameters(Request, hiddenParams) %>
<% if (Session["ts"] != null) { %><input type="hidden" name="ts" value="<%= Session["ts"] %>"/><% } %>
<input type="hidden" name="getBeanFromSession" value="true"/>
<input type="hidden" name="okOrCancel" value=""/>
<p>Document: <select name="chgDocId" onchange="submitForm('ok')">
<% foreach (FormatBean.DocumentWrapper d in bean.Documents) { %>
<option value="<%= d.DocID %>"<%= d.DocID == bean.Current_docID ? " selected=\"selected\"" : "" %>><%= Server.HtmlEncode(Summary(d)) %></option>
<% } %>
</select></p>
<% if (bean.IsCurrentDocStatic) { %>
<p>The formats of this document are not chosen in this step.</p>
<input type="hidden" name="selectedFormat" value="<%= Server.HtmlEncode(bean.CurrentFormat) %>"/>
<% } else { %>
<p>
<% foreach (FormatBean.FormatOption o in bean.SelectedFormats) { %>
<input type="hidden" id="<%= o.FormatID %>" name="<%= o.FormatID %>" value="<%= o.IsSelected ? "true" : "false" %>"/>
<label><input type="checkbox" value="<%= o.FormatID %>" onclick="checkFormat(this)"<%= o.IsSelected ? " checked=\"checked\"" : "" %>/><%= Server.HtmlEncode(o.DisplayName) %></label>
<% } %>
</p>
<p>Reports in the format <select name="selectedFormat" onchange="submitForm('ok')">
<% foreach (FormatBean.FormatOption o in bean.SelectedFormats) { %>
<option value="<%= o.FormatID %>"<%= o.FormatID == bean.CurrentFormat ? " selected=\"selected\"" : "" %>><%= Server.HtmlEncode(o.DisplayName) %></option>
<% } %>
</select>
<% string reportId = bean.GetSelectedFormatReportName(); %>
<input type="hidden" name="selectedReportName" value="<%= Server.HtmlEncode(reportId ?? "") %>"/>
<label><input type="radio" name="reportChoice" value="all"<%= reportId == null ? " checked=\"checked\"" : "" %>/><asp:Label id="allReportsLabel" runat="server"/></label>
<label><input type="radio" name="reportChoice" value="one"<%= reportId != null ? " checked=\"checked\"" : "" %>/><asp:Label id="oneReportLabel" runat="server"/></label>
<select name="reportList">
<% foreach (FormatBean.ReportHolder r in bean.GetCurrentDoc().Reports) { %>
<option value="<%= Server.HtmlEncode(r.ID) %>"<%= r.ID == reportId ? " selected=\"selected\"" : "" %>><%= Server.HtmlEncode(r.Name) %></option>
<% } %>
</select></p>
<% } %>
<p><input type="button" value="OK" onclick="submitForm('schedule')"/> <input type="button" value="Cancel" onclick="submitForm('cancel')"/></p>
</form>
</body>
</html>
