<%@ Control Language="C#" AutoEventWireup="false" Inherits="BusinessObjects.AnalyticalReporting.PlatformActions.Controls.Calendar" %>
<span class="calendar"><asp:TextBox id="dateDisplayTextBox" runat="server" Columns="10"/><asp:HyperLink id="calendarLink" runat="server"/>
<asp:PlaceHolder id="placeHolder" runat="server"/><input type="hidden" id="dateHidden" runat="server"/></span>
