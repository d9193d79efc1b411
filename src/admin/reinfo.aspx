<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.admin.review" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>信息留言</title></head>
<body>
<h3>信息留言</h3>
<form method="get" action="reinfo.aspx"><input type="hidden" name="act" value="search" /><select name="st"><option value="InfoTitle">标题</option><option value="Content">内容</option><option value="AddIp">IP</option></select> <input type="text" name="kwd" /> <input type="submit" value="搜索" /></form>
<form method="get" action="reinfo.aspx"><input type="hidden" name="act" value="delcheck" />
<table>
<tr><th></th><th>标题</th><th>内容</th><th>IP</th><th>时间</th><th>操作</th></tr>
<asp:Repeater id="InfoList" runat="server"><ItemTemplate>
<tr><td><input type="checkbox" name="Id" value="<%# Eval("Id") %>" /></td><td><a href="../show-<%# Eval("InfoID") %>.aspx" target="_blank"><%# Eval("InfoTitle") %></a></td><td><%# CutStr(Eval("Content"), 50) %></td><td><%# Eval("AddIp") %></td><td><%# Eval("AddTime") %></td><td><a href="reinfo.aspx?act=del&amp;Id=<%# Eval("Id") %>" onclick="return confirm('确定删除吗？')">删除</a></td></tr>
</ItemTemplate></asp:Repeater>
</table>
<input type="submit" value="删除选中" onclick="return confirm('确定删除选中的吗？')" /></form>
<div class="pages">共 <asp:Label id="RCount" runat="server" /> 条，<asp:Label id="lblPageCount" runat="server" /> 页
<asp:HyperLink id="lnkFirst" runat="server">首页</asp:HyperLink> <asp:HyperLink id="lnkPrev" runat="server">上一页</asp:HyperLink> <asp:HyperLink id="lnkAll" runat="server" /> <asp:HyperLink id="lnkNext" runat="server">下一页</asp:HyperLink> <asp:HyperLink id="lnkLast" runat="server">尾页</asp:HyperLink></div>
</body></html>
