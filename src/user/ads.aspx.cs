/*
 * Lets a logged-in member edit the ad title, text and link stored on their Nt_Member row. The
 * member is identified only by the URL-decoded NtMember cookie. The row is loaded into three text
 * boxes on first load and written back when Button1 is clicked, and that write also sets AdsShTF
 * to 0. Angle brackets are stored as &gt; and &lt; entities and turned back into characters for
 * editing.
 */
namespace SeldeNo.user
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.OleDb;
	using System.Web.UI;

	/// <summary>
	///		ads 的摘要说明。
	///	</summary>
	public class ads : System.Web.UI.Page
	{
		protected string MyConn=NtConn.GetConnString();
		protected OleDbConnection myConnection=new OleDbConnection();
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.TextBox TextBox2;
		protected System.Web.UI.WebControls.TextBox TextBox3;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Label Err;
		public DataRow dr;

		//=============
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			//cookie验证
			if(Request.Cookies["NtMember"]==null)
			{
				// Response.Redirect with one argument already ends the response, so the following
				// Response.End is not reached.
				Response.Redirect("../user/?do=login");
				Response.End();
			}
			// The boxes are filled only on the first request, so on postback they keep the
			// member's edits for Button1_Click.
			if (!Page.IsPostBack)
			{
				InfoBand();
			}
		}
		//=============
		public void InfoBand()
		{
			string user=Server.UrlDecode(Request.Cookies["NtMember"].Value);
			myConnection.ConnectionString=MyConn;
			string sql="select * from Nt_Member where UserName=?";
			OleDbDataAdapter myComm=new OleDbDataAdapter(sql,myConnection);
			myComm.SelectCommand.Parameters.AddWithValue("@UserName",user??"");
			DataSet ds=new DataSet();
			myComm.Fill(ds,"info");
			// Rows[0] requires the cookie to name an existing member; with no match this line
			// throws.
			dr=ds.Tables["info"].Rows[0];
			TextBox1.Text=dr["AdsTitle"].ToString();
			string ct=dr["AdsContent"].ToString().Replace("&gt;",">");
			ct=ct.Replace("&lt;","<");
			TextBox2.Text=ct;
			TextBox3.Text=dr["AdsUrl"].ToString();
		}
		//===============================
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		//===============================
		private void InitializeComponent()
		{    
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		//===============================
		private void Button1_Click(object sender, System.EventArgs e)
		{
			// The checks use >=16 and >=46, so 15 and 45 characters are the largest lengths
			// allowed.
			if (TextBox1.Text.Length>=16)
				Err.Text="标题不能超过15个字！";
			else if (TextBox2.Text.Length>=46)
				Err.Text="内容不能超过45个字！";
			else
			{
				string user=Server.UrlDecode(Request.Cookies["NtMember"].Value);
				string TheContent=TextBox2.Text.Replace(">","&gt;");
				TheContent=TheContent.Replace("<","&lt;");
				// Line breaks are removed from the ad text before it is stored.
				TheContent=TheContent.Replace("\r\n","");
				//写数据
				myConnection.ConnectionString=MyConn;
				// Every saved edit resets AdsShTF to 0.
				string	sql="update Nt_Member set AdsTitle=?,AdsContent=?,AdsUrl=?,AdsShTF=0 where UserName=?";
				OleDbCommand myCommand=new OleDbCommand(sql,myConnection);
				myCommand.Parameters.AddWithValue("@AdsTitle",TextBox1.Text);
				myCommand.Parameters.AddWithValue("@AdsContent",TheContent);
				myCommand.Parameters.AddWithValue("@AdsUrl",TextBox3.Text);
				myCommand.Parameters.AddWithValue("@UserName",user??"");
				myCommand.Connection.Open();
				myCommand.ExecuteNonQuery();
				myCommand.Connection.Close();
				Err.Text= "恭喜您，信息修改成功！";
			}
		}
	}
}
