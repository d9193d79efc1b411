/*
 * Shows a manager-only, paged list of Nt_ReTour rows, sixteen per page with the highest Id first,
 * and supports keyword search on one column plus single or batch deletion. Page_Load checks the
 * Manager session entry. On a first request act selects the branch: del and delcheck delete and
 * then return to the referrer, search filters, and any other value lists everything. Both listing
 * branches fill a DataSet, page it through a PagedDataSource and fill the labels and retour.aspx
 * links. The deletes share MyConn and myConnection.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Data.OleDb;
using System.Text.RegularExpressions;

namespace SeldeNo.admin
{
	public class retour : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Repeater InfoList;
		protected System.Web.UI.WebControls.HyperLink lnkFirst;
		protected System.Web.UI.WebControls.HyperLink lnkPrev;
		protected System.Web.UI.WebControls.HyperLink lnkAll;
		protected System.Web.UI.WebControls.HyperLink lnkNext;
		protected System.Web.UI.WebControls.HyperLink lnkLast;
		protected System.Web.UI.WebControls.Label RCount;
		protected System.Web.UI.WebControls.Label lblPageCount;

		/// <summary>
		/// Read when the page object is constructed and used only by the two delete methods.
		/// </summary>
		protected string MyConn = NtConn.GetConnString();
		/// <summary>
		/// One connection reused by DelInfo and DelCheckInfo, each opening and closing it around
		/// its own command.
		/// </summary>
		protected OleDbConnection myConnection = new OleDbConnection();

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Without a Manager session entry, the request is redirected to login before any
			// action runs.
			if(Session["Manager"] == null)
			{
				Response.Redirect("login.aspx");
				Response.End();
			}

			string act = Request["act"];

			// Postbacks skip the whole switch, so only a fresh request deletes, searches or lists.
			if(!Page.IsPostBack)
			{
				switch(act)
				{
					case "del":
						//点击删除
						DelInfo();
						break;
					case "delcheck":
						//点击删除复选框
						DelCheckInfo();
						break;
					case "search":
						//点击查询
						RepeaterSechBind();
						break;
					default:
						RepeaterDataBind(); 
						break;
				}
			}
		}

		//显示留言
		private void RepeaterDataBind()
		{
			string connPath = NtConn.GetConnString();
			OleDbConnection conn= new OleDbConnection();
			conn.ConnectionString = connPath;
			string sqlStr = "select * from Nt_ReTour order by Id desc";
			OleDbDataAdapter myDa = new OleDbDataAdapter(sqlStr,conn);
			DataSet myDs = new DataSet();
			// Fill opens the still-closed connection and closes it again, so this method never
			// opens it explicitly.
			myDa.Fill(myDs);

			PagedDataSource ps = new PagedDataSource();
			ps.DataSource = myDs.Tables[0].DefaultView;
			ps.AllowPaging = true;
			ps.PageSize = 16;
			int curpage;
			// p is one-based and defaults to 1. Subtracting one gives the zero-based
			// CurrentPageIndex. Non-numeric p throws.
			if (Request.QueryString["p"] != null)
				curpage = Convert.ToInt32(Request.QueryString["p"]);
			else
				curpage = 1;
			ps.CurrentPageIndex = curpage-1; 
			lblPageCount.Text = ps.PageCount.ToString();                       
			RCount.Text = ps.DataSourceCount.ToString(); 
			//显示相应的页码
			for (int i=curpage-4; i<=curpage+4; i++)
			{
				// Walks from four pages before to four after the current one. For page 9 of 10, i
				// runs 5 to 13: 5 to 8 become links, 9 the highlighted span, 10 a link, and 11 to
				// 13 are skipped.
				if (i < 1)       
				{
					lnkAll.Text = "";
				}
				else if (i> ps.PageCount)  
				{
					lnkAll.Text = lnkAll.Text;
				}  
				else if (i==curpage)   
				{
					lnkAll.Text = lnkAll.Text + " <span class=thisPage>" + i.ToString() + "</span> ";
				} 
				else     
				{
					// Plain links carry only p, dropping any search filter.
					lnkAll.Text = lnkAll.Text + " <a href=retour.aspx?p=" + i.ToString() + ">" + i.ToString() + "</a> ";
				}
			}
			// 首页
			if (!ps.IsFirstPage)
			{       
				// These are set only when not on the first page. Otherwise the links keep their
				// current NavigateUrl.
				lnkPrev.NavigateUrl = "retour.aspx?p="+ (curpage - 1);
				lnkFirst.NavigateUrl = "retour.aspx?p=1";
			}
			// 末页
			if (!ps.IsLastPage)
			{    
				// Skipped on the last page. For page 2 of 5, Next is p=3 and Last is p=5.
				lnkNext.NavigateUrl = "retour.aspx?p="+ (curpage + 1);
				lnkLast.NavigateUrl = "retour.aspx?p=" + ps.PageCount;
			}  	
			// Only the rows of the current page reach the repeater.
			InfoList.DataSource = ps;
			InfoList.DataBind();
		}

		//查询留言
		private void RepeaterSechBind()
		{
			string st = Request["st"];
			string kwd = Request["kwd"];
			// st becomes part of the SQL text as a column name, so it must match word characters
			// only. A missing value or a failed check returns to retour.aspx and ends the
			// response.
			if(kwd==null || st==null || !Regex.IsMatch(st, @"^\w+$"))
			{
				Response.Redirect("retour.aspx");
				Response.End();
			}
			string connPath = NtConn.GetConnString();
			OleDbConnection conn= new OleDbConnection();
			conn.ConnectionString = connPath;
			string sqlStr = "select * from Nt_ReTour where " + st + " like ? order by Id desc";
			OleDbDataAdapter myDa = new OleDbDataAdapter(sqlStr,conn);
			// The bound value "%" + kwd + "%" turns LIKE into a contains test. For example, kwd x
			// matches "axb".
			myDa.SelectCommand.Parameters.AddWithValue("@kwd", "%" + kwd + "%");
			DataSet myDs = new DataSet();
			myDa.Fill(myDs);

			PagedDataSource ps = new PagedDataSource();
			ps.DataSource = myDs.Tables[0].DefaultView;
			ps.AllowPaging = true;
			ps.PageSize = 16;
			int curpage;
			if (Request.QueryString["p"] != null)
				curpage = Convert.ToInt32(Request.QueryString["p"]);
			else
				curpage = 1;
			ps.CurrentPageIndex = curpage-1; 
			lblPageCount.Text = ps.PageCount.ToString();                       
			RCount.Text = ps.DataSourceCount.ToString(); 
			//显示相应的页码
			for (int i=curpage-4; i<=curpage+4; i++)
			{
				if (i < 1)       
				{
					lnkAll.Text = "";
				}
				else if (i> ps.PageCount)  
				{
					lnkAll.Text = lnkAll.Text;
				}  
				else if (i==curpage)   
				{
					lnkAll.Text = lnkAll.Text + " <span class=thisPage>" + i.ToString() + "</span> ";
				} 
				else     
				{
					// Each search link carries act, st and the encoded kwd, so paging stays inside
					// the same result set.
					lnkAll.Text = lnkAll.Text + " <a href=retour.aspx?act=search&st=" + st + "&kwd=" + Server.UrlEncode(kwd) + "&p=" + i.ToString() + ">" + i.ToString() + "</a> ";
				}
			}
			// 首页
			if (!ps.IsFirstPage)
			{       
				lnkPrev.NavigateUrl = "retour.aspx?act=search&st=" + st + "&kwd=" + Server.UrlEncode(kwd) + "&p="+ (curpage - 1);
				lnkFirst.NavigateUrl = "retour.aspx?act=search&st=" + st + "&kwd=" + Server.UrlEncode(kwd) + "&p=1";
			}
			// 末页
			if (!ps.IsLastPage)
			{    
				lnkNext.NavigateUrl = "retour.aspx?act=search&st=" + st + "&kwd=" + Server.UrlEncode(kwd) + "&p="+ (curpage + 1);
				lnkLast.NavigateUrl = "retour.aspx?act=search&st=" + st + "&kwd=" + Server.UrlEncode(kwd) + "&p=" + ps.PageCount;
			}  	
			InfoList.DataSource = ps;
			InfoList.DataBind();
		}

		
		public string CutStr(object str,int len)
		{
			// Removes <br> markers and then truncates to len characters. A text of len characters
			// or fewer is returned whole after the removal.
			str = str.ToString().Replace("<br>","");
			if (str.ToString().Length  > len)
				return str.ToString().Substring(0,len);
			else
				return str.ToString();
		}

		public void DelInfo()
		{
			string ID = Request["Id"];
			// With no HTTP referrer, the user returns to retour.aspx.
			string ReferUrl = Request.ServerVariables["HTTP_REFERER"] ?? "retour.aspx"; 
			myConnection.ConnectionString = MyConn;
			string sqlDel = "delete from Nt_ReTour where Id = ?";
			OleDbCommand myCommand = new OleDbCommand(sqlDel,myConnection);
			// A missing Id converts to 0, and a non-numeric Id throws before the delete runs.
			myCommand.Parameters.AddWithValue("@Id", Convert.ToInt32(ID));
			myCommand.Connection.Open();
			myCommand.ExecuteNonQuery();
			myCommand.Connection.Close();
			Response.Redirect(ReferUrl);
		}

		public void DelCheckInfo()
		{
			string ID = Request["Id"];
			string ReferUrl = Request.ServerVariables["HTTP_REFERER"] ?? "retour.aspx";
			// A missing Id just sends the browser back without touching the table.
			if (ID == null)
			{
				Response.Redirect(ReferUrl);
			}
			else
			{
				myConnection.ConnectionString = MyConn;
				// Each comma-separated item gets its own ? and parameter in matching order. "5,9"
				// yields "Id in (?,?)" with 5 and 9. An empty item makes the conversion throw.
				string[] ids = ID.Split(',');
				string marks = "";
				OleDbCommand myCommand = new OleDbCommand();
				for (int i = 0; i < ids.Length; i++)
				{
					marks += (i > 0 ? "," : "") + "?";
					myCommand.Parameters.AddWithValue("@Id" + i, Convert.ToInt32(ids[i].Trim()));
				}
				string sqlDel = "delete from Nt_ReTour where Id in (" + marks + ")";
				myCommand.CommandText = sqlDel;
				myCommand.Connection = myConnection;
				myCommand.Connection.Open();
				myCommand.ExecuteNonQuery();
				myCommand.Connection.Close();
				Response.Redirect(ReferUrl);
			}
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			// Page_Load is attached to Load by InitializeComponent before the base OnInit runs.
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
