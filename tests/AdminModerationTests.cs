/*
 * Exercises the admin moderation pages end to end: each test seeds rows with site.Insert, drives
 * the pages through a Browser from site.Admin(), and reads the outcome straight from the tables
 * with site.Scalar. All tests share one Site through the xUnit collection "site", so they run one
 * after another on the same database, and each tags its rows with names of its own. Several
 * actions follow a load of their list page, and b.Path is then checked to see where they redirect.
 */
using System;
using System.Linq;
using Xunit;

namespace SeldeNo.Tests
{
    [Collection("site")]
    public class AdminModerationTests
    {
        readonly Site site;
        public AdminModerationTests(Site site) { this.site = site; }

        /// <summary>
        /// Unboxing with (long) only works if Scalar hands back a boxed long; comparing with 0L or
        /// 1L tells whether the row with that Id still exists.
        /// </summary>
        long Count(string table, int id) { return (long)site.Scalar("select count(*) from " + table + " where Id=$1", id); }
        /// <summary>
        /// Gives the raw column value, so assertions compare with long for integer columns and
        /// string for text, as the database returns them.
        /// </summary>
        object Field(string table, string column, int id) { return site.Scalar("select " + column + " from " + table + " where Id=$1", id); }

        /// <summary>
        /// Runs once for infos and once for shops; the approve links name their flag sh on one and
        /// Sh on the other, and comments live in Nt_ReInfo or Nt_ReShop.
        /// </summary>
        [Theory]
        [InlineData("info", "edit", "Nt_Info", "Nt_ReInfo", "sh")]
        [InlineData("shop", "xiugai", "Nt_Shop", "Nt_ReShop", "Sh")]
        public void InfosAndShopsAreListedSearchedApprovedRecommendedAndDeleted(string list, string edit, string table, string comments, string sh)
        {
            string tag = "Mod" + list;
            // Seventeen unapproved rows with AddTime 10:11 up to 10:27 make Wait17 the newest and
            // Wait1 the oldest; the checks below show the list puts the newest first and pushes
            // Wait1 onto page 2.
            int[] waiting = Enumerable.Range(1, 17).Select(i => site.Insert(table, "Title", tag + "Wait" + i, "ShTF", 0, "AddTime", "2030-01-01 10:" + (10 + i) + ":00")).ToArray();
            int shown = site.Insert(table, "Title", tag + "Shown", "ShTF", 1, "TjTF", 0, "AddTime", "2030-01-01 09:00:00");
            Browser b = site.Admin();

            string page = b.Get("admin/" + list + ".aspx?t=0");
            // The closing </a> keeps Wait1 from matching Wait10 to Wait17.
            Assert.Contains(tag + "Wait17</a>", page);
            Assert.DoesNotContain(tag + "Wait1</a>", page);
            // t=0 lists only unapproved rows and t=1 only approved ones, so Shown, with ShTF 1,
            // appears on the second list alone.
            Assert.DoesNotContain(tag + "Shown", page);
            Assert.Contains(tag + "Wait1</a>", b.Get("admin/" + list + ".aspx?t=0&p=2"));
            Assert.Contains(tag + "Shown</a>", b.Get("admin/" + list + ".aspx?t=1"));

            string found = b.Get("admin/" + list + ".aspx?act=search&st=Title&kwd=" + tag + "Wait1");
            // The keyword, for example ModinfoWait1, is a prefix of Wait10 to Wait17, so Wait12 is
            // found while Wait2 is not.
            Assert.Contains(tag + "Wait12</a>", found);
            Assert.DoesNotContain(tag + "Wait2</a>", found);
            // A search with no keyword lands back on the plain list page.
            b.Get("admin/" + list + ".aspx?act=search&st=Title");
            Assert.Equal("/admin/" + list + ".aspx", b.Path);

            b.Get("admin/" + list + ".aspx?t=0");
            // The flag in the link is the current state and the action flips it: sh=0 sets ShTF to
            // 1 and sh=1 below sets it back to 0; tj works the same way on TjTF.
            b.Get("admin/" + edit + ".aspx?act=sh&Id=" + waiting[0] + "&" + sh + "=0");
            Assert.Equal("/admin/" + list + ".aspx", b.Path);
            Assert.Equal(1L, Field(table, "ShTF", waiting[0]));
            b.Get("admin/" + edit + ".aspx?act=sh&Id=" + waiting[0] + "&" + sh + "=1");
            Assert.Equal(0L, Field(table, "ShTF", waiting[0]));
            b.Get("admin/" + edit + ".aspx?act=tj&Id=" + shown + "&tj=0");
            Assert.Equal(1L, Field(table, "TjTF", shown));
            b.Get("admin/" + edit + ".aspx?act=tj&Id=" + shown + "&tj=1");
            Assert.Equal(0L, Field(table, "TjTF", shown));

            // A comment tied through InfoID to the row about to be deleted; the count below shows
            // that deleting a row removes its comments too.
            site.Insert(comments, "InfoID", waiting[1], "Content", "gone");
            b.Get("admin/" + edit + ".aspx?act=del&Id=" + waiting[1]);
            Assert.Equal(0L, Count(table, waiting[1]));
            Assert.Equal(0L, site.Scalar("select count(*) from " + comments + " where InfoID=$1", waiting[1]));
            // delcheck takes its Ids as one comma-separated value; waiting[4] staying shows that
            // only the listed rows go.
            b.Get("admin/" + edit + ".aspx?act=delcheck&Id=" + waiting[2] + "," + waiting[3]);
            Assert.Equal(0L, Count(table, waiting[2]) + Count(table, waiting[3]));
            Assert.Equal(1L, Count(table, waiting[4]));

            // A keyword of two words stays whole in the page links.
            for (int i = 0; i < 17; i++) site.Insert(table, "Title", tag + " sale", "ShTF", 0);
            // Seventeen matches give the search a second page, so page links are drawn; the space
            // sent as %20 must come back as + followed by the next parameter, not cut off at the
            // space.
            Assert.Contains("kwd=" + tag + "+sale&", b.Get("admin/" + list + ".aspx?act=search&st=Title&kwd=" + tag + "%20sale"));
        }

        [Theory]
        [InlineData("edit", "Nt_Info", "Nt_Class", "Contact", "LxType", "Digs")]
        [InlineData("xiugai", "Nt_Shop", "Nt_Type", "Address", "LxTel", "OpenTime")]
        public void EditChangesEveryFieldAndMovesToAnotherCategory(string edit, string table, string classes, string field4, string field5, string field10)
        {
            // A top category with two children; the item starts in the first and is moved to the
            // second.
            int top = site.Insert(classes, "FId", 0, "ClassName", "EditTop" + edit);
            int first = site.Insert(classes, "FId", top, "ClassName", "EditFirst" + edit);
            int second = site.Insert(classes, "FId", top, "ClassName", "EditSecond" + edit);
            int id = site.Insert(table, "Title", "EditMe", "ClassID", first, "BigClass", top, "ClassName", "EditFirst" + edit, "AddIp", "10.1.1.1",
                "AddTime", "2026-04-01 10:11:00", "Content", "a<br>b");
            Browser b = site.Admin();

            // ClassID 999999 matches no category, yet the edit form still loads with the item's
            // title.
            int lost = site.Insert(table, "Title", "LostClass", "ClassID", 999999);
            Assert.Contains("value=\"LostClass\"", b.Get("admin/" + edit + ".aspx?Id=" + lost));

            string form = b.Get("admin/" + edit + ".aspx?Id=" + id);
            Assert.Contains("<option selected=\"selected\" value=\"" + first + "\">", form);
            Assert.Contains("10.1.1.1", form);
            // Only the category dropdown posts back here, without Button1, and that alone already
            // rewrites ClassID, ClassName and BigClass; BigClass comes out as top, the parent of
            // the new category.
            string moved = b.PostForm("admin/" + edit + ".aspx?Id=" + id, form, "__EVENTTARGET", "Thec", "Thec", second.ToString(),
                "TextBox1", "", "TextBox2", "EditMe", "TextBox3", "", "TextBox4", "", "TextBox5", "", "TextBox7", "", "TextBox8", "2026/4/1 10:11:00", "TextBox9", "0", "TextBox10", "0");
            Assert.Equal((long)second, Field(table, "ClassID", id));
            Assert.Equal("EditSecond" + edit, Field(table, "ClassName", id));
            Assert.Equal((long)top, Field(table, "BigClass", id));

            form = b.Get("admin/" + edit + ".aspx?Id=" + id);
            // A multipart post with a three-byte file named pic.gif and every field filled,
            // submitted with Button1.
            string saved = b.Upload("admin/" + edit + ".aspx?Id=" + id, "FilesToUp", "pic.gif", new byte[] { 71, 73, 70 },
                "Thec", second.ToString(), "TextBox1", "NewArea", "TextBox2", "Edited", "TextBox3", "x\r\ny", "TextBox4", "f4", "TextBox5", "f5",
                "TextBox7", "someone", "TextBox8", "2026/5/6 7:08:09", "TextBox9", "42", "TextBox10", "7", "Button1", "保存");
            Assert.Contains("恭喜您，修改成功！", saved);
            Assert.Equal("Edited", Field(table, "Title", id));
            Assert.Equal("NewArea", Field(table, "TheArea", id));
            // A CRLF typed in TextBox3 is stored as <br>.
            Assert.Equal("x<br>y", Field(table, "Content", id));
            Assert.Equal("f4", Field(table, field4, id));
            Assert.Equal("f5", Field(table, field5, id));
            Assert.Equal("someone", Field(table, "AddUser", id));
            // The slash-form date typed in TextBox8 is stored as yyyy-MM-dd HH:mm:ss text, the
            // form ToDbValue writes for a DateTime and for a date string alike.
            Assert.Equal("2026-05-06 07:08:09", Field(table, "AddTime", id));
            Assert.Equal(42L, Field(table, "Views", id));
            // ToString lets one check cover the field10 column of both tables, whether it holds
            // the number 7 or the text "7".
            Assert.Equal("7", Field(table, field10, id).ToString());
            // An uploaded picture goes under upload/, then a two-digit folder and a numeric file
            // name, and keeps its .gif extension.
            Assert.Matches(@"^upload/\d\d/\d+\.gif$", (string)Field(table, "PicPath", id));
            // Read back, the stored ISO date shows in the form in its slash form again.
            Assert.Contains("value=\"2026/5/6 7:08:09\"", b.Get("admin/" + edit + ".aspx?Id=" + id));

            // A .bmp file is refused with the jpg-or-gif message, and the unchanged Title below
            // shows nothing else from that post was saved.
            Assert.Contains("文件类型只能是jpg或者gif", b.Upload("admin/" + edit + ".aspx?Id=" + id, "FilesToUp", "pic.bmp", new byte[] { 1 },
                "Thec", second.ToString(), "TextBox2", "NotSaved", "TextBox8", "2026/5/6 7:08:09", "TextBox9", "1", "TextBox10", "1", "Button1", "保存"));
            Assert.Equal("Edited", Field(table, "Title", id));
        }

        [Fact]
        public void TourSpotsAreAddedEditedAndDeleted()
        {
            Browser b = site.Admin();
            // Field names and values alternate; Thec picks the area by its text, and the CRLF in
            // TextBox6 should come back as <br>.
            string[] fields = { "TextBox1", "AdminSpot", "Thec", "东区", "TextBox2", "Road 1", "TextBox3", "123", "TextBox4", "10", "TextBox5", "Bus", "TextBox6", "l1\r\nl2", "TextBox7", "5", "Button1", "保存" };
            b.Upload("admin/addtour.aspx", "FilesToUp", "spot.jpg", new byte[] { 1, 2 }, fields);
            Assert.Equal("/admin/tour.aspx", b.Path);
            int id = Convert.ToInt32(site.Scalar("select Id from Nt_Tour where Title='AdminSpot'"));
            Assert.Equal("东区", Field("Nt_Tour", "TheArea", id));
            Assert.Equal("l1<br>l2", Field("Nt_Tour", "Content", id));
            Assert.Matches(@"^upload/\d\d/\d+\.jpg$", (string)Field("Nt_Tour", "PicPath", id));
            Assert.Contains("AdminSpot</a>", b.Get("admin/tour.aspx"));
            // An empty file name with no bytes means no picture, so the spot gets
            // images/nopic.gif.
            b.Upload("admin/addtour.aspx", "FilesToUp", "", null, "TextBox1", "BareSpot", "Thec", "东区", "TextBox6", "c", "TextBox7", "0", "Button1", "保存");
            int bare = Convert.ToInt32(site.Scalar("select Id from Nt_Tour where Title='BareSpot'"));
            Assert.Equal("images/nopic.gif", Field("Nt_Tour", "PicPath", bare));

            string form = b.Get("admin/addtour.aspx?Id=" + id);
            Assert.Contains("value=\"Road 1\"", form);
            // Editing without a new file keeps the upload/ picture saved when the spot was added.
            b.Upload("admin/addtour.aspx?Id=" + id, "FilesToUp", "", null, "TextBox1", "AdminSpot2", "Thec", "西区", "TextBox2", "Road 2", "TextBox3", "1", "TextBox4", "0",
                "TextBox5", "Walk", "TextBox6", "c", "TextBox7", "9", "Button1", "保存");
            Assert.Equal("AdminSpot2", Field("Nt_Tour", "Title", id));
            Assert.Equal("西区", Field("Nt_Tour", "TheArea", id));
            Assert.Matches(@"^upload/", (string)Field("Nt_Tour", "PicPath", id));

            b.Get("admin/tour.aspx");
            b.Get("admin/tour.aspx?act=del&Id=" + id);
            Assert.Equal(0L, Count("Nt_Tour", id));
        }

        [Fact]
        public void MembersAreListedSearchedEditedAndDeleted()
        {
            // Member A starts with the password old, stored as Site.Hash("old"), which lets the
            // checks below tell whether the stored hash changed.
            int a = site.Insert("Nt_Member", "UserName", "AdmMemberA", "UserPass", Site.Hash("old"), "UserPoint", 3, "Email", "a@x.com");
            int c = site.Insert("Nt_Member", "UserName", "AdmMemberC", "UserPoint", 1);
            int d = site.Insert("Nt_Member", "UserName", "AdmMemberD", "UserPoint", 1);
            Browser b = site.Admin();
            Assert.Contains("AdmMemberA", b.Get("admin/member.aspx"));
            string found = b.Get("admin/member.aspx?act=search&st=UserName&kwd=AdmMemberA");
            Assert.Contains("AdmMemberA", found);
            Assert.DoesNotContain("AdmMemberC", found);

            string form = b.Get("admin/user.aspx?Id=" + a);
            Assert.Contains("value=\"a@x.com\"", form);
            // With TextBox3, the e-mail, empty the form is refused as incomplete; TextBox2 is
            // empty in the accepted post that follows too, so it is the e-mail that is required.
            Assert.Contains("请输入完整的信息！", b.PostForm("admin/user.aspx?Id=" + a, form, "TextBox1", "AdmMemberA", "TextBox2", "", "TextBox3", "", "TextBox4", "3", "Button1", "保存"));
            // An empty TextBox2 leaves the password hash alone, and TextBox6 is stored
            // HTML-encoded, as the checks after it show.
            b.PostForm("admin/user.aspx?Id=" + a, form, "TextBox1", "AdmMemberB", "TextBox2", "", "TextBox3", "b@x.com", "TextBox4", "99",
                "TextBox5", "AdT", "TextBox6", "<i>", "TextBox7", "http://b.example/", "Button1", "保存");
            Assert.Equal("AdmMemberB", Field("Nt_Member", "UserName", a));
            Assert.Equal(99L, Field("Nt_Member", "UserPoint", a));
            Assert.Equal(Site.Hash("old"), Field("Nt_Member", "UserPass", a));
            Assert.Equal("&lt;i&gt;", Field("Nt_Member", "AdsContent", a));
            // A non-empty TextBox2 replaces the hash with that of the new password.
            b.PostForm("admin/user.aspx?Id=" + a, form, "TextBox1", "AdmMemberB", "TextBox2", "newer", "TextBox3", "b@x.com", "TextBox4", "99", "Button1", "保存");
            Assert.Equal(Site.Hash("newer"), Field("Nt_Member", "UserPass", a));

            b.Get("admin/member.aspx");
            b.Get("admin/user.aspx?act=del&Id=" + a);
            Assert.Equal(0L, Count("Nt_Member", a));
            // Here delcheck gets each Id as a parameter of its own rather than as one
            // comma-separated value.
            b.Get("admin/user.aspx?act=delcheck&Id=" + c + "&Id=" + d);
            Assert.Equal(0L, Count("Nt_Member", c) + Count("Nt_Member", d));
        }

        [Fact]
        public void MemberAdsAreApprovedWithdrawnAndCleared()
        {
            // AdsShTF 0 means the ad waits for approval; the large UserPoint gives a number that
            // is easy to look for on the home page later.
            int id = site.Insert("Nt_Member", "UserName", "AdsMod", "UserPoint", 500000, "AdsTitle", "ModeratedAd", "AdsContent", "c", "AdsUrl", "http://m.example/", "AdsShTF", 0);
            // A member with an empty AdsTitle has no ad and must stay off the ads list.
            site.Insert("Nt_Member", "UserName", "NoAd", "AdsTitle", "");
            Browser b = site.Admin();
            string list = b.Get("admin/freeads.aspx");
            Assert.Contains("ModeratedAd", list);
            Assert.DoesNotContain(">NoAd<", list);
            Assert.Contains("ModeratedAd", b.Get("admin/freeads.aspx?act=search&st=UserName&kwd=AdsMod"));

            Browser visitor = new Browser(site);
            // An unapproved ad is absent from the home page; Sh flips like the sh links above, 0
            // approving and 1 withdrawing.
            Assert.DoesNotContain("ModeratedAd", visitor.Get(""));
            b.Get("admin/freeads.aspx");
            b.Get("admin/freeads.aspx?act=sh&Id=" + id + "&Sh=0");
            Assert.Contains("ModeratedAd", visitor.Get(""));
            b.Get("admin/freeads.aspx?act=sh&Id=" + id + "&Sh=1");
            Assert.DoesNotContain("ModeratedAd", visitor.Get(""));

            // Cleared while approved: no empty entry on the home page.
            b.Get("admin/freeads.aspx?act=sh&Id=" + id + "&Sh=0");
            // del clears the ad rather than the member: the row stays and AdsTitle reads as an
            // empty string.
            b.Get("admin/freeads.aspx?act=del&Id=" + id);
            Assert.Equal("", Field("Nt_Member", "AdsTitle", id));
            // The balance 500000 belongs only to this member, so it serves as the marker for any
            // entry built from the cleared ad.
            Assert.DoesNotContain("剩余积分：500000", visitor.Get(""));
            Assert.DoesNotContain("ModeratedAd", b.Get("admin/freeads.aspx"));
        }

        [Fact]
        public void PointLogListsClicksAndSearchesByMember()
        {
            // One click-in row and one click-out row for two member numbers; ClcikNum is the
            // column name as the tables have it.
            site.InsertInto("union", "Nt_ClickIn", "UserID", 880001, "ClcikNum", 3, "AddPoint", 15, "ClickIP", "10.0.0.1", "TheDate", "2026-03-04");
            site.InsertInto("union", "Nt_ClickOut", "UserID", 880002, "ClcikNum", 2, "AddPoint", -2, "ClickIP", "10.0.0.2", "TheDate", "2026-03-05");
            Browser b = site.Admin();
            string all = b.Get("admin/point.aspx");
            // Click-ins show in green with 点入 and click-outs in red with 点出; the date cell is
            // expected as 2026/3/4 followed by a space.
            Assert.Contains("<td>880001</td><td>2026/3/4 </td><td><font color=green>点入</font></td><td>3</td><td>15</td>", all);
            Assert.Contains("<td>880002</td><td>2026/3/5 </td><td><font color=red>点出</font></td>", all);
            string one = b.Get("admin/point.aspx?act=search&kwd=880002");
            Assert.Contains("880002", one);
            Assert.DoesNotContain("880001", one);
            // An empty search keyword lists every row again.
            Assert.Contains("<td>880001</td>", b.Get("admin/point.aspx?act=search&kwd="));
        }

        [Theory]
        [InlineData("reinfo", "Nt_ReInfo")]
        [InlineData("reshop", "Nt_ReShop")]
        [InlineData("retour", "Nt_ReTour")]
        public void CommentsAreListedSearchedAndDeleted(string page, string table)
        {
            // Four comments share one InfoTitle so the final count can find the survivors: one del
            // and a two-Id delcheck leave exactly one.
            int[] ids = Enumerable.Range(1, 4).Select(i => site.Insert(table, "InfoID", 1, "InfoTitle", "Remarked" + page, "Content", page + "Remark" + i, "AddIp", "10.2.3.4")).ToArray();
            Browser b = site.Admin();
            Assert.Contains(page + "Remark4", b.Get("admin/" + page + ".aspx"));
            string found = b.Get("admin/" + page + ".aspx?act=search&st=Content&kwd=" + page + "Remark2");
            Assert.Contains(page + "Remark2", found);
            Assert.DoesNotContain(page + "Remark3", found);
            // A search without a keyword returns to the plain list, as on the info and shop lists.
            b.Get("admin/" + page + ".aspx?act=search");
            Assert.Equal("/admin/" + page + ".aspx", b.Path);

            b.Get("admin/" + page + ".aspx");
            b.Get("admin/" + page + ".aspx?act=del&Id=" + ids[0]);
            Assert.Equal("/admin/" + page + ".aspx", b.Path);
            b.Get("admin/" + page + ".aspx?act=delcheck&Id=" + ids[1] + "&Id=" + ids[2]);
            Assert.Equal(1L, site.Scalar("select count(*) from " + table + " where InfoTitle=$1", "Remarked" + page));

            // A keyword of two words stays whole in the page links.
            for (int i = 0; i < 17; i++) site.Insert(table, "InfoID", 1, "Content", page + " sale", "AddIp", "10.2.3.4");
            // As above, seventeen rows force page links, and those links must carry the two-word
            // keyword joined by +.
            Assert.Contains("kwd=" + page + "+sale&", b.Get("admin/" + page + ".aspx?act=search&st=Content&kwd=" + page + "%20sale"));
        }

        [Fact]
        public void ModerationPagesSendAVisitorToSignIn()
        {
            Browser b = new Browser(site);
            int member = site.Insert("Nt_Member", "UserName", "KeptMember");
            // Every moderation page, a delete link among them, is requested without signing in,
            // and each must land on the login page.
            foreach (string page in new[] { "info.aspx?t=0", "edit.aspx?Id=1", "shop.aspx?t=0", "xiugai.aspx?Id=1", "tour.aspx", "addtour.aspx", "member.aspx", "user.aspx?Id=" + member, "user.aspx?act=del&Id=" + member, "freeads.aspx", "point.aspx", "reinfo.aspx", "reshop.aspx", "retour.aspx" })
            {
                b.Get("admin/" + page);
                Assert.Equal("/admin/login.aspx", b.Path);
            }
            // The member still exists, so the delete request made while signed out did nothing.
            Assert.Equal(1L, Count("Nt_Member", member));
        }
    }
}
