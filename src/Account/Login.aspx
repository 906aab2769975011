<%@ Page Title="Log In" Language="C#" MasterPageFile="~/Site.Master" CodeBehind="Login.aspx.cs" Inherits="Loyality.Account.Login" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Log In</h2>
    <asp:Login ID="LoginUser" runat="server" />
    <asp:HyperLink ID="RegisterHyperLink" runat="server">Register</asp:HyperLink> if you don't have an account.
</asp:Content>
