/*
 * Shows and updates the signed-in member's email and password in Nt_Member. Page_Load sends
 * visitors without the NtMember cookie to the login page, and on the first load only it calls
 * InfoBand to show the user name and current email. Button1 checks that both password boxes agree
 * and that the email has a valid form. It then updates either the email alone or the email
 * together with a new password hash from PwdEncrypt.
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

	public class my : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.TextBox TextBox2;
		protected System.Web.UI.WebControls.TextBox TextBox3;
		protected System.Web.UI.WebControls.Label Err;
		protected System.Web.UI.WebControls.Label Label1;
		public DataRow dr;
		protected string MyConn=NtConn.GetConnString();
		protected OleDbConnection myConnection=new OleDbConnection();

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Request.Cookies["NtMember"]==null)
			{
				Response.Redirect("../user/?do=login");
				Response.End();
			}
			// Binding only on the first load keeps a postback from replacing the edited email
			// before Button1_Click reads it.
			if(!this.Page.IsPostBack)
			{
				InfoBand();
			}
		}
		//个人登陆资料绑定
		public void InfoBand()
		{
			string UserName=Server.UrlDecode(Request.Cookies["NtMember"].Value);
			myConnection.ConnectionString=MyConn;
			string sql="select * from Nt_Member where UserName=?";
			OleDbDataAdapter odda=new OleDbDataAdapter(sql,myConnection);
			odda.SelectCommand.Parameters.AddWithValue("@UserName",UserName);
			DataSet dst=new DataSet();
			odda.Fill(dst,"info");
			// Rows[0] throws if no member row carries the cookie's user name.
			dr=dst.Tables["info"].Rows[0];
			Label1.Text=UserName;
			TextBox3.Text=dr["Email"].ToString();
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

		private void Button1_Click(object sender, System.EventArgs e)
		{
			// Two empty password boxes are equal and pass this check, which leads to the
			// email-only update below.
			if(TextBox1.Text!=TextBox2.Text)
			{
				Err.Text="您两次输入的密码不一致！";
			}
			else if(!IsEmail(TextBox3.Text))
			{
				Err.Text="您输入的邮箱格式不正确！";
			}
			else
			{
			string UserName=Server.UrlDecode(Request.Cookies["NtMember"].Value);
			myConnection.ConnectionString=MyConn;
			string sql="";
			OleDbCommand cmd;
			// An empty password box leaves UserPass as it is.
			if(TextBox1.Text=="")
			{
				sql="update Nt_Member set Email=? where UserName=?";
				cmd=new OleDbCommand(sql,myConnection);
				cmd.Parameters.AddWithValue("@Email",TextBox3.Text);
				cmd.Parameters.AddWithValue("@UserName",UserName);
			}
			else
			{
				// The hash must come from the same routine used at registration and login,
				// otherwise the new password will not match at sign-in.
				string md5pwd=PwdEncrypt(TextBox1.Text);
				sql="update Nt_Member set UserPass=?,Email=? where UserName=?";
				cmd=new OleDbCommand(sql,myConnection);
				// Parameters are bound by position, so they follow the order of the ? marks:
				// UserPass, Email, UserName.
				cmd.Parameters.AddWithValue("@UserPass",md5pwd);
				cmd.Parameters.AddWithValue("@Email",TextBox3.Text);
				cmd.Parameters.AddWithValue("@UserName",UserName);
			}
			cmd.Connection.Open();
			cmd.ExecuteNonQuery();
			cmd.Connection.Close();
			Err.Text="恭喜您，修改成功！";
			}
		}

		public bool IsEmail(string strin)
		{
			// Accepts a local part of word characters, hyphens and dots, then @. After that comes
			// either a run of dot-ended labels or a bracketed start of an IPv4 address, then a
			// short final part. An empty string never matches.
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
			// Same loop as in login.aspx and register.aspx; the three must stay identical so that
			// stored and compared hashes agree.
			for(int i=0; i<output.Length-1; i++)
				hashedpwd = hashedpwd + output[i].ToString("x").PadLeft(2,'0');
			return hashedpwd;
		}
	}
}
