<%@ Page Language="C#" AutoEventWireup="false" Inherits="AnalyticalReporting.PlatformActions.FullClient_Common.LaunchDeskIApplication" %>
