/*
 * Signs a member in from a three-field form holding user name, password and a check code compared
 * with Session["CheckCode"]. On success it writes the NtMember, NtMemID and NtMemSign cookies. It
 * then outputs a page that refreshes to signin.aspx?act=ok after one second, and that request
 * makes Page_Load write a script that reloads the parent window. Problems are reported through the
 * three labels beside the fields.
 */
namespace SeldeNo.user
{
	using System;
	using System.Data;
	using System.Data.OleDb;
	using System.Security.Cryptography;
	using System.Text ;
	using System.Web ;
	using System.Web.UI ;
	using System.Web.UI.WebControls ;
	using System.Web.UI.HtmlControls;
	using System.Drawing.Drawing2D ;
	using System.Drawing.Imaging ;

	public class signin : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.Label Err1;
		protected System.Web.UI.WebControls.TextBox TextBox2;
		protected System.Web.UI.WebControls.Label Err2;
		protected System.Web.UI.WebControls.TextBox TextBox3;
		protected System.Web.UI.WebControls.Label Err3;
		protected System.Web.UI.WebControls.ImageButton ImageButton1;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			string act = Request["act"] ;
			// act=ok is the second step of a successful sign-in, reached through the meta refresh
			// written by ImageButton1_Click.
			if (act =="ok")
			{
				Response.Write ("<script language='javascript'>parent.location.reload()</script>");
				Response.End () ; 
			}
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
			this.ImageButton1.Click += new System.Web.UI.ImageClickEventHandler(this.ImageButton1_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void ImageButton1_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// All three fields are required; one empty field marks all three with an asterisk.
			if (TextBox1.Text ==""||TextBox2.Text ==""||TextBox3.Text =="")
			{
				Err1.Text = "*";
				Err2.Text = "*";
				Err3.Text = "*";
			}
			else
			{
				// Because an empty TextBox3 is rejected above, a session code that is missing or
				// already cleared never matches.
				if (TextBox3.Text == Convert.ToString(Session["CheckCode"]))
				{
					// Clearing the code after a match makes each code usable once, whether or not
					// the password then proves right.
					Session["CheckCode"]="";
					string pwd = PwdEncrypt(TextBox2.Text) ; 
					string mConn = SeldeNo.NtConn.GetConnString ();
					System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection();
					myConnection.ConnectionString = mConn ;
					string mySql ="select * from Nt_Member where UserName=?";
					System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(mySql,myConnection);
					myCommand.Parameters.Add(new System.Data.OleDb.OleDbParameter("@UserName", TextBox1.Text));
					myCommand.Connection.Open();
					System.Data.OleDb.OleDbDataReader myDataReader = myCommand.ExecuteReader();
					if(myDataReader.Read())
					{
						// The stored UserPass must be in the exact form PwdEncrypt returns, or no
						// password can match.
						if (myDataReader["UserPass"].ToString() == pwd)
						{
							Response.Cookies["NtMember"].Value = Server.UrlEncode(TextBox1.Text);
							Response.Cookies["NtMember"].Expires = System.DateTime.MaxValue; //永久cookies @@@
							Response.Cookies["NtMemID"].Value = myDataReader["Id"].ToString();
							Response.Cookies["NtMemID"].Expires = System.DateTime.MaxValue; //永久cookies @@@
							// The sign covers the URL-encoded name and the Id exactly as they sit
							// in the cookies. These are the values
							// Global.Application_AuthenticateRequest later passes to MemberSign.
							Response.Cookies["NtMemSign"].Value = NtPublic.MemberSign(Response.Cookies["NtMember"].Value, Response.Cookies["NtMemID"].Value);
							Response.Cookies["NtMemSign"].Expires = System.DateTime.MaxValue;
							myConnection.Close();
							Response.Write ("<meta http-equiv=refresh content=1;url=signin.aspx?act=ok>") ; 
							// A zero-size frame loads ../post.aspx while the success message
							// shows.
							Response.Write("<iframe marginWidth='0' name='main' marginHeight='0' src='../post.aspx' frameBorder='0' width='0' scrolling='no' height='0'></iframe>");
							Response.Write("<div style='font-size:14px;text-align:center'><br><br>恭喜您，登陆成功！系统正在返回..</div>"); 
							Response.Write("<div style='font-size:14px;text-align:center'><br><a href=logok.aspx?act=ok>如果长时间没有反应，请点这里返回</a></div>") ;						
							// Response.End stops the page here, so on success the later Close is
							// not reached and the connection is closed just above instead.
							Response.End () ;
						}
						else
						{
							Err1.Text  ="";
							Err2.Text  = "密码错误";
							Err3.Text  ="" ;
						}
					}
					else
					{
						Err1.Text  = "没有该用户";
						Err2.Text  ="";
						Err3.Text  ="" ;
					}			
					myConnection.Close();
				}
				else
				{
					Err1.Text  ="";
					Err2.Text  ="";
					Err3.Text = "验证码错误";
				}
			}

		}

		/// <summary>
		/// Hashes the Encoding.Default bytes of the password with MD5, so the result depends on the
		/// server's code page. It writes hash bytes as lowercase hex, with PadLeft keeping two
		/// digits each, so byte 0x0a becomes "0a".
		/// </summary>
		public string  PwdEncrypt  (string Pwd)
		{								
			MD5 md5Hasher = new MD5CryptoServiceProvider();

			byte[] secretBytes = Encoding.Default.GetBytes(Pwd);
			byte[] hashedBytes = md5Hasher.ComputeHash(secretBytes);
			md5Hasher.Clear();
			string PwdMd5 = "";
			for (int i = 0; i < hashedBytes.Length - 1; i++)
			{
				PwdMd5 += hashedBytes[i].ToString("x").PadLeft(2, '0');
			}
			return PwdMd5 ;
		}
	}
}
