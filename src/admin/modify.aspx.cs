/*
 * Shows an admin form for adding or editing a row of Nt_Class, and sends the user to login.aspx
 * when no Manager session value exists. With no Id in the request, the page starts in add mode: it
 * fills the parent dropdown and sets a default TheLoc of 10. With an Id, it loads that row into
 * the text boxes and preselects the row's parent in the dropdown. Button1_Click uses the same Id
 * test to choose between insert and update, and then redirects to class.aspx for the chosen
 * parent.
 */
namespace SeldeNo.admin
{
	using System;
	using System.Data;
	using System.Data.OleDb;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class modify : System.Web.UI.Page
	{
		protected DropDownList Thec;
		protected TextBox TextBox1;
		protected TextBox TextBox2;
		protected TextBox TextBox3;
		protected System.Web.UI.WebControls.TextBox TextBox4;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Literal Literal1;

		/// <summary>
		/// The connection string is read once per page instance, and each query method copies it
		/// into the shared myConnection before use.
		/// </summary>
		protected string MyConn = NtConn.GetConnString();
		protected OleDbConnection myConnection  = new OleDbConnection();
		public DataRow dr ;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (Session["Manager"]==null)
			{
				Response.Redirect("login.aspx");
				Response.End();
			} 
			string Id = Request["Id"];
 
			if(!this.Page.IsPostBack)
			{
				if(Id==null)
				{
					AddListBand();
				}
				else
				{
					InfoBand();
				}
			}
		}

		
		public void InfoBand()
		{
			string Id = Request["Id"];
			myConnection.ConnectionString = MyConn;
			// Id is cast to an integer before it goes into the SQL, so a non-numeric Id throws a
			// FormatException before any query runs.
			string strSql = "select * from Nt_Class where Id = " + Convert.ToInt32(Id);
			OleDbDataAdapter Adapter = new OleDbDataAdapter(strSql, myConnection);
			DataSet ds = new DataSet(); 
			Adapter.Fill(ds,"info");

			// The first returned row fills the four text boxes and supplies the FId that
			// ModListBand uses to select the parent.
			dr =ds.Tables["info"].Rows[0];
			TextBox1.Text = dr["ClassName"].ToString();
			TextBox2.Text = dr["TheLoc"].ToString();
			TextBox3.Text = dr["Keywords"].ToString();
			TextBox4.Text = dr["Description"].ToString();
			ModListBand(dr["FId"].ToString());
		}

		
		public void AddListBand()
		{
			myConnection.ConnectionString = MyConn;
			string strSql = "select * from Nt_Class order by TheLoc,Id";
			OleDbDataAdapter Adapter = new OleDbDataAdapter(strSql, myConnection);
			DataSet ds = new DataSet(); 
			Adapter.Fill(ds,"class");

			Thec.DataSource = ds.Tables["class"].DefaultView;
			Thec.DataTextField = "ClassName";
			Thec.DataValueField = "Id";
			Thec.DataBind();						
			// Insert(0, string) creates an item whose text and value are both 顶级分类, so this top
			// choice has no numeric value and has to be mapped to and from 0.
			Thec.Items.Insert(0, "顶级分类");
			TextBox2.Text = "10";
		}

		
		public void ModListBand(string FId)
		{
			myConnection.ConnectionString = MyConn;
			string strSql = "select * from Nt_Class order by TheLoc,Id";
			OleDbDataAdapter Adapter = new OleDbDataAdapter(strSql, myConnection);
			DataSet ds = new DataSet(); 
			Adapter.Fill(ds,"class");

			Thec.DataSource = ds.Tables["class"].DefaultView;
			Thec.DataTextField = "ClassName";
			Thec.DataValueField = "Id";
			Thec.DataBind();						
			Thec.Items.Insert(0, "顶级分类");
			// A parent of 0 is mapped to the top item's value so that FindByValue can find it. For
			// example, FId "0" selects the first item, while FId "12" selects the class whose Id
			// is 12.
			if(FId=="0")
				FId = "顶级分类";
			ListItem item=Thec.Items.FindByValue(FId);
			if(item!=null) item.Selected=true;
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
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Button1_Click(object sender, System.EventArgs e)
		{
			string Id = Request["Id"];
			string FId = Thec.SelectedItem.Value;
			// This reverses the mapping in ModListBand: the top item's value becomes "0", and
			// numeric Id values pass through unchanged.
			FId = FId.Replace("顶级分类","0");
			
			myConnection.ConnectionString = MyConn;
			string strSql="";
			if(Id==null){
				strSql = "insert into Nt_Class (FId,ClassName,TheLoc,Keywords,Description)";
				// FId and TheLoc are placed in the SQL as parsed integers, and the three ? markers
				// are filled by the parameters added below.
				strSql+=" values ("+Convert.ToInt32(FId)+",?,"+Convert.ToInt32(TextBox2.Text)+",?,?)";
			}
			else{
				strSql = "update Nt_Class set FId="+Convert.ToInt32(FId)+",ClassName=?,TheLoc="+Convert.ToInt32(TextBox2.Text)+",Keywords=?,Description=? where Id = "+Convert.ToInt32(Id);
			}
			
			OleDbCommand myComm = new OleDbCommand(strSql , myConnection);
			// OleDb binds ? markers by position, not by name, so these parameters must be added in
			// the same order as the columns in both statements: ClassName, Keywords, Description.
			myComm.Parameters.Add(new OleDbParameter("@ClassName", TextBox1.Text));
			myComm.Parameters.Add(new OleDbParameter("@Keywords", TextBox3.Text));
			myComm.Parameters.Add(new OleDbParameter("@Description", TextBox4.Text));
			myComm.Connection.Open();
			myComm.ExecuteNonQuery();
			myComm.Connection.Close();
			Response.Redirect("class.aspx?FId=" + FId);
		}
	}
}
