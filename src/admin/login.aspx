<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.admin.login" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>管理员登录</title></head>
<body>
<form id="Form1" runat="server">
<h3>管理员登录</h3>
<p>用户名：<asp:TextBox id="TextBox1" runat="server" /></p>
<p>密　码：<asp:TextBox id="TextBox2" runat="server" TextMode="Password" /></p>
<p>验证码：<asp:TextBox id="TextBox3" runat="server" Columns="6" /> <img src="../checkcode.aspx" alt="验证码" /></p>
<p><asp:CheckBox id="remberme" runat="server" Text="记住用户名" /></p>
<p><asp:ImageButton id="ToLogin" runat="server" ImageUrl="../images/login.gif" AlternateText="登录" /> <asp:Label id="Err" runat="server" ForeColor="Red" /></p>
</form>
</body></html>
