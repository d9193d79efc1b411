<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.admin.addtype" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>商家类别</title></head>
<body>
<form id="Form1" runat="server">
<h3>商家类别</h3>
<p>上级：<asp:DropDownList id="Thec" runat="server" /></p>
<p>名称：<asp:TextBox id="TextBox1" runat="server" /></p>
<p>排序：<asp:TextBox id="TextBox2" runat="server" /></p>
<p>关键字：<asp:TextBox id="TextBox3" runat="server" /></p>
<p>描述：<asp:TextBox id="TextBox4" runat="server" TextMode="MultiLine" /></p>
<p><asp:Button id="Button1" runat="server" Text="保存" /></p>
</form>
</body></html>
