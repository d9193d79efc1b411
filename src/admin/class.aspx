<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.admin._class" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>信息分类</title></head>
<body>
<h3>信息分类</h3>
<p><a href="modify.aspx">添加</a> | <a href="class.aspx?FId=0">顶级</a></p>
<table>
<tr><th>编号</th><th>名称</th><th>排序</th><th>操作</th></tr>
<asp:Repeater id="InfoList" runat="server"><ItemTemplate>
<tr><td><%# Eval("Id") %></td><td><a href="class.aspx?FId=<%# Eval("Id") %>"><%# Eval("ClassName") %></a></td><td><%# Eval("TheLoc") %></td>
<td><a href="modify.aspx?Id=<%# Eval("Id") %>">修改</a> <a href="class.aspx?act=del&amp;Id=<%# Eval("Id") %>" onclick="return confirm('确定删除吗？')">删除</a></td></tr>
</ItemTemplate></asp:Repeater>
</table>
</body></html>
