/*
 * Lists click records for a signed-in Manager, merging Nt_ClickIn and Nt_ClickOut in descending Id
 * order and showing 16 rows per page in a Repeater. With act=search, the rows are limited to one
 * numeric UserID taken from kwd, and every page link carries act and kwd so that paging stays
 * inside the search. Each binding path builds its own connection, sets the current page from p,
 * and writes the page and record counts. It then renders a numeric page strip plus first,
 * previous, next and last links. GetDate and GetCheck format values for the Repeater's row
 * template.
 */
namespace SeldeNo.admin
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Web.Security;
	using System.Data.OleDb; 
	using System.Configuration;

	public class point : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Repeater InfoList;
		protected HyperLink lnkFirst;
		protected HyperLink lnkPrev;
		protected HyperLink lnkAll;		
		protected HyperLink lnkNext;
		protected HyperLink lnkLast;
		protected Label RCount;
		protected DropDownList DropDownList1;
		protected Label lblPageCount;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (Session["Manager"]==null)
			{
				Response.Redirect("login.aspx");
				Response.End();
			} 
			string act = Request["act"];
			
			if(act=="search")
				RepeaterSechBind(); 
			else
				RepeaterDataBind(); 
		}

		private void RepeaterDataBind()
		{ 
			// The connection string is the UnConn setting, followed by the server path mapped from
			// UnPath, followed by a closing semicolon.
			String UnAccConnStr = ConfigurationSettings.AppSettings["UnConn"]+System.Web.HttpContext.Current.Server.MapPath(ConfigurationSettings.AppSettings["UnPath"])+";";
			OleDbConnection myConnection  = new OleDbConnection();
			myConnection.ConnectionString = UnAccConnStr;
			
 			// UNION merges both tables into one result and drops duplicate rows, and the final
 			// ORDER BY applies to the merged set.
 			string sql = "select * from Nt_ClickIn union select * from Nt_ClickOut order by Id desc";
			OleDbDataAdapter Adapter = new OleDbDataAdapter(sql,myConnection);
			DataSet ds = new DataSet();
			Adapter.Fill(ds);

			PagedDataSource Pager = new PagedDataSource();
			Pager.DataSource = ds.Tables[0].DefaultView;
			Pager.AllowPaging = true;
			Pager.PageSize = 16;      

			int CurPage;

			if (Request.QueryString["p"] != null) 
				CurPage = Convert.ToInt32(Request.QueryString["p"]);
			else
				CurPage = 1;

			// p is one-based in the URL but zero-based in PagedDataSource, and a non-numeric p
			// makes Convert.ToInt32 throw.
			Pager.CurrentPageIndex = CurPage-1; 

			
			lblPageCount.Text=Pager.PageCount.ToString(); 
			RCount.Text=Pager.DataSourceCount.ToString();


			//分页
			for(int a=CurPage-4;a<=CurPage+4;a++)
			{
				// The strip covers pages CurPage-4 to CurPage+4. For example, with CurPage 2 and
				// PageCount 10: a = -2 to 0 clear the text, 1 adds a link, 2 adds the plain span,
				// and 3 to 6 add links. Pages beyond PageCount add nothing.
				if(a<1)
					lnkAll.Text = "";
				else if(a>Pager.PageCount)
					lnkAll.Text = lnkAll.Text ;
				else if(a==CurPage)
					lnkAll.Text = lnkAll.Text + " <span class=thisPage>"+a+"</span> ";
				else
					lnkAll.Text = lnkAll.Text + " <a href=point.aspx?p="+a+">"+a+"</a> ";
			}
 
			// On the first page, lnkPrev and lnkFirst keep whatever URL the markup gave them, and
			// the same holds for lnkNext and lnkLast on the last page.
			if(!Pager.IsFirstPage)
			{
				lnkPrev.NavigateUrl = "point.aspx?p="+(CurPage-1);
				lnkFirst.NavigateUrl = "point.aspx?p=1";
			}

			if(!Pager.IsLastPage)
			{
				lnkNext.NavigateUrl = "point.aspx?p="+(CurPage+1);
				lnkLast.NavigateUrl = "point.aspx?p="+Pager.PageCount;
			}		

			InfoList.DataSource = Pager;
			InfoList.DataBind();
 
		}

		private void RepeaterSechBind()
		{ 
			String UnAccConnStr = ConfigurationSettings.AppSettings["UnConn"]+System.Web.HttpContext.Current.Server.MapPath(ConfigurationSettings.AppSettings["UnPath"])+";";
			OleDbConnection myConnection  = new OleDbConnection();
			myConnection.ConnectionString = UnAccConnStr;

			string kwd = Request["kwd"];
			// A missing or empty keyword sends the user back to the unfiltered list.
			if(kwd==null || kwd=="")
			{
				Response.Redirect("point.aspx");
				Response.End();
			}
			
			// The query receives the parsed integer rather than the raw text, and a non-numeric
			// kwd throws a FormatException.
			int UserId = Convert.ToInt32(kwd);
			string sql = "select * from Nt_ClickIn where UserID = "+UserId+"  union select * from Nt_ClickOut where UserID = "+UserId+"  order by Id desc";
			OleDbDataAdapter Adapter = new OleDbDataAdapter(sql,myConnection);
			DataSet ds = new DataSet();
			Adapter.Fill(ds);
			 

			PagedDataSource Pager = new PagedDataSource();
			Pager.DataSource = ds.Tables[0].DefaultView;
			Pager.AllowPaging = true;
			Pager.PageSize = 16;      

			int CurPage;

			if (Request.QueryString["p"] != null) 
				CurPage = Convert.ToInt32(Request.QueryString["p"]);
			else
				CurPage = 1;

			Pager.CurrentPageIndex = CurPage-1; 

			
			lblPageCount.Text=Pager.PageCount.ToString(); 
			RCount.Text=Pager.DataSourceCount.ToString();

			//分页
			for(int a=CurPage-4;a<=CurPage+4;a++)
			{
				if(a<1)
					lnkAll.Text = "";
				else if(a>Pager.PageCount)
					lnkAll.Text = lnkAll.Text ;
				else if(a==CurPage)
					lnkAll.Text = lnkAll.Text + " <span class=thisPage>"+a+"</span> ";
				else
					lnkAll.Text = lnkAll.Text + " <a href=point.aspx?act=search&kwd="+kwd+"&p="+a+">"+a+"</a> ";
			}
 
			if(!Pager.IsFirstPage)
			{
				lnkPrev.NavigateUrl = "point.aspx?act=search&kwd="+kwd+"&p="+(CurPage-1);
				lnkFirst.NavigateUrl = "point.aspx?act=search&kwd="+kwd+"&p=1";
			}

			if(!Pager.IsLastPage)
			{
				lnkNext.NavigateUrl = "point.aspx?act=search&kwd="+kwd+"&p="+(CurPage+1);
				lnkLast.NavigateUrl = "point.aspx?act=search&kwd="+kwd+"&p="+Pager.PageCount;
			}		

			InfoList.DataSource = Pager;
			InfoList.DataBind();
 
		}

		/// <summary>
		/// Removes the text "0:00:00" from the value's string form, so a date-time at midnight is
		/// shown without its time part.
		/// </summary>
		public string GetDate(object str)
		{
			str =str.ToString().Replace("0:00:00","");
			return str.ToString();
		}

		/// <summary>
		/// Returns the red label when the value's string contains a minus sign, and the green label
		/// otherwise.
		/// </summary>
		public string GetCheck(object str)
		{
			string a = str.ToString();
			if(a.IndexOf("-")!=-1){
				a = "<font color=red>点出</font>";
			}
			else{
				a = "<font color=green>点入</font>";
			}
			return a;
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
