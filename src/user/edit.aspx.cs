/*
 * Lets a logged-in member edit one of their Nt_Info posts and optionally replace its picture. On
 * first load, InfoBand fills four text boxes from the row that matches both the cookie's user name
 * and the Id request value. Button1_Click validates the input, saves any new jpg or gif under a
 * month folder, updates that same row and returns to info.aspx. Button2 returns without saving.
 * Both queries include the AddUser condition, which limits reads and writes to posts of the
 * cookie's user.
 */
namespace SeldeNo.user
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.OleDb;
	using System.IO;

	/// <summary>
	///		edit 的摘要说明。
	///	</summary>
	public class edit : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Button Button2;
		protected string MyConn=NtConn.GetConnString();
		protected OleDbConnection myConnection=new OleDbConnection();
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.TextBox TextBox2;
		protected System.Web.UI.WebControls.TextBox TextBox3;
		protected System.Web.UI.WebControls.TextBox TextBox4;
		protected System.Web.UI.WebControls.Label Err;
		protected System.Web.UI.HtmlControls.HtmlInputFile FilesToUp;
		public DataRow dr;

		//=============
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			//cookie验证
			if(Request.Cookies["NtMember"]==null)
			{
				Response.Redirect("../user/?do=login");
				Response.End();
			}
			// The boxes are filled only on the first request, so postbacks keep what the member
			// typed.
			if (!Page.IsPostBack)
			{
				InfoBand();
			}
		}
		//=============
		public void InfoBand()
		{
			string TheId = Request["Id"];
			string user=Server.UrlDecode(Request.Cookies["NtMember"].Value);
			myConnection.ConnectionString=MyConn;
			string sql="select * from Nt_Info where AddUser=? and Id = ?";
			OleDbDataAdapter myComm=new OleDbDataAdapter(sql,myConnection);
			myComm.SelectCommand.Parameters.AddWithValue("@AddUser",user??"");
			myComm.SelectCommand.Parameters.AddWithValue("@Id",TheId);
			DataSet ds=new DataSet();
			myComm.Fill(ds,"info");
			// With no row matching both user and Id, Rows[0] throws.
			dr=ds.Tables["info"].Rows[0];
			TextBox1.Text=dr["Title"].ToString();
			// Stored content uses <br> for line breaks and entities for angle brackets, and both
			// are turned back here for editing.
			string ct=dr["Content"].ToString().Replace("<br>","\r\n");
			ct=ct.Replace("&gt;",">");
			ct=ct.Replace("&lt;","<");
			TextBox2.Text=ct;
			TextBox3.Text=dr["Contact"].ToString();
			TextBox4.Text=dr["LxType"].ToString();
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
			this.Button2.Click += new System.EventHandler(this.Button2_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		//===============================
		private void Button2_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("info.aspx");
			Response.End();
		}
		//===============================
		private void Button1_Click(object sender, System.EventArgs e)
		{
			// All four text boxes must be non-empty; the picture is optional.
			if (TextBox1.Text=="" || TextBox2.Text=="" || TextBox3.Text=="" || TextBox4.Text=="")
				Err.Text="请填写完整！";
			else
			{
				//图片上传
				string picPath="";
				if (FilesToUp.Value!="")
				{
					string ext = Path.GetExtension(FilesToUp.PostedFile.FileName);//扩展名
					//判断文件类型
					if(ext.ToLower()!=".jpg" && ext.ToLower()!=".gif")
					{
						Response.Write("<script language='javascript'>alert('文件类型只能是jpg或者gif!');</script>");
						// Returning here skips the database update, so the text edits are not
						// saved either.
						return;//阻止程序继续执行
					}
					DateTime dt=DateTime.Now;
					// For example, month 3, the 5th at 14:07:09 and ".gif" give
					// ../upload/03/05140709.gif.
					string monthDir=dt.Month.ToString("0#");//查询目录
					string fileName=dt.Day.ToString("0#");
					fileName+=dt.Hour.ToString("0#");
					fileName+=dt.Minute.ToString("0#");
					fileName+=dt.Second.ToString("0#");
					//搜索文件夹
					string dirUp = "../upload/"+monthDir+"/";
					if(!Directory.Exists(Server.MapPath(dirUp)))
					{
						Directory.CreateDirectory(Server.MapPath(dirUp));
					}

					dirUp=dirUp+fileName+ext;
					//搜索文件夹
					string fullName=Server.MapPath(dirUp);
					//判断文件是否选择
					if(FilesToUp.PostedFile != null)
					{
						//如果要上传的文件存在就上传
						try
						{
							FilesToUp.PostedFile.SaveAs(fullName);
						}
						catch (Exception)
						{
							Response.Write("<script>alert('上传失败！');javascript:history.go(-1)</script>");
							return;
						}
					}
					// The stored path drops "../", for example "upload/03/05140709.gif".
					picPath = dirUp.Replace("../","");
				}
				//写数据
				string TheId = Request["Id"];
				string user=Server.UrlDecode(Request.Cookies["NtMember"].Value);
				string TheContent=NtPublic.ReWords(TextBox2.Text);
				string ip=Request.UserHostAddress;
				myConnection.ConnectionString=MyConn;
				string	sql="";
				// Without a new picture the PicPath column is left unchanged; otherwise it is set
				// to the new path.
				if (picPath=="")
				{
					sql="update Nt_Info set Title=?,Content=?";
					sql=sql+",Contact=?,LxType=?";
					// Every save also records the caller's IP and sets AddTime to the current
					// time.
					sql=sql+",AddIp=?,AddTime=Now where AddUser=? and Id = ?";
				}
				else
				{
					sql="update Nt_Info set Title=?,PicPath=?,Content=?";
					sql=sql+",Contact=?,LxType=?";
					sql=sql+",AddIp=?,AddTime=Now where AddUser=? and Id = ?";
				}
				OleDbCommand myCommand=new OleDbCommand(sql,myConnection);
				myCommand.Parameters.AddWithValue("@Title",NtPublic.ReWords(TextBox1.Text));
				// OleDb binds each ? by position, so @PicPath is added only when its placeholder
				// is in the SQL, and it goes between Title and Content to match that order.
				if (picPath!="")
					myCommand.Parameters.AddWithValue("@PicPath",picPath);
				myCommand.Parameters.AddWithValue("@Content",TheContent??"");
				myCommand.Parameters.AddWithValue("@Contact",TextBox3.Text);
				myCommand.Parameters.AddWithValue("@LxType",TextBox4.Text);
				myCommand.Parameters.AddWithValue("@AddIp",ip??"");
				myCommand.Parameters.AddWithValue("@AddUser",user??"");
				myCommand.Parameters.AddWithValue("@Id",TheId);
				myCommand.Connection.Open();
				myCommand.ExecuteNonQuery();
				myCommand.Connection.Close();
				// The redirect is reached only after the update has run.
				Response.Redirect("info.aspx");
				Response.End();
			}
		}
	}
}
