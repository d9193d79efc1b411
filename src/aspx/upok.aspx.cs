/*
 * Accepts one jpg or gif upload, saves it under a folder named for the current month with a file
 * name built from the current day and time, and passes the saved relative path back to the
 * enclosing page. Button1_Click does all the work. After the save it writes a script that fills
 * parent.form1.PicPath and shows a success message with a view link and a re-upload link.
 */
namespace SeldeNo.aspx
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.OleDb;
	using System.IO;

	/// <summary>
	///		upok 的摘要说明。
	///	</summary>
	public class upok : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlInputFile FilesToUp;
		protected System.Web.UI.WebControls.Label MsgOk;
		protected System.Web.UI.WebControls.Button Button1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
		}
		private void Button1_Click(object sender, System.EventArgs e)
		{
			// An empty Value means no file was chosen, so the script alerts and sends the browser
			// back one history step.
			if (FilesToUp.Value=="")
				Response.Write("<script>alert('请选择图片！');javascript:history.go(-1)</script>");
			else
			{
				string ext = Path.GetExtension(FilesToUp.PostedFile.FileName);//扩展名
				//判断文件类型
				if(ext.ToLower()!=".jpg" && ext.ToLower()!=".gif")
				{
					Response.Write("<script language='javascript'>alert('文件类型只能是jpg或者gif!');</script>");
				}
				else
				{
					DateTime dt=DateTime.Now;
					// The "0#" format pads to two digits, so month 3 gives "03".
					string monthDir=dt.Month.ToString("0#");//查询目录
					// The name is day, hour, minute and second, each two digits: the 5th at
					// 14:07:09 gives "05140709". Uploads with the same extension in the same
					// second map to the same path.
					string fileName=dt.Day.ToString("0#");
					fileName+=dt.Hour.ToString("0#");
					fileName+=dt.Minute.ToString("0#");
					fileName+=dt.Second.ToString("0#");
					//搜索文件夹
					string dirUp = "../upload/"+monthDir+"/";
					if(!Directory.Exists(Server.MapPath(dirUp)))
					{
						Directory.CreateDirectory(Server.MapPath(dirUp));
					}

					dirUp=dirUp+fileName+ext;
					//搜索文件夹
					string fullName=Server.MapPath(dirUp);
					//判断文件是否选择
					if(FilesToUp.PostedFile != null)
					{
						//如果要上传的文件存在就上传
						try
						{
							FilesToUp.PostedFile.SaveAs(fullName);
						}
						catch (Exception)
						{
							Response.Write("<script>alert('上传失败！');javascript:history.go(-1)</script>");
							return;
						}
					}
					string picPath = dirUp.Replace("../","");
					// This is dirUp with "../" removed, for example "upload/03/05140709.jpg", and
					// it is written into the parent frame's PicPath field.
					Response.Write("<script>parent.form1.PicPath.value='"+picPath+"';</script>");
					MsgOk.Text="上传照片：恭喜，上传成功！&nbsp;&nbsp;<a href=../"+picPath+" target=_blank>点击查看</a> <a href=upfiles.aspx>重新上传</a><br><br>";

				}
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
		/// 设计器支持所需的方法 - 不要使用代码编辑器 
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.ID = "upok";
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
