<%@ Page Title="Change Password" Language="C#" MasterPageFile="~/Site.Master" CodeBehind="ChangePasswordSuccess.aspx.cs" Inherits="Loyality.Account.ChangePasswordSuccess" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Change Password</h2>
    <p>Your password has been changed successfully.</p>
</asp:Content>
