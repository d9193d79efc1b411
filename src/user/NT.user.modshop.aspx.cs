/*
 * Lets a signed-in member edit one of their shops in Nt_Shop, chosen by the Id query value
 * together with the user name from the NtMember cookie. On the first load InfoBand fills the five
 * text boxes from that row. Button1 validates them and can save an uploaded jpg or gif under
 * upload/<month>/. It then writes the changes back with an update limited to the same AddUser and
 * Id. The shared connection fields get their connection string again before each use, and Button2
 * returns to shop.aspx.
 */
namespace SeldeNo.user
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.OleDb;

	public class modshop : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.TextBox TextBox2;
		protected System.Web.UI.WebControls.TextBox TextBox3;
		protected System.Web.UI.WebControls.TextBox TextBox4;
		protected System.Web.UI.WebControls.TextBox TextBox5;
		protected System.Web.UI.WebControls.Label Err;
		protected System.Web.UI.HtmlControls.HtmlInputFile FilesToUp;
		/// <summary>
		/// Created with each page instance; ConnectionString is assigned again before every query.
		/// </summary>
		protected string MyConn=NtConn.GetConnString();
		protected OleDbConnection myConnection=new OleDbConnection();
		public DataRow dr;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Visitors without the NtMember cookie are sent to the login page before any database
			// access.
			if(Request.Cookies["NtMember"]==null)
			{
				Response.Redirect("../user/?do=login");
				Response.End();
			}
			// Loading only on the first request keeps a postback from overwriting the typed values
			// before Button1_Click reads the boxes.
			if(!this.Page.IsPostBack)
			{
				InfoBand();
			}
		}
		//商铺资料绑定
		public void InfoBand()
		{
			string Id=Request["Id"];
			string UserName=Server.UrlDecode(Request.Cookies["NtMember"].Value);
			myConnection.ConnectionString=MyConn;
			string sql="select * from Nt_Shop where AddUser=? and Id = ?";
			OleDbDataAdapter odda=new OleDbDataAdapter(sql,myConnection);
			odda.SelectCommand.Parameters.AddWithValue("@AddUser",UserName);
			// Convert.ToInt32 gives 0 for a missing Id and throws FormatException for non-numeric
			// text.
			odda.SelectCommand.Parameters.AddWithValue("@Id",Convert.ToInt32(Id));
			DataSet dst=new DataSet();
			odda.Fill(dst,"info");
			// Rows[0] throws when no row has this Id for this user, so another member's shop is
			// never shown.
			dr=dst.Tables["info"].Rows[0];
			TextBox1.Text=dr["Title"].ToString();
			// Stored content uses <br> for line breaks and escaped angle brackets, and this turns
			// it back into plain text for the box: "a<br>&lt;b&gt;" becomes "a", a newline, then
			// "<b>".
			string tmpStr=dr["Content"].ToString().Replace("<br>","\r\n");
			tmpStr=tmpStr.Replace("&gt;",">");
			tmpStr=tmpStr.Replace("&lt;","<");
			TextBox2.Text=tmpStr;
			TextBox3.Text=dr["Address"].ToString();
			TextBox4.Text=dr["LxTel"].ToString();
			TextBox5.Text=dr["OpenTime"].ToString();
		}
		
		private void Button2_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("shop.aspx");
			Response.End();
		}

		private void Button1_Click(object sender, System.EventArgs e)
		{
			// Every text box must be filled; the picture is optional.
			if(TextBox1.Text==""||TextBox2.Text==""||TextBox3.Text==""||TextBox4.Text==""||TextBox5.Text=="")
			{
				Err.Text="请填写完整！";
			}
			else
			{
			//上传图片
			string filesPath="";
			if(FilesToUp.Value!="")
			{
				string fileExtension=System.IO.Path.GetExtension(FilesToUp.PostedFile.FileName);
				// The extension is lower-cased first, so ".JPG" and ".Gif" pass. Any other type
				// stops the update with an alert.
				if((fileExtension.ToLower()!=".jpg")&&(fileExtension.ToLower()!=".gif"))
				{
					Response.Write ("<script language='javascript'>alert('文件类型只能是jpg或者gif!');</script>");
					return;
				}
				//按日期生成文件夹和文件名
				DateTime dt=System.DateTime.Now;
				// The "0#" format pads to two digits: a file sent on day 5 of month 3 at 14:07:09
				// is stored as ../upload/03/05140709 plus its extension.
				string monthDir=dt.Month.ToString("0#");
				string fileName=dt.Day.ToString("0#");
				fileName+=dt.Hour.ToString("0#");
				fileName+=dt.Minute.ToString("0#");
				fileName+=dt.Second.ToString("0#");
				string theFilePath="../upload/"+monthDir+"/";
				// The month folder is created on first use so that SaveAs has a directory to write
				// into.
				if(!System.IO.Directory.Exists(Server.MapPath(theFilePath)))
				{
					System.IO.Directory.CreateDirectory(Server.MapPath(theFilePath));
				}
				theFilePath=theFilePath+fileName+fileExtension;
				string filesmappath = Server.MapPath(theFilePath);
				if(FilesToUp.PostedFile!=null)
				{
					try
					{
						FilesToUp.PostedFile.SaveAs(filesmappath);
					}
					catch(Exception)
					{
						// A failed save leaves the row unchanged and sends the browser back one
						// page.
						Response.Write("<script>alert('上传失败！');javascript:history.go(-1)</script>");
						return;
					}
				}
				// The stored path drops the leading ../, giving for example
				// upload/03/05140709.jpg.
				filesPath=theFilePath.Replace("../","");
			}
			//更新信息
			string Id=Request["Id"];
			string UserName=Server.UrlDecode(Request.Cookies["NtMember"].Value);
			string mycontent=NtPublic.ReWords(TextBox2.Text);
			string AddIp=Request.UserHostAddress;
			myConnection.ConnectionString=MyConn;
			string sql="";
			// Without a new picture PicPath is left out of the update, so the existing one stays.
			if(filesPath=="")
			{
				sql="update Nt_Shop set Title=?,Content=?,Address=?,LxTel=?,OpenTime=?";
				// Each update resets ShTF to 0 and AddTime to the current time. The AddUser
				// condition limits it to the signed-in member's own shop.
				sql+=",AddIp=?,ShTF=0,AddTime=Now where AddUser=? and Id = ?";
			}
			else
			{
				sql="update Nt_Shop set Title=?,PicPath=?,Content=?,Address=?,LxTel=?,OpenTime=?";
				sql+=",AddIp=?,ShTF=0,AddTime=Now where AddUser=? and Id = ?";
			}
			OleDbCommand cmd=new OleDbCommand(sql,myConnection);
			// OleDb matches parameters by position, so they are added in the exact order of the ?
			// marks. PicPath comes second only when that column is in the statement.
			cmd.Parameters.AddWithValue("@Title",NtPublic.ReWords(TextBox1.Text));
			if(filesPath!="")
			{
				cmd.Parameters.AddWithValue("@PicPath",filesPath);
			}
			cmd.Parameters.AddWithValue("@Content",mycontent);
			cmd.Parameters.AddWithValue("@Address",TextBox3.Text);
			cmd.Parameters.AddWithValue("@LxTel",TextBox4.Text);
			cmd.Parameters.AddWithValue("@OpenTime",TextBox5.Text);
			cmd.Parameters.AddWithValue("@AddIp",AddIp);
			cmd.Parameters.AddWithValue("@AddUser",UserName);
			cmd.Parameters.AddWithValue("@Id",Convert.ToInt32(Id));
			cmd.Connection.Open();
			cmd.ExecuteNonQuery();
			cmd.Connection.Close();
			Response.Redirect("shop.aspx");
			Response.End();
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Button2.Click += new System.EventHandler(this.Button2_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

	}
}
