<%@ Page Language="C#" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>管理中心</title></head>
<body>
<h3>管理中心</h3>
<p><b>信息</b>：<a href="info.aspx?t=0">待审信息</a> | <a href="info.aspx?t=1">已审信息</a> | <a href="class.aspx">信息分类</a> | <a href="modify.aspx">添加分类</a> | <a href="reinfo.aspx">信息留言</a></p>
<p><b>商家</b>：<a href="shop.aspx?t=0">待审商家</a> | <a href="shop.aspx?t=1">已审商家</a> | <a href="type.aspx">商家类别</a> | <a href="addtype.aspx">添加类别</a> | <a href="reshop.aspx">商家留言</a></p>
<p><b>景点</b>：<a href="tour.aspx">旅游景点</a> | <a href="addtour.aspx">添加景点</a> | <a href="retour.aspx">景点留言</a></p>
<p><b>会员</b>：<a href="member.aspx">会员管理</a> | <a href="freeads.aspx">会员广告</a> | <a href="point.aspx">积分记录</a></p>
<p><b>设置</b>：<a href="setup.aspx?t=setup">网站设置</a> | <a href="setup.aspx?t=link">友情链接</a> | <a href="setup.aspx?t=city">地区</a> | <a href="setup.aspx?t=ip">禁止IP</a> | <a href="setup.aspx?t=word">过滤词语</a> | <a href="admin.aspx">管理员</a></p>
<p><b>模板</b>：<a href="templets.aspx?b=templets/top.htm">top.htm</a> | <a href="templets.aspx?b=templets/down.htm">down.htm</a> | <a href="templets.aspx?b=templets/index.htm">index.htm</a> | <a href="templets.aspx?b=templets/class.htm">class.htm</a> | <a href="templets.aspx?b=templets/show.htm">show.htm</a> | <a href="templets.aspx?b=templets/post.htm">post.htm</a> | <a href="templets.aspx?b=templets/search.htm">search.htm</a> | <a href="templets.aspx?b=templets/shop.htm">shop.htm</a> | <a href="templets.aspx?b=templets/view.htm">view.htm</a> | <a href="templets.aspx?b=templets/add.htm">add.htm</a> | <a href="templets.aspx?b=templets/tour.htm">tour.htm</a> | <a href="templets.aspx?b=templets/look.htm">look.htm</a> | <a href="templets.aspx?b=ads/show.htm">广告</a></p>
<p><a href="../index.aspx" target="_blank">网站首页</a> | <a href="login.aspx?act=out">退出</a></p>
</body></html>
