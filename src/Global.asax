<%@ Application Inherits="Loyality.Global" Language="C#" %>
