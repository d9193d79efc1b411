/*
 * Public page for posting a new Nt_Shop entry. A visitor without a non-empty NtMember cookie gets
 * a sign-in frame instead. Without action=save the page fills the add.htm template with a city
 * picker from city.config and a two-level category picker from Nt_Type; with action=save it first
 * checks the client IP against the ban list, then inserts the posted fields with ShTF 0 under the
 * cookie's name and redirects to the new entry's view page.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Text;

namespace SeldeNo.aspx
{
    /// <summary>
    /// add 的摘要说明。
    /// </summary>
    public class add : System.Web.UI.Page
    {
        protected Literal LiteralInfo;
        protected HtmlInputFile FilePhoto;
        
        private void Page_Load(object sender, System.EventArgs e)
        {
            string userInfo = "";
            if (Request.Cookies["NtMember"] != null)
            {
                // The URL-decoded cookie value is what gets stored as the entry's AddUser.
                userInfo = Server.UrlDecode(Request.Cookies["NtMember"].Value);
            }
            if (userInfo == "")
            {
                Response.Write("<iframe marginWidth='0' name='main' marginHeight='0' src='user/signin.aspx' frameBorder='0' width='550' scrolling='no' height='360'></iframe>");
                // End stops the page here so neither the form nor a save is processed.
                Response.End();
            }
            string action = Request["action"];
            if (action == "save")
            {
                string kickIP = NtPublic.KickIP(Request.UserHostAddress);
                // KickIP answers with the string "1" for a banned address; the alert then sends
                // the browser back one page.
                if (kickIP == "1")
                {
                    Response.Write("<script>alert('对不起，您的IP【" + Request.UserHostAddress + "】已经被禁止发布信息！');javascript:history.go(-1)</script>");
                    Response.End();
                }
                SaveInfos();
            }
            else
            {
                ReadTemplet();
            }
        }
        //////初始化读取模板
        public void ReadTemplet()
        {
            string ViewData = NtToHtml.ReadTemplate("../templets/add.htm", System.Text.Encoding.GetEncoding("gb2312"));
            // Every occurrence of each marker is replaced; a template lacking a marker is left
            // unchanged there.
            ViewData = ViewData.Replace("[$NT_CityList$]", GetCity());
            ViewData = ViewData.Replace("[$NT_ClassList$]", GetPostClass());
            LiteralInfo.Text = ViewData;
        }
        //////对联动菜单类别初始化函数
        public static string GetPostClass()
        {
            string AOption = "";
            string MyConn = NtConn.GetConnString();
            OleDbConnection myConnection = new OleDbConnection();
            myConnection.ConnectionString = MyConn;
            // Top-level categories have FId 0; each one's children are the rows whose FId equals
            // its Id.
            string sql = "select * from Nt_Type where FId=0 order by TheLoc,Id";
            OleDbCommand myCommand = new OleDbCommand(sql, myConnection);
            myCommand.Connection.Open();
            OleDbDataReader dr = myCommand.ExecuteReader();
            while (dr.Read())
            {
                AOption = AOption + "<b>" + dr["ClassName"].ToString() + "</b></a><br>";
                string sId = dr["Id"].ToString();
                // A second connection is opened for the children because the outer reader still
                // holds the first one open.
                OleDbConnection myConnection1 = new OleDbConnection();
                myConnection1.ConnectionString = MyConn;
                string sql2 = "select * from Nt_Type where FId=" + sId + " order by TheLoc,Id";
                OleDbCommand myCommand2 = new OleDbCommand(sql2, myConnection1);
                myCommand2.Connection.Open();
                OleDbDataReader dr2 = myCommand2.ExecuteReader();
                while (dr2.Read())
                {
                    string scName = dr2["ClassName"].ToString();
                    string ssId = dr2["Id"].ToString();
                    // Each child becomes a link calling sel_class with the parent Id, the child
                    // name and the child Id.
                    AOption = AOption + "<a href=javascript:sel_class('" + sId + "','" + scName + "'," + ssId + ")>" + scName + "</a> ";
                }
                myCommand2.Connection.Close();
                AOption = AOption + "<br>";
            }
            myCommand.Connection.Close();
            return AOption;
        }
        /////对联动菜单城市初始化函数
        public string GetCity()
        {
            string AOption = "";
            string CityConfig = NtToHtml.ReadTemplate("../config/city.config", System.Text.Encoding.GetEncoding("gb2312"));
            // city.config holds one city per CRLF-separated line; line i becomes a link that calls
            // sel_area with the name and the span a{i}, e.g. the second line gets span a1.
            string[] CitySplit = System.Text.RegularExpressions.Regex.Split(CityConfig, "\r\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            for (int i = 0; i < CitySplit.Length; i++)
            {
                AOption = AOption + "<a href=javascript:sel_area('" + CitySplit[i] + "',a" + i + ")><span Id=a" + i + ">" + CitySplit[i] + "</span></a> ";

            }

            return (AOption);

        }

        public void SaveInfos()
        {
            string userInfo = "";
            if (Request.Cookies["NtMember"] != null)
            {
                userInfo = Server.UrlDecode(Request.Cookies["NtMember"].Value);
            }
            // Only Title and Content pass through ReWords, which escapes markup, strips single
            // quotes and masks configured words; the other fields are stored as posted.
            string Title = NtPublic.ReWords(Request.Form["Title"]);
            string PicPath = Request.Form["PicPath"];
            string Content = NtPublic.ReWords(Request.Form["Content"]);
            string Address = Request.Form["Address"];
            string LxTel = Request.Form["LxTel"];
            string TheArea = Request.Form["TheArea"];
            string BigClass = Request.Form["BigClass"];
            string ClassName = Request.Form["ClassName"];
            string ClassID = Request.Form["ClassID"];
            string OpenTime = Request.Form["OpenTime"];
            string ShTF = "0";
            string AddIp = Request.UserHostAddress;
            string MyConn = NtConn.GetConnString();
            OleDbConnection myConnection = new OleDbConnection();
            myConnection.ConnectionString = MyConn;
            string strConn = "insert into Nt_Shop (Title,TheArea,BigClass,ClassID,ClassName,PicPath,Content,Address,LxTel,OpenTime,ShTF,AddUser,AddIp)";
            strConn = strConn + " values (?,?,?,?,?,?,?,?,?,?,?,?,?)";
            // The thirteen parameters are bound by position, so they follow the column order of
            // the insert list.
            OleDbCommand InsertCmd = new OleDbCommand(strConn, myConnection);
            InsertCmd.Parameters.AddWithValue("@Title", DbText(Title));
            InsertCmd.Parameters.AddWithValue("@TheArea", DbText(TheArea));
            InsertCmd.Parameters.AddWithValue("@BigClass", DbText(BigClass));
            InsertCmd.Parameters.AddWithValue("@ClassID", DbText(ClassID));
            InsertCmd.Parameters.AddWithValue("@ClassName", DbText(ClassName));
            InsertCmd.Parameters.AddWithValue("@PicPath", DbText(PicPath));
            InsertCmd.Parameters.AddWithValue("@Content", DbText(Content));
            InsertCmd.Parameters.AddWithValue("@Address", DbText(Address));
            InsertCmd.Parameters.AddWithValue("@LxTel", DbText(LxTel));
            InsertCmd.Parameters.AddWithValue("@OpenTime", DbText(OpenTime));
            InsertCmd.Parameters.AddWithValue("@ShTF", ShTF);
            InsertCmd.Parameters.AddWithValue("@AddUser", DbText(userInfo));
            InsertCmd.Parameters.AddWithValue("@AddIp", DbText(AddIp));
            InsertCmd.Connection.Open();
            InsertCmd.ExecuteNonQuery();
            InsertCmd.Connection.Close();
            myConnection.Close();
            // Runs after the connection is closed; it looks up the inserted row by its author and
            // redirects.
            GetNewInfoId();
        }

        private static string DbText(string value)
        {
            // A missing form field is stored as empty text rather than bound as a null value.
            return value == null ? "" : value;
        }

        public void GetNewInfoId()
        {
            string MyConn = NtConn.GetConnString();
            OleDbConnection myConnection = new OleDbConnection();
            myConnection.ConnectionString = MyConn;
            // The row with the largest Id for this AddUser is taken as the entry just saved.
            string sql = "select top 1 Id from Nt_Shop where AddUser=? order by Id desc";
            OleDbCommand myCommand = new OleDbCommand(sql, myConnection);
            myCommand.Parameters.AddWithValue("@AddUser", Server.UrlDecode(Request.Cookies["NtMember"].Value));
            myCommand.Connection.Open();
            OleDbDataReader dr = myCommand.ExecuteReader();
            if (dr.Read())
                Response.Redirect("../view-" + dr["Id"].ToString() + ".aspx", false);
            else
                Response.Redirect("../index.aspx", false);
           
            myCommand.Connection.Close();
        }


		#region Web 窗体设计器生成的代码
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
