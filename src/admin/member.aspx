<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.admin.member" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>会员管理</title></head>
<body>
<h3>会员管理</h3>
<form method="get" action="member.aspx"><input type="hidden" name="act" value="search" /><select name="st"><option value="UserName">用户名</option><option value="Email">邮箱</option><option value="RegIp">注册IP</option></select> <input type="text" name="kwd" /> <input type="submit" value="搜索" /></form>
<form method="get" action="user.aspx"><input type="hidden" name="act" value="delcheck" />
<table>
<tr><th></th><th>编号</th><th>用户名</th><th>邮箱</th><th>积分</th><th>操作</th></tr>
<asp:Repeater id="InfoList" runat="server"><ItemTemplate>
<tr><td><input type="checkbox" name="Id" value="<%# Eval("Id") %>" /></td><td><%# Eval("Id") %></td><td><%# Eval("UserName") %></td><td><%# Eval("Email") %></td><td><%# Eval("UserPoint") %></td><td><a href="user.aspx?Id=<%# Eval("Id") %>">修改</a> <a href="user.aspx?act=del&amp;Id=<%# Eval("Id") %>" onclick="return confirm('确定删除吗？')">删除</a></td></tr>
</ItemTemplate></asp:Repeater>
</table>
<input type="submit" value="删除选中" onclick="return confirm('确定删除选中的吗？')" /></form>
<div class="pages">共 <asp:Label id="RCount" runat="server" /> 条，<asp:Label id="lblPageCount" runat="server" /> 页
<asp:HyperLink id="lnkFirst" runat="server">首页</asp:HyperLink> <asp:HyperLink id="lnkPrev" runat="server">上一页</asp:HyperLink> <asp:HyperLink id="lnkAll" runat="server" /> <asp:HyperLink id="lnkNext" runat="server">下一页</asp:HyperLink> <asp:HyperLink id="lnkLast" runat="server">尾页</asp:HyperLink></div>
</body></html>
