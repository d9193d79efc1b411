<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.aspx.tags" %>
<asp:Literal id="LiteralTop" runat="server" /><ul><asp:Repeater id="InfoList" runat="server"><ItemTemplate>
<li><a href="<%# GetLink(Eval("Id")) %>" target="_blank"><%# Eval("Title") %></a> <span class="time"><%# Eval("AddTime") %></span><br /><%# CutStr(Eval("Content"), 60) %></li>
</ItemTemplate></asp:Repeater></ul>
<div class="pages"><asp:HyperLink id="lnkPrev" runat="server">上一页</asp:HyperLink> <asp:HyperLink id="lnkAll" runat="server" /> <asp:HyperLink id="lnkNext" runat="server">下一页</asp:HyperLink></div>
<asp:Literal id="LiteralDown" runat="server" />
