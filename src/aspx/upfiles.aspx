<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.aspx.upok" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /></head>
<body style="margin:0">
<form id="upok" runat="server" enctype="multipart/form-data">
<asp:Label id="MsgOk" runat="server" />
<input type="file" id="FilesToUp" runat="server" /> <asp:Button id="Button1" runat="server" Text="上传图片" />
</form>
</body></html>
