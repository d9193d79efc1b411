<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.admin.user" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>修改会员</title></head>
<body>
<form id="Form1" runat="server">
<h3>修改会员</h3>
<p><asp:Literal id="Literal1" runat="server" /></p>
<p>用户名：<asp:TextBox id="TextBox1" runat="server" /></p>
<p>新密码：<asp:TextBox id="TextBox2" runat="server" /> 不改请留空</p>
<p>邮箱：<asp:TextBox id="TextBox3" runat="server" /></p>
<p>积分：<asp:TextBox id="TextBox4" runat="server" /></p>
<p>广告标题：<asp:TextBox id="TextBox5" runat="server" /></p>
<p>广告内容：<asp:TextBox id="TextBox6" runat="server" TextMode="MultiLine" /></p>
<p>广告网址：<asp:TextBox id="TextBox7" runat="server" /></p>
<p><asp:Button id="Button1" runat="server" Text="保存" /></p>
</form>
</body></html>
