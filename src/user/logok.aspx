<%@ Page Language="C#" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>会员中心</title></head>
<body>
<h3>欢迎您，您已成功登录会员中心。</h3>
<div class="menu"><a href="my.aspx">我的资料</a> | <a href="info.aspx">我的信息</a> | <a href="shop.aspx">我的商家</a> |
<a href="reinfo.aspx">信息留言</a> | <a href="reshop.aspx">商家留言</a> | <a href="ads.aspx">我的广告</a> |
<a href="point.aspx">我的积分</a> | <a href="union.aspx">推广链接</a> | <a href="../post.aspx" target="_blank">发布信息</a> | <a href="../add.aspx" target="_blank">加入商家</a> |
<a href="login.aspx?act=out">退出登录</a></div>
</body></html>
