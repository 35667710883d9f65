<%@ Page Language="C#" %>
<% Response.Redirect("InfoView/start.aspx"); %>
