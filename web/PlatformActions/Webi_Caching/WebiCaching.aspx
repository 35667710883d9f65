<%@ Page Language="C#" AutoEventWireup="false" Inherits="BusinessObjects.AnalyticalReporting.PlatformActions.WebiCaching" %>
<html>
<head>
<title><%= rSet.GetString("schedule.precaching.title") %></title>
<link rel="stylesheet" href="<%= styleSheetLink %>"/>
<script type="text/javascript">
function moveLocales(from, to) {
	from = document.getElementById(from); to = document.getElementById(to);
	for (var i = from.options.length - 1; i >= 0; i--)
		if (from.options[i].selected) to.appendChild(from.options[i]);
}
function doCmd(cmd) {
	var f = document.getElementById("cachingPage"), sel = document.getElementById("selectedLocalesListBox"), ids = [];
	for (var i = 0; i < sel.options.length; i++) ids.push(sel.options[i].value);
	f.cmd.value = cmd;
	f.isPreCacheHtml.value = document.getElementById("htmlBox").checked;
	f.isPreCachePdf.value = document.getElementById("pdfBox").checked;
	f.isPreCacheXls.value = document.getElementById("xlsBox").checked;
	f.selectedLocaleIds.value = ids.join(";");
	return true;
}
</script>
</head>
<body>
<form id="cachingPage" runat="server" action="WebiCaching.aspx">
<%= hiddenFields %>
<input type="hidden" name="isPreCacheHtml"/><input type="hidden" name="isPreCachePdf"/><input type="hidden" name="isPreCacheXls"/><input type="hidden" name="selectedLocaleIds"/>
<p><input type="checkbox" id="htmlBox" runat="server"/><label for="htmlBox"><%= rSet.GetString("schedule.precaching.html") %></label>
<input type="checkbox" id="pdfBox" runat="server"/><label for="pdfBox"><%= rSet.GetString("schedule.precaching.pdf") %></label>
<input type="checkbox" id="xlsBox" runat="server"/><label for="xlsBox"><%= rSet.GetString("schedule.precaching.excel") %></label></p>
<% for (int i = 0; cachingForm.AvailableLocIds != null && i < cachingForm.AvailableLocIds.Count; i++)
{
	string id = Convert.ToString(cachingForm.AvailableLocIds[i]);
	bool selected = Array.IndexOf((cachingForm.SelectedLocaleIds ?? "").Split(';'), id) >= 0;
	(selected ? selectedLocalesListBox : availableLocalesListBox).Items.Add(new ListItem(Convert.ToString(cachingForm.AvailableLocNames[i]), id));
} %>
<table><tr><th><%= rSet.GetString("schedule.precaching.available") %></th><th></th><th><%= rSet.GetString("schedule.precaching.selected") %></th></tr>
<tr><td><asp:ListBox id="availableLocalesListBox" runat="server" SelectionMode="Multiple" Rows="6"/></td>
<td><input type="button" value="&gt;" onclick="moveLocales('availableLocalesListBox', 'selectedLocalesListBox')"/><br/><input type="button" value="&lt;" onclick="moveLocales('selectedLocalesListBox', 'availableLocalesListBox')"/></td>
<td><asp:ListBox id="selectedLocalesListBox" runat="server" SelectionMode="Multiple" Rows="6"/></td></tr></table>
<p><asp:Button id="hiddenSubmit" runat="server" Text="OK" OnClientClick="return doCmd('submit')"/> <asp:Button id="hiddenCancel" runat="server" Text="Cancel" OnClientClick="return doCmd('cancel')"/></p>
</form>
</body>
</html>
