<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.aspx.look" %>
<asp:Literal id="LiteralInfo" runat="server" />
