/*
 * Lets a signed-in manager open and save a gb2312 text file named by b, relative to the folder one
 * level above this page. The first request loads the file into TextBox1, and Button1_Click writes
 * the box back under the same b. IsInFolder must accept b for either step to happen.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SeldeNo.admin
{
	public class templets : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.Literal Literal1;
		protected System.Web.UI.WebControls.Button Button1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Session["Manager"] == null)
			{
				Response.Redirect("login.aspx");
				Response.End();
			}
			if(!Page.IsPostBack)
			{
				string b=Request["b"];
				// A missing b, or one resolving outside that folder, leaves the box empty.
				if(IsInFolder("../", b))
				{
					TextBox1.Text = NtToHtml.ReadTemplate("../" + b,System.Text.Encoding.GetEncoding("gb2312"));
				}
			}
		}

		private bool IsInFolder(string baseDir, string name)
		{
			if(name == null) return false;
			string root = Path.GetFullPath(Server.MapPath(baseDir));
			if(!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
				root += Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(Path.Combine(root, name));
			// b may name a file in a subfolder, such as "sub/a.htm", because only the prefix of
			// the resolved path is checked.
			return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) && full.Length > root.Length;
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
			string b=Request["b"];
			// A rejected b returns without saving or showing any message.
			if(!IsInFolder("../", b)) return;
			NtToHtml.CreateHtml(TextBox1.Text,"../",b,System.Text.Encoding.GetEncoding("gb2312"));
			Literal1.Text = "<font color=red>恭喜您，修改成功！</font>";
		}
	}
}
