/*
 * Hooks application and request events. At startup it calls NtPublic.MemberKey. On every request
 * it maps short public URLs onto pages under /aspx/. During authentication it drops member cookies
 * whose signature does not match. The check recomputes NtPublic.MemberSign over the NtMember and
 * NtMemID cookie values, the same call signin.aspx makes when it writes NtMemSign, so both sides
 * must keep passing the same inputs.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Text.RegularExpressions;

namespace SeldeNo
{
	public class Global : System.Web.HttpApplication
	{
		private System.ComponentModel.IContainer components = null;

		public Global()
		{
			InitializeComponent();
		}	
		
		protected void Application_Start(Object sender, EventArgs e)
		{
			//会员 cookie 的签名密钥，首次启动时生成
			NtPublic.MemberKey();
		}
 
		protected void Session_Start(Object sender, EventArgs e)
		{

		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{
			//静态地址重写到 aspx 目录下的页面，保留查询字符串
			string path = Request.Path;
			string target = null;
			Match m;
			// Only these exact shapes are rewritten; any other path, including a direct request
			// under /aspx/, passes through unchanged. For example /show-12.aspx becomes
			// /aspx/show.aspx?Id=12 and /class-3-2.aspx becomes /aspx/class.aspx?t=3&p=2.
			if (path == "/" || path.ToLower() == "/index.aspx")
				target = "/aspx/index.aspx";
			else if ((m = Regex.Match(path, @"^/(post|add|search|tour)\.aspx$", RegexOptions.IgnoreCase)).Success)
				target = "/aspx/" + m.Groups[1].Value + ".aspx";
			else if ((m = Regex.Match(path, @"^/(show|view|look)-(\d+)\.aspx$", RegexOptions.IgnoreCase)).Success)
				target = "/aspx/" + m.Groups[1].Value + ".aspx?Id=" + m.Groups[2].Value;
			else if ((m = Regex.Match(path, @"^/(class|shop)-(\d+)-(\d+)\.aspx$", RegexOptions.IgnoreCase)).Success)
				target = "/aspx/" + m.Groups[1].Value + ".aspx?t=" + m.Groups[2].Value + "&p=" + m.Groups[3].Value;
			if (target == null) return;
			string query = Request.Url.Query.TrimStart('?');
			// The incoming query goes after any generated parameters, joined with ? or & as
			// needed, so /show-12.aspx?x=1 becomes /aspx/show.aspx?Id=12&x=1.
			if (query != "") target += (target.IndexOf('?') == -1 ? "?" : "&") + query;
			Context.RewritePath(target);
		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{
			//会员 cookie 须带着登录时的签名，否则按未登录处理
			HttpCookie member = Request.Cookies["NtMember"], id = Request.Cookies["NtMemID"], sign = Request.Cookies["NtMemSign"];
			// Once either member cookie is present, a missing member, id or sign cookie, or a sign
			// that does not match, counts as not logged in; a request carrying neither cookie
			// passes untouched.
			if ((member != null || id != null) && (member == null || id == null || sign == null || sign.Value != NtPublic.MemberSign(member.Value, id.Value)))
			{
				// Removal changes only this request's cookie collection, so pages that test
				// NtMember send the visitor to log in; nothing is written back to the browser
				// here.
				Request.Cookies.Remove("NtMember");
				Request.Cookies.Remove("NtMemID");
			}
		}

		protected void Application_Error(Object sender, EventArgs e)
		{

		}

		protected void Session_End(Object sender, EventArgs e)
		{

		}

		protected void Application_End(Object sender, EventArgs e)
		{

		}
			

		#region Web Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.components = new System.ComponentModel.Container();
		}		
		#endregion
	}
}
