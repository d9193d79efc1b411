/*
 * Shows replies left on the logged-in member's shop entries, five per page. UserInfo reads the Id
 * of every Nt_Shop row whose AddUser equals the name in the NtMember cookie and joins them into a
 * comma list. It hands that list to RepeaterDataBind, which loads the matching Nt_ReShop rows,
 * pages them and builds the page links. When the member has no entries, nothing is bound and the
 * links stay empty.
 */
namespace SeldeNo.user
{
	using System;
	using System.Data ;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	public class reshop : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Repeater InfoList;
		protected System.Web.UI.WebControls.HyperLink lnkPrev;
		protected System.Web.UI.WebControls.HyperLink lnkAll;
		protected System.Web.UI.WebControls.HyperLink lnkNext;
		protected String MyConn = SeldeNo.NtConn.GetConnString (); 
		private void Page_Load(object sender, System.EventArgs e)
		{
			// The cookie is also absent when Global removed it after a failed signature check;
			// Response.Redirect ends the response, so UserInfo runs only for members.
			if (Request.Cookies["NtMember"] == null)
			{
				Response.Redirect ("../user/?do=login"); 
				Response.End();
			}
			UserInfo () ;
		}
		private void UserInfo()
		{
			string InfoIds ="";
			string UserName = Server.UrlDecode(Request.Cookies["NtMember"].Value);
			System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection();
			myConnection.ConnectionString = MyConn;
			string mySql ="select  * from Nt_Shop where AddUser=? order by Id desc";
			System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(mySql,myConnection);
			myCommand.Parameters.Add(new System.Data.OleDb.OleDbParameter("@AddUser", UserName));
			myCommand.Connection.Open();
			System.Data.OleDb.OleDbDataReader myDataReader = myCommand.ExecuteReader();
			while(myDataReader.Read())
			{
				// Builds for example "9,7,4,"; the trailing comma is trimmed before the list
				// reaches the IN clause.
				InfoIds = InfoIds + myDataReader["Id"].ToString()+",";
			}
			myCommand.Connection.Close();
			if (InfoIds != "")
			{
				RepeaterDataBind (InfoIds.TrimEnd(','));
			}
		}
		private void RepeaterDataBind(string InfoIds)
		{	
			string mc = SeldeNo.NtConn.GetConnString();
			System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection();
			myConnection.ConnectionString = mc ;
			// The list is inlined into the IN clause, and its items come only from the Id column
			// read in UserInfo.
			string mySql ="select * from Nt_ReShop where InfoID in("+InfoIds+") order by Id desc";
			System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter(mySql,myConnection);
			DataSet myDataSet = new DataSet();
			myCommand.Fill(myDataSet);
			PagedDataSource objPds = new PagedDataSource();
			objPds.DataSource= myDataSet.Tables[0].DefaultView ;
			objPds.AllowPaging = true; 
			objPds.PageSize = 5;
			int CurPage;
			// A non-numeric p makes Convert.ToInt32 throw. Pages are 1-based in the URL and
			// 0-based in CurrentPageIndex.
			if(Request.QueryString["p"]!=null)
				CurPage = Convert.ToInt32(Request.QueryString["p"]);
			else
				CurPage = 1;
			objPds.CurrentPageIndex = CurPage-1;
			// Builds a window of up to nine page numbers around CurPage. Values below 1 occur only
			// at the start of the loop, so the reset runs before anything is appended, and values
			// past PageCount are skipped. With CurPage 2 and 3 pages, the result is a link to 1, a
			// highlighted 2 and a link to 3.
			for(int i=CurPage-4;i<=CurPage+4;i++)
				if (i<1) lnkAll.Text="";	
				else 
					if (i>objPds.PageCount) lnkAll.Text=lnkAll.Text;			
					else 
						if(i==CurPage) {lnkAll.Text = lnkAll.Text+" <span class=thisPage>"+i.ToString()+"</span> ";}
						else {lnkAll.Text=lnkAll.Text+" <a href=reshop.aspx?p="+i.ToString()+">"+i.ToString()+"</a> ";}				
			// Prev and next get a URL only when such a page exists; otherwise NavigateUrl is not
			// set here.
			if (!objPds.IsFirstPage)
				lnkPrev.NavigateUrl="reshop.aspx?p="+(CurPage-1);
			if (!objPds.IsLastPage)
				lnkNext.NavigateUrl="reshop.aspx?p="+(CurPage+1);
			InfoList.DataSource= objPds;
			InfoList.DataBind();	
		}
		public string  CutStr(object str,int len)
		{
			// Only the exact lowercase <br> is removed before cutting, so "ab<br>cdef" with len 4
			// gives "abcd".
			str=str.ToString().Replace("<br>","");
			if (str.ToString().Length > len)
				return str.ToString() .Substring(0, len);
			else
				return str.ToString() ;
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
