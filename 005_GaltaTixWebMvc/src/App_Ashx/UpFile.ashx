<%@ WebHandler Language="C#" CodeBehind="UpFile.ashx.cs" Class="GaltaTix.WebMvc.App_Ashx.UpFile" %>
