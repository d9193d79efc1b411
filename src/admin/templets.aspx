<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.admin.templets" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>模板管理</title></head>
<body>
<form id="Form1" runat="server">
<h3>模板管理</h3>
<p><asp:Literal id="Literal1" runat="server" /></p>
<p><asp:TextBox id="TextBox1" runat="server" TextMode="MultiLine" Rows="30" Columns="100" /></p>
<p><asp:Button id="Button1" runat="server" Text="保存" /></p>
</form>
</body></html>
