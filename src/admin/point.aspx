<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.admin.point" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>积分记录</title></head>
<body>
<h3>积分记录</h3>
<form method="get" action="point.aspx"><input type="hidden" name="act" value="search" />会员编号：<input type="text" name="kwd" /> <input type="submit" value="搜索" /></form>
<table>
<tr><th>会员编号</th><th>日期</th><th>类型</th><th>次数</th><th>积分</th><th>IP</th></tr>
<asp:Repeater id="InfoList" runat="server"><ItemTemplate>
<tr><td><%# Eval("UserID") %></td><td><%# GetDate(Eval("TheDate")) %></td><td><%# GetCheck(Eval("AddPoint")) %></td><td><%# Eval("ClcikNum") %></td><td><%# Eval("AddPoint") %></td><td><%# Eval("ClickIP") %></td></tr>
</ItemTemplate></asp:Repeater>
</table>
<div class="pages">共 <asp:Label id="RCount" runat="server" /> 条，<asp:Label id="lblPageCount" runat="server" /> 页
<asp:HyperLink id="lnkFirst" runat="server">首页</asp:HyperLink> <asp:HyperLink id="lnkPrev" runat="server">上一页</asp:HyperLink> <asp:HyperLink id="lnkAll" runat="server" /> <asp:HyperLink id="lnkNext" runat="server">下一页</asp:HyperLink> <asp:HyperLink id="lnkLast" runat="server">尾页</asp:HyperLink></div>
</body></html>
