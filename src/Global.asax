<%@ Application Codebehind="Global.asax.cs" Inherits="SolneLia.WebApiApplication" Language="C#" %>
