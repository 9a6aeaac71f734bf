<%@ Application Codebehind="Global.asax.cs" Inherits="RenneLin.Global" Language="C#" %>
