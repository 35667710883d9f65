<%@ Page Language="C#" AutoEventWireup="false" Inherits="BusinessObjects.AnalyticalReporting.Shared.getUrlBase" %>
<html>
<head>
<title><%= bundle.GetString("geturlbase.wait") %></title>
<script type="text/javascript">
	// back to the action with the address of the server as the browser sees it
	var url = "<%= BusinessObjects.Enterprise.WebUtil.Encoder.EncodeJS(urlString) %>";
	window.location.replace(url + "&urlBase=" + encodeURIComponent(window.location.protocol + "//" + window.location.host));
</script>
</head>
<body>
<p><%= bundle.GetString("geturlbase.wait") %></p>
</body>
</html>
