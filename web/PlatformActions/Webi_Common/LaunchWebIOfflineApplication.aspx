<%@ Page Language="C#" AutoEventWireup="false" Inherits="AnalyticalReporting.PlatformActions.Webi_Common.LaunchWebIOfflineApplication" %>
