<%@ Page Title="Home" Language="C#" MasterPageFile="~/Site.Master" CodeBehind="Default.aspx.cs" Inherits="Loyality._Default" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Loyality</h2>
    <p>Set up the loyalty scheme: <a href="Loyality.aspx">Loyality.aspx</a>.</p>
</asp:Content>
