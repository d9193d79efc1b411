/*
 * Admin page that creates or edits one Nt_Type row, whose FId names a parent type; the dropdown
 * item "顶级分类" stands for FId 0. On the first GET, AddListBand (no Id) or InfoBand (with Id) fills
 * the parent dropdown with every Nt_Type row, ordered by TheLoc and then Id. InfoBand also fills
 * the text boxes and calls ModListBand to preselect the stored parent. Button1_Click maps the
 * top-level item back to "0", runs an insert or update, and returns to type.aspx for that parent.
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
    
    public class addtype : System.Web.UI.Page 
    {
        protected System.Web.UI.WebControls.DropDownList Thec;
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.TextBox TextBox2;
		protected System.Web.UI.WebControls.TextBox TextBox3;
		protected System.Web.UI.WebControls.TextBox TextBox4;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Literal Literal1;
		protected string MyConn = NtConn.GetConnString();
		protected System.Data.OleDb.OleDbConnection myConnection = new OleDbConnection();
		public DataRow dr;

		private void Page_Load(object sender, System.EventArgs e) {
			//在此处放置用户代码以初始化页面
			if(Session["Manager"] == null){
				Response.Redirect("login.aspx");
				Response.End();
			}

			string id = Request["Id"];
			// Binding only when not posting back keeps the user's dropdown choice and text edits
			// for Button1_Click.
			if (!Page.IsPostBack) {
				if (id == null) {
					AddListBand();
				} else {
					InfoBand();
				}
			}
		}
		//显示分类
		public void InfoBand(){

			string id = Request["Id"];

			myConnection.ConnectionString = MyConn;

			string thesql = "select * from Nt_Type where Id = ?";
			OleDbDataAdapter thecmd = new OleDbDataAdapter(thesql,myConnection);
			thecmd.SelectCommand.Parameters.AddWithValue("?", id);
			DataSet theds = new DataSet();
			thecmd.Fill(theds,"info");
			// An Id with no matching row makes Rows[0] throw.
			dr = theds.Tables["info"].Rows[0];
				TextBox1.Text = dr["ClassName"].ToString();
				TextBox2.Text = dr["TheLoc"].ToString();
				TextBox3.Text = dr["Keywords"].ToString();
				TextBox4.Text = dr["Description"].ToString();
				
				ModListBand(dr["FId"].ToString());

		}

		public void AddListBand(){

			myConnection.ConnectionString = MyConn;
			string thesql = "select * from Nt_Type order by TheLoc,Id";
			OleDbDataAdapter thecmd = new OleDbDataAdapter(thesql,myConnection);
			DataSet theds = new DataSet();
			thecmd.Fill(theds,"class");
			Thec.DataSource = theds.Tables["class"].DefaultView;
			Thec.DataTextField = "ClassName";
			Thec.DataValueField = "Id";
			Thec.DataBind();
			// Inserted after DataBind, so it sits at index 0 and is selected by default; passing
			// only a string makes its value equal its text.
			Thec.Items.Insert(0,"顶级分类");
			// Default sort position for a new type.
			TextBox2.Text = "10";
		}
		public void ModListBand(string FId){
			

			myConnection.ConnectionString = MyConn;

			string thesql = "select * from Nt_Type order by TheLoc,Id";
			OleDbDataAdapter thecmd = new OleDbDataAdapter(thesql,myConnection);
			DataSet theds = new DataSet();
			thecmd.Fill(theds,"class");
			Thec.DataSource = theds.Tables["class"].DefaultView;
			Thec.DataTextField = "ClassName";
			Thec.DataValueField = "Id";
			Thec.DataBind();
			Thec.Items.Insert(0,"顶级分类");
			// A stored parent of 0 is mapped to the top-level item's value. If FindByValue finds
			// no item, the first item stays selected.
			if(FId == "0") FId = "顶级分类";
			ListItem item = Thec.Items.FindByValue(FId);
			if(item != null) item.Selected = true;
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Button1_Click(object sender, System.EventArgs e) {

			string id = Request["Id"];
			string theint = Thec.SelectedItem.Value;
			// Turns the top-level item's value into FId 0; every other item already carries a
			// numeric Id as its value.
			theint = theint.Replace("顶级分类","0");

			myConnection.ConnectionString = MyConn;

			string thesql = "";
			if(id == null) {
				thesql = "insert into Nt_Type (FId,ClassName,TheLoc,Keywords,Description)";
				thesql = thesql + " values (?,?,?,?,?)";
			} else {
				thesql = "update Nt_Type set FId=?,ClassName=?,TheLoc=?,Keywords=?,Description=? where Id = ?";
			}

			OleDbCommand thecmd = new OleDbCommand(thesql,myConnection);
			// Positional parameters follow the SQL: FId, ClassName, TheLoc, Keywords, Description,
			// then Id for updates only.
			thecmd.Parameters.AddWithValue("?", theint);
			thecmd.Parameters.AddWithValue("?", TextBox1.Text);
			thecmd.Parameters.AddWithValue("?", TextBox2.Text);
			thecmd.Parameters.AddWithValue("?", TextBox3.Text);
			thecmd.Parameters.AddWithValue("?", TextBox4.Text);
			if(id != null) thecmd.Parameters.AddWithValue("?", id);
			thecmd.Connection.Open();

			thecmd.ExecuteNonQuery();
			thecmd.Connection.Close();

			// Returns to the list for the saved parent, e.g. "type.aspx?FId=0" for a top-level
			// type.
			Response.Redirect("type.aspx?FId=" + theint);
		}

	}
}
