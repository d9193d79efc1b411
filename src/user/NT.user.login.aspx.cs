/*
 * Handles member sign-in and sign-out through persistent cookies. Page_Load runs first: with
 * act=out it empties the member cookies and ends the response, and a request that already carries
 * NtMember is sent on to logok.aspx. A click on ImageButton1 checks the three fields and the
 * session check code. It then hashes the password with PwdEncrypt and compares it with UserPass of
 * the Nt_Member row found by user name. On a match it writes the NtMember, NtMemID and NtMemSign
 * cookies that the other member pages read.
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

	public class login : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.TextBox TextBox2;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.TextBox TextBox3;
		protected System.Web.UI.WebControls.Label Err1;
		protected System.Web.UI.WebControls.Label Err2;
		protected System.Web.UI.WebControls.Label Err3;
		protected System.Web.UI.WebControls.ImageButton ImageButton1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			string act = Request["act"];
			if(act=="out")
			{
				// An expiry at the current moment tells the browser to delete each cookie, so the
				// NtMember test below no longer passes on later requests.
				Response.Cookies["NtMember"].Value=null;
				Response.Cookies["NtMember"].Expires=System.DateTime.Now.AddSeconds(0);
				Response.Cookies["NtMemID"].Value=null;
				Response.Cookies["NtMemID"].Expires=System.DateTime.Now.AddSeconds(0);
				// After one second the meta refresh returns to the login form, and the hidden
				// zero-size iframe loads ../post.aspx alongside. Response.End stops the rest of
				// the page from rendering.
				Response.Write("<meta http-equiv=refresh content=1;url=login.aspx>");
				Response.Write("<iframe marginWidth='0' name='main' marginHeight='0' src='../post.aspx' frameBorder='0' width='0' scrolling='no' height='0'></iframe>");
				Response.Write("<div style='font-size:12px'><br>您已经退出成功！</div>");
				Response.Write("<div style='font-size:12px'><br><a href=login.aspx>正在返回...</a></div>");
				Response.End();
			}
			// Here only the presence of NtMember is tested, not its value.
			if(Request.Cookies["NtMember"]!=null)
			{
				Response.Redirect("logok.aspx");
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
			this.ImageButton1.Click += new System.Web.UI.ImageClickEventHandler(this.ImageButton1_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		#endregion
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
			// Each byte is written as lower-case hex padded to two digits, e.g. 10 becomes "a" and
			// then "0a"; register.aspx and my.aspx build UserPass with this same loop, so a change
			// here must be made in all three or stored hashes stop matching.
			for(int i=0; i<output.Length-1; i++)
				hashedpwd = hashedpwd + output[i].ToString("x").PadLeft(2,'0');
			return hashedpwd;
		}
		//用户登陆
		private void ImageButton1_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// If any field is empty, all three labels are marked at once. This also keeps an empty
			// check code from matching a session value that was already cleared to an empty
			// string.
			if(TextBox1.Text==""||TextBox2.Text==""||TextBox3.Text=="")
			{
				Err1.Text="*";
				Err2.Text="*";
				Err3.Text="*";
			}
			else
			{
				// Convert.ToString turns a missing session entry into an empty string, which the
				// non-empty box never equals. On a match the code is blanked at once, so one image
				// code serves one attempt.
				if(TextBox3.Text==Convert.ToString(Session["CheckCode"]))
				{
					Session["CheckCode"]="";
					string MD5Pwd=PwdEncrypt(TextBox2.Text);
					string MyConn=NtConn.GetConnString();
					OleDbConnection myConnection=new OleDbConnection();
					myConnection.ConnectionString=MyConn;
					// OleDb binds parameters by position, so the single ? takes the one value
					// added below whatever its name.
					string sql="select * from Nt_Member where UserName=?";
					OleDbCommand cmd=new OleDbCommand(sql,myConnection);
					cmd.Parameters.AddWithValue("@UserName",TextBox1.Text);
					cmd.Connection.Open();
					OleDbDataReader dr=cmd.ExecuteReader();
					// Only the first row with this user name is compared.
					if(dr.Read())
					{
						if(dr["UserPass"].ToString()==MD5Pwd)
						{
							// The name is URL-encoded before storage, and the pages that read
							// NtMember decode it with Server.UrlDecode. An expiry of
							// DateTime.MaxValue keeps the cookies until sign-out.
							Response.Cookies["NtMember"].Value=Server.UrlEncode(TextBox1.Text);
							Response.Cookies["NtMember"].Expires=System.DateTime.MaxValue;
							Response.Cookies["NtMemID"].Value=dr["Id"].ToString();
							Response.Cookies["NtMemID"].Expires=System.DateTime.MaxValue;
							// NtMemSign is computed from the two cookie values just set, so it
							// must come after them.
							Response.Cookies["NtMemSign"].Value=NtPublic.MemberSign(Response.Cookies["NtMember"].Value,Response.Cookies["NtMemID"].Value);
							Response.Cookies["NtMemSign"].Expires=System.DateTime.MaxValue;
							// The connection is closed here because Response.End below stops the
							// handler before the Close at the end of the branch is reached.
							myConnection.Close();
							Response.Write("<meta http-equiv=refresh content=1;url=logok.aspx>");
							Response.Write("<iframe marginWidth='0' name='main' marginHeight='0' src='../post.aspx' frameBorder='0' width='0' scrolling='no' height='0'></iframe>");
							Response.Write("<div style='font-size:12px'><br>恭喜您，登陆成功！</div>");
							Response.Write("<div style='font-size:12px'><br><a href=logok.aspx>正在返回...</a></div>");
							Response.End();
						}
						else
						{
							// Each label marks one field: Err1 for an unknown user name, Err2 for
							// a wrong password, Err3 for a wrong check code.
							Err1.Text="";
							Err2.Text="×";
							Err3.Text="";
						}
					}
					else
					{
						Err1.Text="×";
						Err2.Text="";
						Err3.Text="";
					}
					myConnection.Close();
				}
				else
				{
					Err1.Text="";
					Err2.Text="";
					Err3.Text="×";
				}
			}
          
		}
    
	}
}
