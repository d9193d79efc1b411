using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Text.RegularExpressions;

namespace SeldeNo
{
    public class WebForm1 : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Repeater HotInfo;
        protected System.Web.UI.WebControls.Repeater NewInfo;
        protected System.Web.UI.WebControls.Literal LiteralInfo;

        #region 页面加载
        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!this.Page.IsPostBack)
                ReadTemplet();
        }
        #endregion

        #region 读模板
        public void ReadTemplet()
        {
            string TopTemplate = NtToHtml.ReadTemplate("../templets/top.htm", System.Text.Encoding.GetEncoding("gb2312"));//页头模板
            string DownTemplate = NtToHtml.ReadTemplate("../templets/down.htm", System.Text.Encoding.GetEncoding("gb2312"));//页尾模板
            string temp = NtToHtml.ReadTemplate("../templets/index.htm", System.Text.Encoding.GetEncoding("gb2312"));//内容页面模板
            // Header and footer go in first, so list placeholders that appear inside them are
            // filled by the replacements that follow.
            temp = temp.Replace("[$NT_Top$]", TopTemplate);//替换页头
            temp = temp.Replace("[$NT_Down$]", DownTemplate);//替换页尾
            // TjInfo, IndexInfo, IndexShop and NewShop each return an empty string when their
            // query finds no rows, leaving that slot blank.
            temp = temp.Replace("[$NT_TjInfo$]", TjInfo());
            temp = temp.Replace("[$NT_HotInfo$]", IndexInfo("0"));
            temp = temp.Replace("[$NT_NewInfo$]", IndexInfo("1"));
            temp = temp.Replace("[$NT_TjShop$]", IndexShop());
            temp = temp.Replace("[$NT_NewShop$]", NewShop());
            temp = temp.Replace("[$NT_FreeAds$]", NtPublic.FreeAds());
            temp = temp.Replace("[$NT_Links$]", Links());

            LiteralInfo.Text = NtConn.CopyRight(temp);
        }
        #endregion

        #region 前台信息展示
        /// <summary>
        /// With "0" it ranks approved records added recently by Digs, higher Id breaking ties; any
        /// other value gives the twelve most recently added. Each entry shows its Digs count.
        /// </summary>
        public string IndexInfo(string ThisId)
        {
            string TempInfo = "";
            //初始化数据库连接
            string MyConn = NtConn.GetConnString();//数据库连接
            System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection();
            myConnection.ConnectionString = MyConn;
            string mySelectQuery = "";
            // datediff('d', AddTime, date()) < 8 keeps records whose add date falls between seven
            // days before today and today.
            if (ThisId == "0")
                mySelectQuery = "select top 12 * from Nt_Info where ShTF=1 and datediff('d',AddTime,date())<8 order by Digs desc,Id desc";
            else
                mySelectQuery = "select top 12 * from Nt_Info where ShTF=1 order by AddTime desc,Id desc";
            System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(mySelectQuery, myConnection);
            myCommand.Connection.Open();
            System.Data.OleDb.OleDbDataReader myData = myCommand.ExecuteReader();
            while (myData.Read())
            {
                string T = myData["Title"].ToString();
                // Substring(0, 20) keeps the first 20 characters, so a 25-character title shows 20
                // and its link still points at the record's show page.
                if (T.Length > 20)
                {
                    TempInfo = TempInfo + "<li><a href=show-" + myData["Id"] + ".aspx target=_blank>" + T.Substring(0, 20) + "</a> 指数：" + myData["Digs"] + "</li>";
                }
                else
                {
                    TempInfo = TempInfo + "<li><a href=show-" + myData["Id"] + ".aspx target=_blank>" + T + "</a> 指数：" + myData["Digs"] + "</li>";
                }
            }
            myCommand.Connection.Close();

            return TempInfo;
        }
        #endregion

        #region 推荐信息
        /// <summary>
        /// Takes seven approved records with higher TjTF values first and newest first within each
        /// value; titles are cut to 12 characters.
        /// </summary>
        public string TjInfo()
        {
            string TempInfo = "";
            //初始化数据库连接
            string MyConn = NtConn.GetConnString();//数据库连接
            System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection();
            myConnection.ConnectionString = MyConn;
            string mySelectQuery = "select top 7 * from Nt_Info where ShTF=1 order by TjTF desc,AddTime desc";
            System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(mySelectQuery, myConnection);
            myCommand.Connection.Open();
            System.Data.OleDb.OleDbDataReader myData = myCommand.ExecuteReader();
            while (myData.Read())
            {
                string T = myData["Title"].ToString();
                if (T.Length > 12)
                {
                    TempInfo = TempInfo + "<li><a href='show-" + myData["Id"] + ".aspx' target=_blank>" + T.Substring(0, 12) + "</a></li>";
                }
                else
                {
                    TempInfo = TempInfo + "<li><a href='show-" + myData["Id"] + ".aspx' target=_blank>" + T + "</a></li>";
                }
            }
            myCommand.Connection.Close();
            return TempInfo;
        }
        #endregion

        #region 推荐商家
        /// <summary>
        /// Same ordering over Nt_Shop for five entries, each a 120 by 80 picture above a title cut
        /// to 10 characters.
        /// </summary>
        public string IndexShop()
        {
            string TempInfo = "";
            //初始化数据库连接
            string MyConn = NtConn.GetConnString();//数据库连接
            System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection();
            myConnection.ConnectionString = MyConn;
            string mySelectQuery = "select top 5 * from Nt_Shop where ShTF=1 order by TjTF desc,AddTime desc";
            System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(mySelectQuery, myConnection);
            myCommand.Connection.Open();
            System.Data.OleDb.OleDbDataReader myData = myCommand.ExecuteReader();
            while (myData.Read())
            {
                string T = myData["Title"].ToString();
                if (T.Length > 10)
                {
                    TempInfo = TempInfo + "<li><a href='view-" + myData["Id"] + ".aspx' target=_blank><img src='" + myData["PicPath"] + "' width='120' height='80' /><br>" + T.Substring(0, 10) + "</a></li>";
                }
                else
                {
                    TempInfo = TempInfo + "<li><a href='view-" + myData["Id"] + ".aspx' target=_blank><img src='" + myData["PicPath"] + "' width='120' height='80' /><br>" + T + "</a></li>";
                }
            }
            myCommand.Connection.Close();
            return TempInfo;
        }
        #endregion

        #region 最新商家
        /// <summary>
        /// Lists the six approved shops with the highest Id, each with picture and title linked and
        /// its address below.
        /// </summary>
        public string NewShop()
        {
            string TempInfo = "";
            //初始化数据库连接
            string MyConn = NtConn.GetConnString();//数据库连接
            System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection();
            myConnection.ConnectionString = MyConn;
            string mySelectQuery = "select top 6 * from Nt_Shop where ShTF=1 order by Id desc";
            System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(mySelectQuery, myConnection);
            myCommand.Connection.Open();
            System.Data.OleDb.OleDbDataReader myData = myCommand.ExecuteReader();
            while (myData.Read())
            {
                // The address, not the title, is what gets cut to 20 characters here.
                string T = myData["Address"].ToString();
                if (T.Length > 20)
                {
                    TempInfo = TempInfo + "<li><a href='view-" + myData["Id"] + ".aspx' target=_blank><img src='" + myData["PicPath"] + "'/>" + myData["Title"] + "</a></a><br>" + T.Substring(0, 20) + "</li>";
                }
                else
                {
                    TempInfo = TempInfo + "<li><a href='view-" + myData["Id"] + ".aspx' target=_blank><img src='" + myData["PicPath"] + "'/>" + myData["Title"] + "</a><br>" + T + "</li>";
                }
            }
            myCommand.Connection.Close();
            return TempInfo;
        }
        #endregion

        #region 友情链接列表
        /// <summary>
        /// Reads ../config/link.config, one entry per line in the form text=target; lines without
        /// "=" are skipped, text after a second "=" is dropped, and every link is followed by a
        /// separator bar.
        /// </summary>
        public string Links()
        {
            string TempInfo = "";
            string WebXmlCode = NtToHtml.ReadTemplate("../config/link.config", System.Text.Encoding.GetEncoding("gb2312"));//读取栏目配置文件
            // Regex.Split uses \r\n as the pattern, so a file with bare line feeds is read as one
            // line.
            string[] StringArray = Regex.Split(WebXmlCode, "\r\n", RegexOptions.IgnoreCase);
            foreach (string s1 in StringArray)
            {
                string[] StringArray1 = Regex.Split(s1, "=", RegexOptions.IgnoreCase);
                if (StringArray1.Length < 2)
                    continue;
                // For a line "Home=index.aspx" StringArray1 is {"Home", "index.aspx"}, giving a
                // link labelled Home.
                TempInfo = TempInfo + "<a href=" + StringArray1[1] + " target=_blank>" + StringArray1[0] + "</a> | ";
            }
            return TempInfo;
        }
        #endregion

        #region Web 窗体设计器生成的代码
        /// <summary>
        /// Field initializers run for each page instance; the helpers above declare locals with the
        /// same names and use those instead.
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
