/*
 * Lets a logged-in manager edit one Nt_Info record. On a first request, the act query value can
 * instead toggle the record's ShTF or TjTF flag, or delete one or several records along with their
 * Nt_ReInfo rows. Page_Load checks the Manager session entry and, outside postbacks, dispatches on
 * act; a missing or unknown act loads the record into the form through InfoBand and DownListBand.
 * On postback, Button1_Click writes the boxes and an optional jpg or gif upload back to the row,
 * while a change of Thec rewrites the row's class columns on its own. Every method shares
 * myConnection, opening and closing it around each command.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.IO;

namespace SeldeNo.admin
{
	public class edit : System.Web.UI.Page
	{
		/// <summary>
		/// Set only by InfoBand, so it stays null on postbacks and on the sh, tj, del and delcheck
		/// requests, since each request gets a new page instance.
		/// </summary>
		public DataRow dr;
		protected string MyConn=NtConn.GetConnString();
		/// <summary>
		/// Shared by every query on the page; each method assigns ConnectionString before use and
		/// closes the connection after each command, because the string cannot be changed while the
		/// connection is open.
		/// </summary>
		protected System.Data.OleDb.OleDbConnection myConnection=new OleDbConnection();
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.TextBox TextBox2;
		protected System.Web.UI.WebControls.TextBox TextBox3;
		protected System.Web.UI.WebControls.TextBox TextBox4;
		protected System.Web.UI.WebControls.TextBox TextBox5;
		protected System.Web.UI.WebControls.TextBox TextBox7;
		protected System.Web.UI.WebControls.TextBox TextBox8;
		protected System.Web.UI.WebControls.TextBox TextBox9;
		protected System.Web.UI.WebControls.TextBox TextBox10;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.DropDownList Thec;
		protected System.Web.UI.WebControls.Literal Literal1;
		protected System.Web.UI.HtmlControls.HtmlInputFile FilesToUp;
	  
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Without a Manager session value the request goes to login.aspx before act is read,
			// so none of the actions below run.
			if(Session["Manager"]==null)
			{
				Response.Redirect("login.aspx");
				Response.End();
			}
			string act=Request["act"];
			//判断是否存在相关值，此段不可缺少。否则会导致点击其他页面过来的时候出错
			if(!Page.IsPostBack)
			{
				// Runs only on the first request; skipping it on postback keeps InfoBand from
				// reloading stored values over the user's edits before Button1_Click reads the
				// boxes.
				switch(act)
				{
					// Each listed action ends in a redirect, so only the default case renders the
					// form.
					case "sh":ShInfo();break;
					case "tj":TjInfo();break;
					case "del":DelInfo();break;
					case "delcheck":DelCheckInfo();break;
					default:InfoBand();break;
				}				
			}			
		}
		//资料信息绑定到页面
		public void InfoBand()
		{
			// Id must match an existing row; with no match, Rows[0] throws instead of showing an
			// empty form.
			string Id=Request["Id"];
			myConnection.ConnectionString=MyConn;			
			string mySql="select * from Nt_Info where Id = ?";			
			OleDbDataAdapter myCommand=new OleDbDataAdapter(mySql,myConnection);
			// OleDb binds parameters by position, not by name, so this value fills the single ?
			// whatever it is called.
			myCommand.SelectCommand.Parameters.Add(new OleDbParameter("@Id",Id));
			DataSet myds=new DataSet();
			myCommand.Fill(myds,"info");			
			dr= myds.Tables["info"].Rows[0];

			TextBox1.Text=dr["TheArea"].ToString();
			TextBox2.Text=dr["Title"].ToString();
			// Replaces <br> with a line break before decoding &gt; and &lt;, so the box shows
			// text, not markup; because of this order, a stored "&lt;br&gt;" ends as the literal
			// text "<br>", not a line break.
			string str=dr["Content"].ToString().Replace("<br>","\r\n");
			str=str.Replace("&gt;",">");
			str=str.Replace("&lt;","<");
			TextBox3.Text=str;
			TextBox4.Text=dr["Contact"].ToString();
			TextBox5.Text=dr["LxType"].ToString();			
			TextBox7.Text=dr["AddUser"].ToString();
			TextBox8.Text=dr["AddTime"].ToString();
			TextBox9.Text=dr["Views"].ToString();
			TextBox10.Text=dr["Digs"].ToString();
			Label1.Text=dr["AddIp"].ToString();
			// Passes the stored ClassID so the list opens with the record's current class
			// selected.
			DownListBand(dr["ClassID"].ToString());
		}
		public void ShInfo()
		{
			string Id=Request["Id"];
			string sh=Request["sh"];
			// Falls back to info.aspx when no Referer header was sent, so the redirect always has
			// a target.
			string back=Request.ServerVariables["HTTP_REFERER"] ?? "info.aspx";
			myConnection.ConnectionString=MyConn;
			string mySql="";
			// sh carries the flag's current state: "0" sets ShTF to 1, and any other value,
			// including a missing one, sets it to 0.
			if(sh=="0")
				mySql="update Nt_Info set ShTF=1 where Id = ?";
			else
				mySql="update Nt_Info set ShTF=0 where Id = ?";
			OleDbCommand myCommand=new OleDbCommand(mySql,myConnection);                       
			myCommand.Parameters.Add(new OleDbParameter("@Id",Id));
			myCommand.Connection.Open();
			myCommand.ExecuteNonQuery();
			myCommand.Connection.Close();
			Response.Redirect(back);
		}
		public void TjInfo()
		{
			string Id=Request["Id"];
			string tj=Request["tj"];
			string back=Request.ServerVariables["HTTP_REFERER"] ?? "info.aspx";
			myConnection.ConnectionString=MyConn;
			string mySql="";
			// Same toggle as ShInfo, applied to TjTF and driven by tj.
			if(tj=="0")
				mySql="update Nt_Info set TjTF=1 where Id = ?";
			else
				mySql="update Nt_Info set TjTF=0 where Id = ?";
			OleDbCommand myCommand=new OleDbCommand(mySql,myConnection);                       
			myCommand.Parameters.Add(new OleDbParameter("@Id",Id));
			myCommand.Connection.Open();
			myCommand.ExecuteNonQuery();
			myCommand.Connection.Close();
			Response.Redirect(back);
		}
		public void DelInfo()
		{
			string Id=Request["Id"];
			string back=Request.ServerVariables["HTTP_REFERER"] ?? "info.aspx";
			myConnection.ConnectionString=MyConn;
			// Deletes the record row, then in a second command the Nt_ReInfo rows whose InfoID
			// equals the same Id.
			string mySql="delete from Nt_Info where Id = ?";
			OleDbCommand myCommand=new OleDbCommand(mySql,myConnection);                       
			myCommand.Parameters.Add(new OleDbParameter("@Id",Id));
			myCommand.Connection.Open();
			myCommand.ExecuteNonQuery();
			myCommand.Connection.Close();
			//删除回复数据表
			string answerSql="delete from Nt_ReInfo where InfoID = ?";
			// Opens the shared connection again, which the Close just above allows.
			OleDbCommand myAnswer=new OleDbCommand(answerSql,myConnection);                       
			myAnswer.Parameters.Add(new OleDbParameter("@InfoID",Id));
			myAnswer.Connection.Open();
			myAnswer.ExecuteNonQuery();
			myAnswer.Connection.Close();
			Response.Redirect(back);
		}
		public void DelCheckInfo()
		{
			string Id=Request["Id"];
			string back=Request.ServerVariables["HTTP_REFERER"] ?? "info.aspx";
			// A missing Id redirects without touching the database; an empty Id still reaches the
			// else branch, where Split yields one empty entry.
			if(Id==null)
				Response.Redirect(back);
			else
			{
				myConnection.ConnectionString=MyConn;
				// For Id "3, 7,9" this gives ids ["3"," 7","9"], marks "?,?,?" and, after Trim,
				// bound values "3","7","9" in that order.
				string[] ids=Id.Split(',');
				string marks="";
				for(int i=0;i<ids.Length;i++)
					marks+=(i==0?"?":",?");
				string mySql="delete from Nt_Info where Id in ("+marks+")";
				OleDbCommand myCommand=new OleDbCommand(mySql,myConnection);                       
				for(int i=0;i<ids.Length;i++)
					myCommand.Parameters.Add(new OleDbParameter("@Id"+i,ids[i].Trim()));
				myCommand.Connection.Open();
				myCommand.ExecuteNonQuery();
				myCommand.Connection.Close();

				//删除回复数据表
				string answerSql="delete from Nt_ReInfo where InfoID in ("+marks+")";
				// The same marks fit here because the reply delete takes exactly as many ids; the
				// numbered names keep parameters distinct, though binding is still by position.
				OleDbCommand myAnswer=new OleDbCommand(answerSql,myConnection);                       
				for(int i=0;i<ids.Length;i++)
					myAnswer.Parameters.Add(new OleDbParameter("@InfoID"+i,ids[i].Trim()));
				myAnswer.Connection.Open();
				myAnswer.ExecuteNonQuery();
				myAnswer.Connection.Close();

				Response.Redirect(back);
			}			
		}
		//下拉列表信息绑定
		public void DownListBand(string ClassID)
		{
			myConnection.ConnectionString=MyConn;			
			// Fills Thec with Nt_Class rows whose FId is above zero, ordered by TheLoc then Id,
			// showing ClassName with Id as the value.
			string mySql="select * from Nt_Class where FId>0 order by TheLoc,Id";			
			OleDbDataAdapter myCommand=new OleDbDataAdapter(mySql,myConnection);
			DataSet myds=new DataSet();
			myCommand.Fill(myds,"class");			
			Thec.DataSource=myds.Tables["class"].DefaultView;
			Thec.DataTextField="ClassName";
			Thec.DataValueField="Id";
			Thec.DataBind();
			// If no item has this ClassID, none is marked and the list shows its first item as
			// selected.
			ListItem item=Thec.Items.FindByValue(ClassID);
			if(item!=null) item.Selected=true;
		}
		#region Web Form Designer generated code
		/// <summary>
		/// Attaches Page_Load, Button1_Click and the Thec handler before base.OnInit, so they are
		/// in place when Load and the postback events fire.
		/// </summary>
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
			this.Thec.SelectedIndexChanged += new System.EventHandler(this.DropDownList1_SelectedIndexChanged);
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Button1_Click(object sender, System.EventArgs e)
		{
			// Stays empty unless a file is saved; its value picks both the SQL text and whether a
			// PicPath parameter is added.
			string PicPath="";
			// Empty when no file was chosen, in which case the record keeps its current picture.
			if(FilesToUp.Value!="")
			{
				//得到上传文件的扩展名
				String fileExtension = System.IO.Path.GetExtension(FilesToUp.PostedFile.FileName);
				//判断上传文件类型，只允许上传jpg和gif格式的小图标
				if(fileExtension .ToLower() !=".jpg" && fileExtension.ToLower() !=".gif")
				{
					// Reached for any extension other than .jpg or .gif in any letter case; the
					// method returns before any file or database change.
					Response.Write("<script language='javascript'>alert('文件类型只能是jpg或者gif!');</script>");
					return; 
				}
				// Builds the name from the clock with two-digit fields: at 14:05:09 on 7 March the
				// file goes to ../upload/03/07140509 plus the extension.
				DateTime myTime=DateTime.Now;
				string monthDir=myTime.Month.ToString("0#");
				string fileName=myTime.Day.ToString("0#");
				fileName+=myTime.Hour.ToString("0#");
				fileName+=myTime.Minute.ToString("0#");
				fileName+=myTime.Second.ToString("0#");
				string fullPath = "../upload/"+monthDir+"/";
				// Creates the month folder on first use.
				if(!Directory.Exists(Server.MapPath(fullPath)))
					Directory.CreateDirectory(Server.MapPath(fullPath));
				fullPath=fullPath+fileName+fileExtension;		
				string savePath = Server.MapPath(fullPath);
				if(FilesToUp.PostedFile!=null)
				{
					try
					{
						// A save error shows an alert, sends the browser back one page and leaves
						// the record unchanged.
						FilesToUp.PostedFile.SaveAs(savePath);
					}
					catch(Exception)
					{
						Response.Write("<script>alert('上传失败！');javascript:history.go(-1)</script>");
						return;
					}
				}

				// Drops ../ so the stored value reads like upload/03/07140509.jpg, relative to the
				// folder above admin.
				PicPath=fullPath.Replace("../","");
			}
			string Id=Request["Id"];
			// Only the content box passes through NtPublic.ReWords; the other boxes are stored as
			// typed.
			string content=NtPublic.ReWords(TextBox3.Text);
			myConnection.ConnectionString=MyConn;
			string mySql="";
			// The two statements differ only in PicPath, which sits third so it lines up with the
			// conditional parameter added after Title.
			if(PicPath=="")
			{
				mySql="update Nt_Info set TheArea=?,Title=?,Content=?,Contact=?,LxType=?";
				mySql=mySql+",AddUser=?,AddTime=?,Views=?,Digs=? where Id = ?";
			}
			else
			{
				mySql="update Nt_Info set TheArea=?,Title=?,PicPath=?,Content=?,Contact=?,LxType=?";
				mySql=mySql+",AddUser=?,AddTime=?,Views=?,Digs=? where Id = ?";
			}
			OleDbCommand myCommand=new OleDbCommand(mySql,myConnection);               
			// Parameters must follow the order of the ? marks: 10 values without a picture, 11
			// with one, with Id always last for the where clause.
			myCommand.Parameters.Add(new OleDbParameter("@TheArea",TextBox1.Text));
			myCommand.Parameters.Add(new OleDbParameter("@Title",TextBox2.Text));
			if(PicPath!="")
				myCommand.Parameters.Add(new OleDbParameter("@PicPath",PicPath));
			myCommand.Parameters.Add(new OleDbParameter("@Content",content));
			myCommand.Parameters.Add(new OleDbParameter("@Contact",TextBox4.Text));
			myCommand.Parameters.Add(new OleDbParameter("@LxType",TextBox5.Text));
			myCommand.Parameters.Add(new OleDbParameter("@AddUser",TextBox7.Text));
			// AddTime, Views and Digs are bound as the raw box strings, with no parsing here.
			myCommand.Parameters.Add(new OleDbParameter("@AddTime",TextBox8.Text));
			myCommand.Parameters.Add(new OleDbParameter("@Views",TextBox9.Text));
			myCommand.Parameters.Add(new OleDbParameter("@Digs",TextBox10.Text));
			myCommand.Parameters.Add(new OleDbParameter("@Id",Id));
			myCommand.Connection.Open();
			myCommand.ExecuteNonQuery();
			myCommand.Connection.Close();
			// Shown once the update runs, whether or not a row matched Id, since the affected
			// count is not checked.
			Literal1.Text="<font color=red>恭喜您，修改成功！</font>";
		}

		/// <summary>
		/// Saves a class change at once, separately from Button1: it looks up the chosen Nt_Class
		/// row's FId and writes it, with the chosen Id and text, to the record named by the Id
		/// query value.
		/// </summary>
		private void DropDownList1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string Id=Request["Id"];
			string ClassID=Thec.SelectedItem.Value;
			string ParentID="";
			myConnection.ConnectionString=MyConn;
			string mySql="select FId from Nt_Class where Id=?";
			OleDbCommand myCommand=new OleDbCommand(mySql,myConnection);  
			myCommand.Parameters.Add(new OleDbParameter("@Id",ClassID));
			myCommand.Connection.Open();
			OleDbDataReader myReader=myCommand.ExecuteReader();
			// If the chosen class row is not found, ParentID stays empty and BigClass is written
			// as an empty string.
			if(myReader.Read()) 
				ParentID=myReader["FId"].ToString();
			myCommand.Connection.Close();
			
			mySql="update Nt_Info set BigClass=?,ClassID=?,ClassName=? where Id = ?";
			myCommand=new OleDbCommand(mySql,myConnection);               
			myCommand.Parameters.Add(new OleDbParameter("@BigClass",ParentID));
			myCommand.Parameters.Add(new OleDbParameter("@ClassID",ClassID));
			myCommand.Parameters.Add(new OleDbParameter("@ClassName",Thec.SelectedItem.Text));
			myCommand.Parameters.Add(new OleDbParameter("@Id",Id));
			myCommand.Connection.Open();
			myCommand.ExecuteNonQuery();
			myCommand.Connection.Close();
		}		
	}
}
