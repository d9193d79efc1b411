/*
 * Seeds infos, a shop, two member ads and a friend link into the shared site, then checks that the
 * home page renders each list and leaves out anything not yet approved. The site root and
 * index.aspx must return the same page.
 */
using Xunit;

namespace SeldeNo.Tests
{
    [Collection("site")]
    public class HomePageTests
    {
        readonly Site site;
        public HomePageTests(Site site) { this.site = site; }

        [Fact]
        public void HomePageShowsInfosShopsAdsAndLinks()
        {
            // Recommended, approved and given a large Digs, so it is expected in both the
            // recommended list and the hot list, with the score printed after the title as-is.
            int tj = site.Insert("Nt_Info", "Title", "HomeRecommended", "ShTF", 1, "TjTF", 1, "Digs", 100000);
            int fresh = site.Insert("Nt_Info", "Title", "HomeNewest", "ShTF", 1, "Digs", 2);
            // ShTF 0 keeps this info off the page even though TjTF is set; the second ad below is
            // held back the same way through AdsShTF 0.
            site.Insert("Nt_Info", "Title", "HomeWaiting", "ShTF", 0, "TjTF", 1);
            int shop = site.Insert("Nt_Shop", "Title", "HomeShop", "ShTF", 1, "TjTF", 1, "PicPath", "images/nopic.gif", "Address", "HomeStreet");
            site.Insert("Nt_Member", "UserName", "homead", "UserPoint", 77, "AdsTitle", "HomeAdShown", "AdsContent", "c", "AdsUrl", "http://a.example/", "AdsShTF", 1);
            site.Insert("Nt_Member", "UserName", "homead2", "UserPoint", 99, "AdsTitle", "HomeAdWaiting", "AdsContent", "c", "AdsUrl", "http://b.example/", "AdsShTF", 0);
            // The assert at the end expects the part before = as the link text and the part after
            // it as the href.
            site.Config("link.config", "HomeFriend=http://friend.example/", "");

            Browser b = new Browser(site);
            Assert.Equal(b.Get(""), b.Get("index.aspx"));
            string page = b.Get("");
            Assert.Matches("id=\"TjInfo\"><li><a href='show-" + tj + ".aspx'", page);
            Assert.Matches("id=\"HotInfo\"><li><a href=show-" + tj + ".aspx target=_blank>HomeRecommended</a> 指数：100000", page);
            Assert.Matches("id=\"NewInfo\"><li><a href=show-" + fresh + ".aspx target=_blank>HomeNewest", page);
            Assert.Matches("id=\"TjShop\"><li><a href='view-" + shop + ".aspx'", page);
            Assert.Matches("id=\"NewShop\"><li><a href='view-" + shop + ".aspx' target=_blank><img src='images/nopic.gif'/>HomeShop</a><br>HomeStreet", page);
            Assert.Matches("HomeAdShown</a></li>.*剩余积分：77", page);
            Assert.DoesNotContain("HomeAdWaiting", page);
            Assert.DoesNotContain("HomeWaiting", page);
            Assert.Contains("<a href=http://friend.example/ target=_blank>HomeFriend</a>", page);
        }
    }
}
