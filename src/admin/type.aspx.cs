/*
 * Admin page that lists the Nt_Type categories under one parent, given by the FId query value,
 * ordered by TheLoc then Id, and deletes a category by Id when act=del. Requests without a Manager
 * session value are redirected to login.aspx first.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

namespace SeldeNo.admin
{
	/// <summary>
	/// type 的摘要说明。
	/// </summary>
	public class type : System.Web.UI.Page
	{
        protected Repeater InfoList;
        protected string MyConn=NtConn.GetConnString();
        protected OleDbConnection myConnection = new OleDbConnection();
		private void Page_Load(object sender, System.EventArgs e)
		{
            if (Session["Manager"] == null)
            {
                Response.Redirect("login.aspx");
                Response.End();
            }
            string act = Request["act"];
            if (act == "del")
            {
                DataDel();
            }
            else
            {
                ClassBind();    
            }
		}

        private void ClassBind()
        {
            // A missing FId converts to 0, which lists the top-level categories (the ones add.aspx
            // loads with FId=0); a non-numeric value throws FormatException.
            int FId=Convert.ToInt32(Request.QueryString["FId"]);
            myConnection.ConnectionString=MyConn;
            // FId is already an int here, so the SQL text receives its digits rather than the
            // query string itself.
            string sql="select * from Nt_Type where FId="+FId+" order by TheLoc,Id";
            OleDbDataAdapter myCommand = new OleDbDataAdapter(sql,myConnection);   
            DataSet ds = new DataSet();
            myCommand.Fill(ds);
            InfoList.DataSource = ds.Tables[0].DefaultView;
            InfoList.DataBind();
        }

        public void DataDel()
        {
	        string Id=Request["Id"];
            string urlReferrer = Request.ServerVariables["HTTP_REFERER"] ?? "type.aspx";
            myConnection.ConnectionString=MyConn;
            // The Id goes in as a positional parameter; child rows whose FId points at this Id are
            // not touched by this statement.
            string sql="delete from Nt_Type where Id = ?";
            OleDbCommand DelCmd = new OleDbCommand(sql,myConnection);
            DelCmd.Parameters.AddWithValue("@Id", Id);
            DelCmd.Connection.Open();
            DelCmd.ExecuteNonQuery();
            DelCmd.Connection.Close();
            Response.Redirect(urlReferrer);	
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
