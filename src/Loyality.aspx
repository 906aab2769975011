<%@ Page Language="C#" CodeBehind="Loyality.aspx.cs" Inherits="Loyality.Loyality" %>
