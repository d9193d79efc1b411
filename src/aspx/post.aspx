<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.post" %>
<asp:Literal id="LiteralInfo" runat="server" />
