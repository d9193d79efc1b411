<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.user.ads" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>我的广告</title></head>
<body>
<form id="Form1" runat="server">
<h3>我的广告</h3>
<p>标题：<asp:TextBox id="TextBox1" runat="server" /> 15 字以内</p>
<p>内容：<asp:TextBox id="TextBox2" runat="server" TextMode="MultiLine" Rows="3" /> 45 字以内</p>
<p>网址：<asp:TextBox id="TextBox3" runat="server" /></p>
<p><asp:Button id="Button1" runat="server" Text="保存" /> <asp:Label id="Err" runat="server" ForeColor="Red" /></p>
</form>
</body></html>
