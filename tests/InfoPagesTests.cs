/*
 * Exercises the category, info, comment, posting, dig, search and upload pages, seeding rows
 * directly and reading results back from both the HTML and the database. Tests in the "site"
 * collection share the injected Site and do not run in parallel, so rows from other tests stay
 * visible; distinct titles keep each assert from matching foreign rows. Captcha codes come from
 * the browser's own session and are posted back with the form.
 */
using System.IO;
using Xunit;

namespace SeldeNo.Tests
{
    [Collection("site")]
    public class InfoPagesTests
    {
        readonly Site site;
        public InfoPagesTests(Site site) { this.site = site; }

        /// <summary>
        /// Inserts an Nt_Class row under parent, with 0 for a top-level category, and derives
        /// keywords and description from the name so pages can be checked for name + "Keys". The
        /// returned value is used as the category Id.
        /// </summary>
        int Category(int parent, string name)
        {
            return site.Insert("Nt_Class", "FId", parent, "ClassName", name, "Keywords", name + "Keys", "Description", name + "Text");
        }

        [Fact]
        public void CategoryListsItsApprovedInfosTenAPageWithItsSubCategories()
        {
            int top = Category(0, "CatTop");
            int sub = Category(top, "CatSub");
            int sibling = Category(top, "CatSibling");
            // Eleven approved infos one minute apart. With ten a page, the newest, CatInfo11,
            // opens page 1 and the oldest, CatInfo1, is pushed to page 2.
            for (int i = 1; i <= 11; i++)
                site.Insert("Nt_Info", "Title", "CatInfo" + i, "ShTF", 1, "BigClass", top, "ClassID", sub, "AddTime", "2026-01-01 10:" + (10 + i) + ":00");
            site.Insert("Nt_Info", "Title", "CatWaiting", "ShTF", 0, "BigClass", top, "ClassID", sub);

            Browser b = new Browser(site);
            string page = b.Get("class-" + top + "-1.aspx");
            Assert.Contains("<h2>CatTop</h2>", page);
            Assert.Contains("content=\"CatTopKeys\"", page);
            Assert.Contains("<a href=class-" + sub + "-1.aspx>CatSub</a>", page);
            Assert.Contains("CatInfo11", page);
            // The trailing < tells CatInfo1 apart from CatInfo10 and CatInfo11, which do appear on
            // page 1.
            Assert.DoesNotContain("CatInfo1<", page);
            Assert.DoesNotContain("CatWaiting", page);
            // Eleven rows at ten a page make a second page, so page 1 must link to page 2.
            Assert.Contains("<a href=class-" + top + "-2.aspx>2</a>", page);
            Assert.Contains("CatInfo1<", b.Get("class-" + top + "-2.aspx"));

            // A category without children lists its siblings; an unknown one says so.
            Assert.Contains("<a href=class-" + sibling + "-1.aspx>CatSibling</a>", b.Get("class-" + sub + "-1.aspx"));
            Assert.Contains("<h2>没有此分类</h2>", b.Get("class-999999-1.aspx"));
        }

        [Fact]
        public void InfoPageShowsTheInfoItsCommentsAndCountsTheVisit()
        {
            int cls = Category(0, "ShowCat");
            // Fills every field the info page prints, so each span checked below has a known
            // value.
            int id = site.Insert("Nt_Info", "Title", "ShowTitle", "ShTF", 1, "ClassID", cls, "ClassName", "ShowCat", "Content", "ShowContent",
                "Contact", "ShowContact", "LxType", "Tel：1", "TheArea", "ShowArea", "PicPath", "upload/01/x.jpg", "Digs", 4);
            int other = site.Insert("Nt_Info", "Title", "ShowRelated", "ShTF", 1, "ClassID", cls);
            // One IPv4 and one IPv6 commenter. The page must mask the last two IPv4 parts as
            // 10.20.*.* and must never print the IPv6 address in full, though that comment's text
            // is still shown.
            site.Insert("Nt_ReInfo", "InfoID", id, "Content", "ShowComment", "AddIp", "10.20.30.40");
            site.Insert("Nt_ReInfo", "InfoID", id, "Content", "ShowSixComment", "AddIp", "2001:db8::7");

            Browser b = new Browser(site);
            string page = b.Get("show-" + id + ".aspx");
            Assert.Contains("<h2 id=\"Title\">ShowTitle</h2>", page);
            Assert.Contains("<span id=\"ClassName\">ShowCat</span>", page);
            Assert.Contains("<span id=\"Digs\">4</span>", page);
            Assert.Contains("<span id=\"LxType\">Tel：1</span>", page);
            Assert.Contains("<span id=\"TheArea\">ShowArea</span>", page);
            Assert.Contains("<img src=\"upload/01/x.jpg\">", page);
            Assert.Contains("<a href=show-" + other + ".aspx>ShowRelated</a>", page);
            Assert.Contains("网友 10.20.*.* 于", page);
            Assert.DoesNotContain("10.20.30.40", page);
            Assert.Contains("ShowSixComment", page);
            Assert.DoesNotContain("2001:db8::7", page);
            // Each view adds one to Views: 1 after the first Get and 2 after the second.
            Assert.Equal(1L, site.Scalar("select Views from Nt_Info where Id=$1", id));
            b.Get("show-" + id + ".aspx");
            Assert.Equal(2L, site.Scalar("select Views from Nt_Info where Id=$1", id));

            // No picture: the ad; an unknown Id: the home page.
            int bare = site.Insert("Nt_Info", "Title", "ShowBare", "ShTF", 1, "PicPath", "");
            Assert.Contains("class=\"ads\"", b.Get("show-" + bare + ".aspx"));
            // The assert on Path expects an unknown Id to land on /index.aspx.
            b.Get("show-999999.aspx");
            Assert.Equal("/index.aspx", b.Path);
        }

        [Fact]
        public void CommentNeedsTheCaptchaAndStarsBannedWords()
        {
            int id = site.Insert("Nt_Info", "Title", "ReTitle", "ShTF", 1);
            site.Config("word.config", "BadWord");
            Browser b = new Browser(site);

            // Fetching a captcha first puts a code in the session, so this post is refused for a
            // wrong code rather than for a missing one. The refusal is expected to be sent as
            // utf-8.
            b.Captcha();
            string refused = b.Post("aspx/show.aspx?action=save", "TheCode", "wrong", "InfoID", id.ToString(), "InfoTitle", "ReTitle", "Content", "Nope");
            Assert.Contains("验证码输入错误", refused);
            Assert.Equal("utf-8", b.Last.Content.Headers.ContentType.CharSet);

            // The right code lets the comment through with the banned word replaced by ***, and
            // the reply redirects to the info's #Re anchor.
            string code = b.Captcha();
            string saved = b.Post("aspx/show.aspx?action=save", "TheCode", code, "InfoID", id.ToString(), "InfoTitle", "ReTitle", "Content", "Nice BadWord here");
            Assert.Contains("url=../show-" + id + ".aspx#Re", saved);
            Assert.Contains("Nice *** here", b.Get("show-" + id + ".aspx"));
            // The refused comment was never stored.
            Assert.DoesNotContain("Nope", b.Get("show-" + id + ".aspx"));

            // The code is spent once used.
            Assert.Contains("验证码输入错误", b.Post("aspx/show.aspx?action=save", "TheCode", code, "InfoID", id.ToString(), "Content", "Again"));
        }

        [Fact]
        public void PostingAnInfoNeedsAMemberAndChecksWordsAndIp()
        {
            int top = Category(0, "PostTop");
            int sub = Category(top, "PostSub");
            site.Config("city.config", "PostArea1", "PostArea2");
            site.Config("word.config", "BadWord");
            Browser b = new Browser(site);
            // A visitor gets the embedded sign-in frame instead of the form.
            Assert.Contains("src='user/signin.aspx'", b.Get("post.aspx"));

            b.SignInAs("poster");
            // Signed in, the form lists the configured areas, offers each sub-category with its
            // parent's Id and embeds the upload frame.
            string form = b.Get("post.aspx");
            Assert.Contains("sel_area('PostArea2',a1)", form);
            Assert.Contains("<a href=javascript:sel_class('" + top + "','PostSub'," + sub + ")>PostSub</a>", form);
            Assert.Contains("src=\"aspx/upfiles.aspx\"", form);

            // Name and value pairs; index 1 holds the title, which later steps overwrite to post
            // variants of the same form. LxType1 and LxType2 are expected to appear together as
            // QQ：123.
            string[] fields = { "Title", "PostedTitle", "Content", "PostedContent", "Contact", "Li", "LxType1", "QQ", "LxType2", "123",
                "TheArea", "PostArea1", "BigClass", top.ToString(), "ClassName", "PostSub", "ClassID", sub.ToString(), "PicPath", "" };
            string page = b.Post("aspx/post.aspx?action=save", fields);
            Assert.Contains("<h2 id=\"Title\">PostedTitle</h2>", page);
            Assert.Contains("<span id=\"LxType\">QQ：123</span>", page);
            Assert.Equal("poster", site.Scalar("select AddUser from Nt_Info where Title='PostedTitle'"));
            // A clean post is approved at once (ShTF 1) and credited to the signed-in member.
            Assert.Equal(1L, site.Scalar("select ShTF from Nt_Info where Title='PostedTitle'"));

            // The banned word is starred out in the stored title, and the post is held with ShTF
            // 0.
            fields[1] = "BadWord sale";
            b.Post("aspx/post.aspx?action=save", fields);
            Assert.Equal(0L, site.Scalar("select ShTF from Nt_Info where Title='*** sale'"));

            // Both an exact address and a wildcard pattern must match the local client 127.0.0.1.
            // The finally block rewrites ip.config without it, so later posts and tests are not
            // blocked.
            foreach (string banned in new[] { "127.0.0.1", "127.0.*" })
            {
                site.Config("ip.config", "192.0.2.1", banned);
                try
                {
                    fields[1] = "FromBannedIp";
                    Assert.Contains("已经被禁止发布信息", b.Post("aspx/post.aspx?action=save", fields));
                    Assert.Equal(0L, site.Scalar("select count(*) from Nt_Info where Title='FromBannedIp'"));
                }
                finally { site.Config("ip.config", "192.0.2.1"); }
            }
        }

        [Fact]
        public void DigsCountAndOrderTheHotList()
        {
            int less = site.Insert("Nt_Info", "Title", "DigLess", "ShTF", 1, "Digs", 1000);
            int more = site.Insert("Nt_Info", "Title", "DigMore", "ShTF", 1, "Digs", 1000);
            Browser b = new Browser(site);
            // The dig link carries the Id with a G prefix and an encoded ampersand. Following it
            // raises DigMore from 1000 to 1001, which must put it ahead of DigLess on the home
            // page's hot list.
            Assert.Contains("aspx/dig.aspx?t=Info&amp;Id=G" + more, b.Get("show-" + more + ".aspx"));
            b.Get("aspx/dig.aspx?t=Info&Id=G" + more);
            Assert.Equal(1001L, site.Scalar("select Digs from Nt_Info where Id=$1", more));
            string home = b.Get("");
            Assert.True(home.IndexOf("DigMore</a> 指数：1001") < home.IndexOf("DigLess</a> 指数：1000"));
        }

        [Fact]
        public void SearchFindsTitlesInTheChosenTable()
        {
            // Eleven matching infos one minute apart make two result pages: the newest, FindMe
            // info 11, leads page 1 and FindMe info 1 falls to page 2.
            for (int i = 1; i <= 11; i++) site.Insert("Nt_Info", "Title", "FindMe info " + i, "ShTF", 1, "AddTime", "2026-02-01 10:" + (10 + i) + ":00");
            int shop = site.Insert("Nt_Shop", "Title", "FindMe shop", "ShTF", 1);
            int spot = site.Insert("Nt_Tour", "Title", "FindMe spot");
            Browser b = new Browser(site);

            string page = b.Get("search.aspx?st=Info&kwd=FindMe");
            Assert.Contains("FindMe info 11</a>", page);
            // The "</a>" suffix separates FindMe info 1 from info 10 and info 11.
            Assert.DoesNotContain("FindMe info 1</a>", page);
            Assert.DoesNotContain("FindMe shop", page);
            Assert.Contains("search.aspx?st=Info&amp;kwd=FindMe&amp;p=2", page);
            Assert.Contains("FindMe info 1</a>", b.Get("search.aspx?st=Info&kwd=FindMe&p=2"));
            // Without st the search still lists infos, through show- links.
            Assert.Contains("<a href=\"show-", b.Get("search.aspx?kwd=FindMe"));
            // Each table links through its own page: view- for Nt_Shop rows and look- for Nt_Tour
            // rows.
            Assert.Contains("<a href=\"view-" + shop + ".aspx\" target=\"_blank\">FindMe shop</a>", b.Get("search.aspx?st=Shop&kwd=FindMe"));
            Assert.Contains("<a href=\"look-" + spot + ".aspx\" target=\"_blank\">FindMe spot</a>", b.Get("search.aspx?st=Tour&kwd=FindMe"));
        }

        [Fact]
        public void PictureUploadTakesJpgAndGifOnly()
        {
            Browser b = new Browser(site);
            // Uploads the site's own gif so the stored file can be compared byte for byte. The
            // reply must write the saved path, upload/ plus two digits and a numeric name, into
            // the parent form's PicPath field.
            byte[] gif = File.ReadAllBytes(Path.Combine(site.Root, "images", "nopic.gif"));
            string page = b.Upload("aspx/upfiles.aspx", "FilesToUp", "photo.gif", gif, "Button1", "上传图片");
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(page, @"parent\.form1\.PicPath\.value='(upload/\d\d/\d+\.gif)'");
            Assert.True(m.Success, page);
            Assert.Equal(gif, File.ReadAllBytes(Path.Combine(site.Root, m.Groups[1].Value)));

            // The same bytes under a .png name are refused, so the file name decides the type. An
            // upload with no file asks for a picture.
            Assert.Contains("文件类型只能是jpg或者gif", b.Upload("aspx/upfiles.aspx", "FilesToUp", "photo.png", gif, "Button1", "上传图片"));
            Assert.Contains("请选择图片", b.Upload("aspx/upfiles.aspx", "FilesToUp", "", null, "Button1", "上传图片"));
        }
    }
}
