/*
 * Renders a category listing: the class template, with category details and sub-category links
 * filled in, is cut at the list placeholder into LiteralTop and LiteralDown, and the InfoList
 * repeater between them is bound to one page of that category's approved Nt_Info records. Both
 * steps read the category from query value "t" and run only on the first load, not on postback.
 * RepeaterDataBind also reads the page number from "p" and builds the numbered pager and the
 * previous and next links.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SeldeNo
{
    public class _class : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.HyperLink lnkPrev;
        protected System.Web.UI.WebControls.HyperLink lnkAll;
        protected System.Web.UI.WebControls.Literal LiteralDown;
        protected System.Web.UI.WebControls.Literal LiteralTop;
        protected System.Web.UI.WebControls.Repeater InfoList;
        protected System.Web.UI.WebControls.Literal Literal;
        protected System.Web.UI.WebControls.HyperLink lnkNext;

        #region 页面加载
        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                ReadTemplet();//读模板
                RepeaterDataBind();//初始化数据库表中数据到Repeater控件
            }
        }
        #endregion
        #region 读模板
        public void ReadTemplet()
        {
            string TheId = NtConn.ReString(Request.QueryString["t"]);//栏目号
            string TopTemplate = NtToHtml.ReadTemplate("../templets/top.htm", System.Text.Encoding.GetEncoding("gb2312"));//页头模板
            string DownTemplate = NtToHtml.ReadTemplate("../templets/down.htm", System.Text.Encoding.GetEncoding("gb2312"));//页尾模板
            string temp = NtToHtml.ReadTemplate("../templets/class.htm", System.Text.Encoding.GetEncoding("gb2312"));//列表页面模板
            // ClassInfo runs before header and footer are spliced in, so its placeholders are
            // filled only in the class template itself, not in the text added afterwards.
            temp = ClassInfo(temp, TheId);
            temp = temp.Replace("[$NT_SmallClass$]", GetSmallClass(TheId));
            temp = temp.Replace("[$NT_FreeAds$]", NtPublic.FreeAds());
            temp = temp.Replace("[$NT_Top$]", TopTemplate);//替换页头
            temp = temp.Replace("[$NT_Down$]", DownTemplate);//替换页尾
            // The placeholder becomes a plain marker, and the case-insensitive split yields the
            // text before it as Splits[0] and after it as Splits[1]; the template must contain the
            // placeholder or Splits has one element, and text past a second marker is dropped.
            temp = temp.Replace("[$NT_InfoList$]", "NT_InfoList");//替换数据列表
            string[] Splits = System.Text.RegularExpressions.Regex.Split(temp, "NT_InfoList", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            temp = Splits[0];
            LiteralTop.Text = temp;//顶部
            LiteralDown.Text = NtConn.CopyRight(Splits[1]);//底部
        }
        #endregion
        #region 栏目标题
        /// <summary>
        /// Fills the name, keywords and description placeholders from the Nt_Class row with the
        /// given Id, or with a fixed not-found text when no row matches; the parameter shares the
        /// method's name and holds the template.
        /// </summary>
        public static string ClassInfo(string ClassInfo, string TheId)
        {
            string MyConn = NtConn.GetConnString();//数据库连接
            System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection();
            myConnection.ConnectionString = MyConn;
            string selectStr = "select * from Nt_Class where Id=?";
            System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(selectStr, myConnection);
            myCommand.Parameters.AddWithValue("@Id", TheId);
            myCommand.Connection.Open();
            System.Data.OleDb.OleDbDataReader myData = myCommand.ExecuteReader();
            if (myData.Read())
            {
                ClassInfo = ClassInfo.Replace("[$NT_ClassName$]", myData["ClassName"].ToString());
                ClassInfo = ClassInfo.Replace("[$NT_Keywords$]", myData["Keywords"].ToString());
                ClassInfo = ClassInfo.Replace("[$NT_Description$]", myData["Description"].ToString());
            }
            else
            {
                ClassInfo = ClassInfo.Replace("[$NT_ClassName$]", "没有此分类");
                ClassInfo = ClassInfo.Replace("[$NT_Keywords$]", "没有此分类");
                ClassInfo = ClassInfo.Replace("[$NT_Description$]", "没有此分类");
            }
            myCommand.Connection.Close();
            return ClassInfo;
        }
        #endregion
        #region 数据绑定
        private void RepeaterDataBind()
        {
            //栏目
            string TheId = NtConn.ReString(Request.QueryString["t"]);
            //初始化数据库连接
            string MyConn = NtConn.GetConnString();//数据库连接
            System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection();
            myConnection.ConnectionString = MyConn;
            // Takes up to 1000 approved records, newest first, whose BigClass or ClassID equals
            // the category; the same value is bound twice because OleDb matches the two ? marks by
            // position.
            string mySelectQuery = "select top 1000 * from Nt_Info where (BigClass=? or ClassID=?) and ShTF=1 order by AddTime desc";
            System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter(mySelectQuery, myConnection);
            myCommand.SelectCommand.Parameters.AddWithValue("@BigClass", TheId);
            myCommand.SelectCommand.Parameters.AddWithValue("@ClassID", TheId);
            DataSet myDataSet = new DataSet();
            myCommand.Fill(myDataSet);
            //分页
            PagedDataSource objPds = new PagedDataSource();
            objPds.DataSource = myDataSet.Tables[0].DefaultView;
            objPds.AllowPaging = true;
            // Ten rows per page over at most 1000 rows gives at most 100 pages.
            objPds.PageSize = 10;
            //分页定位
            int page;
            // Without p the first page is shown; the page number is 1-based while CurrentPageIndex
            // is 0-based, hence page - 1.
            if (Request.QueryString["p"] != null)
                page = Convert.ToInt32(Request.QueryString["p"]);
            else
                page = 1;
            objPds.CurrentPageIndex = page - 1;
            //页码代码
            for (int i = page - 4; i <= page + 4; i++)
            {
                // The loop covers page-4 to page+4; numbers below 1 reset the text, numbers past
                // the last page leave it as is, and the current page is shown without a link. With
                // page 2 of 5 the result is 1, 2 unlinked, 3, 4, 5.
                if (i < 1)
                    lnkAll.Text = "";
                else if (i > objPds.PageCount)
                    lnkAll.Text = lnkAll.Text;
                else if (i == page)
                {
                    lnkAll.Text += " <span class=thisPage>" + i + "</span> ";
                }
                else
                    lnkAll.Text += " <a href=class-" + TheId + "-" + i + ".aspx>" + i + "</a> ";
            }

            // Previous and next get a target here only when such a page exists, so on the first or
            // last page that link is not given one.
            if (!objPds.IsFirstPage)
                lnkPrev.NavigateUrl = "class-" + TheId + "-" + (page - 1) + ".aspx";
            if (!objPds.IsLastPage)
                lnkNext.NavigateUrl = "class-" + TheId + "-" + (page + 1) + ".aspx";
            InfoList.DataSource = objPds;
            InfoList.DataBind();
        }
        #endregion

        #region 直接上下级栏目
        /// <summary>
        /// Returns links to the direct children of the category, ordered by TheLoc then Id; when it
        /// has none, it looks up the category's parent FId and lists that parent's children, the
        /// category itself among them.
        /// </summary>
        public static string GetSmallClass(string TheId)
        {
            string TempClass = "";
            string MyConn = NtConn.GetConnString();//数据库连接
            System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection();
            myConnection.ConnectionString = MyConn;
            string selectStr = "select * from Nt_Class where FId=? order by TheLoc,Id";
            System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(selectStr, myConnection);
            myCommand.Parameters.AddWithValue("@FId", TheId);
            myCommand.Connection.Open();
            System.Data.OleDb.OleDbDataReader myData = myCommand.ExecuteReader();
            while (myData.Read())
            {
                TempClass = TempClass + "<li><a href=class-" + myData["Id"] + "-1.aspx>" + myData["ClassName"] + "</a></li>";
            }
            myCommand.Connection.Close();


            if (TempClass == "")
            {
                //初始子栏目
                string FId = "";
                string SelectStr_FId = "select FId from Nt_Class where Id=? order by TheLoc,Id";
                // All three commands use the same myConnection, so closing it through
                // myCommand.Connection closes the connection each later command opened.
                System.Data.OleDb.OleDbCommand myCommand_FId = new System.Data.OleDb.OleDbCommand(SelectStr_FId, myConnection);
                myCommand_FId.Parameters.AddWithValue("@Id", TheId);
                myCommand_FId.Connection.Open();
                System.Data.OleDb.OleDbDataReader myData_FId = myCommand_FId.ExecuteReader();
                // If the Id has no row, FId stays empty and the sibling query below runs with an
                // empty value.
                if (myData_FId.Read())
                    FId = myData_FId["FId"].ToString();
                myCommand.Connection.Close();

                string selectStr_Next = "select * from Nt_Class where FId=? order by TheLoc,Id";
                System.Data.OleDb.OleDbCommand myCommand_Next = new System.Data.OleDb.OleDbCommand(selectStr_Next, myConnection);
                myCommand_Next.Parameters.AddWithValue("@FId", FId);
                myCommand_Next.Connection.Open();
                System.Data.OleDb.OleDbDataReader myData_Next = myCommand_Next.ExecuteReader();
                while (myData_Next.Read())
                {
                    TempClass = TempClass + "<li><a href=class-" + myData_Next["Id"] + "-1.aspx>" + myData_Next["ClassName"] + "</a></li>";
                }
                myCommand.Connection.Close();
            }

            return TempClass;
        }
        #endregion

        #region 文字截取
        /// <summary>
        /// Removes each occurrence of the br tag text and then keeps at most len characters, so a
        /// value reading ab, the tag, then cdef with len 4 gives "abcd".
        /// </summary>
        public string CutStr(object str, int len)
        {
            str = str.ToString().Replace("<br>", "");
            if (str.ToString().Length > len)
                return str.ToString().Substring(0, len);
            else
                return str.ToString();
        }
        #endregion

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
