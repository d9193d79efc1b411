<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.aspx.tour" %>
<asp:Literal id="LiteralTop" runat="server" /><ul><asp:Repeater id="InfoList" runat="server"><ItemTemplate>
<li><a href="look-<%# Eval("Id") %>.aspx" target="_blank"><%# Eval("Title") %></a> <span class="area"><%# Eval("TheArea") %></span> 浏览：<%# Eval("Views") %><br /><%# CutStr(Eval("Content"), 60) %></li>
</ItemTemplate></asp:Repeater></ul>
<div class="pages"><asp:HyperLink id="lnkPrev" runat="server">上一页</asp:HyperLink> <asp:HyperLink id="lnkAll" runat="server" /> <asp:HyperLink id="lnkNext" runat="server">下一页</asp:HyperLink></div>
<asp:Literal id="LiteralDown" runat="server" />
