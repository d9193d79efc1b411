<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.admin.addtour" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>旅游景点</title></head>
<body>
<form id="Form1" runat="server" enctype="multipart/form-data">
<h3>旅游景点</h3>
<p><asp:Literal id="Literal1" runat="server" /></p>
<p>名称：<asp:TextBox id="TextBox1" runat="server" /></p>
<p>地区：<asp:DropDownList id="Thec" runat="server"><asp:ListItem>城区</asp:ListItem><asp:ListItem>东区</asp:ListItem><asp:ListItem>西区</asp:ListItem></asp:DropDownList></p>
<p>地址：<asp:TextBox id="TextBox2" runat="server" /></p>
<p>电话：<asp:TextBox id="TextBox3" runat="server" /></p>
<p>门票：<asp:TextBox id="TextBox4" runat="server" /></p>
<p>交通：<asp:TextBox id="TextBox5" runat="server" /></p>
<p>介绍：<asp:TextBox id="TextBox6" runat="server" TextMode="MultiLine" Rows="8" Columns="60" /></p>
<p>浏览：<asp:TextBox id="TextBox7" runat="server" Text="0" /></p>
<p>图片：<input type="file" id="FilesToUp" runat="server" /></p>
<p><asp:Button id="Button1" runat="server" Text="保存" /></p>
</form>
</body></html>
