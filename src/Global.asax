<%@ Application Codebehind="Global.asax.cs" Inherits="SqlDataCache.Global" %>
