<%@ Page Title="About" Language="C#" MasterPageFile="~/Site.Master" CodeBehind="About.aspx.cs" Inherits="Loyality.About" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>About</h2>
    <p>Loyalty points, their conversion to money, their use and the services excluded from them.</p>
</asp:Content>
