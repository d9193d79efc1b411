/*
 * Admin page that lists Nt_Tour rows, most-viewed first, sixteen per page with numbered page
 * links, and deletes a row when called with act=del. Page_Load turns away requests with no Manager
 * session value, then chooses between DataDel, which removes one row and returns to the referring
 * page, and RepeaterDataBind, which loads the whole table and lets PagedDataSource cut out the
 * requested page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

namespace SeldeNo.admin
{
	/// <summary>
	/// tour 的摘要说明。
	/// </summary>
	public class tour : System.Web.UI.Page
	{
        protected HyperLink lnkPrev;
        protected HyperLink lnkAll;
        protected HyperLink lnkNext;
        protected System.Web.UI.WebControls.Label RCount;
        protected System.Web.UI.WebControls.Label lblPageCount;
        protected HyperLink lnkFirst;
        protected HyperLink lnkLast;
        protected Repeater InfoList;
        protected string MyConn=NtConn.GetConnString();
        protected OleDbConnection myConnection = new OleDbConnection();

		private void Page_Load(object sender, System.EventArgs e)
		{
            // Redirect ends the request here, so nothing below runs for a visitor without a
            // manager session.
            if (Session["Manager"] == null)
            {
                Response.Redirect("login.aspx");
                Response.End();
            }
            string act = Request["act"];
            if (act == "del")
            {
                DataDel();
            }
            else
            {
                RepeaterDataBind();    
            }
		}

        private void RepeaterDataBind()
        {
            myConnection.ConnectionString=MyConn;
            string sql="select * from Nt_Tour order by Views desc,Id";
            OleDbDataAdapter myCommand = new OleDbDataAdapter(sql,myConnection);   
            DataSet ds = new DataSet();
            // All rows are loaded; paging happens in memory afterwards.
            myCommand.Fill(ds);
            //实例化PagedDataSource类，为其传递参数
            PagedDataSource pds = new PagedDataSource();
            pds.DataSource = ds.Tables[0].DefaultView;
            pds.AllowPaging=true;
            pds.PageSize = 16;
            int pageIndex;
            // p is one-based in the URL while CurrentPageIndex is zero-based, hence the minus one;
            // a non-numeric p throws FormatException from Convert.ToInt32.
            if ( Request.QueryString["p"]!=null)
                pageIndex=Convert.ToInt32 ( Request.QueryString["p"]); //从查询字符串中获取当前页码数
            else
                pageIndex=1;                                   //默认第一页
            pds.CurrentPageIndex = pageIndex-1;   //当前页码
            //分页按钮（上页、下页）
            lblPageCount.Text = pds.PageCount .ToString(); //总页码数

            RCount.Text = pds.DataSourceCount.ToString();  //共有记录数量
            
            int i;
            // Builds up to nine page numbers centred on the current page. For p=2 with 3 pages: i
            // from -2 to 0 clears the text, 1 and 3 become links, 2 becomes the highlighted span,
            // and 4 to 6 exceed PageCount and add nothing.
            for (i=pageIndex-4; i<=pageIndex+4; i++)
            {
                if (i < 1)
                    lnkAll.Text = "";
                else if (i > pds.PageCount)
                    lnkAll.Text = lnkAll.Text;
                else if (i == pageIndex)
                    lnkAll.Text = lnkAll.Text + " <span class=thisPage>" + i.ToString() + "</span> ";
                else
                    lnkAll.Text = lnkAll.Text + " <a href=tour.aspx?p=" + i.ToString() + ">" + i.ToString() + "</a> ";
            }
            // Previous and first links get targets only when not on the first page; next and last
            // likewise only when not on the last.
            if (!pds.IsFirstPage)
            {	//显示上页按钮
                lnkPrev.NavigateUrl = "tour.aspx?p=" + (pageIndex - 1);
                lnkFirst.NavigateUrl = "tour.aspx?&p=1";

            }
            if (!pds.IsLastPage)
            {   //显示下页按钮
                lnkNext.NavigateUrl = "tour.aspx?p=" + (pageIndex + 1);
                lnkLast.NavigateUrl = "tour.aspx?p=" + pds.PageCount;
            }
            //绑定数据源控件
            InfoList.DataSource = pds;//绑定经过分页组件重新封装的DataSet
            // The Repeater binds to the paged source, so it sees just the rows of the current
            // page.
            InfoList.DataBind();
        }


        public void DataDel()
        {
	        string Id=Request["Id"];
            string urlReferrer = Request.ServerVariables["HTTP_REFERER"] ?? "tour.aspx";
            myConnection.ConnectionString=MyConn;
            // OleDb uses positional ? markers; the parameter name is ignored and only the order
            // counts.
            string sql="delete from Nt_Tour where Id = ?";
            OleDbCommand DelCmd = new OleDbCommand(sql,myConnection);
            DelCmd.Parameters.AddWithValue("@Id", Id);
            DelCmd.Connection.Open();
            DelCmd.ExecuteNonQuery();
            DelCmd.Connection.Close();
            // Returns to the referring page, or to this list when the browser sent no referer.
            Response.Redirect(urlReferrer);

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
