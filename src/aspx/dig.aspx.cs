/*
 * Adds one to the Digs counter of the Nt_Info row whose Id comes from the query string, after
 * every capital "G" is stripped from that value; the page sends no content of its own.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SeldeNo.aspx
{
    public class dig : System.Web.UI.Page
    {
        private void Page_Load(object sender, System.EventArgs e)
        {
            string TheT = NtConn.ReString(Request.QueryString["t"]);
            // Replace removes every capital G wherever it occurs, so "G15" becomes "15" before it
            // is used as the row key.
            string TheId = NtConn.ReString(Request.QueryString["Id"]).Replace("G", "");
            ToDigs(TheT, TheId);
        }

        public void ToDigs(string TheT, string TheId)
        {
            //数据库连接
            string MyConn = NtConn.GetConnString();//数据库连接
            System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection();
            myConnection.ConnectionString = MyConn;
            // OleDb binds ? placeholders by position, so the name "@Id" given below is not matched
            // against the text; if no row has that Id, nothing is changed.
            string updateCmd_Digs = "update Nt_Info set Digs=Digs+1 where Id = ?";
            System.Data.OleDb.OleDbCommand myCommand1 = new System.Data.OleDb.OleDbCommand(updateCmd_Digs, myConnection);
            myCommand1.Parameters.AddWithValue("@Id", TheId);
            myCommand1.Connection.Open();
            myCommand1.ExecuteNonQuery();
            myCommand1.Connection.Close();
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
