<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.aspx.shop" %>
<asp:Literal id="LiteralTop" runat="server" /><ul><asp:Repeater id="InfoList" runat="server"><ItemTemplate>
<li><a href="view-<%# Eval("Id") %>.aspx" target="_blank"><img src="<%# Eval("PicPath") %>" width="120" height="80" /><%# Eval("Title") %></a> <%# Eval("Address") %> <%# Eval("LxTel") %><br /><%# CutStr(Eval("Content"), 60) %></li>
</ItemTemplate></asp:Repeater></ul>
<div class="pages"><asp:HyperLink id="lnkPrev" runat="server">上一页</asp:HyperLink> <asp:HyperLink id="lnkAll" runat="server" /> <asp:HyperLink id="lnkNext" runat="server">下一页</asp:HyperLink></div>
<asp:Literal id="LiteralDown" runat="server" />
