/*
 * Registers a new member from a form with user name, password, repeated password, email and check
 * code. Button1_Click checks the fields in order and compares the check code with the session. It
 * then rejects a taken user name and inserts the member with a hashed password and 20 starting
 * points. SaveCookies reads the new row back and sets the same cookies login.aspx sets. The
 * success page refreshes to act=ok, where Page_Load reloads the parent window and ends the
 * response.
 */
namespace SeldeNo.user
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.OleDb;
	using System.Security.Cryptography;
	using System.Text;
	using System.Text.RegularExpressions;

	public class register : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.TextBox TextBox2;
		protected System.Web.UI.WebControls.TextBox TextBox3;
		protected System.Web.UI.WebControls.TextBox TextBox4;
		protected System.Web.UI.WebControls.TextBox TextBox5;
		protected System.Web.UI.WebControls.Label Err;
		protected System.Web.UI.WebControls.Button Button1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			string act=Request["act"];
			// The act=ok request follows a successful registration. It reloads the window that
			// contains this page, so that window is requested again with the new cookies.
			if(act=="ok")
			{
				Response.Write("<script language='javascript'>parent.location.reload()</script>");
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
		//验证用户注册
		private void Button1_Click(object sender, System.EventArgs e)
		{
			// The user name must be 3 to 12 characters long: "ab" (2) and any 13-character name
			// are rejected, while "abc" passes.
			if(TextBox1.Text.Length<=2||TextBox1.Text.Length>=13)
			{
				Err.Text="请输入介于3位和12位数之间的用户名！";
			}
			else if(TextBox2.Text.Length<=5||TextBox2.Text.Length>=19)
			{
				Err.Text="请输入介于6位和18位数之间的密码！";
			}
			else if(TextBox2.Text!=TextBox3.Text)
			{
				Err.Text="您两次输入的密码不一致！";
			}
			else if(!IsEmail(TextBox4.Text))
			{
				Err.Text="您输入的邮箱格式不正确！";
			}
			else if(TextBox1.Text==""||TextBox2.Text==""||TextBox3.Text==""||TextBox4.Text==""||TextBox5.Text=="")
			{
				Err.Text="请填写完整！";
			}
			else
			{
				// Convert.ToString makes a missing session value an empty string.
				if(TextBox5.Text==Convert.ToString(Session["CheckCode"]))
				{
					// Clearing the code at once means each image code serves one attempt.
					Session["CheckCode"]="";
					//密码加密
					string myPwd=PwdEncrypt(TextBox2.Text);
					// This value goes into the SQL text directly as the starting point balance.
					string RegPoint="20";
					string RegIp=Request.UserHostAddress;
					//创建并打开连接
					string MyConn=NtConn.GetConnString();
					OleDbConnection myConnection=new OleDbConnection();
					myConnection.ConnectionString=MyConn;
					//验证用户存在
					string sql="select * from Nt_Member where UserName=?";
					OleDbCommand cmd0=new OleDbCommand(sql,myConnection);
					cmd0.Parameters.AddWithValue("@UserName",TextBox1.Text);
					cmd0.Connection.Open();
					OleDbDataReader dr=cmd0.ExecuteReader();
					// Any existing row with this name blocks the registration.
					if(dr.Read())
					{
						Err.Text="该用户名已被注册！";
						cmd0.Connection.Close();
					}
					else
					{
						// The connection is closed before the insert because the same
						// OleDbConnection object is opened again for it, and opening an already
						// open connection throws.
						cmd0.Connection.Close();
						//添加用户
						string mySql="insert into Nt_Member (UserName,UserPass,UserPoint,Email,RegIp)";
						// Parameters are positional: UserName, UserPass, Email and RegIp fill the
						// four ? marks around the fixed point value.
						mySql+=" values (?,?,"+RegPoint+",?,?)";
						OleDbCommand myCommand=new OleDbCommand(mySql,myConnection);
						myCommand.Parameters.AddWithValue("@UserName",TextBox1.Text);
						myCommand.Parameters.AddWithValue("@UserPass",myPwd);
						myCommand.Parameters.AddWithValue("@Email",TextBox4.Text);
						myCommand.Parameters.AddWithValue("@RegIp",RegIp);
						myCommand.Connection.Open();
						myCommand.ExecuteNonQuery();
						myCommand.Connection.Close();
						myConnection.Close();
						//保存登陆信息
						SaveCookies();
					}
				}
				else
				{
					Err.Text="验证码错误！";
				}
			}
		}
		// 保存登陆信息
		public void SaveCookies()
		{
			string MyConn=NtConn.GetConnString();
			OleDbConnection myConnection=new OleDbConnection();
			myConnection.ConnectionString=MyConn;
			string sql="select * from Nt_Member where UserName=?";
			OleDbCommand cmd=new OleDbCommand(sql,myConnection);
			cmd.Parameters.AddWithValue("@UserName",TextBox1.Text);
			cmd.Connection.Open();
			OleDbDataReader dr=cmd.ExecuteReader();
			// The row is read back because its Id is only known after the insert; if it is not
			// found, Err reports the failure.
			if(dr.Read())
			{			
			// These are the same three cookies as a login. NtMemSign is computed after the two
			// values it is built from.
			Response.Cookies["NtMember"].Value=Server.UrlEncode(TextBox1.Text);
			Response.Cookies["NtMember"].Expires=System.DateTime.MaxValue;
			Response.Cookies["NtMemID"].Value=dr["Id"].ToString();
			Response.Cookies["NtMemID"].Expires=System.DateTime.MaxValue;
			Response.Cookies["NtMemSign"].Value=NtPublic.MemberSign(Response.Cookies["NtMember"].Value,Response.Cookies["NtMemID"].Value);
			Response.Cookies["NtMemSign"].Expires=System.DateTime.MaxValue;
			// The connection is closed before Response.End, which stops the method there.
			cmd.Connection.Close();
			// The one-second refresh leads to act=ok, which Page_Load handles, and the hidden
			// iframe loads ../post.aspx.
			Response.Write("<meta http-equiv=refresh content=1;url=register.aspx?act=ok>");
			Response.Write("<iframe marginWidth='0' name='main' marginHeight='0' src='../post.aspx' frameBorder='0' width='0' scrolling='no' height='0'></iframe>");
			Response.Write("<div style='font-size:14px;text-align:center'><br><br>恭喜您，注册成功！系统正在返回..</div>");
			Response.Write("<div style='font-size:14px;text-align:center'><br><a href=register.aspx?act=ok>如果长时间没有反应，请点这里返回</a></div>");
			Response.End();									
			}
			else
			{
				Err.Text="注册失败！";
				cmd.Connection.Close();
			}
		}		
		//邮箱地址验证
		public bool IsEmail(string strin)
		{
			// Same pattern as in my.aspx, so both pages accept the same addresses.
			return Regex.IsMatch(strin,@"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-za-z]{2,4}|[0-9]{1,3})(\]?)$");
		}
		//MD5密码加密
		public string PwdEncrypt(string Pwd)
		{
			//Create an MD5CryptoServiceProvider Object
			MD5 md5 = new MD5CryptoServiceProvider();
			//Convert the string to a byte[]
			byte[] result = System.Text.Encoding.Default.GetBytes(Pwd);
			//Hash it
			byte[] output = md5.ComputeHash(result);
			md5.Clear();
			//Convert the hash to a string.(or you could just return this hash!)
			string hashedpwd = "";
			// Must stay identical to the loop in login.aspx, since the hash stored here is
			// compared there at sign-in.
			for(int i=0; i<output.Length-1; i++)
				hashedpwd = hashedpwd + output[i].ToString("x").PadLeft(2,'0');
			return hashedpwd;
		}
	}
}
