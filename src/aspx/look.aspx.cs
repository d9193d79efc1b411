/*
 * Shows one Nt_Tour record as a full page built from HTML templates, and stores comments posted
 * about it. A request whose action is "save" is first checked against the IP ban from
 * NtPublic.KickIP, then SaveInfos verifies the session check code and inserts into Nt_ReTour. Any
 * other request goes through ReadTemplet, which fills the look template from the record, adds the
 * comment list from ShowMsg and the same-area list from RelatedInfo, and then calls AddViews.
 * ReadTemplet and AddViews share the page's myConnection field, while the static helpers and
 * SaveInfos each open a connection of their own.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;

namespace SeldeNo.aspx
{
    public class look : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Literal LiteralInfo;

        #region 页面加载
        private void Page_Load(object sender, System.EventArgs e)
        {
            // Request[] looks the key up across query string, form, cookies and server variables,
            // so action may also arrive as a posted form field.
            string action = Request["action"];
            if (action == "save")
            {
                string KickIP = NtPublic.KickIP(Request.UserHostAddress);
                // A value of "1" means the caller's IP is banned; Response.End stops the request
                // here, so SaveInfos does not run.
                if (KickIP == "1")
                {
                    Response.Write("<script>alert('对不起，您的IP【" + Request.UserHostAddress + "】已经被禁止发布信息！');javascript:history.go(-1)</script>");
                    Response.End();
                }
                SaveInfos();
            }
            else
                ReadTemplet();
        }
        #endregion

        #region 读模板
        public void ReadTemplet()
        {
            string TheId = NtConn.ReString(Request.QueryString["Id"]);//信息号

            string TopTemplate = NtToHtml.ReadTemplate("../templets/top.htm", System.Text.Encoding.GetEncoding("gb2312"));//页头模板
            string DownTemplate = NtToHtml.ReadTemplate("../templets/down.htm", System.Text.Encoding.GetEncoding("gb2312"));//页尾模板
            string ShowTemplate = NtToHtml.ReadTemplate("../templets/look.htm", System.Text.Encoding.GetEncoding("gb2312"));//内容页面模板

            // Header and footer are spliced in before the record fields, so any record
            // placeholders they contain are filled by the replacements below as well.
            ShowTemplate = ShowTemplate.Replace("[$NT_Top$]", TopTemplate);//替换页头
            ShowTemplate = ShowTemplate.Replace("[$NT_Down$]", DownTemplate);//替换页尾

            // This is the page-level connection field, which AddViews reuses after this method has
            // closed it.
            myConnection.ConnectionString = MyConn;
            string selectStr = "select * from Nt_Tour where Id=?";
            System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(selectStr, myConnection);
            myCommand.Parameters.AddWithValue("@Id", TheId);
            myCommand.Connection.Open();
            System.Data.OleDb.OleDbDataReader myData = myCommand.ExecuteReader();
            if (myData.Read())
            {
                ShowTemplate = ShowTemplate.Replace("[$NT_Title$]", myData["Title"].ToString());
                ShowTemplate = ShowTemplate.Replace("[$NT_Tickets$]", myData["Tickets"].ToString());
                ShowTemplate = ShowTemplate.Replace("[$NT_Traffic$]", myData["Traffic"].ToString());
                ShowTemplate = ShowTemplate.Replace("[$NT_Views$]", myData["Views"].ToString());
                // The stored path "images/nopic.gif" marks a record without its own picture; the
                // ad snippet from ../ads/show.htm fills the picture slot instead.
                if (myData["PicPath"].ToString() == "images/nopic.gif")
                {
                    string AdsStr = NtToHtml.ReadTemplate("../ads/show.htm", System.Text.Encoding.GetEncoding("gb2312"));
                    ShowTemplate = ShowTemplate.Replace("[$NT_PicPath$]", AdsStr);
                }
                else
                {
                    ShowTemplate = ShowTemplate.Replace("[$NT_PicPath$]", "<a href='" + myData["PicPath"] + "' target='_blank'><img src=" + myData["PicPath"] + "></a>");
                }
                ShowTemplate = ShowTemplate.Replace("[$NT_Content$]", myData["Content"].ToString());
                ShowTemplate = ShowTemplate.Replace("[$NT_Address$]", myData["Address"].ToString());
                ShowTemplate = ShowTemplate.Replace("[$NT_LxTel$]", myData["LxTel"].ToString());
                ShowTemplate = ShowTemplate.Replace("[$NT_TheArea$]", myData["TheArea"].ToString());
                ShowTemplate = ShowTemplate.Replace("[$NT_InfoID$]", myData["Id"].ToString());
                // RelatedInfo is given this record's TheArea value, not its Id, and the list it
                // returns can include this record itself.
                ShowTemplate = ShowTemplate.Replace("[$NT_RelatedInfo$]", RelatedInfo(myData["TheArea"].ToString()));
            }
            else
            {
                myCommand.Connection.Close();
                // Response.Redirect ends the request, so for an unknown Id no comments are read
                // and Views is not increased.
                Response.Redirect("../index.aspx");
            }
            myCommand.Connection.Close();
            // ShowMsg and RelatedInfo open their own connections, so they do not depend on the
            // state of the page connection.
            ShowTemplate = ShowTemplate.Replace("[$NT_ShowMsg$]", ShowMsg(TheId));
            LiteralInfo.Text = NtConn.CopyRight(ShowTemplate);
            //点击率添加
            AddViews(TheId);
        }
        #endregion

        #region 保存留言信息
        public void SaveInfos()
        {
            // The posted code must equal the one kept in Session; a missing session value converts
            // to an empty string and is always rejected, even when the posted code is empty too.
            string RndNumber = Request.Form["TheCode"];
            string CheckCode = Convert.ToString(Session["CheckCode"]);
            if (RndNumber != CheckCode || CheckCode == "")
            {
                Response.Write("<script>alert('验证码输入错误！');javascript:history.go(-1)</script>");
            }
            else
            {
                // Clearing the stored code makes each code good for one post; posting again with
                // the same code fails the check above.
                Session["CheckCode"] = "";
                string InfoID = Request.Form["InfoID"];
                string InfoTitle = Request.Form["InfoTitle"];
                string Content = Request.Form["Content"];
                Content=NtPublic.ReWords(Content);
                string AddIp = Request.UserHostAddress;//添加者IP
                string MyConn = NtConn.GetConnString();//数据库连接
                System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection();
                myConnection.ConnectionString = MyConn;
                string insertCmd = "insert into Nt_ReTour (InfoID,InfoTitle,Content,AddIp)";
                insertCmd = insertCmd + " values (?,?,?,?)";
                System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(insertCmd, myConnection);
                // The ?? fallbacks store an absent form field as an empty string, and the four
                // values are bound in the order of the ? marks.
                myCommand.Parameters.AddWithValue("@InfoID", InfoID ?? "");
                myCommand.Parameters.AddWithValue("@InfoTitle", InfoTitle ?? "");
                myCommand.Parameters.AddWithValue("@Content", Content ?? "");
                myCommand.Parameters.AddWithValue("@AddIp", AddIp ?? "");
                myCommand.Connection.Open();
                myCommand.ExecuteNonQuery();
                myCommand.Connection.Close();
                myConnection.Close();
                // InfoID is URL-encoded for the return links; the meta tag sends the browser back
                // to the record's look page, at its #Re anchor, after three seconds.
                string ReturnId = HttpUtility.UrlEncode(InfoID ?? "");
                Response.Write("<meta http-equiv=refresh content=3;url=../look-" + ReturnId + ".aspx#Re>");
                Response.Write("<div align=center style=font-size:14px><br>恭喜您！您的留言已经发送成功！系统将在三秒钟后返回！</div>");
                Response.Write("<div align=center style=font-size:14px><br><a href=../look-" + ReturnId + ".aspx#Re>【马上返回】</a></div>");
            }
        }
        #endregion

        #region 读取留言信息
        /// <summary>
        /// Builds the HTML for every comment whose InfoId matches, numbered from 1 in the order the
        /// reader returns them; with no rows it returns a short no-comments notice instead.
        /// </summary>
        public static string ShowMsg(string TheId)
        {
            string Temp = "";
            int MsgNum = 1;

            string MyConn = NtConn.GetConnString();//数据库连接
            System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection();
            myConnection.ConnectionString = MyConn;
            string selectStr = "select * from Nt_ReTour where InfoId=?";
            System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(selectStr, myConnection);
            myCommand.Parameters.AddWithValue("@InfoId", TheId);
            myCommand.Connection.Open();
            System.Data.OleDb.OleDbDataReader myData = myCommand.ExecuteReader();
            while (myData.Read())
            {

                string TempIp = myData["AddIp"].ToString();
                // The IP is split on dots and colons and only its first two parts are shown, so
                // a.b.c.d is rendered as a.b.*.*.
                string[] myIp = TempIp.Split('.', ':');
                string ReIp = myIp[0] + "." + myIp[1] + ".*.*";
                Temp = Temp + "<div class=Ret>" + MsgNum + "楼：网友 " + ReIp + " 于 " + myData["AddTime"].ToString() + " 说：</div>\r\n";
                Temp = Temp + "<div class=Rec>" + myData["Content"].ToString() + "</div>\r\n";
                MsgNum++;
            }
            myCommand.Connection.Close();
            if (Temp == "")
                Temp = "&nbsp;暂时没有留言";
            return Temp;
        }
        #endregion

        #region 相关信息
        /// <summary>
        /// Lists up to ten Nt_Tour records from the area passed in, most viewed first, as links;
        /// titles longer than 14 characters are cut to their first 14, so a 20-character title
        /// shows 14. An area with no records gives an empty string.
        /// </summary>
        public static string RelatedInfo(string TheId)
        {
            string Temp = "";
            string MyConn = NtConn.GetConnString();//数据库连接
            System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection();
            myConnection.ConnectionString = MyConn;
            string selectStr = "select top 10 * from Nt_Tour where TheArea=? order by Views desc";
            System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(selectStr, myConnection);
            myCommand.Parameters.AddWithValue("@TheArea", TheId);
            myCommand.Connection.Open();
            System.Data.OleDb.OleDbDataReader myData = myCommand.ExecuteReader();
            while (myData.Read())
            {
                string T = myData["Title"].ToString();
                if (T.Length > 14)
                {
                    Temp = Temp + "<li>·<a href=look-" + myData["Id"] + ".aspx>" + T.Substring(0, 14) + "</a></li>";
                }
                else
                {
                    Temp = Temp + "<li>·<a href=look-" + myData["Id"] + ".aspx>" + T + "</a></li>";
                }
            }
            myCommand.Connection.Close();
            return Temp;
        }
        #endregion

        #region 点击率添加
        /// <summary>
        /// Adds one to Views of the Nt_Tour row with the given Id, reusing the page-level
        /// connection after setting its connection string again.
        /// </summary>
        public void AddViews(string TheId)
        {
            myConnection.ConnectionString = MyConn;
            string updateCmd_Views = "update Nt_Tour set Views=Views+1 where Id = ?";
            System.Data.OleDb.OleDbCommand myCommand1 = new System.Data.OleDb.OleDbCommand(updateCmd_Views, myConnection);
            myCommand1.Parameters.AddWithValue("@Id", TheId);
            myCommand1.Connection.Open();
            myCommand1.ExecuteNonQuery();
            myCommand1.Connection.Close();
        }
        #endregion

        #region Web 窗体设计器生成的代码
        /// <summary>
        /// These initializers run for each new page instance, so every request reads the connection
        /// string once and gets a fresh, unopened connection object.
        /// </summary>
        protected string MyConn = NtConn.GetConnString();//数据库连接
        protected System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection();
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {    
			this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

    }
}
