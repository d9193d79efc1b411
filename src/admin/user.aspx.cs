/*
 * Admin page for one member record in Nt_Member: on first load it fills the text boxes from the
 * row named by Id, and Button1 writes them back, rehashing the password only when a new one is
 * typed. With act=del or act=delcheck the first load instead deletes one member or a
 * comma-separated set and returns to the referring page. Button1_Click stores AdsContent with <
 * and > escaped and InfoBand unescapes them for editing, so the two must keep the same mapping.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

namespace SeldeNo.admin
{
	/// <summary>
	/// user 的摘要说明。
	/// </summary>
	public class user : System.Web.UI.Page
	{
        /// <summary>
        /// TextBox1 to TextBox7 hold UserName, new password, Email, UserPoint, AdsTitle, AdsContent
        /// and AdsUrl in that order; TextBox2 is never filled from the database.
        /// </summary>
        protected TextBox TextBox1;
        protected TextBox TextBox2;
        protected TextBox TextBox3;
        protected TextBox TextBox4;
        protected Button Button1;
        protected Literal Literal1;
        protected string MyConn=NtConn.GetConnString();
        protected OleDbConnection myConnection = new OleDbConnection();
        /// <summary>
        /// Holds the row last loaded by InfoBand.
        /// </summary>
        public DataRow dr;
        protected TextBox TextBox5;
        protected TextBox TextBox6;
        protected TextBox TextBox7;


		private void Page_Load(object sender, System.EventArgs e)
		{
            if (Session["Manager"] == null)
            {
                Response.Redirect("login.aspx");
                Response.End();
            }
            string act = Request["act"];
            // On postback the work is done by Button1_Click, so the act switch runs only on the
            // first request.
            if (!Page.IsPostBack)
            {
                switch (act)
                {
                    case "del":
                        DelInfo();
                        break;
                    case "delcheck":
                        DelCheckInfo();
                        break;
                    default:
                        InfoBand();
                        break;

                }
            }

		}

        public void InfoBand()
        {
	        string Id=Request["Id"];
            myConnection.ConnectionString=MyConn;
            string strConn="select * from Nt_Member where Id = ?";
            OleDbDataAdapter myCommand = new OleDbDataAdapter(strConn,myConnection);
            myCommand.SelectCommand.Parameters.AddWithValue("@Id", Id);
            DataSet ds = new DataSet();
            myCommand.Fill(ds,"info");
            // Rows[0] throws when no member has this Id.
            dr=ds.Tables["info"].Rows[0];
            TextBox1.Text = dr["UserName"].ToString();
            TextBox3.Text = dr["Email"].ToString();
            TextBox4.Text = dr["UserPoint"].ToString(); 
            TextBox5.Text = dr["AdsTitle"].ToString();
            // Reverses the escaping Button1_Click applies, e.g. stored "&lt;b&gt;" shows as "<b>"
            // in the box.
            string rStr = dr["AdsContent"].ToString().Replace("&gt;", ">");
            rStr = rStr.Replace("&lt;", "<");
            TextBox6.Text=rStr;
            TextBox7.Text = dr["AdsUrl"].ToString();
        }

        public void DelInfo()
        {
	        string Id=Request["Id"];
            string urlReferrer = Request.ServerVariables["HTTP_REFERER"] ?? "member.aspx";
            myConnection.ConnectionString=MyConn;
            string sql="delete from Nt_Member where Id = ?";
            OleDbCommand DelCmd = new OleDbCommand(sql,myConnection);
            DelCmd.Parameters.AddWithValue("@Id", Id);
            DelCmd.Connection.Open();
            DelCmd.ExecuteNonQuery();
            DelCmd.Connection.Close();
            Response.Redirect(urlReferrer);
        }

        public void DelCheckInfo()
        {
	        string Id=Request["Id"];
            string urlReferrer = Request.ServerVariables["HTTP_REFERER"] ?? "member.aspx";
            // With no Id at all nothing is deleted; the page just returns to the referrer.
            if(Id==null) Response.Redirect(urlReferrer);
            else
            {
                myConnection.ConnectionString=MyConn;
                // Id may list several values, as sent when checkboxes share a name: "3, 7,9" gives
                // three ? markers, "in (?,?,?)", and parameters 3, 7 and 9 after trimming.
                string[] IdList = Id.Split(',');
                string[] Marks = new string[IdList.Length];
                for (int i = 0; i < IdList.Length; i++)
                    Marks[i] = "?";
                string sql="delete from Nt_Member where Id in (" + string.Join(",", Marks) + ")";
                OleDbCommand DelCmd = new OleDbCommand(sql,myConnection);
                for (int i = 0; i < IdList.Length; i++)
                    DelCmd.Parameters.AddWithValue("@Id" + i, IdList[i].Trim());
                DelCmd.Connection.Open();
                DelCmd.ExecuteNonQuery();
                DelCmd.Connection.Close();
                Response.Redirect(urlReferrer);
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
            this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

        private void Button1_Click(object sender, System.EventArgs e)
        {
            // UserName, Email and UserPoint are required; the ad fields and the password may be
            // empty.
            if (TextBox1.Text == "" || TextBox3.Text == "" || TextBox4.Text == "")
                Literal1.Text ="请输入完整的信息！";
            else
            {
                string Id = Request["Id"];
                // Escapes angle brackets and drops CRLF line breaks, so "<b>x</b>\r\n" is stored
                // as "&lt;b&gt;x&lt;/b&gt;".
                string AdsContent = TextBox6.Text.Replace(">", "&gt;");
                AdsContent = AdsContent.Replace("<", "&lt;");
                AdsContent = AdsContent.Replace("\r\n", "");
                myConnection.ConnectionString = MyConn;
                string SQL="";
                string Pwd = "";

                // An empty password box leaves UserPass as it is; either statement also sets
                // AdsShTF to 1.
                if (TextBox2.Text == "")
                    SQL = "update Nt_Member set UserName=?,UserPoint=?,Email=?,AdsTitle=?,AdsContent=?,AdsUrl=?,AdsShTF=1 where Id=?";
                else
                {
                    Pwd = PwdEncrypt(TextBox2.Text);
                    SQL = "update Nt_Member set UserName=?,UserPass=?,UserPoint=?,Email=?,AdsTitle=?,AdsContent=?,AdsUrl=?,AdsShTF=1 where Id=?";
                }
                OleDbCommand UpdateCmd = new OleDbCommand(SQL, myConnection);
                UpdateCmd.Parameters.AddWithValue("@UserName", TextBox1.Text);
                // Parameters must be added in the order of the ? markers, so UserPass is slotted
                // in right after UserName only when that column is in the statement.
                if (TextBox2.Text != "")
                    UpdateCmd.Parameters.AddWithValue("@UserPass", Pwd);
                UpdateCmd.Parameters.AddWithValue("@UserPoint", TextBox4.Text);
                UpdateCmd.Parameters.AddWithValue("@Email", TextBox3.Text);
                UpdateCmd.Parameters.AddWithValue("@AdsTitle", TextBox5.Text);
                UpdateCmd.Parameters.AddWithValue("@AdsContent", AdsContent);
                UpdateCmd.Parameters.AddWithValue("@AdsUrl", TextBox7.Text);
                UpdateCmd.Parameters.AddWithValue("@Id", Id);
                UpdateCmd.Connection.Open();
                UpdateCmd.ExecuteNonQuery();
                UpdateCmd.Connection.Close();
                Literal1.Text = "<font color=red>恭喜您，修改成功！</font>";
            }
        }

        /// <summary>
        /// Hashes the given text with MD5 over its bytes in the system default ANSI code page and
        /// writes the digest out as lowercase hex.
        /// </summary>
        public string PwdEncrypt(string Pwd)
        {
            System.Security.Cryptography.MD5CryptoServiceProvider Md5EncrypPwd = new System.Security.Cryptography.MD5CryptoServiceProvider(); //实例化一个md5对像
            byte[] hashEncryptPwd, btEncryptPwd;
            btEncryptPwd = System.Text.Encoding.Default.GetBytes(Pwd);
            hashEncryptPwd = Md5EncrypPwd.ComputeHash(btEncryptPwd);
            Md5EncrypPwd.Clear();
            string EncryptPwd = "";
            for (int i = 0; i < hashEncryptPwd.Length - 1; i++)
                EncryptPwd += hashEncryptPwd[i].ToString("x").PadLeft(2, '0');
            return EncryptPwd;
        }
	}
}
