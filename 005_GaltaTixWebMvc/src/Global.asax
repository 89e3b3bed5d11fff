<%@ Application Codebehind="Global.asax.cs" Inherits="GaltaTix.WebMvc.MvcApplication" Language="C#" %>
