<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.user.shop" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>我的商家</title></head>
<body>
<form id="Form1" runat="server">
<h3>我的商家</h3>
<asp:Repeater id="InfoList" runat="server"><ItemTemplate>
<li><a href="../view-<%# Eval("Id") %>.aspx" target="_blank"><%# CutStr(Eval("Title"), 30) %></a> <%# Eval("AddTime") %>
<a href="modshop.aspx?Id=<%# Eval("Id") %>">修改</a> <a href="shop.aspx?act=retime&amp;Id=<%# Eval("Id") %>">刷新</a> <a href="shop.aspx?act=del&amp;Id=<%# Eval("Id") %>" onclick="return confirm('确定删除吗？')">删除</a></li>
</ItemTemplate></asp:Repeater>
<div class="pages"><asp:HyperLink id="lnkPrev" runat="server">上一页</asp:HyperLink> <asp:HyperLink id="lnkAll" runat="server" /> <asp:HyperLink id="lnkNext" runat="server">下一页</asp:HyperLink></div>
</form>
</body></html>
