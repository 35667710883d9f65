<%@ Page Language="C#" AutoEventWireup="false" Inherits="BusinessObjects.AnalyticalReporting.PlatformActions.WebiView" %>
<html>
<head>
<title><%= HttpUtility.HtmlEncode(Convert.ToString(Context.Items["objectName"])) %></title>
<link rel="stylesheet" href="<%= HttpUtility.HtmlAttributeEncode(serviceURL) %>?service=skin"/>
</head>
<body>
<iframe id="viewer" name="viewer" src="<%= HttpUtility.HtmlAttributeEncode(Convert.ToString(Session["viewUrl"])) %>" width="100%" height="95%" frameborder="0"></iframe>
</body>
</html>
