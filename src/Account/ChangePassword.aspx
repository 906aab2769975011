<%@ Page Title="Change Password" Language="C#" MasterPageFile="~/Site.Master" CodeBehind="ChangePassword.aspx.cs" Inherits="Loyality.Account.ChangePassword" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Change Password</h2>
    <asp:ChangePassword ID="ChangeUserPassword" runat="server" SuccessPageUrl="~/Account/ChangePasswordSuccess.aspx"
        ContinueDestinationPageUrl="~/Account/ChangePasswordSuccess.aspx" />
</asp:Content>
