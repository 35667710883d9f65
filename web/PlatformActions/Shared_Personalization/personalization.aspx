<%@ Page Language="C#" AutoEventWireup="false" Inherits="BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Personalization.personalization" %>
<%@ Register TagPrefix="bo" Namespace="BusinessObjects.WebControls.Explorer.Components" Assembly="BusinessObjects.Platform" %>
<html>
<head>
<title><%= HttpUtility.HtmlEncode(Title) %></title>
<link id="StyleSheetLink" runat="server" rel="stylesheet" type="text/css"/>
<script type="text/javascript">
// posts a change of the tables (the named fields set) through the explorer that shows it
function postChange(ure, names, values)
{
	for (var i = 0; i < names.length; i++)
	{
		var f = document.getElementById(names[i]);
		f.value = values[i];
		f.disabled = false;
	}
	return window[ure + "_post"]("refresh");
}
function addGlobalTarget(docId, name)
{
	postChange("<%= Parameter_Recipient_Mapping_URE.ClientID %>", ["addGlobalTargetDocId", "addGlobalTargetNewName"], [docId, name]);
}
function changeGlobalTarget(docId, oldName, newName)
{
	postChange("<%= Parameter_Recipient_Mapping_URE.ClientID %>", ["changeGlobalTargetDocId", "changeGlobalTargetOldName", "changeGlobalTargetNewName"], [docId, oldName, newName]);
}
function addFilterField(docId, name)
{
	postChange("<%= Filter_Recipient_Mapping_URE.ClientID %>", ["addFilterFieldDocId", "addFilterFieldNewFieldName"], [docId, name]);
}
function changeFilterField(docId, oldName, newName)
{
	postChange("<%= Filter_Recipient_Mapping_URE.ClientID %>", ["changeFilterFieldDocId", "changeFilterFieldOldFieldName", "changeFilterFieldNewFieldName"], [docId, oldName, newName]);
}
</script>
</head>
<body>
<form id="personalizationForm" runat="server">
<input type="hidden" id="deltaId" runat="server"/>
<input type="hidden" id="ts" runat="server"/>
<input type="hidden" id="helpURL" runat="server"/>
<input type="hidden" name="isFormSubmit" value="true"/>
<input type="hidden" id="addGlobalTargetDocId" name="addGlobalTargetDocId" disabled="disabled"/>
<input type="hidden" id="addGlobalTargetNewName" name="addGlobalTargetNewName" disabled="disabled"/>
<input type="hidden" id="changeGlobalTargetDocId" name="changeGlobalTargetDocId" disabled="disabled"/>
<input type="hidden" id="changeGlobalTargetOldName" name="changeGlobalTargetOldName" disabled="disabled"/>
<input type="hidden" id="changeGlobalTargetNewName" name="changeGlobalTargetNewName" disabled="disabled"/>
<input type="hidden" id="addFilterFieldDocId" name="addFilterFieldDocId" disabled="disabled"/>
<input type="hidden" id="addFilterFieldNewFieldName" name="addFilterFieldNewFieldName" disabled="disabled"/>
<input type="hidden" id="changeFilterFieldDocId" name="changeFilterFieldDocId" disabled="disabled"/>
<input type="hidden" id="changeFilterFieldOldFieldName" name="changeFilterFieldOldFieldName" disabled="disabled"/>
<input type="hidden" id="changeFilterFieldNewFieldName" name="changeFilterFieldNewFieldName" disabled="disabled"/>
<h2><%= HttpUtility.HtmlEncode(TitleLabel) %></h2>
<p class="error"><asp:Label id="noprofilerightsLabel" runat="server"/></p>
<h3><asp:Label id="parametersLabel" runat="server"/></h3>
<bo:UniversalRepositoryExplorer id="Parameter_Recipient_Mapping_URE" runat="server" Width="100%"/>
<h3><asp:Label id="localProfilesLabel" runat="server"/></h3>
<bo:UniversalRepositoryExplorer id="Filter_Recipient_Mapping_URE" runat="server" Width="100%"/>
<asp:Button id="hiddenSubmit" runat="server" Text="OK"/>
</form>
</body>
</html>
