<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.aspx.add" %>
<asp:Literal id="LiteralInfo" runat="server" />
