<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.user.register" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>注册新会员</title></head>
<body>
<form id="Form1" runat="server">
<h3>注册新会员</h3>
<p>用户名：<asp:TextBox id="TextBox1" runat="server" /> 3 到 12 个字符</p>
<p>密　码：<asp:TextBox id="TextBox2" runat="server" TextMode="Password" /> 6 到 18 个字符</p>
<p>再输一次：<asp:TextBox id="TextBox3" runat="server" TextMode="Password" /></p>
<p>邮　箱：<asp:TextBox id="TextBox4" runat="server" /></p>
<p>验证码：<asp:TextBox id="TextBox5" runat="server" Columns="6" /> <img src="../checkcode.aspx" alt="验证码" /></p>
<p><asp:Button id="Button1" runat="server" Text="注册" /> <asp:Label id="Err" runat="server" ForeColor="Red" /></p>
</form>
</body></html>
