/*
 * Handles the posting of a new classified entry by a signed-in member. Page_Load first requires
 * the NtMember cookie; without it only a sign-in frame is written. With action=save it checks the
 * client address against the block list, stores the form through SaveInfos, and lets GetNewInfoId
 * redirect to the new entry. Otherwise ReadTemplet shows the form, filled with area links from
 * GetCity and two-level category links from GetPostClass.
 */
namespace SeldeNo {
using System;
using System.Data.OleDb;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;

public class post : System.Web.UI.Page
{
  protected System.Web.UI.WebControls.Literal LiteralInfo;

  protected System.Web.UI.HtmlControls.HtmlInputFile FilePhoto;

  private void Page_Load(object sender,System.EventArgs e) {
    string NtMember = "";
    // The URL-decoded cookie value serves both as the login check and as the stored author name.
    if (Request.Cookies["NtMember"]!=null) NtMember = Server.UrlDecode(Request.Cookies["NtMember"].Value);
    if (NtMember=="") {
      Response.Write("<iframe marginWidth='0' name='main' marginHeight='0' "); 
      Response.Write("src='user/signin.aspx' frameBorder='0' width='550' scrolling='no' "); 
      Response.Write("height='360'></iframe>");  
      // Response.End stops the request here, so nothing below runs for visitors without the
      // cookie.
      Response.End();
    }

    string myStr = Request["action"];
    if (myStr=="save") {
      //检查IP是否人禁止
      string KickIP = NtPublic.KickIP(Request.UserHostAddress);
      // KickIP returns "1" for a blocked address; the alert sends the browser back and
      // Response.End keeps SaveInfos from running.
      if (KickIP=="1") {
        Response.Write("<script>alert('对不起，您的IP【" + Request.UserHostAddress + "】已经被禁止发布信息！');javascript:history.go(-1)</script>");
        Response.End();
      }

      SaveInfos();
    }
    else {
      ReadTemplet();
    }
  }

  public void ReadTemplet() {    
    string ViewData = NtToHtml.ReadTemplate("../templets/post.htm",Encoding.GetEncoding("gb2312"));
    ViewData = ViewData.Replace("[$NT_CityList$]",GetCity());
    ViewData = ViewData.Replace("[$NT_ClassList$]",GetPostClass());

    LiteralInfo.Text = ViewData;
  }

  /// <summary>
  /// Builds one block per top-level category (FId 0): its name in bold, then a link per child
  /// category calling sel_class with the parent Id, child name and child Id, then a line break.
  /// Both levels are ordered by TheLoc, then Id.
  /// </summary>
  public static string GetPostClass() {
    string _strReturn = "";

    string LocalConnection = NtConn.GetConnString();
    OleDbConnection myConnection = new OleDbConnection();
    myConnection.ConnectionString = LocalConnection; 

    string mySql = "select * from Nt_Class where FId=0 order by TheLoc,Id";
    OleDbCommand myCommand = new OleDbCommand(mySql,myConnection);
    myCommand.Connection.Open();
    OleDbDataReader myDataReader = myCommand.ExecuteReader();
    while (myDataReader.Read()) {
      _strReturn += "<b>" + myDataReader["ClassName"].ToString() + "</b></a><br>";
      string TheTempId = myDataReader["Id"].ToString();

      // A second connection is used because the outer reader still holds the first one while child
      // rows are read.
      OleDbConnection myConnection2 = new OleDbConnection();
      myConnection2.ConnectionString = LocalConnection;

      string mySql2 = "select * from Nt_Class where FId=? order by TheLoc,Id";
      OleDbCommand myCommand2 = new OleDbCommand(mySql2,myConnection2);
      myCommand2.Parameters.AddWithValue("@FId",myDataReader["Id"]);
      myCommand2.Connection.Open();
      OleDbDataReader myDataReader2 = myCommand2.ExecuteReader();
      while (myDataReader2.Read()) {
        string ReClassName = myDataReader2["ClassName"].ToString();
        string ReId = myDataReader2["Id"].ToString();
        _strReturn += "<a href=javascript:sel_class('" + TheTempId + "','" + ReClassName + "'," + ReId + ")>" + ReClassName + "</a> ";
      }
      myCommand2.Connection.Close();
      _strReturn += "<br>";
    }
    myCommand.Connection.Close();

    return _strReturn;
  }

  public string GetCity() {
    string _strReturn = "";
    string ViewData = NtToHtml.ReadTemplate("../config/city.config",
                                              Encoding.GetEncoding("gb2312"));
    // Each CRLF-separated line of city.config becomes a link whose span gets the Id a0, a1 and so
    // on; a trailing line break yields an empty last entry that still gets a link.
    string[] r = Regex.Split(ViewData,"\r\n",RegexOptions.IgnoreCase);
    for (int i=0;i<r.Length;i++) {
      _strReturn += "<a href=javascript:sel_area('" + r[i] + "',a" + i + ")>" + 
                    "<span Id=a" + i + ">" + r[i] + "</span>" + "</a> ";
    }

    return _strReturn;
  }

  public void SaveInfos() {
    string NtMember = "";
    if (Request.Cookies["NtMember"]!=null) NtMember = Server.UrlDecode(Request.Cookies["NtMember"].Value);

    // Only Title and Content pass through ReWords; the other fields are stored as sent.
    string Title      = NtPublic.ReWords(Request.Form["Title"]);
    string PicPath    = Request.Form["PicPath"];
    string Content    = NtPublic.ReWords(Request.Form["Content"]);
    string Contact    = Request.Form["Contact"];
    // The two contact-type fields are joined with a full-width colon.
    string LxType     = Request.Form["LxType1"] + "：" + Request.Form["LxType2"];
    string TheArea    = Request.Form["TheArea"];
    string BigClass   = Request.Form["BigClass"];
    string ClassName  = Request.Form["ClassName"];
    string ClassID    = Request.Form["ClassID"];
    // A title still holding "***" after ReWords is saved with ShTF 0, and listings that keep only
    // ShTF=1 rows leave it out.
    string ShTF       = "1"; if (Title.IndexOf("***")!=-1) ShTF = "0";
    string AddUser    = NtMember;
    string AddIp      = Request.UserHostAddress;

    string LocalConnection = NtConn.GetConnString();
    OleDbConnection myConnection = new OleDbConnection();
    myConnection.ConnectionString = LocalConnection; 

    string mySql;
    OleDbCommand myCommand;
    mySql = "insert into Nt_Info (Title,TheArea,BigClass,ClassID,ClassName,PicPath,Content,Contact,LxType,ShTF,AddUser,AddIp)";
    mySql = mySql + " values (?,?,?,?,?,?,?,?,?,?,?,?)";
    myCommand = new OleDbCommand(mySql,myConnection);
    // Parameters follow the insert's column order because OleDb binds "?" by position; missing
    // form fields are stored as empty strings.
    myCommand.Parameters.AddWithValue("@Title",Title ?? "");
    myCommand.Parameters.AddWithValue("@TheArea",TheArea ?? "");
    myCommand.Parameters.AddWithValue("@BigClass",BigClass ?? "");
    myCommand.Parameters.AddWithValue("@ClassID",ClassID ?? "");
    myCommand.Parameters.AddWithValue("@ClassName",ClassName ?? "");
    myCommand.Parameters.AddWithValue("@PicPath",PicPath ?? "");
    myCommand.Parameters.AddWithValue("@Content",Content ?? "");
    myCommand.Parameters.AddWithValue("@Contact",Contact ?? "");
    myCommand.Parameters.AddWithValue("@LxType",LxType);
    myCommand.Parameters.AddWithValue("@ShTF",ShTF);
    myCommand.Parameters.AddWithValue("@AddUser",AddUser ?? "");
    myCommand.Parameters.AddWithValue("@AddIp",AddIp ?? "");
    myCommand.Connection.Open();
    myCommand.ExecuteNonQuery();
    myCommand.Connection.Close();
    myConnection.Close();

    GetNewInfoId();
  }

  /// <summary>
  /// Finds the highest Id posted by the cookie's member and redirects to its show page, or to the
  /// home page if there is none. Passing false to Redirect lets the method go on and close the
  /// connection.
  /// </summary>
  public void GetNewInfoId() {
    string LocalConnection = NtConn.GetConnString();
    OleDbConnection myConnection = new OleDbConnection();
    myConnection.ConnectionString = LocalConnection; 

    string mySql = "select top 1 Id from Nt_Info where AddUser=? order by Id desc";
    OleDbCommand myCommand = new OleDbCommand(mySql,myConnection);
    myCommand.Parameters.AddWithValue("@AddUser",Server.UrlDecode(Request.Cookies["NtMember"].Value));
    myCommand.Connection.Open();
    OleDbDataReader myDataReader = myCommand.ExecuteReader();
    if (myDataReader.Read()) { 
      Response.Redirect("../show-" + myDataReader["Id"].ToString() + ".aspx",false);
    }
    else {
      Response.Redirect("../index.aspx",false);
    }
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
