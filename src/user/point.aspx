<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.user.point" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>我的积分</title></head>
<body>
<form id="Form1" runat="server">
<h3>我的积分</h3>
<p>剩余积分：<asp:Label id="Label1" runat="server" /></p>
<asp:Repeater id="InfoList" runat="server"><ItemTemplate>
<li><%# GetDate(Eval("TheDate")) %> <%# GetCheck(Eval("AddPoint")) %> 次数：<%# Eval("ClcikNum") %> 积分：<%# Eval("AddPoint") %></li>
</ItemTemplate></asp:Repeater>
<div class="pages"><asp:HyperLink id="lnkPrev" runat="server">上一页</asp:HyperLink> <asp:HyperLink id="lnkAll" runat="server" /> <asp:HyperLink id="lnkNext" runat="server">下一页</asp:HyperLink></div>
</form>
</body></html>
