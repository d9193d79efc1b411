<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.user.review" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>我的信息的留言</title></head>
<body>
<form id="Form1" runat="server">
<h3>我的信息的留言</h3>
<asp:Repeater id="InfoList" runat="server"><ItemTemplate>
<li><a href="../show-<%# Eval("InfoID") %>.aspx" target="_blank"><%# Eval("InfoTitle") %></a> <%# Eval("AddTime") %><br /><%# CutStr(Eval("Content"), 100) %></li>
</ItemTemplate></asp:Repeater>
<div class="pages"><asp:HyperLink id="lnkPrev" runat="server">上一页</asp:HyperLink> <asp:HyperLink id="lnkAll" runat="server" /> <asp:HyperLink id="lnkNext" runat="server">下一页</asp:HyperLink></div>
</form>
</body></html>
