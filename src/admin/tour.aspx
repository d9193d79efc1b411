<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.admin.tour" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>旅游景点</title></head>
<body>
<h3>旅游景点</h3>
<p><a href="addtour.aspx">添加景点</a></p>
<table>
<tr><th>名称</th><th>地区</th><th>浏览</th><th>操作</th></tr>
<asp:Repeater id="InfoList" runat="server"><ItemTemplate>
<tr><td><a href="../look-<%# Eval("Id") %>.aspx" target="_blank"><%# Eval("Title") %></a></td><td><%# Eval("TheArea") %></td><td><%# Eval("Views") %></td><td><a href="addtour.aspx?Id=<%# Eval("Id") %>">修改</a> <a href="tour.aspx?act=del&amp;Id=<%# Eval("Id") %>" onclick="return confirm('确定删除吗？')">删除</a></td></tr>
</ItemTemplate></asp:Repeater>
</table>
<div class="pages">共 <asp:Label id="RCount" runat="server" /> 条，<asp:Label id="lblPageCount" runat="server" /> 页
<asp:HyperLink id="lnkFirst" runat="server">首页</asp:HyperLink> <asp:HyperLink id="lnkPrev" runat="server">上一页</asp:HyperLink> <asp:HyperLink id="lnkAll" runat="server" /> <asp:HyperLink id="lnkNext" runat="server">下一页</asp:HyperLink> <asp:HyperLink id="lnkLast" runat="server">尾页</asp:HyperLink></div>
</body></html>
