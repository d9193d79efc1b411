<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.WebForm1" %>
<asp:Literal id="LiteralInfo" runat="server" />
