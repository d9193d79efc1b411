/*
 * Tests the shop directory, shop pages, tourist-spot pages and their comment forms against one
 * running site shared by the "site" collection. Each test writes rows straight into the main
 * database with Site.Insert, then drives pages through a Browser that keeps its own cookies. It
 * checks both the returned HTML and the database afterwards. The one test that rewrites ip.config
 * restores it in a finally block, because later tests run against the same server.
 */
using Xunit;

namespace SeldeNo.Tests
{
    /// <summary>
    /// The collection shares a single Site fixture, so rows from other tests stay in the database;
    /// each test uses distinct titles and areas so its assertions don't collide.
    /// </summary>
    [Collection("site")]
    public class ShopAndTourTests
    {
        readonly Site site;
        public ShopAndTourTests(Site site) { this.site = site; }

        [Fact]
        public void ShopDirectoryListsApprovedShopsOfAType()
        {
            // The returned Id serves both as BigClass on the shops and in the
            // shop-{type}-{page}.aspx address.
            int type = site.Insert("Nt_Type", "FId", 0, "ClassName", "DirType", "Keywords", "DirKeys", "Description", "DirText");
            // Eleven approved shops get AddTime 10:11 through 10:21, so DirShop11 is newest and
            // DirShop1 oldest. The assertions expect newest first, with DirShop1 pushed onto page
            // 2.
            for (int i = 1; i <= 11; i++)
                site.Insert("Nt_Shop", "Title", "DirShop" + i, "ShTF", 1, "BigClass", type, "ClassID", 0, "AddTime", "2026-03-01 10:" + (10 + i) + ":00");
            // ShTF 0 marks a shop still awaiting approval; it must appear on no listing.
            site.Insert("Nt_Shop", "Title", "DirWaiting", "ShTF", 0, "BigClass", type);

            Browser b = new Browser(site);
            string page = b.Get("shop-" + type + "-1.aspx");
            Assert.Contains("<h2>DirType</h2>", page);
            Assert.Contains("content=\"DirKeys\"", page);
            Assert.Contains("DirShop11</a>", page);
            // The closing tag right after the digit keeps this from matching DirShop10 or
            // DirShop11.
            Assert.DoesNotContain("DirShop1</a>", page);
            Assert.DoesNotContain("DirWaiting", page);
            Assert.Contains("DirShop1</a>", b.Get("shop-" + type + "-2.aspx"));

            // Type 0 lists every type under the generic heading.
            string all = b.Get("shop-0-1.aspx");
            Assert.Contains("<h2>店铺黄页</h2>", all);
            Assert.DoesNotContain("DirWaiting", all);
        }

        [Fact]
        public void ShopPageShowsTheShopAndCountsTheVisit()
        {
            // ClassID 77 ties this shop to ViewRelated, which must then show as a related link.
            int id = site.Insert("Nt_Shop", "Title", "ViewShop", "ShTF", 1, "ClassID", 77, "ClassName", "ViewType", "OpenTime", "9-18", "Content", "ViewContent",
                "Address", "ViewStreet", "LxTel", "555", "TheArea", "ViewArea", "PicPath", "images/nopic.gif");
            int related = site.Insert("Nt_Shop", "Title", "ViewRelated", "ShTF", 1, "ClassID", 77);
            site.Insert("Nt_ReShop", "InfoID", id, "Content", "ViewComment", "AddIp", "10.9.8.7");
            // The IPv4 commenter is shown masked to its first two octets (10.9.*.*). For this IPv6
            // one, the comment must appear but the raw address must not.
            site.Insert("Nt_ReShop", "InfoID", id, "Content", "ViewSixComment", "AddIp", "2001:db8::7");

            Browser b = new Browser(site);
            string page = b.Get("view-" + id + ".aspx");
            Assert.Contains("<h2 id=\"Title\">ViewShop</h2>", page);
            Assert.Contains("<span id=\"OpenTime\">9-18</span>", page);
            Assert.Contains("<span id=\"Address\">ViewStreet</span> 电话：<span id=\"LxTel\">555</span> 地区：<span id=\"TheArea\">ViewArea</span>", page);
            Assert.Contains("class=\"ads\"", page);
            Assert.Contains("<a href=view-" + related + ".aspx>ViewRelated</a>", page);
            Assert.Contains("网友 10.9.*.* 于", page);
            Assert.Contains("ViewSixComment", page);
            Assert.DoesNotContain("2001:db8::7", page);
            // One page view must raise Views to 1; SQLite integers come back as long, hence 1L.
            Assert.Equal(1L, site.Scalar("select Views from Nt_Shop where Id=$1", id));

            int pictured = site.Insert("Nt_Shop", "Title", "ViewPictured", "ShTF", 1, "PicPath", "upload/02/p.jpg");
            // A PicPath other than the placeholder image is rendered as an img tag.
            Assert.Contains("<img src=upload/02/p.jpg>", b.Get("view-" + pictured + ".aspx"));
            // An unknown Id redirects; the Browser follows redirects, so Path gives the final
            // address.
            b.Get("view-999999.aspx");
            Assert.Equal("/index.aspx", b.Path);
        }

        /// <summary>
        /// The same captcha flow runs for shops (view, Nt_ReShop) and for spots (look, Nt_ReTour).
        /// </summary>
        [Theory]
        [InlineData("view", "Nt_Shop", "Nt_ReShop")]
        [InlineData("look", "Nt_Tour", "Nt_ReTour")]
        public void CommentOnAShopOrSpotNeedsTheCaptcha(string page, string table, string comments)
        {
            int id = site.Insert(table, "Title", "Commented" + page);
            Browser b = new Browser(site);
            // Posting before any captcha image has been loaded is refused.
            Assert.Contains("验证码输入错误", b.Post("aspx/" + page + ".aspx?action=save", "TheCode", "0", "InfoID", id.ToString(), "Content", "Refused"));
            b.Captcha();
            // With a captcha now loaded, the wrong code "0" is still refused.
            Assert.Contains("验证码输入错误", b.Post("aspx/" + page + ".aspx?action=save", "TheCode", "0", "InfoID", id.ToString(), "Content", "Refused"));
            string code = b.Captcha();
            // The CRLF inside Content checks that the saved comment shows its line break as br.
            string saved = b.Post("aspx/" + page + ".aspx?action=save", "TheCode", code, "InfoID", id.ToString(), "InfoTitle", "t", "Content", "Wel\r\ncome");
            Assert.Contains("url=../" + page + "-" + id + ".aspx#Re", saved);
            Assert.Contains("<div class=Rec>Wel<br>come</div>", b.Get(page + "-" + id + ".aspx"));
            // A count of exactly 1 shows that the two refused posts stored nothing.
            Assert.Equal(1L, site.Scalar("select count(*) from " + comments + " where InfoID=$1", id));
        }

        [Fact]
        public void AddingAShopNeedsAMemberAndWaitsForApproval()
        {
            int top = site.Insert("Nt_Type", "FId", 0, "ClassName", "AddTop");
            int sub = site.Insert("Nt_Type", "FId", top, "ClassName", "AddSub");
            Browser b = new Browser(site);
            // Without member cookies, add.aspx embeds the sign-in page instead of the form.
            Assert.Contains("src='user/signin.aspx'", b.Get("add.aspx"));

            // SignInAs sets cookies signed with this copy's member.key, skipping the sign-in form.
            b.SignInAs("shopper");
            string form = b.Get("add.aspx");
            Assert.Contains("<a href=javascript:sel_class('" + top + "','AddSub'," + sub + ")>AddSub</a>", form);
            Assert.Contains("sel_area(", form);
            Assert.Contains("src=\"aspx/upfiles.aspx\"", form);

            // Flat name/value pairs; index 1 holds the Title value so it can be swapped below.
            string[] fields = { "Title", "AddedShop", "Content", "c", "Address", "AddStreet", "LxTel", "1", "OpenTime", "8-20",
                "TheArea", "A", "BigClass", top.ToString(), "ClassName", "AddSub", "ClassID", sub.ToString(), "PicPath", "images/nopic.gif" };
            Assert.Contains("<h2 id=\"Title\">AddedShop</h2>", b.Post("aspx/add.aspx?action=save", fields));
            // A shop added by a member is stored unapproved (ShTF 0), with AddUser taken from the
            // cookie.
            Assert.Equal(0L, site.Scalar("select ShTF from Nt_Shop where Title='AddedShop'"));
            Assert.Equal("shopper", site.Scalar("select AddUser from Nt_Shop where Title='AddedShop'"));
            Assert.DoesNotContain("AddedShop", b.Get("shop-" + top + "-1.aspx"));

            site.Config("ip.config", "127.0.0.1");
            try
            {
                fields[1] = "BannedShop";
                Assert.Contains("已经被禁止发布信息", b.Post("aspx/add.aspx?action=save", fields));
                Assert.Equal(0L, site.Scalar("select count(*) from Nt_Shop where Title='BannedShop'"));
            }
            finally { site.Config("ip.config", "192.0.2.1"); }
        }

        [Fact]
        public void TourListsTheSpotsOfAnAreaByViews()
        {
            // Views 200000 against 100000 fixes the expected order. SpotElsewhere has the most
            // views but belongs to another area.
            int few = site.Insert("Nt_Tour", "Title", "SpotFew", "TheArea", "TourArea", "Views", 100000);
            int many = site.Insert("Nt_Tour", "Title", "SpotMany", "TheArea", "TourArea", "Views", 200000);
            site.Insert("Nt_Tour", "Title", "SpotElsewhere", "TheArea", "OtherArea", "Views", 300000);
            Browser b = new Browser(site);

            string page = b.Get("tour.aspx?t=TourArea");
            Assert.True(page.IndexOf("look-" + many + ".aspx") < page.IndexOf("look-" + few + ".aspx"));
            Assert.DoesNotContain("SpotElsewhere", page);
            // With no t parameter, spots from every area are listed.
            Assert.Contains("SpotElsewhere", b.Get("tour.aspx"));
        }

        [Fact]
        public void SpotPageShowsTheSpotAndTheAreasOtherSpots()
        {
            // The column is named AddRess, but the page shows it in the span with id Address.
            int id = site.Insert("Nt_Tour", "Title", "LookSpot", "Tickets", "20 yuan", "Traffic", "Bus 1", "Content", "LookContent", "AddRess", "LookStreet",
                "LxTel", "777", "TheArea", "LookArea", "PicPath", "images/nopic.gif");
            site.Insert("Nt_ReTour", "InfoID", id, "Content", "LookSixComment", "AddIp", "2001:db8::7");
            int other = site.Insert("Nt_Tour", "Title", "LookOther", "TheArea", "LookArea");
            Browser b = new Browser(site);
            string page = b.Get("look-" + id + ".aspx");
            Assert.Contains("<span id=\"Tickets\">20 yuan</span> 交通：<span id=\"Traffic\">Bus 1</span>", page);
            Assert.Contains("<span id=\"Address\">LookStreet</span> 电话：<span id=\"LxTel\">777</span>", page);
            Assert.Contains("class=\"ads\"", page);
            Assert.Contains("<a href=look-" + other + ".aspx>LookOther</a>", page);
            Assert.Contains("LookSixComment", page);
            Assert.DoesNotContain("2001:db8::7", page);
            // One view of the spot page must raise its Views to 1.
            Assert.Equal(1L, site.Scalar("select Views from Nt_Tour where Id=$1", id));
            b.Get("look-999999.aspx");
            Assert.Equal("/index.aspx", b.Path);
        }
    }
}
