/*
 * Shared site helpers: NtConn builds the OleDb connection string and cleans or stamps text, and
 * NtPublic renders the top member ads, checks IPs against a ban list, escapes and filters posted
 * text, and signs a member name and id with a per-site HMAC key. Config lists are read through
 * NtToHtml.ReadTemplate with relative paths, so they are located relative to the page making the
 * call.
 */
using System;
using System.Text;
using System.Configuration;  
using System.Data.OleDb;
using System.Text.RegularExpressions;

namespace SeldeNo
{
/// <summary>
/// NtConn 的摘要说明
/// </summary>
public class NtConn
{
	public NtConn()
	{
	}

    public static string GetConnString()
    {
        // The mapped database file path is appended straight after the ConnStr setting and closed
        // with a semicolon, so ConnStr has to end where a file path is expected.
        return System.Configuration.ConfigurationSettings.AppSettings["ConnStr"] + System.Web.HttpContext.Current.Server.MapPath(System.Configuration.ConfigurationSettings.AppSettings["dbPath"]) +";";
    }

    public static String ReString(string objString)
    {
        // Removes the listed characters outright, e.g. "a'b=c" becomes "abc".
        objString = objString.Replace("%", "");
        objString = objString.Replace("'", "");
        objString = objString.Replace("=", "");
        objString = objString.Replace(">", "");
        objString = objString.Replace("<", "");
        objString = objString.Replace("+", "");
        objString = objString.Replace("&", "");
        objString = objString.Replace("\"", "");
        return (objString);
    }

    public static String CopyRight(string objString)
    {
        // Only an exact lower-case "</body>" is matched; every such occurrence gets the credit
        // line inserted before it.
        objString = objString.Replace("</body>", "<div style='text-align:center'><a href='http://www.portal.example' target='_blank'>Powered by SeldeNo 2.0</a></div>\r\n</body>");
        return (objString);
    }
}


    /// <summary>
    /// NtPublic 的摘要说明
    /// </summary>
    public class NtPublic
    {
        public NtPublic()
        {
        }

        //获得积分最高的前5条会员广告
        public static string FreeAds()
        {
            string AdsTxt = "";
            string MyConn = NtConn.GetConnString();
            OleDbConnection myConnection = new OleDbConnection();
            myConnection.ConnectionString = MyConn;
            // Five members with ads switched on and a non-empty title, highest UserPoint first,
            // ties broken by the higher Id.
            string sql = "select top 5 * from Nt_Member where AdsShTF=1 and len(AdsTitle)>0 order by UserPoint desc,Id desc";
            OleDbCommand myCommand = new OleDbCommand(sql, myConnection);
            myCommand.Connection.Open();
            OleDbDataReader dr = myCommand.ExecuteReader();
            while (dr.Read())
            {
                string sId = dr["Id"].ToString();
                string sUrl = dr["AdsUrl"].ToString();
                // Each member gives three list items: a title link and a clickable content item,
                // both going through user/ckout.aspx with the member id and ad URL, then the
                // remaining points.
                AdsTxt = AdsTxt + "<li><a href=user/ckout.aspx?id=" + sId + "&url=" + sUrl + " target=_blank>" + dr["AdsTitle"].ToString() + "</a></li>";
                AdsTxt = AdsTxt + "<li onclick=window.open('user/ckout.aspx?id=" + sId + "&url=" + sUrl + "')>" + dr["AdsContent"].ToString() + "</a></li>";
                AdsTxt = AdsTxt + "<li class=point>剩余积分：" + dr["UserPoint"].ToString() + "</li>";
            }
            myCommand.Connection.Close();
            return AdsTxt;
        }

        public static string KickIP(string UserIP)
        {
            string IpConfig = NtToHtml.ReadTemplate("../config/ip.config", System.Text.Encoding.GetEncoding("gb2312"));
            string returnString = "0";
            string[] IpSplit = Regex.Split(IpConfig, "\r\n", RegexOptions.IgnoreCase);
            for (int i = 0; i < IpSplit.Length; i++)
            {
                if (IpSplit[i].IndexOf("*") != -1)
                {
                    string tName = IpSplit[i].Replace("*", "");
                    if (UserIP.IndexOf(tName) != -1) returnString = "1";
                }
                else
                {
                    if (UserIP == IpSplit[i]) returnString = "1";
                }

            }


            return (returnString);

        }

        //会员 cookie 的签名密钥：App_Data/member.key，没有时生成，读一次
        static byte[] memberKey;
        public static byte[] MemberKey()
        {
            // The key is loaded once per application domain and kept in the static field; on first
            // use a missing App_Data/member.key is created with 32 random bytes.
            if (memberKey == null)
            {
                string file = System.IO.Path.Combine(System.Web.HttpRuntime.AppDomainAppPath, "App_Data", "member.key");
                if (!System.IO.File.Exists(file))
                {
                    byte[] bytes = new byte[32];
                    new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(bytes);
                    System.IO.File.WriteAllBytes(file, bytes);
                }
                memberKey = System.IO.File.ReadAllBytes(file);
            }
            return memberKey;
        }

        //会员 cookie 的签名：名字与编号以站点密钥计算
        public static string MemberSign(string name, string id)
        {
            byte[] hash = new System.Security.Cryptography.HMACSHA256(MemberKey()).ComputeHash(Encoding.UTF8.GetBytes(name + "|" + id));
            // The 32-byte HMAC-SHA256 of "name|id" comes out as 64 uppercase hex characters.
            return BitConverter.ToString(hash).Replace("-", "");
        }

        public static string ReWords(string str)
        {
            // Brackets are escaped before CRLF becomes <br>, so the inserted tag survives, e.g.
            // "a<b\r\nc" gives "a&lt;b<br>c".
            str = str.Replace("<", "&lt;");
            str = str.Replace(">", "&gt;");
            str = str.Replace("\r\n", "<br>");
            str=str.Replace("'","");
            string WordConfig = NtToHtml.ReadTemplate("../config/word.config", System.Text.Encoding.GetEncoding("gb2312"));
            string[] WordSplit = Regex.Split(WordConfig, "\r\n", RegexOptions.IgnoreCase);
            for (int i = 0; i < WordSplit.Length; i++)
            {
                // Each non-empty line of word.config is replaced by *** wherever it occurs in the
                // already-escaped text.
                if (WordSplit[i] != "")
                    str = str.Replace(WordSplit[i], "***");
            }


            return (str);

        }



    }
}
