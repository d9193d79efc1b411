/*
 * Renders a listing detail page from HTML templates and stores visitor comments on it. Page_Load
 * branches on the action value: "save" stores a posted comment after an IP check, and anything
 * else builds the page. ReadTemplet fills the [$NT_...$] placeholders in view.htm from one Nt_Shop
 * row, adds the comment list from ShowMsg and the related links from RelatedInfo, and then
 * increments the row's view count through AddViews. ReadTemplet and AddViews share the
 * myConnection field, and each sets its connection string before opening it. The static helpers
 * open their own connections.
 */
namespace SeldeNo.aspx 
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.OleDb;
	using System.Web.UI;

	/// <summary>
	///		view 的摘要说明。
	///	</summary>
	public class view : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Literal LiteralInfo;
		/// <summary>
		/// The connection string is read once per page instance, when the field initializer runs.
		/// </summary>
		protected string MyConn=NtConn.GetConnString();
		protected OleDbConnection myConnection=new OleDbConnection();
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			string qAct=Request["action"];
			if (qAct=="save")
			{
				// When the returned value is "1", the alert is written and Response.End stops the
				// request, so SaveInfos is not reached.
				string isok=NtPublic.KickIP(Request.UserHostAddress);
				if (isok=="1")
				{
					Response.Write("<script>alert('对不起，您的IP【"+Request.UserHostAddress+"】已经被禁止发布信息！');javascript:history.go(-1)</script>");
					Response.End();
				}
				SaveInfos();
			}
			else
			{
				ReadTemplet();
			}
		}
		
		public void ReadTemplet()
		{
			string qId=NtConn.ReString(Request.QueryString["Id"]);
			// All three templates are read as GB2312. The top and bottom templates are spliced
			// into the body template before its data placeholders are filled.
			string showTop=NtToHtml.ReadTemplate("../templets/top.htm",System.Text.Encoding.GetEncoding("gb2312"));
			string showDown=NtToHtml.ReadTemplate("../templets/down.htm",System.Text.Encoding.GetEncoding("gb2312"));
			string showHtml=NtToHtml.ReadTemplate("../templets/view.htm",System.Text.Encoding.GetEncoding("gb2312"));
			showHtml=showHtml.Replace("[$NT_Top$]",showTop);
			showHtml=showHtml.Replace("[$NT_Down$]",showDown);
			myConnection.ConnectionString=MyConn;
			
			//读取数据内容
			string sql="select * from Nt_Shop where Id=?";
			OleDbCommand myCommand=new OleDbCommand(sql,myConnection);
			// OleDb binds each ? by position, so the parameter name is only a label and the order
			// of the AddWithValue calls must match the order of the question marks.
			myCommand.Parameters.AddWithValue("@Id",qId);
			//============
			myCommand.Connection.Open();
			OleDbDataReader myRead=myCommand.ExecuteReader();
			// Only the first matching row is used. With no row the visitor is redirected to the
			// home page, and Response.Redirect with one argument ends the request, so the steps
			// after this block do not run.
			if (myRead.Read())
			{
				showHtml=showHtml.Replace("[$NT_Title$]",myRead["Title"].ToString());
				showHtml=showHtml.Replace("[$NT_ClassName$]",myRead["ClassName"].ToString());
				showHtml=showHtml.Replace("[$NT_OpenTime$]",myRead["OpenTime"].ToString());
				showHtml=showHtml.Replace("[$NT_Views$]",myRead["Views"].ToString());
				// The stored path "images/nopic.gif" marks a listing with no picture, and the
				// snippet from ads/show.htm takes the picture slot instead of an image link.
				if (myRead["PicPath"].ToString()=="images/nopic.gif")
				{
					string shopAd=NtToHtml.ReadTemplate("../ads/show.htm",System.Text.Encoding.GetEncoding("gb2312"));
					showHtml=showHtml.Replace("[$NT_PicPath$]",shopAd);
				}
				else
				{
					showHtml=showHtml.Replace("[$NT_PicPath$]","<a href='"+myRead["PicPath"].ToString()+"' target='_blank'><img src="+myRead["PicPath"].ToString()+"></a>");
				}
				showHtml=showHtml.Replace("[$NT_Content$]",myRead["Content"].ToString());
				showHtml=showHtml.Replace("[$NT_Address$]",myRead["Address"].ToString());
				showHtml=showHtml.Replace("[$NT_LxTel$]",myRead["LxTel"].ToString());
				showHtml=showHtml.Replace("[$NT_TheArea$]",myRead["TheArea"].ToString());
				showHtml=showHtml.Replace("[$NT_InfoID$]",myRead["Id"].ToString());
				// Related links are chosen by the row's ClassID, not by its Id.
				showHtml=showHtml.Replace("[$NT_RelatedInfo$]",RelatedInfo(myRead["ClassID"].ToString()));
			}
			else
			{
				Response.Redirect("../index.aspx");
			}
			myCommand.Connection.Close();
			// The comment list is built after this reader's connection is closed, because ShowMsg
			// opens its own connection.
			showHtml=showHtml.Replace("[$NT_ShowMsg$]",ShowMsg(qId));
			this.LiteralInfo.Text=NtConn.CopyRight(showHtml);

			//更新点击数
			AddViews(qId);
		}
		//保存留言信息
		public void SaveInfos()
		{
			string TheCode=Request.Form["TheCode"];
			// The posted code must equal the session code, and the session code must be non-empty,
			// so a missing session entry (converted to "") rejects every post.
			if ((TheCode!=Convert.ToString(Session["CheckCode"]))||(Convert.ToString(Session["CheckCode"])==""))
			{
				Response.Write("<script>alert('验证码输入错误！');javascript:history.go(-1)</script>");
			}
			else
			{
				// Clearing the session code lets each code be used for only one post.
				Session["CheckCode"]="";
				string TheId=Request.Form["InfoID"];
				string Title=Request.Form["InfoTitle"];
				string Content=Request.Form["Content"];
				Content=NtPublic.ReWords(Content);
				string Userip=Request.UserHostAddress;

				string ConnStr=NtConn.GetConnString();
				OleDbConnection myConn=new OleDbConnection();
				myConn.ConnectionString=ConnStr;	
				string sql="insert into Nt_ReShop (InfoID,InfoTitle,Content,AddIp)";
				sql=sql+" values (?,?,?,?)";
				OleDbCommand myCommand=new OleDbCommand(sql,myConn);
				// Missing form fields are stored as empty strings rather than DBNull.
				myCommand.Parameters.AddWithValue("@InfoID",TheId??"");
				myCommand.Parameters.AddWithValue("@InfoTitle",Title??"");
				myCommand.Parameters.AddWithValue("@Content",Content??"");
				myCommand.Parameters.AddWithValue("@AddIp",Userip??"");
				myCommand.Connection.Open();
				myCommand.ExecuteNonQuery();	
				myCommand.Connection.Close();
				myConn.Close();

				// The id is URL-encoded before it goes into the meta refresh and the back link,
				// and both point to the #Re anchor of the listing page.
				TheId=HttpUtility.UrlEncode(TheId??"");
				Response.Write("<meta http-equiv=refresh content=3;url=../view-"+TheId+".aspx#Re>");
				Response.Write("<div align=center style=font-size:14px><br>恭喜您！您的留言已经发送成功！系统将在三秒钟后返回！</div>");
				Response.Write("<div align=center style=font-size:14px><br><a href=../view-"+TheId+".aspx#Re>【马上返回】</a></div>");
			}
		}
		//读取留言
		static public string ShowMsg(string TheId)
		{
			string ReturnString="";
			// TheNumber is the floor number shown before each comment, counting from 1 in reader
			// order.
			int TheNumber=1;

			string ConnStr=NtConn.GetConnString();
			OleDbConnection myConn=new OleDbConnection();
			myConn.ConnectionString=ConnStr;

			string sql="select * from Nt_ReShop where InfoId=?";
			OleDbCommand myCommand=new OleDbCommand(sql,myConn);
			myCommand.Parameters.AddWithValue("@InfoId",TheId);

			myCommand.Connection.Open();
			OleDbDataReader myRead=myCommand.ExecuteReader();
			while (myRead.Read())
			{
				string TempIp=myRead["AddIp"].ToString();
				string[] myIp=TempIp.Split('.',':');
				string ReIp=myIp[0]+"."+myIp[1]+".*.*";
				ReturnString=ReturnString+"<div class=Ret>"+TheNumber+"楼：网友 "+ReIp+" 于 "+myRead["AddTime"].ToString()+" 说：</div>\r\n";
				ReturnString=ReturnString+"<div class=Rec>"+myRead["Content"].ToString()+"</div>\r\n";
				TheNumber=TheNumber+1;
			}
			myCommand.Connection.Close();
			// With no rows the method returns the placeholder text instead of an empty string.
			if (ReturnString=="")
				ReturnString="&nbsp;暂时没有留言";
			return ReturnString;
		}
		//读取相关信息
		static public string RelatedInfo(string TheId)
		{
			string ReturnString="";
			string ConnStr=NtConn.GetConnString();
			OleDbConnection myConn=new OleDbConnection();
			myConn.ConnectionString=ConnStr;

			// This selects at most ten rows of the same class with ShTF=1, newest AddTime first,
			// with Id breaking ties.
			string sql="select top 10 * from Nt_Shop where ClassID=? and ShTF=1 order by AddTime desc,Id desc";
			OleDbCommand myCommand=new OleDbCommand(sql,myConn);
			myCommand.Parameters.AddWithValue("@ClassID",TheId);
			myCommand.Connection.Open();
			OleDbDataReader myRead=myCommand.ExecuteReader();
			while (myRead.Read())
			{
				string reTitle=myRead["Title"].ToString();
				// Titles longer than 14 characters are cut to their first 14, with no ellipsis
				// added.
				if (reTitle.Length>14)
				{
					ReturnString=ReturnString+"<li>·<a href=view-"+myRead["Id"].ToString()+".aspx>"+reTitle.Substring(0,14)+"</a></li>";
				}
				else
				{
					ReturnString=ReturnString+"<li>·<a href=view-"+myRead["Id"].ToString()+".aspx>"+reTitle+"</a></li>";
				}
			}
			myCommand.Connection.Close();
			return ReturnString;
		}
	//更新点击数
	public void AddViews(string TheId)
	{
		// This reuses the page's myConnection, which ReadTemplet closed before calling here.
		myConnection.ConnectionString=MyConn;
		string sql="update Nt_Shop set Views=Views+1 where Id = ?";
		OleDbCommand myCommand=new OleDbCommand(sql,myConnection);
		myCommand.Parameters.AddWithValue("@Id",TheId);
		myCommand.Connection.Open();
		myCommand.ExecuteNonQuery();
		myCommand.Connection.Close();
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
