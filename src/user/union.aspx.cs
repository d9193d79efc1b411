/*
 * Credits a member for bringing visitors: a request with Id names the member, and each visitor IP
 * counts once per member and day. CheckIP keeps one Nt_ClickIn row per member and day in a
 * separate database, whose connection string is built from the UnConn and UnPath settings. That
 * row holds a count, the points earned and a comma list of IPs. A new IP adds 1 to the count and 5
 * to AddPoint there, and AddUserPoint adds the same 5 to the member's UserPoint in the main
 * database. Visitors end at ../index.aspx.
 */
namespace SeldeNo.user
{
	using System;
	using System.Data.OleDb;
	using System.Web.UI;
	using System.Configuration;
	public class union : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			string UserID=Request.QueryString["Id"];
			// A signed-in member without Id gets no work done here; without either, the visitor is
			// sent to log in.
			if (Request.Cookies["NtMember"] == null && UserID ==null)
			{
				Response.Redirect ("../user/?do=login"); 
				Response.End();
			}
			if (UserID != null)
			{
				UserID=SeldeNo.NtConn.ReString(UserID);
				CheckIP(UserID);
			}
		}
		private void CheckIP(string UserID)
		{
			string theHostAddress=Request.UserHostAddress;
			string myConn = ConfigurationSettings.AppSettings["UnConn"] + System.Web.HttpContext.Current.Server.MapPath(ConfigurationSettings.AppSettings["UnPath"])+";" ; 
			System.Data.OleDb.OleDbConnection Conn = new System.Data.OleDb.OleDbConnection();
			Conn.ConnectionString = myConn;
			string mySql ="select * from Nt_ClickIn where UserID=? and TheDate=Date()";
			System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(mySql,Conn);
			// Convert.ToInt32 throws if the value returned by ReString is not numeric.
			myCommand.Parameters.Add(new System.Data.OleDb.OleDbParameter("@UserID", Convert.ToInt32(UserID)));
			myCommand.Connection.Open();
			System.Data.OleDb.OleDbDataReader myDataReader = myCommand.ExecuteReader();
			if(myDataReader.Read())
			{
				string sIP=myDataReader["ClickIP"].ToString();
				if ((","+sIP+",").IndexOf(","+theHostAddress+",")!=-1)
				{
					// A repeat IP earns nothing and is only redirected.
					myCommand.Connection.Close();
					Response.Redirect("../index.aspx");
					Response.End();
				}
				else
				{
					// The reader's connection is closed first because the update reopens the same
					// Conn object.
					myCommand.Connection.Close();
					sIP=sIP+","+theHostAddress;
					string mySql2 ="update Nt_ClickIn set ClcikNum=ClcikNum+1,AddPoint=AddPoint+5,ClickIP=? where UserID=? and TheDate=Date()";
					System.Data.OleDb.OleDbCommand myCommand2 = new System.Data.OleDb.OleDbCommand(mySql2,Conn);
					myCommand2.Parameters.Add(new System.Data.OleDb.OleDbParameter("@ClickIP", sIP));
					myCommand2.Parameters.Add(new System.Data.OleDb.OleDbParameter("@UserID", Convert.ToInt32(UserID)));
					myCommand2.Connection.Open();
					myCommand2.ExecuteNonQuery();
					myCommand2.Connection.Close();
					AddUserPoint(UserID);
					Response.Redirect("../index.aspx");
					Response.End();
				}
			}
			else
			{
				// There is no row for today yet, so one is started with count 1, 5 points and this
				// IP.
				myCommand.Connection.Close();
				string mySql2 ="insert into Nt_ClickIn (UserID,ClcikNum,AddPoint,ClickIP) values (?,1,5,?)";
				System.Data.OleDb.OleDbCommand myCommand2 = new System.Data.OleDb.OleDbCommand(mySql2,Conn);
				myCommand2.Parameters.Add(new System.Data.OleDb.OleDbParameter("@UserID", Convert.ToInt32(UserID)));
				myCommand2.Parameters.Add(new System.Data.OleDb.OleDbParameter("@ClickIP", theHostAddress));
				myCommand2.Connection.Open();
				myCommand2.ExecuteNonQuery();
				myCommand2.Connection.Close(); 
				AddUserPoint(UserID);
			}			
		}
		private void AddUserPoint(string UserID)
		{
			string mConn = SeldeNo.NtConn.GetConnString();
			System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection();
			myConnection.ConnectionString = mConn;
			string mySql ="update Nt_Member set UserPoint=UserPoint+5 where Id=?";
			System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(mySql,myConnection);
			myCommand.Parameters.Add(new System.Data.OleDb.OleDbParameter("@Id", Convert.ToInt32(UserID)));
			myCommand.Connection.Open();
			myCommand.ExecuteNonQuery();
			myCommand.Connection.Close();
			// Ending with this redirect makes every path that awards points finish at the home
			// page.
			Response.Redirect("../index.aspx");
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
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
