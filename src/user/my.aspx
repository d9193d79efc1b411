<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.user.my" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>我的资料</title></head>
<body>
<form id="Form1" runat="server">
<h3>我的资料</h3>
<p>用户名：<asp:Label id="Label1" runat="server" /></p>
<p>新密码：<asp:TextBox id="TextBox1" runat="server" TextMode="Password" /> 不改请留空</p>
<p>再输一次：<asp:TextBox id="TextBox2" runat="server" TextMode="Password" /></p>
<p>邮　箱：<asp:TextBox id="TextBox3" runat="server" /></p>
<p><asp:Button id="Button1" runat="server" Text="修改" /> <asp:Label id="Err" runat="server" ForeColor="Red" /></p>
</form>
</body></html>
