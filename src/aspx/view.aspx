<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.aspx.view" %>
<asp:Literal id="LiteralInfo" runat="server" />
