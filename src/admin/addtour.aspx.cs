/*
 * Admin page that creates or edits one Nt_Tour row, depending on whether the request carries an
 * Id. Page_Load sends requests without a Manager session value to login.aspx. On the first GET
 * with an Id, InfoBand copies the stored row into the form. On submit, Button1_Click may save an
 * uploaded jpg or gif under ../upload/<month>/, then runs an insert or one of two updates and
 * redirects to tour.aspx.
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
    using System.IO;
    
    public class addtour : System.Web.UI.Page 
    {
        protected System.Web.UI.WebControls.DropDownList Thec;
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.TextBox TextBox2;
		protected System.Web.UI.WebControls.TextBox TextBox3;
		protected System.Web.UI.WebControls.TextBox TextBox4;
		protected System.Web.UI.WebControls.TextBox TextBox5;
		protected System.Web.UI.WebControls.TextBox TextBox6;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Literal Literal1;
		/// <summary>
		/// Read once per page instance; every method assigns it to myConnection before building a
		/// command, so the connection object never carries a stale string.
		/// </summary>
		protected string MyConn = NtConn.GetConnString();
		protected System.Data.OleDb.OleDbConnection myConnection = new OleDbConnection();
		public DataRow dr;
		protected System.Web.UI.WebControls.TextBox TextBox7;
		protected System.Web.UI.HtmlControls.HtmlInputFile FilesToUp;

		private void Page_Load(object sender, System.EventArgs e) {
			//在此处放置用户代码以初始化页面
			if(Session["Manager"] == null){
				Response.Redirect("login.aspx");
				Response.End();
			}

			string id = Request["Id"];
			// Loading only on the first request matters because on postback the boxes hold the
			// user's edits from view state, and reloading would overwrite them before
			// Button1_Click reads them.
			if (!Page.IsPostBack && id != null) InfoBand();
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

  
        //显示内容
		public void InfoBand(){

			string id = Request["Id"];

			myConnection.ConnectionString = MyConn;

			string thesql = "select * from Nt_Tour where Id = ?";
			OleDbDataAdapter thecmd = new OleDbDataAdapter(thesql,myConnection);
			thecmd.SelectCommand.Parameters.AddWithValue("?", id);
			DataSet theds = new DataSet();
			thecmd.Fill(theds,"info");
			// Takes the first matching row; an Id with no row makes Rows[0] throw.
			dr = theds.Tables["info"].Rows[0];
				TextBox1.Text = dr["Title"].ToString();
				TextBox2.Text = dr["AddRess"].ToString();
				TextBox3.Text = dr["LxTel"].ToString();
				TextBox4.Text = dr["Tickets"].ToString();
				TextBox5.Text = dr["Traffic"].ToString();
				// Content is stored with <br> in place of line breaks; converting back lets the
				// multi-line box show lines, and Button1_Click reverses the swap on save.
				TextBox6.Text = dr["Content"].ToString().Replace("<br>","\r\n");
				TextBox7.Text = dr["Views"].ToString();
				// The stored area goes in as the first item so it is the default selection;
				// because only a string is passed, its text also serves as its value.
				Thec.Items.Insert(0,dr["TheArea"].ToString());
		}


		private void Button1_Click(object sender, System.EventArgs e) {

			//上传的简图名称
			string SmallPicPath = "";

			// An empty Value means no file was chosen, so SmallPicPath stays empty and the later
			// branches treat the picture as unchanged.
			if(FilesToUp.Value!="")
			{
				//上传的文件的扩展名
				string FileExt=Path.GetExtension(FilesToUp.PostedFile.FileName);
				//判断上传的文件格式
				if(FileExt.ToLower() != ".jpg" && FileExt.ToLower() != ".gif") {
					Response.Write("<script language='javascript'>alert('文件类型只能是jpg或者gif!');</script>");
					return;
				}

				//用来生成文件名
				DateTime DT=System.DateTime.Now;
				// Folder and name come from the current time in two-digit fields: 09:05:07 on 3
				// July gives folder "07" and file "03090507" plus the extension.
				string monthDir=DT.Month.ToString("0#");
				string fileName=DT.Day.ToString("0#");
				fileName+=DT.Hour.ToString("0#");
				fileName+=DT.Minute.ToString("0#");
				fileName+=DT.Second.ToString("0#");
							
				//文件的绝对路径
				string theFilePath;
				//文件(post上来的文件)相对路径
				theFilePath="../upload/" + monthDir + "/";
				//文件夹如果不存在,就先创建文件夹
				if(!Directory.Exists(Server.MapPath(theFilePath))) Directory.CreateDirectory(Server.MapPath(theFilePath));
				//合成文件的文件名
				theFilePath=theFilePath + fileName + FileExt;
				//文件的映射路径
				string picPath=Server.MapPath(theFilePath);
						
				//如果文件存在
				if(FilesToUp.PostedFile!=null){						
					//尝试上传
					try{
						//上传文件
						FilesToUp.PostedFile.SaveAs(picPath);
					}
					//如果过程中有跑错误,提示上传失败
					catch (Exception){
						// A failed save sends back a script that alerts and steps the browser
						// back; the return skips the database write.
						Response.Write("<script>alert('上传失败！');javascript:history.go(-1)</script>");
						return;
					}
				}
				//存放在数据库中的地址
				SmallPicPath=theFilePath.Replace("../","");
			}

			//取出文章ID
			string id = Request["Id"];
			// A new tour with no upload gets a default picture; an edit with no upload keeps
			// SmallPicPath empty, which selects the update that leaves PicPath untouched.
			if(id == null && SmallPicPath == "") SmallPicPath = "images/nopic.gif";
			string theint = Thec.SelectedItem.Value;
			string thecontent = TextBox6.Text.Replace("\r\n","<br>");

			myConnection.ConnectionString = MyConn;
			string thesql = "";
			// Three statement shapes: insert with nine placeholders, update without PicPath (eight
			// columns plus Id), and update with PicPath (nine plus Id).
			if(id == null) {
				thesql = "insert into Nt_Tour (Title,TheArea,PicPath,Content,AddRess,LxTel,Tickets,Traffic,Views)";
				thesql = thesql + " values (?,?,?,?,?,?,?,?,?)";
			} else {
				if(SmallPicPath == "") {
					thesql = "update Nt_Tour set Title=?,TheArea=?,Content=?,AddRess=?,LxTel=?,Tickets=?,Traffic=?,Views=? where Id = ?";
				} else {
					thesql = "update Nt_Tour set Title=?,TheArea=?,PicPath=?,Content=?,AddRess=?,LxTel=?,Tickets=?,Traffic=?,Views=? where Id = ?";
				}
			}

			// OleDb binds "?" by position, not name, so values must be added in each statement's
			// column order; PicPath is added only when the chosen SQL has it, and Id only for
			// updates.
			OleDbCommand thecmd = new OleDbCommand(thesql,myConnection);
			thecmd.Parameters.AddWithValue("?", TextBox1.Text);
			thecmd.Parameters.AddWithValue("?", theint);
			if(id == null || SmallPicPath != "") thecmd.Parameters.AddWithValue("?", SmallPicPath);
			thecmd.Parameters.AddWithValue("?", thecontent);
			thecmd.Parameters.AddWithValue("?", TextBox2.Text);
			thecmd.Parameters.AddWithValue("?", TextBox3.Text);
			thecmd.Parameters.AddWithValue("?", TextBox4.Text);
			thecmd.Parameters.AddWithValue("?", TextBox5.Text);
			thecmd.Parameters.AddWithValue("?", TextBox7.Text);
			if(id != null) thecmd.Parameters.AddWithValue("?", id);
			thecmd.Connection.Open();

			thecmd.ExecuteNonQuery();
			thecmd.Connection.Close();
			Response.Redirect("tour.aspx");
		}

	}
}
