/*
 * Covers admin sign-in, the admin menu, administrator accounts, categories, settings and template
 * files, driving the pages through a Browser and checking the tables with site.Scalar and the
 * files under site.Root. The tests share one Site through the "site" collection, so those that
 * change shared files put them back: word.config through site.Config and down.htm in a finally
 * block.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Xunit;

namespace SeldeNo.Tests
{
    [Collection("site")]
    public class AdminSetupTests
    {
        readonly Site site;
        public AdminSetupTests(Site site) { this.site = site; }

        /// <summary>
        /// The captcha is fetched first so that the session holds a code, and the shown code is
        /// sent unless the caller passes its own; without remember, fields[..^2] cuts off the last
        /// two entries, the remberme checkbox.
        /// </summary>
        string SignIn(Browser b, string name, string password, string code = null, bool remember = false)
        {
            string shown = b.Captcha();
            string[] fields = { "TextBox1", name, "TextBox2", password, "TextBox3", code ?? shown, "ToLogin.x", "2", "ToLogin.y", "2", "remberme", "on" };
            return b.PostBack("admin/login.aspx", remember ? fields : fields[..^2]);
        }

        [Fact]
        public void AdminSignInChecksEachFieldAndRemembersTheName()
        {
            Browser b = new Browser(site);
            // Each case breaks one thing at a time, so each Err message pins down one check.
            Assert.Equal("请填写完整！", Browser.Label(SignIn(b, "admin", ""), "Err"));
            Assert.Equal("验证码错误！", Browser.Label(SignIn(b, "admin", "admin888", "wrong"), "Err"));
            Assert.Equal("没有该用户！", Browser.Label(SignIn(b, "nobody", "admin888"), "Err"));
            Assert.Equal("密码不对！", Browser.Label(SignIn(b, "admin", "wrong"), "Err"));
            // A code serves one try; with no session no code is right.
            string[] again = { "TextBox1", "admin", "TextBox2", "wrong", "TextBox3", b.Captcha(), "ToLogin.x", "2", "ToLogin.y", "2" };
            Assert.Equal("密码不对！", Browser.Label(b.PostBack("admin/login.aspx", again), "Err"));
            // Index 3 is the password: the right password with a code already used is now refused
            // on the code.
            again[3] = "admin888";
            Assert.Equal("验证码错误！", Browser.Label(b.PostBack("admin/login.aspx", again), "Err"));
            // A new Browser has no session, so no code matches.
            Assert.Equal("验证码错误！", Browser.Label(new Browser(site).PostBack("admin/login.aspx", again), "Err"));
            b.Get("admin/admin.aspx");
            Assert.Equal("/admin/login.aspx", b.Path);

            // Signing in with remember on leads to main.aspx, and the login page then offers the
            // remembered name.
            Assert.Contains("href=\"admin.aspx\"", SignIn(b, "admin", "admin888", remember: true));
            Assert.Equal("/admin/main.aspx", b.Path);
            Assert.Contains("value=\"admin\"", b.Get("admin/login.aspx"));

            // act=out signs out, so admin pages send the browser to the login page again.
            b.Get("admin/login.aspx?act=out");
            b.Get("admin/admin.aspx");
            Assert.Equal("/admin/login.aspx", b.Path);
        }

        [Fact]
        public void AdminMenuLinksEveryAdminPage()
        {
            // The menu is fetched by a Browser that has not signed in.
            string menu = new Browser(site).Get("admin/main.aspx");
            foreach (string link in new[] { "admin.aspx", "class.aspx", "modify.aspx", "type.aspx", "addtype.aspx", "info.aspx?t=0", "info.aspx?t=1",
                "shop.aspx?t=0", "shop.aspx?t=1", "tour.aspx", "addtour.aspx", "member.aspx", "freeads.aspx", "point.aspx", "reinfo.aspx", "reshop.aspx", "retour.aspx",
                "setup.aspx?t=setup", "setup.aspx?t=link", "setup.aspx?t=city", "setup.aspx?t=ip", "setup.aspx?t=word",
                "templets.aspx?b=templets/index.htm", "templets.aspx?b=templets/show.htm", "templets.aspx?b=ads/show.htm", "login.aspx?act=out" })
                Assert.Contains("href=\"" + link + "\"", menu);
            // Each file in the templets folder must also have its own edit link in the menu.
            foreach (string template in Directory.GetFiles(Path.Combine(site.Root, "templets")))
                Assert.Contains("templets.aspx?b=templets/" + Path.GetFileName(template), menu);
        }

        [Fact]
        public void AdministratorsAreAddedEditedAndDeleted()
        {
            Browser b = site.Admin();
            // Adding a second administrator stores the hash of its password, not the password
            // itself.
            b.PostBack("admin/admin.aspx", "TextBox3", "second", "TextBox4", "pass2", "Button1", "添加");
            Assert.Equal(Site.Hash("pass2"), site.Scalar("select UserPass from Nt_Admin where UserName='second'"));

            string list = b.Get("admin/admin.aspx");
            // EventTarget finds the postback target of the 编辑 (edit) link in the row that shows
            // second.
            string editing = b.PostForm("admin/admin.aspx", list, "__EVENTTARGET", Browser.EventTarget(list, ">second<", "编辑"));
            // The grid's edit boxes carry a generated name prefix; it is taken from the TextBox1
            // box and reused for TextBox2.
            System.Text.RegularExpressions.Match box = System.Text.RegularExpressions.Regex.Match(editing, "name=\"([^\"]+TextBox1)\"");
            string names = box.Groups[1].Value;
            b.PostForm("admin/admin.aspx", editing, "__EVENTTARGET", Browser.EventTarget(editing, names, "保存"),
                names, "second2", names.Replace("TextBox1", "TextBox2"), "pass3");
            Assert.Equal(Site.Hash("pass3"), site.Scalar("select UserPass from Nt_Admin where UserName='second2'"));
            // Signing in with the new name and password shows the saved account works.
            new Browser(site).SignInAsAdmin("second2", "pass3");

            list = b.Get("admin/admin.aspx");
            Assert.Contains("return confirm(", list);
            b.PostForm("admin/admin.aspx", list, "__EVENTTARGET", Browser.EventTarget(list, ">second2<", "删除"));
            Assert.Equal(0L, site.Scalar("select count(*) from Nt_Admin where UserName='second2'"));
            // Deleting second2 leaves the admin account in place.
            Assert.Equal(1L, site.Scalar("select count(*) from Nt_Admin where UserName='admin'"));
        }

        [Theory]
        [InlineData("class", "modify", "Nt_Class")]
        [InlineData("type", "addtype", "Nt_Type")]
        public void CategoriesAreListedAddedEditedAndDeleted(string list, string form, string table)
        {
            Browser b = site.Admin();
            // Thec set to 顶级分类 makes a top-level category, stored with FId 0.
            b.PostBack("admin/" + form + ".aspx", "Thec", "顶级分类", "TextBox1", table + "Top", "TextBox2", "5", "TextBox3", "k", "TextBox4", "d", "Button1", "保存");
            Assert.Equal("/admin/" + list + ".aspx", b.Path);
            int top = Convert.ToInt32(site.Scalar("select Id from " + table + " where ClassName=$1", table + "Top"));
            Assert.Equal(0L, site.Scalar("select FId from " + table + " where Id=$1", top));

            b.PostBack("admin/" + form + ".aspx", "Thec", top.ToString(), "TextBox1", table + "Child", "TextBox2", "1", "TextBox3", "k", "TextBox4", "d", "Button1", "保存");
            int child = Convert.ToInt32(site.Scalar("select Id from " + table + " where ClassName=$1", table + "Child"));
            Assert.Equal((long)top, site.Scalar("select FId from " + table + " where Id=$1", child));

            // The top category links to the list of its children by FId.
            Assert.Contains("<a href=\"" + list + ".aspx?FId=" + top + "\">" + table + "Top</a>", b.Get("admin/" + list + ".aspx?FId=0"));
            Assert.Contains(table + "Child</a>", b.Get("admin/" + list + ".aspx?FId=" + top));

            // Editing keeps the parent selected, also a parent whose Id holds a 0.
            int parent10 = site.Insert(table, "Id", 9010, "FId", 0, "ClassName", table + "Ten");
            int under10 = site.Insert(table, "FId", parent10, "ClassName", table + "UnderTen", "TheLoc", 3);
            string edit = b.Get("admin/" + form + ".aspx?Id=" + under10);
            Assert.Contains("<option selected=\"selected\" value=\"9010\">", edit);
            // Moving the child under top changes both its FId and its name.
            b.PostForm("admin/" + form + ".aspx?Id=" + under10, edit, "Thec", top.ToString(), "TextBox1", table + "Moved", "TextBox2", "4", "TextBox3", "k2", "TextBox4", "d2", "Button1", "保存");
            Assert.Equal((long)top, site.Scalar("select FId from " + table + " where Id=$1", under10));
            Assert.Equal(table + "Moved", site.Scalar("select ClassName from " + table + " where Id=$1", under10));
            // Editing a top-level category selects 顶级分类 rather than a parent Id.
            Assert.Contains("<option selected=\"selected\" value=\"顶级分类\">", b.Get("admin/" + form + ".aspx?Id=" + top));
            // FId 999999 names no parent, yet the edit form still loads.
            int orphan = site.Insert(table, "FId", 999999, "ClassName", table + "Orphan");
            Assert.Contains("value=\"" + table + "Orphan\"", b.Get("admin/" + form + ".aspx?Id=" + orphan));

            b.Get("admin/" + list + ".aspx?FId=" + top);
            b.Get("admin/" + list + ".aspx?act=del&Id=" + child);
            Assert.Equal("/admin/" + list + ".aspx", b.Path);
            Assert.Equal(0L, site.Scalar("select count(*) from " + table + " where Id=$1", child));
        }

        [Fact]
        public void SettingsAreShownSavedAndUsed()
        {
            Browser b = site.Admin();
            string page = b.Get("admin/setup.aspx?t=setup");
            // The setup page shows config lines as name=value text, such as RegPoint=20.
            Assert.Contains("TopNum=首页显示信息条数", page);
            Assert.Contains("RegPoint=20", page);

            string words = b.Get("admin/setup.aspx?t=word");
            Assert.Contains("注意每行一个", words);
            Assert.Contains("恭喜您，修改成功", b.PostForm("admin/setup.aspx?t=word", words, "TextBox1", "违禁词\r\nSavedBadWord", "Button1", "保存"));
            // The word list is written to config/word.config in gb2312, which .NET reads only
            // through CodePagesEncodingProvider.
            Assert.Equal("违禁词\r\nSavedBadWord", File.ReadAllText(Path.Combine(site.Root, "config", "word.config"), CodePagesEncodingProvider.Instance.GetEncoding("gb2312")));

            int id = site.Insert("Nt_Info", "Title", "SetupInfo", "ShTF", 1);
            Browser visitor = new Browser(site);
            // A visitor's comment containing the saved word shows it masked as ***, so the new
            // list takes effect at once.
            visitor.Post("aspx/show.aspx?action=save", "TheCode", visitor.Captcha(), "InfoID", id.ToString(), "Content", "say SavedBadWord");
            Assert.Contains("say ***", visitor.Get("show-" + id + ".aspx"));
            // Puts back the word list that the other tests expect.
            site.Config("word.config", "违禁词");
        }

        [Fact]
        public void TemplatesAreShownSavedInGb2312AndKeptInsideTheSite()
        {
            Browser b = site.Admin();
            string path = Path.Combine(site.Root, "templets", "down.htm");
            Encoding gb = CodePagesEncodingProvider.Instance.GetEncoding("gb2312");
            string before = File.ReadAllText(path, gb);
            string page = b.Get("admin/templets.aspx?b=templets/down.htm");
            // The editor shows the file HTML-encoded and trimmed.
            Assert.Contains(WebUtility.HtmlEncode(before.Trim()), page);
            // The finally writes the file back in gb2312 even when an assertion fails.
            try
            {
                Assert.Contains("恭喜您，修改成功", b.PostForm("admin/templets.aspx?b=templets/down.htm", page, "TextBox1", "<div>新的页尾</div>", "Button1", "保存"));
                Assert.Equal("<div>新的页尾</div>", File.ReadAllText(path, gb));
                // The home page shows the new down.htm content, so the template is used as saved.
                Assert.Contains("<div>新的页尾</div>", new Browser(site).Get(""));
            }
            finally { File.WriteAllText(path, before, gb); }

            // A path climbing out of the site must not show that file's content.
            string outside = b.Get("admin/templets.aspx?b=../../../etc/hostname");
            Assert.DoesNotContain(File.ReadAllText("/etc/hostname").Trim(), outside);
            string written = Path.Combine(Path.GetDirectoryName(site.Root), "outside.htm");
            // Saving to a path one level above the site root must not create the file there.
            b.PostForm("admin/templets.aspx?b=../outside.htm", b.Get("admin/templets.aspx?b=../outside.htm"), "TextBox1", "x", "Button1", "保存");
            Assert.False(File.Exists(written));
        }
    }
}
