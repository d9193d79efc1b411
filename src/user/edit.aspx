<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.user.edit" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>修改信息</title></head>
<body>
<form id="Form1" runat="server" enctype="multipart/form-data">
<h3>修改信息</h3>
<p>标题：<asp:TextBox id="TextBox1" runat="server" /></p>
<p>内容：<asp:TextBox id="TextBox2" runat="server" TextMode="MultiLine" Rows="8" Columns="60" /></p>
<p>联系人：<asp:TextBox id="TextBox3" runat="server" /></p>
<p>联系方式：<asp:TextBox id="TextBox4" runat="server" /></p>
<p>图片：<input type="file" id="FilesToUp" runat="server" /></p>
<p><asp:Button id="Button1" runat="server" Text="保存" /> <asp:Button id="Button2" runat="server" Text="返回" /> <asp:Label id="Err" runat="server" ForeColor="Red" /></p>
</form>
</body></html>
