/*
 * Admin page that lists Nt_Admin accounts in a DataGrid and lets a signed-in manager add, rename,
 * re-password or delete them. Each grid command changes EditItemIndex or writes to the database
 * using the row's DataKeys value. It then calls DataGridDataBind so the grid reflects the table.
 * Passwords pass through PwdEncrypt before storage, both on add in Button1_Click and on update.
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
    using System.Security.Cryptography;

    public class admin : System.Web.UI.Page 
    {
        protected System.Web.UI.WebControls.DataGrid DataGrid1;
		protected System.Web.UI.WebControls.TextBox TextBox3;
		protected System.Web.UI.WebControls.TextBox TextBox4;
		protected System.Web.UI.WebControls.Button Button1;
        protected string MyConn = NtConn.GetConnString();
		protected System.Data.OleDb.OleDbConnection myConnection = new OleDbConnection();
		
		private void Page_Load(object sender, System.EventArgs e) {
			//在此处放置用户代码以初始化页面
			if(Session["Manager"] == null){
				Response.Redirect("login.aspx");
				Response.End();
			}
			// Binding only on first load leaves the posted grid in view state so command events
			// can find their row; each handler rebinds after it changes data or edit mode.
			if(!Page.IsPostBack) DataGridDataBind();
		}
        private void DataGridDataBind(){
			//得到视图
			myConnection.ConnectionString = MyConn;

			//查找语句
			string thesql = "select * from Nt_Admin";
			//运行查询
			OleDbDataAdapter thecmd = new OleDbDataAdapter(thesql,myConnection);
			DataSet theds = new DataSet();
			thecmd.Fill(theds);
			DataGrid1.DataSource = theds.Tables[0].DefaultView;
			DataGrid1.DataBind();
		}
		private void DataGrid1_CancelCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e){
			// -1 puts no row in edit mode.
			DataGrid1.EditItemIndex = -1;
			DataGridDataBind();
		}
		private void DataGrid1_EditCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e){
			DataGrid1.EditItemIndex = e.Item.ItemIndex;
			DataGridDataBind();
		}
		private void DataGrid1_UpdateCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e){
			// The cast requires the row's key to be a boxed int. The row's edit template supplies
			// TextBox1 for the name and TextBox2 for the password.
			int theid = (int)DataGrid1.DataKeys[e.Item.ItemIndex];
			TextBox thetext1 = (TextBox) e.Item.FindControl("TextBox1");
			TextBox thetext2 = (TextBox) e.Item.FindControl("TextBox2");
  			//md5
			string pass= PwdEncrypt(thetext2.Text);
			myConnection.ConnectionString = MyConn;
			string thesql = "";
			// An empty password box updates only UserName and keeps the stored hash; otherwise
			// both columns are written, in that parameter order.
			if(thetext2.Text =="") thesql = "update Nt_Admin set UserName=? where Id = "+theid;
			else thesql = "update Nt_Admin set UserName=?,UserPass=? where Id = "+theid;
			OleDbCommand thecmd = new OleDbCommand(thesql,myConnection);
			thecmd.Parameters.AddWithValue("?", thetext1.Text);
			if(thetext2.Text !="") thecmd.Parameters.AddWithValue("?", pass);
			thecmd.Connection.Open();
			thecmd.ExecuteNonQuery();
			thecmd.Connection.Close();
			DataGrid1.EditItemIndex = -1;
			DataGridDataBind();
		}
		//md5加密字符串
        public string PwdEncrypt(string Pwd)
        {
			
            // Hashes the string's bytes, taken in the system default encoding, with MD5. Each byte
            // the loop visits becomes lowercase hex padded to two digits, e.g. byte 10 gives "0a".
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] b = System.Text.Encoding.Default.GetBytes(Pwd);
            b = md5.ComputeHash(b);
            md5.Clear();
			
            string resultStr = "";
            for (int i = 0; i < b.Length - 1; i++)
			{
                resultStr += b[i].ToString("x").PadLeft(2,'0');
			}
			
			return resultStr;
        }
		private void DataGrid1_ItemCreated(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e){
			//鼠标经过的变色处理
			if(e.Item.ItemType != ListItemType.Header) 
			{
				// onmouseout restores the background colour captured when the row was created,
				// undoing the hover colour set below.
				e.Item.Attributes.Add("onmouseout","this.style.backgroundColor=\"" +e.Item.Style["BACKGROUND-COLOR"]+"\""); 
				e.Item.Attributes.Add("onmouseover","this.style.backgroundColor=\"#FFFFCC\""); 
			}
			
			//删除确认
			if (e.Item.ItemIndex >= 0)
			{
				//找到显示"删除"的链
				LinkButton thelink =(LinkButton)((TableRow)e.Item).Cells[((DataGrid)sender).Columns.Count - 1].Controls[0];
				// When the user cancels, confirm returns false, which stops the postback, so
				// DataGrid1_DeleteCommand never runs.
				thelink.Attributes.Add("OnClick", "return confirm('确实要删除该管理员吗？');");//新增属性"
			}
		}
		private void DataGrid1_DeleteCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e){
			//要注意的是Data在这里被当作自增型主键处理，删除或更改时，以此列为标准。
			int theid =(int)DataGrid1.DataKeys[e.Item.ItemIndex];
			myConnection.ConnectionString = MyConn;
			string thesql = "delete from Nt_Admin where Id = "+theid;
			OleDbCommand thecmd = new OleDbCommand(thesql,myConnection);
			thecmd.Connection.Open();

			thecmd.ExecuteNonQuery();
			thecmd.Connection.Close();
			//刷新DataGrid
			DataGridDataBind();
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
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.DataGrid1.ItemCreated += new System.Web.UI.WebControls.DataGridItemEventHandler(this.DataGrid1_ItemCreated);
			this.DataGrid1.CancelCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid1_CancelCommand);
			this.DataGrid1.EditCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid1_EditCommand);
			this.DataGrid1.UpdateCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid1_UpdateCommand);
			this.DataGrid1.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid1_DeleteCommand);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Button1_Click(object sender, System.EventArgs e) {
			myConnection.ConnectionString = MyConn;
			//md5
			string pass= PwdEncrypt(TextBox4.Text);
			string thesql = "insert into Nt_Admin (UserName,UserPass)";
			thesql = thesql + " values (?,?)";
			OleDbCommand thecmd = new OleDbCommand(thesql,myConnection);
			thecmd.Parameters.AddWithValue("?", TextBox3.Text);
			thecmd.Parameters.AddWithValue("?", pass);
			thecmd.Connection.Open();

			thecmd.ExecuteNonQuery();
			thecmd.Connection.Close();
			// Redirecting issues a fresh GET, so the grid rebinds with the new account and the
			// entry boxes come back empty.
			Response.Redirect("admin.aspx");
		}

	   
	}
}
