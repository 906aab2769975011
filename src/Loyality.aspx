<%@ Page Language="C#" CodeBehind="Loyality.aspx.cs" Inherits="Loyality.Loyality" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Loyality</title>
  <style>.section { display: none; } td, th { padding: 2px 8px; }</style>
  <script src="Loyality.js"></script>
</head>
<body>
<form id="form1" runat="server">
  <a href="Default.aspx">Home</a>
  <h2>Loyality</h2>
  <asp:Button ID="btnloyalitypoints" runat="server" Text="Loyality Points" OnClientClick="return show('points')" />
  <asp:Button ID="btnLoyalityconversion" runat="server" Text="Loyality Conversion" OnClientClick="return show('conversion')" />
  <asp:Button ID="BtnLoyalityutilization" runat="server" Text="Loyality Utilization" OnClientClick="return show('utilization')" />
  <asp:Button ID="BtnExclusion" runat="server" Text="Exclusion" OnClientClick="return show('exclusion')" />
  <p id="message"></p>

  <div id="points" class="section">
    Code <asp:TextBox ID="Tempcode" runat="server" ReadOnly="true" />
    Name <asp:TextBox ID="Tempname" runat="server" /><asp:TextBox ID="txtEditTempname" runat="server" style="display: none" />
    From <asp:TextBox ID="txtFromDate" runat="server" />
    To <asp:TextBox ID="txtToDate" runat="server" />
    From amount <input id="fromAmount" onchange="validatePoints()" />
    <p><asp:Label ID="lblservicegrp" runat="server" Text="Service group" /> <select id="pointsGroup" onchange="pointsServices(this.value, {})"></select></p>
    <table id="pointsServices"></table>
    <button type="button" onclick="savePoints()">Save</button>
    <asp:Button ID="Btnview1" runat="server" Text="View templates" OnClientClick="return listPoints()" />
    <table id="pointsList"></table>
  </div>

  <div id="conversion" class="section">
    Code <input id="conversionCode" readonly="readonly" />
    Name <asp:TextBox ID="TextBox1" runat="server" />
    From <asp:TextBox ID="txtloyalfromdt" runat="server" />
    To <asp:TextBox ID="txtloyaltodt" runat="server" />
    <p><input id="conversionPoints" /> points make <input id="conversionAmount" /> in money</p>
    <button type="button" onclick="saveConversion()">Save</button>
    <asp:Button ID="Button2" runat="server" Text="View templates" OnClientClick="return listConversion()" />
    <table id="conversionList"></table>
  </div>

  <div id="utilization" class="section">
    Code <input id="utilizationCode" readonly="readonly" />
    Name <asp:TextBox ID="TextBox2" runat="server" />
    From <asp:TextBox ID="txtutilisedfrmdt" runat="server" />
    To <asp:TextBox ID="txtutilisedtodt" runat="server" />
    <asp:RadioButtonList ID="RadioFlatPercentage" runat="server" onclick="flatOrPercentage()">
      <asp:ListItem Value="F" Text="Flat" Selected="True" />
      <asp:ListItem Value="P" Text="Percentage" />
    </asp:RadioButtonList>
    <asp:Label ID="lblflat" runat="server" Text="Flat amount" /> <asp:TextBox ID="txtflat" runat="server" />
    <asp:Label ID="lblpercentage" runat="server" Text="Percentage" /> <asp:TextBox ID="Txtpercentage" runat="server" />
    <p><button type="button" onclick="saveUtilization()">Save</button>
    <asp:Button ID="Button3" runat="server" Text="View templates" OnClientClick="return listUtilization()" /></p>
    <table id="utilizationList"></table>
  </div>

  <div id="exclusion" class="section">
    Service group <select id="exclusionGroup" onchange="listExclusion()"></select>
    <table id="exclusionServices"></table>
    <button type="button" onclick="saveExclusion()">Save</button>
    <h4>Excluded</h4>
    <table id="exclusionList"></table>
  </div>
</form>
</body>
</html>
