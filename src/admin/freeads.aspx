<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.admin.freeads" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>会员广告</title></head>
<body>
<h3>会员广告</h3>
<form method="get" action="freeads.aspx"><input type="hidden" name="act" value="search" /><select name="st"><option value="UserName">用户名</option><option value="AdsTitle">标题</option><option value="AdsContent">内容</option><option value="AdsUrl">网址</option></select> <input type="text" name="kwd" /> <input type="submit" value="搜索" /></form>
<table>
<tr><th>会员</th><th>标题</th><th>内容</th><th>网址</th><th>积分</th><th>审核</th><th>操作</th></tr>
<asp:Repeater id="InfoList" runat="server"><ItemTemplate>
<tr><td><%# Eval("UserName") %></td><td><%# Eval("AdsTitle") %></td><td><%# Eval("AdsContent") %></td><td><%# Eval("AdsUrl") %></td><td><%# Eval("UserPoint") %></td><td><a href="freeads.aspx?act=sh&amp;Id=<%# Eval("Id") %>&amp;Sh=<%# Eval("AdsShTF") %>"><%# GetShText(Eval("AdsShTF")) %></a></td><td><a href="freeads.aspx?act=del&amp;Id=<%# Eval("Id") %>" onclick="return confirm('确定删除吗？')">清除</a></td></tr>
</ItemTemplate></asp:Repeater>
</table>
<div class="pages">共 <asp:Label id="RCount" runat="server" /> 条，<asp:Label id="lblPageCount" runat="server" /> 页
<asp:HyperLink id="lnkFirst" runat="server">首页</asp:HyperLink> <asp:HyperLink id="lnkPrev" runat="server">上一页</asp:HyperLink> <asp:HyperLink id="lnkAll" runat="server" /> <asp:HyperLink id="lnkNext" runat="server">下一页</asp:HyperLink> <asp:HyperLink id="lnkLast" runat="server">尾页</asp:HyperLink></div>
</body></html>
