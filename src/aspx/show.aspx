<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.show" %>
<asp:Literal id="LiteralInfo" runat="server" />
