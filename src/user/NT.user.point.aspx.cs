/*
 * Shows a signed-in member's point balance and a paged list of their point records. PointBand
 * reads UserPoint from Nt_Member by the NtMember user name. RepeaterDataBind reads the rows for
 * the NtMemID id from Nt_ClickIn and Nt_ClickOut in a second database, set by the UnConn and
 * UnPath settings, and pages them nine at a time with links driven by the p query value. GetDate
 * and GetCheck format values for display.
 */
namespace SeldeNo.user
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.OleDb;

	public class point : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Repeater InfoList;
		protected System.Web.UI.WebControls.HyperLink lnkPrev;
		protected System.Web.UI.WebControls.HyperLink lnkAll;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.HyperLink lnkNext;
		
		public DataRow dr;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Request.Cookies["NtMember"]==null)
			{
				Response.Redirect("../user/?do=login");
				Response.End();
			}		
			// Both run on every request, including postbacks.
			PointBand();
			RepeaterDataBind();
		}
		
		//个人积分绑定
		public void PointBand()
		{
			string UserName=Server.UrlDecode(Request.Cookies["NtMember"].Value);
			string MyConn=NtConn.GetConnString();
			OleDbConnection myConnection=new OleDbConnection();
			myConnection.ConnectionString=MyConn;
			string sql="select * from Nt_Member where UserName=?";
			OleDbDataAdapter odda=new OleDbDataAdapter(sql,myConnection);
			odda.SelectCommand.Parameters.AddWithValue("@UserName",UserName);
			DataSet dst=new DataSet();
			odda.Fill(dst,"info");
			dr=dst.Tables["info"].Rows[0];
			Label1.Text=dr["UserPoint"].ToString();
		}

		private void RepeaterDataBind()
		{
		// NtMemID is set alongside NtMember at login and registration. This line throws a
		// NullReferenceException if that cookie is absent.
		string UserID=Server.UrlDecode(Request.Cookies["NtMemID"].Value);		
		// The connection string is the UnConn setting, then the physical path of UnPath, then a
		// closing semicolon.
		string MyUnConn=System.Configuration.ConfigurationSettings.AppSettings["UnConn"]+System.Web.HttpContext.Current.Server.MapPath(System.Configuration.ConfigurationSettings.AppSettings["UnPath"])+";";
		OleDbConnection myConnection=new OleDbConnection();
		myConnection.ConnectionString=MyUnConn;
		// Both ? marks are bound by position, so the same id is added twice.
		string mySql="select top 360 * from Nt_ClickIn where UserID=? union select * from Nt_ClickOut where UserID=? order by Id desc";
		OleDbDataAdapter myCommand=new OleDbDataAdapter(mySql,myConnection);
		myCommand.SelectCommand.Parameters.AddWithValue("@UserID",Convert.ToInt32(UserID));
		myCommand.SelectCommand.Parameters.AddWithValue("@UserID2",Convert.ToInt32(UserID));
		DataSet myDataSet=new DataSet();
		myCommand.Fill(myDataSet);
		PagedDataSource objPds1=new PagedDataSource();
		//对传过来的数据源进行处理
		objPds1.DataSource=myDataSet.Tables[0].DefaultView;
		objPds1.AllowPaging=true;
		objPds1.PageSize=9;
		int CurPage;
		// Without p the first page is shown; p=3 selects CurrentPageIndex 2.
		if(Request.QueryString["p"]!=null)
		{
			CurPage=Convert.ToInt32(Request.QueryString["p"]);
		}
		else
		{
			CurPage=1;
		}
		objPds1.CurrentPageIndex=CurPage-1;
		// Builds up to nine page numbers around the current one. With CurPage 2 and 3 pages: u
		// from -2 to 0 clears the text, 1 and 3 become links, 2 is highlighted, and 4 to 6 add
		// nothing.
		for (int u=CurPage-4;u<=CurPage+4;u++)
		{
			if(u<1)
			{
				lnkAll.Text="";
			}
			else if (u>objPds1.PageCount)
			{
				lnkAll.Text=lnkAll.Text;
			}
			else if(u==CurPage)
			{
			lnkAll.Text+=" <span class=thisPage>"+u.ToString()+"</span> ";
			}
			else
			{
			lnkAll.Text+=" <a href=point.aspx?p="+u.ToString()+">"+u.ToString()+"</a> ";
			}
		}
		// Prev and Next are given a target only when such a page exists.
		if(!objPds1.IsFirstPage)
		{
			lnkPrev.NavigateUrl="point.aspx?p="+(CurPage-1);
		}
		if(!objPds1.IsLastPage)
		{
			lnkNext.NavigateUrl="point.aspx?p="+(CurPage+1);	
		}
		InfoList.DataSource=objPds1;
		InfoList.DataBind();
		}

		public string GetDate(object str)
		{
			// Strips a midnight time part, so a value stored with 0:00:00 shows only its date.
			str=str.ToString().Replace("0:00:00","");
			return str.ToString();
		}
		public string GetCheck(object str)
		{
			string str1=str.ToString();
			// Any value containing a minus sign is shown in red as going out, and every other
			// value in green as coming in.
			if(str1.IndexOf("-")!=-1)
				{
					str1="<font color=red>点出</font>";
				}
			else
				{
					str1="<font color=green>点入</font>";
				}
			return str1;
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

	}
}
