/*
 * Counts a click-through on a member's ad and sends the visitor to the member's AdsUrl.
 * Nt_ClickOut keeps one row per member per day, holding a click count, a point change and a
 * comma-separated list of visitor IPs. That table lives in a database whose connection string is
 * built from the UnConn and UnPath app settings. A first visit from an IP on that day inserts or
 * updates the row and takes one point from the member through AddUserPoint, which also redirects;
 * a repeat IP is redirected with no changes. Without an id query value the page does nothing.
 */
namespace SeldeNo.user
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.OleDb;
	using System.Configuration;

	/// <summary>
	///		ckout 的摘要说明。
	///	</summary>
	public class ckout : System.Web.UI.Page
	{

		private void Page_Load(object sender, System.EventArgs e)
		{
			string UserID=Request.QueryString["id"];
			if(UserID!=null)
			{
				UserID=NtConn.ReString(UserID);
				CheckIP(UserID);
			}
		}
		private void CheckIP(string UserID)
		{
			string userip=Request.UserHostAddress;
			// The target URL is looked up before the IP check so that the repeat-IP branch can
			// redirect to it.
			string userurl=AdsUrl(UserID);
			//验证是否是相同IP
			string ConnectPath=ConfigurationSettings.AppSettings["UnConn"]+HttpContext.Current.Server.MapPath (ConfigurationSettings.AppSettings["UnPath"])+";";
			OleDbConnection myConnection=new OleDbConnection();
			myConnection.ConnectionString=ConnectPath;
			// Date() limits the match to today's row for this member.
			string sql="select * from Nt_ClickOut where UserID=? and TheDate=Date()";
			OleDbCommand myCommand=new OleDbCommand(sql,myConnection);
			myCommand.Parameters.AddWithValue("@UserID",UserID);
			myCommand.Connection.Open();
			OleDbDataReader myRead=myCommand.ExecuteReader();
			if (myRead.Read())
			{
				string ckip=myRead["ClickIP"].ToString();
				if ((","+ckip+",").IndexOf(","+userip+",")!= -1) 
					{
						//相同存在IP
						myCommand.Connection.Close();
						Response.Redirect(userurl);
						Response.End();
					}
				else
				{
					//如果不同IP。
					myCommand.Connection.Close();
					ckip=ckip+","+userip;
					string sql2="update Nt_ClickOut set ClcikNum=ClcikNum+1,AddPoint=AddPoint-1,ClickIP=? where UserID=? and TheDate=Date()";
					OleDbCommand myCommand2=new OleDbCommand(sql2,myConnection);
					myCommand2.Parameters.AddWithValue("@ClickIP",ckip);
					myCommand2.Parameters.AddWithValue("@UserID",UserID);
					myCommand2.Connection.Open();
					myCommand2.ExecuteNonQuery();
					myCommand2.Connection.Close();
					AddUserPoint(UserID);
				}
			}
			else
			{
				//第一次访问
				myCommand.Connection.Close();
				// A new day's row starts at one click and -1 points, the same change the update
				// path applies.
				string sql3="insert into Nt_ClickOut (UserID,ClcikNum,AddPoint,ClickIP) values (?,1,-1,?)";
				OleDbCommand myCommand3=new OleDbCommand(sql3,myConnection);
				myCommand3.Parameters.AddWithValue("@UserID",UserID);
				myCommand3.Parameters.AddWithValue("@ClickIP",userip??"");
				myCommand3.Connection.Open();
				myCommand3.ExecuteNonQuery();
				myCommand3.Connection.Close();
				AddUserPoint(UserID);
			}
		}
		//广告的去向：会员自己设定的网址
		private string AdsUrl(string UserID)
		{
			OleDbConnection myConnection=new OleDbConnection();
			myConnection.ConnectionString=NtConn.GetConnString();
			OleDbCommand myCommand=new OleDbCommand("select AdsUrl from Nt_Member where Id=?",myConnection);
			myCommand.Parameters.AddWithValue("@Id",UserID);
			myCommand.Connection.Open();
			OleDbDataReader myRead=myCommand.ExecuteReader();
			// With no matching member row, the visitor is sent to ../index.aspx.
			string url=myRead.Read()?myRead["AdsUrl"].ToString():"../index.aspx";
			myCommand.Connection.Close();
			return url;
		}
		private void AddUserPoint(string UserID)
		{
			// AdsUrl is queried again here. The redirect at the end of this method ends the
			// request, so CheckIP does nothing after calling it.
			string userurl=AdsUrl(UserID);
			string ConnStr=NtConn.GetConnString();
			OleDbConnection myConnection=new OleDbConnection();
			myConnection.ConnectionString=ConnStr;
			string sql="update Nt_Member set UserPoint=UserPoint-1 where Id=?";
			OleDbCommand myCommand=new OleDbCommand(sql,myConnection);
			myCommand.Parameters.AddWithValue("@Id",UserID);
			myCommand.Connection.Open();
			myCommand.ExecuteNonQuery();
			myCommand.Connection.Close();
			Response.Redirect(userurl);
			Response.End();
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
		/// 设计器支持所需的方法 - 不要使用代码编辑器 
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
