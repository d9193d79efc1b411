/*
 * Lists a logged-in member's Nt_Info posts nine to a page and handles refresh and delete actions
 * on them. Page_Load dispatches on the act value: "retime" sets a post's AddTime to now, "del"
 * deletes it, and any other value, including none, binds the list. Both actions match on the
 * cookie's user name and Id together, then redirect to the referring page or to info.aspx. CutStr
 * strips <br> tags and shortens text to a given length.
 */
namespace SeldeNo.user
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.OleDb;

	public class info : System.Web.UI.Page
	{
		protected string MyConn=NtConn.GetConnString();
		protected OleDbConnection myConnection=new OleDbConnection();
		protected System.Web.UI.WebControls.HyperLink lnkPrev;
		protected System.Web.UI.WebControls.HyperLink lnkAll;
		protected System.Web.UI.WebControls.HyperLink lnkNext;
		protected System.Web.UI.WebControls.Repeater InfoList;

		//====================
		private void Page_Load(object sender, System.EventArgs e)
		{
			//cookie验证
			if(Request.Cookies["NtMember"]==null)
			{
				Response.Redirect("../user/?do=login");
				Response.End();
			}
			string Act=Request["act"];
			// Actions run only on requests that are not postbacks.
			if (!Page.IsPostBack)
			{
				switch (Act)
				{
					// The default label comes first, but the switch still matches the listed
					// cases, and a null act falls to default.
					default:
						RepeaterDataBind();
						break;
					case "retime":
						ResetTime();
						break;
					case "del":
						DelInfo();
						break;
				}
			}
		}
		//=====================读取绑定===============
		private void RepeaterDataBind()
		{
			string user=Server.UrlDecode(Request.Cookies["NtMember"].Value);
			myConnection.ConnectionString=MyConn;
			string	sql="select * from Nt_Info where AddUser=? order by AddTime desc";
			OleDbDataAdapter myComm=new OleDbDataAdapter(sql,myConnection);
			myComm.SelectCommand.Parameters.AddWithValue("@AddUser",user??"");
			DataSet ds=new DataSet();
			myComm.Fill(ds);
			PagedDataSource objPds = new PagedDataSource(); 
			objPds.DataSource = ds.Tables[0].DefaultView;
			objPds.AllowPaging=true; 
			objPds.PageSize=9; //每页显示9条记录
			int curpage;
			if (Request.QueryString["p"]!= null)
			{
				// A non-numeric p throws FormatException. The value is not checked against the
				// page count here.
				curpage=Convert.ToInt32(Request.QueryString["p"]);
			}
			else
			{
				curpage=1;
			}
			// CurrentPageIndex is zero-based, so page p maps to index p-1.
			objPds.CurrentPageIndex=curpage-1;	//显示那一页的记录，注意第一页的currentpageindex为0，第二页为1，依次类推
			// Page links cover up to four pages on either side. On page 6 of 8, i runs from 2 to
			// 10 and writes 2 through 8, with 6 as a span and the others as links.
			for (int i = curpage - 4; i <= curpage + 4; i++) 
			{
				if (i < 1) 
				{
					// Values below 1 come first in the loop, so clearing here only resets the
					// still-empty start.
					lnkAll.Text = "";
				}
				else if (i > objPds.PageCount )
				{
					// Values past the last page leave the text unchanged.
					lnkAll.Text=lnkAll.Text;
				}
				else if (i == curpage) 
				{
						lnkAll.Text = lnkAll.Text + " <span class=thisPage>" + i.ToString() + "</span> ";
				}
				else 
				{
						lnkAll.Text =lnkAll.Text+ " <a href=info.aspx?p=" + i.ToString() + ">" + i.ToString() + "</a> ";
				}
			}
			// The previous and next links get URLs only when a neighbouring page exists.
			if (!objPds.IsFirstPage)
			{
				lnkPrev.NavigateUrl="info.aspx?p="+(curpage-1);
			}
			if (!objPds.IsLastPage)
			{
				lnkNext.NavigateUrl="info.aspx?p="+(curpage+1);
			}
			
			InfoList.DataSource=objPds;
			InfoList.DataBind();
		}
		//=================读取内容========================
		public string CutStr(object str,int len)
		{
			// <br> tags are removed before cutting, so "ab<br>cd" with len 3 becomes "abcd" and
			// then "abc".
			str=str.ToString().Replace("<br>","");
			if (str.ToString().Length>len)
				return(str.ToString().Substring(0,len));
			else
				return(str.ToString());
		}
		//===================刷新============================
		public void ResetTime()
		{
			string TheId = Request["Id"];
			string user=Server.UrlDecode(Request.Cookies["NtMember"].Value);
			// Without a Referer header, the redirect goes to info.aspx.
			string ReUrl=Request.ServerVariables["HTTP_REFERER"] ?? "info.aspx";
			myConnection.ConnectionString=MyConn;
			string sql="update Nt_Info set AddTime=Now() where AddUser=? and Id = ?";
			OleDbCommand myCommand=new OleDbCommand(sql,myConnection);
			myCommand.Parameters.AddWithValue("@AddUser",user??"");
			myCommand.Parameters.AddWithValue("@Id",TheId);
			myCommand.Connection.Open();
			myCommand.ExecuteNonQuery();
			myCommand.Connection.Close();
			Response.Redirect(ReUrl);
		}
		//===================删除============================
		public void DelInfo()
		{
			string TheId = Request["Id"];
			string user=Server.UrlDecode(Request.Cookies["NtMember"].Value);
			string ReUrl=Request.ServerVariables["HTTP_REFERER"] ?? "info.aspx";
			myConnection.ConnectionString=MyConn;
			string sql="delete from Nt_Info where AddUser=? and Id = ?";
			OleDbCommand myCommand=new OleDbCommand(sql,myConnection);
			myCommand.Parameters.AddWithValue("@AddUser",user??"");
			myCommand.Parameters.AddWithValue("@Id",TheId);
			myCommand.Connection.Open();
			myCommand.ExecuteNonQuery();
			myCommand.Connection.Close();
			Response.Redirect(ReUrl);
		}
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器 
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
