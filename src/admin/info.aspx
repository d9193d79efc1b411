<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.admin.info" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>信息管理</title></head>
<body>
<h3>信息管理</h3>
<form method="get" action="info.aspx"><input type="hidden" name="act" value="search" /><select name="st"><option value="Title">标题</option><option value="Content">内容</option><option value="AddUser">发布人</option><option value="TheArea">地区</option><option value="ClassName">分类</option></select> <input type="text" name="kwd" /> <input type="submit" value="搜索" /></form>
<form method="get" action="edit.aspx"><input type="hidden" name="act" value="delcheck" />
<table>
<tr><th></th><th>标题</th><th>分类</th><th>时间</th><th>审核</th><th>推荐</th><th>操作</th></tr>
<asp:Repeater id="InfoList" runat="server"><ItemTemplate>
<tr><td><input type="checkbox" name="Id" value="<%# Eval("Id") %>" /></td><td><a href="../show-<%# Eval("Id") %>.aspx" target="_blank"><%# CutStr(Eval("Title"), 30) %></a></td><td><%# Eval("ClassName") %></td><td><%# Eval("AddTime") %></td><td><a href="edit.aspx?act=sh&amp;Id=<%# Eval("Id") %>&amp;sh=<%# Eval("ShTF") %>"><%# GetShText(Eval("ShTF")) %></a></td><td><a href="edit.aspx?act=tj&amp;Id=<%# Eval("Id") %>&amp;tj=<%# Eval("TjTF") %>"><%# GetShText(Eval("TjTF")) %></a></td><td><a href="edit.aspx?Id=<%# Eval("Id") %>">修改</a> <a href="edit.aspx?act=del&amp;Id=<%# Eval("Id") %>" onclick="return confirm('确定删除吗？')">删除</a></td></tr>
</ItemTemplate></asp:Repeater>
</table>
<input type="submit" value="删除选中" onclick="return confirm('确定删除选中的吗？')" /></form>
<div class="pages">共 <asp:Label id="RCount" runat="server" /> 条，<asp:Label id="lblPageCount" runat="server" /> 页
<asp:HyperLink id="lnkFirst" runat="server">首页</asp:HyperLink> <asp:HyperLink id="lnkPrev" runat="server">上一页</asp:HyperLink> <asp:HyperLink id="lnkAll" runat="server" /> <asp:HyperLink id="lnkNext" runat="server">下一页</asp:HyperLink> <asp:HyperLink id="lnkLast" runat="server">尾页</asp:HyperLink></div>
</body></html>
