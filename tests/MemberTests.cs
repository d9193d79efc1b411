/*
 * Drives the member area end to end: the menu frame, sign-in on two pages, registration, the pages
 * that require a member, and the member's own details, infos, shops, comments, ad and points.
 * Helpers seed members with hashed passwords and sign in through the real form, taking a captcha
 * from the same browser session so each attempt spends one code. Results are read from labels,
 * cookies, redirected paths and the database.
 */
using System;
using System.Linq;
using System.Net;
using Xunit;

namespace SeldeNo.Tests
{
    [Collection("site")]
    public class MemberTests
    {
        readonly Site site;
        public MemberTests(Site site) { this.site = site; }

        /// <summary>
        /// Stores Site.Hash of the password, as the sign-in checks expect, with 20 points by
        /// default and a mail derived from the name. The returned value serves as the member Id.
        /// </summary>
        int Member(string name, string password = "secret1", int points = 20)
        {
            return site.Insert("Nt_Member", "UserName", name, "UserPass", Site.Hash(password), "UserPoint", points, "Email", name + "@mail.example");
        }

        /// <summary>
        /// Reads the cookies a request to /user/ would carry, so cookies set on the root path count
        /// too; an absent cookie yields null.
        /// </summary>
        string Cookie(Browser b, string name)
        {
            Cookie c = b.Cookies.GetCookies(new Uri(site.Url + "user/"))[name];
            return c == null ? null : c.Value;
        }

        /// <summary>
        /// Always fetches a fresh captcha so the session holds a code, then posts either that code
        /// or the given one. ImageButton1.x and .y are sent because an image button posts its click
        /// coordinates, and that pair marks the button as pressed.
        /// </summary>
        string SignIn(Browser b, string page, string name, string password, string code = null)
        {
            string shown = b.Captcha();
            code = code ?? shown;
            return b.PostBack("user/" + page, "TextBox1", name, "TextBox2", password, "TextBox3", code, "ImageButton1.x", "3", "ImageButton1.y", "3");
        }

        [Fact]
        public void MemberCentreShowsTheMenuAndTheSignInFrame()
        {
            Browser b = new Browser(site);
            string centre = b.Get("user/?do=login");
            Assert.Contains("<iframe name=\"main\" src=\"login.aspx\"", centre);
            foreach (string page in new[] { "my", "info", "shop", "reinfo", "reshop", "ads", "point", "union" })
                Assert.Contains("href=\"" + page + ".aspx\" target=\"main\"", centre);
            string welcome = b.Get("user/logok.aspx");
            Assert.Contains("href=\"info.aspx\"", welcome);
            Assert.Contains("href=\"union.aspx\"", welcome);
            Assert.Contains("href=\"login.aspx?act=out\"", welcome);
        }

        [Fact]
        public void SignInChecksEachFieldThenSetsTheCookies()
        {
            int id = Member("loginuser");
            Browser b = new Browser(site);
            // An empty name is flagged with * in Err1. Each later case gets exactly one field
            // wrong and expects × in that field's label.
            string page = SignIn(b, "login.aspx", "", "secret1");
            Assert.Equal("*", Browser.Label(page, "Err1"));
            Assert.Equal("×", Browser.Label(SignIn(b, "login.aspx", "loginuser", "secret1", "wrong"), "Err3"));
            Assert.Equal("×", Browser.Label(SignIn(b, "login.aspx", "nobody", "secret1"), "Err1"));
            Assert.Equal("×", Browser.Label(SignIn(b, "login.aspx", "loginuser", "wrong"), "Err2"));
            Assert.Null(Cookie(b, "NtMember"));
            // A code serves one try; with no session no code is right.
            string[] again = { "TextBox1", "loginuser", "TextBox2", "wrong", "TextBox3", b.Captcha(), "ImageButton1.x", "3", "ImageButton1.y", "3" };
            Assert.Equal("×", Browser.Label(b.PostBack("user/login.aspx", again), "Err2"));
            again[3] = "secret1";
            Assert.Equal("×", Browser.Label(b.PostBack("user/login.aspx", again), "Err3"));
            Assert.Equal("×", Browser.Label(new Browser(site).PostBack("user/login.aspx", again), "Err3"));

            // Success redirects to logok.aspx and sets NtMember to the name and NtMemID to the Id.
            // A signed-in visit to login.aspx is then sent on to logok.aspx.
            Assert.Contains("url=logok.aspx", SignIn(b, "login.aspx", "loginuser", "secret1"));
            Assert.Equal("loginuser", Cookie(b, "NtMember"));
            Assert.Equal(id.ToString(), Cookie(b, "NtMemID"));
            b.Get("user/login.aspx");
            Assert.Equal("/user/logok.aspx", b.Path);

            Assert.Contains("您已经退出成功", b.Get("user/login.aspx?act=out"));
            // IsNullOrEmpty accepts sign-out either emptying or dropping the cookie.
            Assert.True(string.IsNullOrEmpty(Cookie(b, "NtMember")));
        }

        [Fact]
        public void SignInInsideAPageReloadsThePageAround()
        {
            Member("framed");
            Browser b = new Browser(site);
            // signin.aspx reports the same failures as text instead of marks. Success redirects to
            // ?act=ok, whose page reloads the parent, so the page around it, such as post.aspx,
            // now shows its form.
            Assert.Equal("验证码错误", Browser.Label(SignIn(b, "signin.aspx", "framed", "secret1", "wrong"), "Err3"));
            Assert.Equal("验证码错误", Browser.Label(new Browser(site).PostBack("user/signin.aspx", "TextBox1", "framed", "TextBox2", "secret1", "TextBox3", "1234", "ImageButton1.x", "3", "ImageButton1.y", "3"), "Err3"));
            Assert.Equal("没有该用户", Browser.Label(SignIn(b, "signin.aspx", "ghost", "secret1"), "Err1"));
            Assert.Equal("密码错误", Browser.Label(SignIn(b, "signin.aspx", "framed", "bad"), "Err2"));
            Assert.Contains("url=signin.aspx?act=ok", SignIn(b, "signin.aspx", "framed", "secret1"));
            Assert.Contains("parent.location.reload()", b.Get("user/signin.aspx?act=ok"));
            Assert.Contains("<a href=\"register.aspx\">", b.Get("user/signin.aspx"));
            Assert.Contains("form1", b.Get("post.aspx"));
        }

        [Fact]
        public void RegistrationChecksEachRuleAndSignsTheMemberIn()
        {
            Browser b = new Browser(site);
            // Posts the registration form with a default code of x and returns the Err label. The
            // first rules fail with x before any captcha is fetched, so each of them must be
            // reported before the code is checked.
            string Register(string name, string pass, string again, string mail, string code = "x") =>
                Browser.Label(b.PostBack("user/register.aspx", "TextBox1", name, "TextBox2", pass, "TextBox3", again, "TextBox4", mail, "TextBox5", code, "Button1", "注册"), "Err");

            // The name needs 3 to 12 characters: ab has 2 and abcdefghijklm has 13. The password
            // needs 6 to 18, and 12345 has 5.
            Assert.Equal("请输入介于3位和12位数之间的用户名！", Register("ab", "secret1", "secret1", "a@b.com"));
            Assert.Equal("请输入介于3位和12位数之间的用户名！", Register("abcdefghijklm", "secret1", "secret1", "a@b.com"));
            Assert.Equal("请输入介于6位和18位数之间的密码！", Register("newbie", "12345", "12345", "a@b.com"));
            Assert.Equal("您两次输入的密码不一致！", Register("newbie", "secret1", "secret2", "a@b.com"));
            Assert.Equal("您输入的邮箱格式不正确！", Register("newbie", "secret1", "secret1", "not-a-mail"));
            // An empty code counts as an incomplete form, not as a wrong code.
            Assert.Equal("请填写完整！", Register("newbie", "secret1", "secret1", "a@b.com", ""));
            b.Captcha();
            Assert.Equal("验证码错误！", Register("newbie", "secret1", "secret1", "a@b.com", "wrong"));
            Assert.Equal("验证码错误！", Browser.Label(new Browser(site).PostBack("user/register.aspx", "TextBox1", "newbie", "TextBox2", "secret1", "TextBox3", "secret1",
                "TextBox4", "a@b.com", "TextBox5", "1234", "Button1", "注册"), "Err"));
            Member("takenname");
            // The taken name is reported even with a valid code, and this try spends that code, so
            // the final post fetches a new one.
            Assert.Equal("该用户名已被注册！", Register("takenname", "secret1", "secret1", "a@b.com", b.Captcha()));

            string done = b.PostBack("user/register.aspx", "TextBox1", "newbie", "TextBox2", "secret1", "TextBox3", "secret1", "TextBox4", "a@b.com",
                "TextBox5", b.Captcha(), "Button1", "注册");
            Assert.Contains("注册成功", done);
            // A new member starts with 20 points and a hashed password, is signed in by cookie,
            // and my.aspx shows the mail given.
            Assert.Equal(20L, site.Scalar("select UserPoint from Nt_Member where UserName='newbie'"));
            Assert.Equal(Site.Hash("secret1"), site.Scalar("select UserPass from Nt_Member where UserName='newbie'"));
            Assert.Equal("newbie", Cookie(b, "NtMember"));
            Assert.Contains("value=\"a@b.com\"", b.Get("user/my.aspx"));
        }

        [Fact]
        public void MemberPagesSendAVisitorToSignIn()
        {
            Browser b = new Browser(site);
            foreach (string page in new[] { "my", "info", "edit", "shop", "modshop", "reinfo", "reshop", "ads", "point" })
            {
                // Each member page redirects a visitor to /user/; Path holds where the browser
                // ended up.
                b.Get("user/" + page + ".aspx");
                Assert.Equal("/user/", b.Path);
            }

            // Member cookies that no sign-in set count for nothing.
            Member("forged");
            // These cookies name a real member but come from no sign-in and must not sign anyone
            // in. The key file under App_Data must answer 404.
            b.Cookies.Add(new Uri(site.Url), new Cookie("NtMember", "forged"));
            b.Cookies.Add(new Uri(site.Url), new Cookie("NtMemID", "1"));
            b.Get("user/my.aspx");
            Assert.Equal("/user/", b.Path);
            Assert.Contains("src='user/signin.aspx'", b.Get("post.aspx"));
            Assert.Contains("src='user/signin.aspx'", b.Get("add.aspx"));
            b.Get("App_Data/member.key");
            Assert.Equal(HttpStatusCode.NotFound, b.Last.StatusCode);
        }

        [Fact]
        public void MyDetailsChangeTheMailAndThePassword()
        {
            Member("detailer");
            Browser b = new Browser(site);
            b.SignInAs("detailer");
            Assert.Contains("value=\"detailer@mail.example\"", b.Get("user/my.aspx"));

            // Mismatched new passwords are refused. With both password fields empty only the mail
            // changes and the stored hash stays that of secret1; filling both stores the new hash.
            Assert.Equal("您两次输入的密码不一致！", Browser.Label(b.PostBack("user/my.aspx", "TextBox1", "newpass1", "TextBox2", "other", "TextBox3", "d@mail.com", "Button1", "修改"), "Err"));
            Assert.Equal("您输入的邮箱格式不正确！", Browser.Label(b.PostBack("user/my.aspx", "TextBox1", "", "TextBox2", "", "TextBox3", "bad", "Button1", "修改"), "Err"));
            Assert.Equal("恭喜您，修改成功！", Browser.Label(b.PostBack("user/my.aspx", "TextBox1", "", "TextBox2", "", "TextBox3", "d@mail.com", "Button1", "修改"), "Err"));
            Assert.Equal("d@mail.com", site.Scalar("select Email from Nt_Member where UserName='detailer'"));
            Assert.Equal(Site.Hash("secret1"), site.Scalar("select UserPass from Nt_Member where UserName='detailer'"));
            b.PostBack("user/my.aspx", "TextBox1", "newpass1", "TextBox2", "newpass1", "TextBox3", "d@mail.com", "Button1", "修改");
            Assert.Equal(Site.Hash("newpass1"), site.Scalar("select UserPass from Nt_Member where UserName='detailer'"));
        }

        [Fact]
        public void MyInfosListRenewDeleteAndEdit()
        {
            // Ten infos one minute apart. The list shows fewer than ten per page, so Mine10, the
            // newest, is on page 1 and Mine1 on page 2. NotMine belongs to another member and must
            // never be listed.
            int[] ids = Enumerable.Range(1, 10).Select(i => site.Insert("Nt_Info", "Title", "Mine" + i, "AddUser", "infoowner", "ShTF", 1,
                "Content", "c", "Contact", "me", "LxType", "QQ：1", "AddTime", "2026-04-01 10:" + (10 + i) + ":00")).ToArray();
            int others = site.Insert("Nt_Info", "Title", "NotMine", "AddUser", "someoneelse", "ShTF", 1);
            Browser b = new Browser(site);
            b.SignInAs("infoowner");

            string list = b.Get("user/info.aspx");
            Assert.Contains("Mine10</a>", list);
            // The "</a>" keeps Mine1 from matching Mine10.
            Assert.DoesNotContain("Mine1</a>", list);
            Assert.DoesNotContain("NotMine", list);
            Assert.Contains("Mine1</a>", b.Get("user/info.aspx?p=2"));

            // retime renews Mine1, which then moves to page 1, and redirects back to the list.
            b.Get("user/info.aspx?act=retime&Id=" + ids[0]);
            Assert.Equal("/user/info.aspx", b.Path);
            Assert.Contains("Mine1</a>", b.Get("user/info.aspx"));

            // Delete takes effect only on the member's own info; the other member's row survives.
            b.Get("user/info.aspx?act=del&Id=" + ids[1]);
            b.Get("user/info.aspx?act=del&Id=" + others);
            Assert.Equal(0L, site.Scalar("select count(*) from Nt_Info where Id=$1", ids[1]));
            Assert.Equal(1L, site.Scalar("select count(*) from Nt_Info where Id=$1", others));

            Assert.Contains("value=\"Mine3\"", b.Get("user/edit.aspx?Id=" + ids[2]));
            // An empty title fails with the fill-in message. A valid save stores line breaks as
            // <br>, HTML-encodes the title, files the jpg under upload/ plus two digits, and
            // returns to the list.
            Assert.Equal("请填写完整！", Browser.Label(b.Upload("user/edit.aspx?Id=" + ids[2], "FilesToUp", "", null, "TextBox1", "", "TextBox2", "x", "TextBox3", "x", "TextBox4", "x", "Button1", "保存"), "Err"));
            b.Upload("user/edit.aspx?Id=" + ids[2], "FilesToUp", "photo.jpg", new byte[] { 1, 2, 3 }, "TextBox1", "Mine3 <b>edited</b>", "TextBox2", "line1\r\nline2",
                "TextBox3", "you", "TextBox4", "Tel：2", "Button1", "保存");
            Assert.Equal("/user/info.aspx", b.Path);
            Assert.Equal("line1<br>line2", site.Scalar("select Content from Nt_Info where Id=$1", ids[2]));
            Assert.Matches(@"^upload/\d\d/\d+\.jpg$", (string)site.Scalar("select PicPath from Nt_Info where Id=$1", ids[2]));
            Assert.Equal("Mine3 &lt;b&gt;edited&lt;/b&gt;", site.Scalar("select Title from Nt_Info where Id=$1", ids[2]));
        }

        [Fact]
        public void MyShopsListRenewDeleteAndEditWhichWaitsForApproval()
        {
            int a = site.Insert("Nt_Shop", "Title", "MyShopA", "AddUser", "shopowner", "ShTF", 1, "Content", "c", "Address", "a", "LxTel", "1", "OpenTime", "9", "AddTime", "2026-01-01 10:00:00");
            // Named b2 because b is the browser.
            int b2 = site.Insert("Nt_Shop", "Title", "MyShopB", "AddUser", "shopowner", "ShTF", 1);
            Browser b = new Browser(site);
            b.SignInAs("shopowner");
            Assert.Contains("MyShopA</a>", b.Get("user/shop.aspx"));

            // retime stamps the current time, checked by the stored text's leading date.
            b.Get("user/shop.aspx?act=retime&Id=" + a);
            Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), (string)site.Scalar("select AddTime from Nt_Shop where Id=$1", a));
            b.Get("user/shop.aspx?act=del&Id=" + b2);
            Assert.Equal(0L, site.Scalar("select count(*) from Nt_Shop where Id=$1", b2));

            Assert.Contains("value=\"MyShopA\"", b.Get("user/modshop.aspx?Id=" + a));
            // Saving a shop, even without a new picture, sets ShTF back to 0 so it waits for
            // approval again, and encodes the title's markup.
            b.Upload("user/modshop.aspx?Id=" + a, "FilesToUp", "", null, "TextBox1", "MyShopA<i>2</i>", "TextBox2", "c2", "TextBox3", "addr", "TextBox4", "2", "TextBox5", "8-9", "Button1", "保存");
            Assert.Equal("/user/shop.aspx", b.Path);
            Assert.Equal(0L, site.Scalar("select ShTF from Nt_Shop where Id=$1", a));
            Assert.Equal("MyShopA&lt;i&gt;2&lt;/i&gt;", site.Scalar("select Title from Nt_Shop where Id=$1", a));
        }

        [Fact]
        public void CommentsOnMyInfosAndShops()
        {
            int info = site.Insert("Nt_Info", "Title", "ReMine", "AddUser", "reowner");
            int shop = site.Insert("Nt_Shop", "Title", "ReShopMine", "AddUser", "reowner");
            // The remark on Id 999999 belongs to no info of reowner, so reinfo.aspx must leave it
            // out. Shop remarks are listed separately on reshop.aspx.
            site.Insert("Nt_ReInfo", "InfoID", info, "InfoTitle", "ReMine", "Content", "InfoRemark", "AddIp", "1.2.3.4");
            site.Insert("Nt_ReInfo", "InfoID", 999999, "InfoTitle", "Other", "Content", "OtherRemark", "AddIp", "1.2.3.4");
            site.Insert("Nt_ReShop", "InfoID", shop, "InfoTitle", "ReShopMine", "Content", "ShopRemark", "AddIp", "1.2.3.4");
            Browser b = new Browser(site);
            b.SignInAs("reowner");
            string infos = b.Get("user/reinfo.aspx");
            Assert.Contains("InfoRemark", infos);
            Assert.DoesNotContain("OtherRemark", infos);
            Assert.Contains("ShopRemark", b.Get("user/reshop.aspx"));
        }

        [Fact]
        public void MyAdKeepsItsLimitsAndWaitsForApproval()
        {
            site.Insert("Nt_Member", "UserName", "adowner", "AdsTitle", "Old", "AdsShTF", 1);
            Browser b = new Browser(site);
            b.SignInAs("adowner");
            Assert.Contains("value=\"Old\"", b.Get("user/ads.aspx"));
            // The title allows at most 15 characters and the content at most 45: 16 and 46 fail,
            // exactly 15 passes. A saved ad is HTML-encoded and set back to AdsShTF 0.
            Assert.Equal("标题不能超过15个字！", Browser.Label(b.PostBack("user/ads.aspx", "TextBox1", new string('t', 16), "TextBox2", "c", "TextBox3", "u", "Button1", "保存"), "Err"));
            Assert.Equal("内容不能超过45个字！", Browser.Label(b.PostBack("user/ads.aspx", "TextBox1", "t", "TextBox2", new string('c', 46), "TextBox3", "u", "Button1", "保存"), "Err"));
            Assert.Equal("恭喜您，信息修改成功！", Browser.Label(b.PostBack("user/ads.aspx", "TextBox1", new string('t', 15), "TextBox2", "<b>", "TextBox3", "http://ad.example/", "Button1", "保存"), "Err"));
            Assert.Equal("&lt;b&gt;", site.Scalar("select AdsContent from Nt_Member where UserName='adowner'"));
            Assert.Equal(0L, site.Scalar("select AdsShTF from Nt_Member where UserName='adowner'"));
        }

        [Fact]
        public void VisitsAndAdClicksMoveThePointsOncePerIpADay()
        {
            int id = Member("pointer", points: 20);
            Browser b = new Browser(site);
            b.Get("user/union.aspx?Id=" + id);
            Assert.Equal("/index.aspx", b.Path);
            b.Get("user/union.aspx?Id=" + id);
            Assert.Equal(25L, site.Scalar("select UserPoint from Nt_Member where Id=$1", id));
            Assert.Equal(5L, site.ScalarIn("union", "select AddPoint from Nt_ClickIn where UserID=$1", id));

            // An ad click goes to the member's own address, whatever the link says.
            string target = site.Url + "search.aspx?kwd=clicked";
            site.Scalar("update Nt_Member set AdsUrl=$1 where Id=$2", target, id);
            // Only the first click from this address today costs a point: 25 becomes 24 after two
            // clicks.
            b.Get("user/ckout.aspx?id=" + id + "&url=" + Uri.EscapeDataString(target));
            Assert.Equal("/search.aspx", b.Path);
            b.Get("user/ckout.aspx?id=" + id + "&url=" + Uri.EscapeDataString(site.Url + "class-1-1.aspx"));
            Assert.Equal("/search.aspx", b.Path);
            Assert.Equal(24L, site.Scalar("select UserPoint from Nt_Member where Id=$1", id));
            Assert.Equal("127.0.0.1", site.ScalarIn("union", "select ClickIP from Nt_ClickOut where UserID=$1", id));

            // Another address on the same day adds to the day's row.
            site.ScalarIn("union", "update Nt_ClickIn set ClickIP='10.0.0.9' where UserID=$1", id);
            b.Get("user/union.aspx?Id=" + id);
            Assert.Equal(29L, site.Scalar("select UserPoint from Nt_Member where Id=$1", id));
            Assert.Equal(2L, site.ScalarIn("union", "select ClcikNum from Nt_ClickIn where UserID=$1", id));

            // Signed in, union.aspx shows the member's own link. point.aspx shows the balance of
            // 29, two click-ins worth 10 and one click-out worth -1, with no 0:00:00 text on the
            // page.
            b.SignInAs("pointer", id);
            Assert.Contains("value=\"" + site.Url + "user/union.aspx?Id=" + id + "\"", b.Get("user/union.aspx"));
            string points = b.Get("user/point.aspx");
            Assert.Contains("<span id=\"Label1\">29</span>", points);
            Assert.Contains("<font color=green>点入</font> 次数：2 积分：10", points);
            Assert.Contains("<font color=red>点出</font> 次数：1 积分：-1", points);
            Assert.DoesNotContain("0:00:00", points);
        }
    }
}
