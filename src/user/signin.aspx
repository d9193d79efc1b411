<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.user.signin" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>请先登录</title></head>
<body>
<form id="Form1" runat="server">
<h3>请先登录</h3>
<p>用户名：<asp:TextBox id="TextBox1" runat="server" /> <asp:Label id="Err1" runat="server" ForeColor="Red" /></p>
<p>密　码：<asp:TextBox id="TextBox2" runat="server" TextMode="Password" /> <asp:Label id="Err2" runat="server" ForeColor="Red" /></p>
<p>验证码：<asp:TextBox id="TextBox3" runat="server" Columns="6" /> <img src="../checkcode.aspx" alt="验证码" /> <asp:Label id="Err3" runat="server" ForeColor="Red" /></p>
<p><asp:ImageButton id="ImageButton1" runat="server" ImageUrl="../images/login.gif" AlternateText="登录" /> <a href="register.aspx">注册新会员</a></p>
</form>
</body></html>
