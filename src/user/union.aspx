<%@ Page Language="C#" AutoEventWireup="false" Inherits="SeldeNo.user.union" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>推广链接</title></head>
<body>
<h3>推广链接</h3>
<p>把下面的地址发给朋友，每个新访客每天为您增加5个积分：</p>
<p><input type="text" size="60" readonly="readonly" onclick="this.select()" value="http://<%= Server.HtmlEncode(Request.Url.Authority) %>/user/union.aspx?Id=<%= Server.HtmlEncode(Request.Cookies["NtMemID"].Value) %>" /></p>
</body></html>
