<%@ Page Language="C#" AutoEventWireup="false" Inherits="BusinessObjects.AnalyticalReporting.PlatformActions.Shared_HistoryStatus.HistoryStatus" %>
<html>
<head>
<title><%= HttpUtility.HtmlEncode(title) %></title>
<link rel="stylesheet" type="text/css" href="<%= HttpUtility.HtmlAttributeEncode(styleSheetLink) %>"/>
</head>
<body>
<h1><%= HttpUtility.HtmlEncode(title) %></h1>
<table id="statusDetails">
<%= statusDetails %></table>
<p><a href="javascript:history.back()">Back</a></p>
</body>
</html>
