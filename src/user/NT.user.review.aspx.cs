/*
 * Lists the Nt_ReInfo rows attached to the signed-in member's Nt_Info entries. UserInfo gathers
 * the Id of every Nt_Info row added by the NtMember user name into a comma-separated list.
 * RepeaterDataBind then reads the Nt_ReInfo rows whose InfoID is in that list and pages them five
 * at a time. CutStr shortens text for display.
 */
namespace SeldeNo.user
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.OleDb;

	public class review : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Repeater InfoList;
		protected System.Web.UI.WebControls.HyperLink lnkPrev;
		protected System.Web.UI.WebControls.HyperLink lnkAll;
		protected System.Web.UI.WebControls.HyperLink lnkNext;
		protected string MyConn=NtConn.GetConnString();
		protected OleDbConnection myConnection=new OleDbConnection();

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Request.Cookies["NtMember"]==null)
			{
				Response.Redirect("../user/?do=login");
				Response.End();
			}
			// Runs on every request; the page to show comes from the p query value.
			UserInfo();
		}
		//用户信息
		private void UserInfo()
		{
			string InfoIds="";
			string UserName=Server.UrlDecode(Request.Cookies["NtMember"].Value);
			OleDbConnection myConnection=new OleDbConnection();
			myConnection.ConnectionString=MyConn;
			string mySql="select  * from Nt_Info where AddUser=? order by Id desc";
			OleDbCommand myCommand=new OleDbCommand(mySql,myConnection);
			myCommand.Parameters.AddWithValue("@AddUser",UserName);
			myCommand.Connection.Open();
			OleDbDataReader rs=myCommand.ExecuteReader();
			while(rs.Read())
			{
				// Two rows give for example "12,7,"; the trailing comma is trimmed before the list
				// is used.
				InfoIds=InfoIds+rs["Id"].ToString()+",";
			}
			myCommand.Connection.Close();
			// With no entries nothing is bound, so an empty IN () list is never sent to the
			// database.
			if(InfoIds!="")
			{
				RepeaterDataBind(InfoIds.TrimEnd(','));
			}
		}
		
		private void RepeaterDataBind(string InfoIds)
		{
		string MyConn=NtConn.GetConnString();
		OleDbConnection myConnection=new OleDbConnection();
		myConnection.ConnectionString=MyConn;
		// The list holds only the Id values read in UserInfo, joined into the IN clause.
		string mySql="select * from Nt_ReInfo where InfoID in("+InfoIds+") order by Id desc";
		OleDbDataAdapter myCommand=new OleDbDataAdapter(mySql,myConnection);
		DataSet myDataSet=new DataSet();
		myCommand.Fill(myDataSet);
		PagedDataSource objPds1=new PagedDataSource();
		//对传过来的数据源进行处理
		objPds1.DataSource=myDataSet.Tables[0].DefaultView;
		objPds1.AllowPaging=true;
		objPds1.PageSize=5;
		int CurPage;
		// Without p the first page is shown.
		if(Request.QueryString["p"]!=null)
		{
			CurPage=Convert.ToInt32(Request.QueryString["p"]);
		}
		else
		{
			CurPage=1;
		}
		objPds1.CurrentPageIndex=CurPage-1;
		// Uses the same nine-number window as point.aspx: numbers below 1 reset the text, numbers
		// past PageCount add nothing, and the current page is highlighted.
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
			lnkAll.Text+=" <a href=reinfo.aspx?p="+u.ToString()+">"+u.ToString()+"</a> ";
			}
		}
		if(!objPds1.IsFirstPage)
		{
			lnkPrev.NavigateUrl="reinfo.aspx?p="+(CurPage-1);
		}
		if(!objPds1.IsLastPage)
		{
			lnkNext.NavigateUrl="reinfo.aspx?p="+(CurPage+1);	
		}
		InfoList.DataSource=objPds1;
		InfoList.DataBind();
		}
	
		public string CutStr(object str,int len)
		{
			// Removes <br> first, then keeps at most len characters: with len 10, a 25-character
			// text returns its first 10.
			str=str.ToString().Replace("<br>","");
			if(str.ToString().Length>len)
				return str.ToString().Substring(0,len);
			else
				return str.ToString();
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
