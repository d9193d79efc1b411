/*
 * Signs administrators in and out. Page_Load logs out when act is "out" and otherwise, on the
 * first request, fills the user name from the NtManager cookie. ToLogin_Click checks that all
 * fields are filled and that the verification code matches, looks the user up by name in Nt_Admin,
 * and compares the stored UserPass with the PwdEncrypt hash of the typed password. On success it
 * sets the Manager session value that the other admin pages require, and then writes or clears the
 * remember-me cookie.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using System.Text;
using System.Data.OleDb;

namespace SeldeNo.admin
{
	public class login : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.TextBox TextBox2;
		protected System.Web.UI.WebControls.TextBox TextBox3;
		protected System.Web.UI.WebControls.Label Err;
		protected System.Web.UI.WebControls.CheckBox remberme;
		protected System.Web.UI.WebControls.ImageButton ToLogin;

		private void Page_Load(object sender, System.EventArgs e)
		{
			string act=Request["act"];
			if(act=="out") 
			{
				// Clearing Manager is what makes the other admin pages send the browser back here.
				Session["Manager"]=null;
				Response.Redirect("login.aspx");
			}
			else
			if(!IsPostBack)
				//判断用户是否通过检 验COOKIE并记住帐户
				if(Request.Cookies["NtManager"]!=null) 
					TextBox1.Text=Server.UrlDecode(Request.Cookies["NtManager"].Value);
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
			this.ToLogin.Click += new System.Web.UI.ImageClickEventHandler(this.ToLogin_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void ToLogin_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			if(TextBox1.Text==""||TextBox2.Text==""||TextBox3.Text=="")
				Err.Text="请填写完整！";
			else
			{
				// Compared with the session's CheckCode; when no code is stored, Convert.ToString
				// gives "", which never equals the non-empty text that got past the check above.
				if(TextBox3.Text==Convert.ToString(Session["CheckCode"]))
				{
					// Cleared right after a match so the same code cannot be used for a second
					// attempt.
					Session["CheckCode"]="";
					string Pwd=PwdEncrypt(TextBox2.Text);
					string StrConn=SeldeNo.NtConn.GetConnString();
					OleDbConnection myConnection=new OleDbConnection();
					myConnection.ConnectionString=StrConn;
					
					string strSql="select * from Nt_Admin where UserName=?";
					
					OleDbCommand myCommand=new OleDbCommand(strSql,myConnection);
					myCommand.Parameters.AddWithValue("?",TextBox1.Text);
					myCommand.Connection.Open();
					OleDbDataReader odr=myCommand.ExecuteReader();

					if(odr.Read())
					{
						// UserPass must hold the same hex string that PwdEncrypt returns, so
						// stored values have to be made by this method.
						if (odr["UserPass"].ToString() ==Pwd) 
						{
							myConnection.Close();
							if(remberme.Checked==true) 
							{
								Response.Cookies["NtManager"].Value=Server.UrlEncode(TextBox1.Text);
								// DateTime.MaxValue keeps the remembered name indefinitely;
								// unticking the box replaces it with an empty cookie that expires
								// at once.
								Response.Cookies["NtManager"].Expires=DateTime.MaxValue;
							}
							else 
							{
								Response.Cookies["NtManager"].Value="";
								Response.Cookies["NtManager"].Expires=DateTime.Now.AddSeconds(0);
							}
							Session["Manager"]=TextBox1.Text;
							
							Response.Redirect("main.aspx");
						}
						else
							Err.Text="密码不对！";
					}
					else
						Err.Text="没有该用户！";
					myConnection.Close();
				}
				else
					Err.Text="验证码错误！";
			}
		}
		
		/// <summary>
		/// 密码加密过程
		/// </summary>
		/// <param name="Pwd">密码</param>
		public string PwdEncrypt(string Pwd)
		{
			//md5加密过程
			MD5 md5Hasher = new MD5CryptoServiceProvider();//实例化封闭类（MD5)
			// Encoding.Default depends on the server's code page, so non-ASCII passwords hash
			// differently on machines with different code pages.
			byte[] data=Encoding.Default.GetBytes(Pwd);//读取密码字符串
			byte[] result =md5Hasher.ComputeHash(data);//计算哈希值
			md5Hasher.Clear();
			string enPwd="";
			for (int i = 0; i < result.Length-1; i++)
			{					
				// Writes bytes of the MD5 hash as lowercase hex padded to two digits, so 0x0A
				// becomes "0a".
				enPwd += result[i].ToString("x").PadLeft(2,'0');
			}
			return enPwd;
		}
		
	}
}
