<%@ Page Language="C#" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>会员中心</title></head>
<body>
<h2><a href="../index.aspx">首页</a> &gt; 会员中心</h2>
<div class="menu"><a href="my.aspx" target="main">我的资料</a> | <a href="info.aspx" target="main">我的信息</a> | <a href="shop.aspx" target="main">我的商家</a> |
<a href="reinfo.aspx" target="main">信息留言</a> | <a href="reshop.aspx" target="main">商家留言</a> | <a href="ads.aspx" target="main">我的广告</a> |
<a href="point.aspx" target="main">我的积分</a> | <a href="union.aspx" target="main">推广链接</a> | <a href="../post.aspx" target="_blank">发布信息</a> | <a href="../add.aspx" target="_blank">加入商家</a> |
<a href="login.aspx?act=out" target="main">退出</a></div>
<iframe name="main" src="login.aspx" width="100%" height="600" frameborder="0"></iframe>
</body></html>
