/*
 * Manages Nt_ReInfo rows for a signed-in Manager, using the act parameter on the first request to
 * choose an action: delete one row, delete a comma-separated list of rows, search, or show the
 * plain listing. Both listing paths show 16 rows per page in a Repeater, highest Id first, and
 * their page links point to reinfo.aspx. Search matches kwd anywhere inside one column named by
 * st, and carries both values through the links in encoded form. After a delete, the user is
 * redirected to the referring page, or to reinfo.aspx when no referrer was sent.
 */
namespace SeldeNo.admin
{
	using System;
	using System.Data;
	using System.Data.OleDb;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class review : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Repeater InfoList;
		protected HyperLink lnkFirst;
		protected HyperLink lnkPrev;
		protected HyperLink lnkAll;
		protected HyperLink lnkNext;
		protected HyperLink lnkLast;
		protected Label RCount;
		protected Label lblPageCount;

		protected string MyConn = NtConn.GetConnString();
		/// <summary>
		/// Only the delete methods use this shared connection; the listing methods create local
		/// ones.
		/// </summary>
		protected OleDbConnection myConnection  = new OleDbConnection();

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (Session["Manager"]==null)
			{
				Response.Redirect("login.aspx");
				Response.End();
			} 
			string act = Request["act"];

			// All work happens on the first request; a postback reaches no branch and binds
			// nothing.
			if(!this.Page.IsPostBack)
			{
				switch(act)
				{
					case "del":
						DelInfo();
						break;  
					case "delcheck":
						DelCheckInfo();
						break;    
					case "search":
						RepeaterSechBind(); 
						break;  

					default:  
						RepeaterDataBind();
						break;
				}
		}
		}

		private void RepeaterDataBind()
		{ 
			string StrConn = NtConn.GetConnString();
			OleDbConnection myConnection  = new OleDbConnection();
			myConnection.ConnectionString = StrConn;
			
			string sql = "select * from Nt_ReInfo order by Id desc";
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
				// This uses the same nine-page window as the search strip: values below 1 clear
				// the text, pages beyond PageCount add nothing, and the current page is shown as a
				// span.
				if(a<1)
					lnkAll.Text = "";
				else if(a>Pager.PageCount)
					lnkAll.Text = lnkAll.Text ;
				else if(a==CurPage)
					lnkAll.Text = lnkAll.Text + " <span class=thisPage>"+a+"</span> ";
				else
					lnkAll.Text = lnkAll.Text + " <a href=reinfo.aspx?p="+a+">"+a+"</a> ";
			}
 
			if(!Pager.IsFirstPage)
			{
				lnkPrev.NavigateUrl = "reinfo.aspx?p="+(CurPage-1);
				lnkFirst.NavigateUrl = "reinfo.aspx?p=1";
			}

			if(!Pager.IsLastPage)
			{
				lnkNext.NavigateUrl = "reinfo.aspx?p="+(CurPage+1);
				lnkLast.NavigateUrl = "reinfo.aspx?p="+Pager.PageCount;
			}		

			InfoList.DataSource = Pager;
			InfoList.DataBind();
 
		}
 
		private void RepeaterSechBind()
		{ 
			string st = Request["st"];
			string kwd = Request["kwd"];
			// Only a missing kwd redirects. An empty kwd gives the pattern "%%", which matches
			// every non-null value in the column.
			if(kwd==null)
			{
				Response.Redirect("reinfo.aspx");
				Response.End();
			}
			// Concatenating with "" turns a null into an empty string, and the result is
			// URL-encoded once here for reuse in every link.
			string stArg = HttpUtility.UrlEncode(""+st);
			string kwdArg = HttpUtility.UrlEncode(""+kwd);
			
			string StrConn = NtConn.GetConnString();
			OleDbConnection myConnection  = new OleDbConnection();
			myConnection.ConnectionString = StrConn;
			// st becomes a bracketed column name, and doubling any ] keeps it inside one
			// identifier. kwd is passed as the ? parameter wrapped in %, so "abc" becomes "%abc%"
			// and matches any value that contains abc.
			string sql ="select * from Nt_ReInfo where ["+(""+st).Replace("]","]]")+"] like ? order by Id desc";
			OleDbDataAdapter Adapter = new OleDbDataAdapter(sql,myConnection);
			Adapter.SelectCommand.Parameters.Add(new OleDbParameter("@kwd", "%"+kwd+"%"));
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
				// Because the strip is written straight into markup, its query values are
				// URL-encoded and then attribute-encoded, and & is written as &amp;. The
				// NavigateUrl values below use only the URL-encoded forms.
				if(a<1)
					lnkAll.Text = "";
				else if(a>Pager.PageCount)
					lnkAll.Text = lnkAll.Text ;
				else if(a==CurPage)
					lnkAll.Text = lnkAll.Text + " <span class=thisPage>"+a+"</span> ";
				else
					lnkAll.Text = lnkAll.Text + " <a href=\"reinfo.aspx?act=search&amp;st="+HttpUtility.HtmlAttributeEncode(stArg)+"&amp;kwd="+HttpUtility.HtmlAttributeEncode(kwdArg)+"&amp;p="+a+"\">"+a+"</a> ";
			}
 
			if(!Pager.IsFirstPage)
			{
				lnkPrev.NavigateUrl = "reinfo.aspx?act=search&st="+stArg+"&kwd="+kwdArg+"&p="+(CurPage-1);
				lnkFirst.NavigateUrl = "reinfo.aspx?act=search&st="+stArg+"&kwd="+kwdArg+"&p=1";
			}

			if(!Pager.IsLastPage)
			{
				lnkNext.NavigateUrl = "reinfo.aspx?act=search&st="+stArg+"&kwd="+kwdArg+"&p="+(CurPage+1);
				lnkLast.NavigateUrl = "reinfo.aspx?act=search&st="+stArg+"&kwd="+kwdArg+"&p="+Pager.PageCount;
			}		

			InfoList.DataSource = Pager;
			InfoList.DataBind();
 
		}



		/// <summary>
		/// Removes "&lt;br&gt;" and then keeps at most len characters; for example, with len 20, a
		/// 50-character text returns its first 20 characters.
		/// </summary>
		public string CutStr(object str, int len)
		{
			str =str.ToString().Replace("<br>","");
			if(str.ToString().Length>len) 
			{ 
				return str.ToString().Substring(0,len); 
			} 
			else 
			{ 
				return str.ToString(); 
			} 
		}

		public void DelInfo()
		{
			string Id = Request["Id"];
			// The referrer header is the return address, with reinfo.aspx used when the header is
			// absent.
			string returnpage = Request.ServerVariables["HTTP_REFERER"] ?? "reinfo.aspx";

			myConnection.ConnectionString = MyConn;
			// Convert.ToInt32 turns a missing Id into 0, and a non-numeric Id throws before the
			// connection opens.
			string strSql = "delete from Nt_ReInfo where Id = "+Convert.ToInt32(Id);
			OleDbCommand myComm = new OleDbCommand(strSql , myConnection);
			myComm.Connection.Open();
			myComm.ExecuteNonQuery();
			myComm.Connection.Close();
			Response.Redirect(returnpage);
		}

		public void DelCheckInfo()
		{
			string id = Request["Id"];
			string returnpage = Request.ServerVariables["HTTP_REFERER"] ?? "reinfo.aspx";
   
			if(id==null)
			{Response.Redirect(returnpage);}
		else{
         
				// Each piece is trimmed and parsed as an integer, so "3, 7,9" becomes the idList
				// "3,7,9". Any non-numeric piece throws a FormatException before anything is
				// deleted.
				string[] ids = id.Split(',');
				string idList = "";
				for(int i=0;i<ids.Length;i++)
				{
					if(i>0)
						idList += ",";
					idList += Convert.ToInt32(ids[i].Trim());
				}
				myConnection.ConnectionString = MyConn;
				string strSql = "delete from Nt_ReInfo where Id in ("+idList+")";
				OleDbCommand myComm = new OleDbCommand(strSql , myConnection);
				myComm.Connection.Open();
				myComm.ExecuteNonQuery();
				myComm.Connection.Close();
				Response.Redirect(returnpage);
			}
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
