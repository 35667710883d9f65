<%@ Page Language="C#" AutoEventWireup="false" Inherits="BusinessObjects.AnalyticalReporting.PlatformActions.DeskI_Destination.DeskiDestinationFormatAction" %>
<%@ Import Namespace="BusinessObjects.AnalyticalReporting.PlatformActions.DeskI_Destination" %>
<%@ Import Namespace="BusinessObjects.Enterprise.WebUtil.clientaction" %>
<%
	FullClientDestinationFormat bean = (FullClientDestinationFormat)Session["bean"];
	string dest = bean == null || bean.DestinationName == null ? "" : bean.DestinationName;
	FullClientDestinationFormat.FormatOption current = null;
	if (bean != null && bean.SelectedDestinations != null)
		foreach (FullClientDestinationFormat.FormatOption f in bean.CurrentDoc.SelectedFormats) if (f.FormatID == bean.CurrentFormat) current = f;
	Func<string, string> A = HttpUtility.HtmlAttributeEncode;
	Func<string, string> H = HttpUtility.HtmlEncode;
	Func<bool, string> C = b => b ? " checked=\"checked\"" : "";
%>
<html>
<head>
<title>Destination</title>
<link rel="stylesheet" href="<%= A(rpContext + Request[ActionHelper.APP_SERVICE_URL_PARAM]) %>?service=skin"/>
<script type="text/javascript">
function ids(f, name) { var l = []; var e = f.elements[name]; if (!e) return ""; if (!e.length) e = [e]; for (var i = 0; i < e.length; i++) if (e[i].checked) l.push(e[i].value); return l.join(","); }
function submitWith(name, value) { var f = document.forms["destForm"]; if (f.elements["inboxUser"] || f.elements["inboxGroup"]) { f.elements["inboxSelectedInboxes"].value = ids(f, "inboxUser"); f.elements["inboxSelectedGroups"].value = ids(f, "inboxGroup"); } f.elements[name].value = value; f.submit(); }
function chooseFormat(id) { var f = document.forms["destForm"]; var r = f.elements["selectedFormat"]; for (var i = 0; i < r.length; i++) f.elements[r[i].value].value = (r[i].value == id) ? "true" : "false"; submitWith("cmdMultiFormat", "chgDoc"); }
</script>
</head>
<body>
<form name="destForm" id="destForm" method="post" action="<%= A(Request.Path) %>">
<%= ActionHelper.RenderParameters(Request, hiddenInputToRender) %>
<input type="hidden" name="okOrCancel" value=""/>
<input type="hidden" name="cmdMultiFormat" value=""/>
<% if (current == null) { %>
<p id="notAllowed">Scheduling to a destination is not allowed.</p>
<% } else { %>
<input type="hidden" name="chgDocId" value="<%= bean.Current_docID %>"/>
<input type="hidden" name="ts" value="<%= bean.Obj[1].Properties["SI_UPDATE_TS"].Value %>"/>
<h3><%= H(bean.CurrentDoc.DocName) %></h3>
<p>Format:
<% foreach (FullClientDestinationFormat.FormatOption f in bean.CurrentDoc.SelectedFormats) { %>
<label><input type="radio" name="selectedFormat" value="<%= A(f.FormatID) %>"<%= C(f == current) %> onclick="chooseFormat(this.value)"/><%= H(f.DisplayName) %></label>
<input type="hidden" name="<%= A(f.FormatID) %>" value="<%= f.IsSelected ? "true" : "false" %>"/>
<% } %></p>
<p>Destination:
<% foreach (FullClientDestinationFormat.DestOption d in current.SelectedDestinations) { %>
<label><input type="checkbox" name="<%= A(d.DestName) %>"<%= C(d.IsSelected || d.DestName == dest) %> onclick="submitWith('cmdMultiFormat', 'chgDest')"/><%= H(d.DisplayName) %></label>
<% } %></p>
<% if (dest.Length > 0) { %>
<fieldset id="options"><legend><%= H(dest) %></legend>
<p><label><input type="radio" name="isDefaultOption" value="true"<%= C(bean.IsDefaultOption) %>/>Default settings</label>
<label><input type="radio" name="isDefaultOption" value="false"<%= C(!bean.IsDefaultOption) %>/>These settings:</label>
<label>Deliver per user <select name="isDeliverPerUser"><option value="true">yes</option><option value="false"<%= bean.IsDeliverPerUser ? "" : " selected=\"selected\"" %>>no</option></select></label></p>
<% if (dest == "CrystalEnterprise.Managed") { %>
<input type="hidden" name="inboxSelectedInboxes" value="<%= A(bean.InboxSelectedInboxes) %>"/>
<input type="hidden" name="inboxSelectedGroups" value="<%= A(bean.InboxSelectedGroups) %>"/>
<p><input type="text" name="inboxFilter" value="<%= A(bean.InboxFilter) %>"/><input type="button" value="Search" onclick="submitWith('okOrCancel', 'doSearch')"/></p>
<p>Users: <% foreach (FullClientDestinationFormat.InboxData u in bean.InboxUsers) { %><label><input type="checkbox" name="inboxUser" value="<%= u.ID %>"<%= C(u.IsSelected) %>/><%= H(u.Name) %></label> <% } %></p>
<p>Groups: <% foreach (FullClientDestinationFormat.InboxData g in bean.InboxGroups) { %><label><input type="checkbox" name="inboxGroup" value="<%= g.ID %>"<%= C(g.IsSelected) %>/><%= H(g.Name) %></label> <% } %></p>
<p><label><input type="radio" name="inboxFileType" value="default"<%= C(bean.InboxFileType != "specified") %>/>Default name</label>
<label><input type="radio" name="inboxFileType" value="specified"<%= C(bean.InboxFileType == "specified") %>/>Name:</label><input type="text" name="inboxFileName" value="<%= A(bean.InboxFileName) %>"/>
<label>Send <select name="inboxSendAsShortcut"><option value="true">a shortcut</option><option value="false"<%= bean.InboxSendAsShortcut ? "" : " selected=\"selected\"" %>>a copy</option></select></label></p>
<% } else if (dest == "CrystalEnterprise.Smtp") { %>
<p>From <input type="text" name="smtpSender" value="<%= A(bean.SmtpSender) %>"/> To <input type="text" name="smtpTo" value="<%= A(bean.SmtpTo) %>"/> Cc <input type="text" name="smtpCc" value="<%= A(bean.SmtpCc) %>"/></p>
<p>Subject <input type="text" name="smtpSubject" value="<%= A(bean.SmtpSubject) %>"/></p>
<p><textarea name="smtpMessage" rows="4" cols="60"><%= H(bean.SmtpMessage) %></textarea></p>
<p><label><input type="checkbox" name="smtpUseAttachmentChk"<%= C(bean.IsSmtpUseAttachment) %>/>Attach the document</label>
<label><input type="radio" name="smtpFileType" value="default"<%= C(bean.SmtpFileType != "specified") %>/>Default name</label>
<label><input type="radio" name="smtpFileType" value="specified"<%= C(bean.SmtpFileType == "specified") %>/>Name:</label><input type="text" name="smtpFilename" value="<%= A(bean.SmtpFilename) %>"/></p>
<% } else if (dest == "CrystalEnterprise.Ftp") { %>
<p>Host <input type="text" name="ftpHost" value="<%= A(bean.FtpHost) %>"/> Port <input type="text" name="ftpPort" value="<%= bean.FtpPort %>"/>
User <input type="text" name="ftpUser" value="<%= A(bean.FtpUser) %>"/> Password <input type="password" name="ftpPassword" value="<%= A(bean.FtpPassword) %>"/> Account <input type="text" name="ftpAccount" value="<%= A(bean.FtpAccount) %>"/></p>
<p>Directory <input type="text" name="ftpDirectory" value="<%= A(bean.FtpDirectory) %>"/>
<label><input type="radio" name="ftpFileType" value="default"<%= C(bean.FtpFileType != "specified") %>/>Default name</label>
<label><input type="radio" name="ftpFileType" value="specified"<%= C(bean.FtpFileType == "specified") %>/>Name:</label><input type="text" name="ftpFilename" value="<%= A(bean.FtpFilename) %>"/></p>
<% } else if (dest == "CrystalEnterprise.DiskUnmanaged") { %>
<p>Directory <input type="text" name="diskDirectory" value="<%= A(bean.DiskDirectory) %>"/>
<label><input type="radio" name="diskFileType" value="default"<%= C(bean.DiskFileType != "specified") %>/>Default name</label>
<label><input type="radio" name="diskFileType" value="specified"<%= C(bean.DiskFileType == "specified") %>/>Name:</label><input type="text" name="diskFilename" value="<%= A(bean.DiskFilename) %>"/></p>
<p>User <input type="text" name="diskUser" value="<%= A(bean.DiskUser) %>"/> Password <input type="password" name="diskPassword" value="<%= A(bean.DiskPassword) %>"/></p>
<% } %>
<p><label>Clean up after delivery <select name="cleanup"><option value="false">no</option><option value="true"<%= bean.IsCleanup ? " selected=\"selected\"" : "" %>>yes</option></select></label></p>
</fieldset>
<% } %>
<p><input type="button" value="OK" onclick="submitWith('okOrCancel', 'schedule')"/> <input type="button" value="Cancel" onclick="submitWith('okOrCancel', 'cancel')"/></p>
<% } %>
</form>
</body>
</html>
