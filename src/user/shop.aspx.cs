/*
 * Lets the logged-in member manage their own Nt_Shop entries. On a first request the act parameter
 * picks the work. retime sets the entry's AddTime to now, which moves it to the top of the listing
 * sorted by AddTime; del deletes the entry; anything else lists the member's entries nine per page
 * with page links. Both changes match on AddUser as well as Id, so an Id owned by another member
 * changes no row, and both send the browser back to the referring page or to shop.aspx. The shared
 * myConnection field gets its connection string set in each method before use.
 */
namespace SeldeNo.user
{
	using System;
	using System.Data ;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using SeldeNo;
	
	public class shop : System.Web.UI.Page
{
	protected System.Web.UI.WebControls.HyperLink lnkPrev;
	protected System.Web.UI.WebControls.HyperLink lnkAll;
	protected System.Web.UI.WebControls.HyperLink lnkNext;
	protected System.Web.UI.WebControls.Repeater InfoList;	
	protected String MyConn = SeldeNo.NtConn.GetConnString () ;   		
	protected System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection();

	private void Page_Load(object sender, System.EventArgs e)
	{
		if (Request.Cookies["NtMember"] == null)
		{
			Response.Redirect ("../user/?do=login"); 
			Response.End();
		}
		string sAct =Request["act"] ;
		// Postbacks do none of this work.
		if (!this.Page.IsPostBack)
		{
			switch (sAct)
			{
				case "retime":
					ResetTime ();
					// retime and del return without binding, since each ends by redirecting.
					return ;
				case "del":
					DelInfo ();
					return ;
				default:			
					RepeaterDataBind ();
					break;
			}
		}
	}
	private void RepeaterDataBind()
	{	
		string UserName = Server.UrlDecode(Request.Cookies["NtMember"].Value) ;	
		myConnection.ConnectionString = MyConn ;
		string mySql ="select * from Nt_Shop where AddUser=? order by AddTime desc"; 
		System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter(mySql,myConnection);
		// OleDb parameters are positional: they fill the ? marks in the order they are added, not
		// by name.
		myCommand.SelectCommand.Parameters.Add(new System.Data.OleDb.OleDbParameter("@AddUser", UserName));
		DataSet myDataSet = new DataSet();
		myCommand.Fill(myDataSet);
		PagedDataSource objPds = new PagedDataSource();
		objPds.DataSource= myDataSet.Tables[0].DefaultView ;
		objPds.AllowPaging = true; 
		objPds.PageSize = 9;
		int CurPage;
		if(Request.QueryString["p"]!=null)
			CurPage = Convert.ToInt32(Request.QueryString["p"]);
		else
			CurPage = 1;
		objPds.CurrentPageIndex = CurPage-1;
		// This is the same nine-number window as in reshop: with CurPage 5 and 6 pages, the
		// numbers run 1 to 6 with 5 highlighted, and 7 to 9 are skipped.
		for(int i=CurPage-4;i<=CurPage+4;i++)
			if (i<1) lnkAll.Text="";	
			else 
				if (i>objPds.PageCount) lnkAll.Text=lnkAll.Text;			
				else 
					if(i==CurPage) {lnkAll.Text = lnkAll.Text+" <span class=thisPage>"+i.ToString()+"</span> ";}
					else {lnkAll.Text=lnkAll.Text+" <a href=shop.aspx?p="+i.ToString()+">"+i.ToString()+"</a> ";}				
		if (!objPds.IsFirstPage)
			lnkPrev.NavigateUrl="shop.aspx?p="+(CurPage-1);
		if (!objPds.IsLastPage)
			lnkNext.NavigateUrl="shop.aspx?p="+(CurPage+1);
		InfoList.DataSource= objPds;
		InfoList.DataBind();	
	}
	public string  CutStr(object str,int len)
	{
		str=str.ToString().Replace("<br>","");
		if (str.ToString().Length > len)
			return str.ToString() .Substring(0, len);
		else
			return str.ToString() ;
	}
	public void ResetTime()
	{
		string  TheId = Request["Id"] ;
		string UserName = Server.UrlDecode(Request.Cookies["NtMember"].Value) ;	
		string UpUrl = Request.ServerVariables["HTTP_REFERER"] ?? "shop.aspx" ; 

		myConnection.ConnectionString = MyConn ;

		string mySql = "update Nt_Shop set AddTime=Now() where AddUser=? and Id = ?";
		System.Data.OleDb.OleDbCommand myCommand  = new System.Data.OleDb.OleDbCommand(mySql,myConnection);
		myCommand.Parameters.Add(new System.Data.OleDb.OleDbParameter("@AddUser", UserName));
		// Convert.ToInt32 gives 0 for a missing Id and throws on a non-numeric one. These two Add
		// calls must stay in the order AddUser then Id to match the ? marks.
		myCommand.Parameters.Add(new System.Data.OleDb.OleDbParameter("@Id", Convert.ToInt32(TheId)));
		myCommand.Connection.Open();
		myCommand.ExecuteNonQuery();
		myCommand.Connection.Close();		
		Response.Redirect (UpUrl) ;
	}
	public void DelInfo()
	{
		string  TheId = Request["Id"] ;
		string UserName = Server.UrlDecode(Request.Cookies["NtMember"].Value) ; 
		string UpUrl = Request.ServerVariables["HTTP_REFERER"] ?? "shop.aspx" ; 
		myConnection.ConnectionString = MyConn ;
		string mySql ="delete from Nt_Shop where AddUser=? and Id = ?";
			System.Data.OleDb.OleDbCommand myCommand  = new System.Data.OleDb.OleDbCommand(mySql,myConnection);
			myCommand.Parameters.Add(new System.Data.OleDb.OleDbParameter("@AddUser", UserName));
			// As in ResetTime, the parameter order must match AddUser=? then Id=?.
			myCommand.Parameters.Add(new System.Data.OleDb.OleDbParameter("@Id", Convert.ToInt32(TheId)));
			myCommand.Connection.Open();
			myCommand.ExecuteNonQuery();
			myCommand.Connection.Close();
		Response.Redirect (UpUrl) ;
	} 
		#region Web Form 设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}  
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
 
}
