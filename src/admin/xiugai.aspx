<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.admin.xiugai" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>修改商家</title></head>
<body>
<form id="Form1" runat="server" enctype="multipart/form-data">
<h3>修改商家</h3>
<p><asp:Literal id="Literal1" runat="server" /></p>
<p>分类：<asp:DropDownList id="Thec" runat="server" AutoPostBack="True" /> 改选即移动</p>
<p>地区：<asp:TextBox id="TextBox1" runat="server" /></p>
<p>名称：<asp:TextBox id="TextBox2" runat="server" /></p>
<p>介绍：<asp:TextBox id="TextBox3" runat="server" TextMode="MultiLine" Rows="8" Columns="60" /></p>
<p>地址：<asp:TextBox id="TextBox4" runat="server" /></p>
<p>电话：<asp:TextBox id="TextBox5" runat="server" /></p>
<p>发布人：<asp:TextBox id="TextBox7" runat="server" /></p>
<p>时间：<asp:TextBox id="TextBox8" runat="server" /></p>
<p>浏览：<asp:TextBox id="TextBox9" runat="server" /></p>
<p>营业时间：<asp:TextBox id="TextBox10" runat="server" /></p>
<p>发布IP：<asp:Label id="Label1" runat="server" /></p>
<p>图片：<input type="file" id="FilesToUp" runat="server" /></p>
<p><asp:Button id="Button1" runat="server" Text="保存" /></p>
</form>
</body></html>
