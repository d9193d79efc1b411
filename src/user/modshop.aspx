<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.user.modshop" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>修改商家</title></head>
<body>
<form id="Form1" runat="server" enctype="multipart/form-data">
<h3>修改商家</h3>
<p>名称：<asp:TextBox id="TextBox1" runat="server" /></p>
<p>内容：<asp:TextBox id="TextBox2" runat="server" TextMode="MultiLine" Rows="8" Columns="60" /></p>
<p>地址：<asp:TextBox id="TextBox3" runat="server" /></p>
<p>电话：<asp:TextBox id="TextBox4" runat="server" /></p>
<p>营业时间：<asp:TextBox id="TextBox5" runat="server" /></p>
<p>图片：<input type="file" id="FilesToUp" runat="server" /></p>
<p><asp:Button id="Button1" runat="server" Text="保存" /> <asp:Button id="Button2" runat="server" Text="返回" /> <asp:Label id="Err" runat="server" ForeColor="Red" /></p>
</form>
</body></html>
