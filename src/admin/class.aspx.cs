/*
 * Admin page that either lists Nt_Class rows under one parent in a Repeater or, with act=del,
 * deletes the row named by Id and returns to the referring page. Page_Load first sends requests
 * without a Manager session value to login.aspx, then picks one of the two paths.
 */
namespace SeldeNo.admin 
{
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    public class _class : System.Web.UI.Page 
    {
        protected System.Web.UI.WebControls.Repeater InfoList;
		protected string MyConn = NtConn.GetConnString();
		protected System.Data.OleDb.OleDbConnection myConnection = new OleDbConnection();
		
		private void Page_Load(object sender, System.EventArgs e) {
			//在此处放置用户代码以初始化页面
			if(Session["Manager"] == null){
				Response.Redirect("login.aspx");
				Response.End();
			}
			string act = Request["act"];
			if(act == "del") DataDel();
			else ClassBind();
		}
        private void ClassBind(){
			// Convert.ToInt32 turns a missing FId into 0, so the page shows top-level rows by
			// default; a non-numeric value throws FormatException.
			int FId = Convert.ToInt32(Request.QueryString["FId"]);
			myConnection.ConnectionString = MyConn;
			string thesql = "select * from Nt_Class where FId=" + FId + " order by TheLoc,Id";
			OleDbDataAdapter thecmd = new OleDbDataAdapter(thesql,myConnection);
			DataSet theds = new DataSet();
			thecmd.Fill(theds);
			InfoList.DataSource = theds.Tables[0].DefaultView;
			InfoList.DataBind();
		}
		public void DataDel(){
			string id = Request["Id"];
			// Falls back to class.aspx when the request has no Referer header.
			string theURL = Request.ServerVariables["HTTP_REFERER"] ?? "class.aspx";
			myConnection.ConnectionString = MyConn;
			string thesql = "delete from Nt_Class where Id = ?";
			OleDbCommand thecmd = new OleDbCommand(thesql,myConnection);
			thecmd.Parameters.AddWithValue("?", id);
			thecmd.Connection.Open();
			thecmd.ExecuteNonQuery();
			thecmd.Connection.Close();
			Response.Redirect(theURL);
		}
		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e){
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
		private void InitializeComponent(){    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

	}
}
