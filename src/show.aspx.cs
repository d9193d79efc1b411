/*
 * Shows one classified entry and takes replies to it. Without action=save, ReadTemplet loads the
 * entry named by the "Id" query value into the show template. It adds the picture or an ad block,
 * replies from ShowMsg and related entries from RelatedInfo, then AddViews raises the view count.
 * With action=save, after the blocked-address check, SaveInfos checks the session code, stores the
 * reply in Nt_ReInfo and returns the browser to the entry after three seconds.
 */
namespace SeldeNo {
using System;
using System.Data.OleDb;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public class show : System.Web.UI.Page
{
  protected System.Web.UI.WebControls.Literal LiteralInfo;

  //查询数据库
  protected string MyConn = NtConn.GetConnString();
  /// <summary>
  /// Shared by ReadTemplet and AddViews; each sets ConnectionString before opening, which works
  /// only while the connection is closed, so ReadTemplet must close it before AddViews runs.
  /// </summary>
  protected System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection();

  private void Page_Load(object sender, System.EventArgs e) {
    string myStr = Request["action"];
    if (myStr=="save") {
      //检查IP是否人禁止
      string KickIP = NtPublic.KickIP(Request.UserHostAddress);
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
    string TheId = NtConn.ReString(Request.QueryString["Id"]);

    string TopTemplate = NtToHtml.ReadTemplate("../templets/top.htm",Encoding.GetEncoding("gb2312"));
    string DownTemplate = NtToHtml.ReadTemplate("../templets/down.htm",Encoding.GetEncoding("gb2312"));
    string ShowTemplate = NtToHtml.ReadTemplate("../templets/show.htm",Encoding.GetEncoding("gb2312"));
    ShowTemplate = ShowTemplate.Replace("[$NT_Top$]",TopTemplate);
    ShowTemplate = ShowTemplate.Replace("[$NT_Down$]",DownTemplate);

    myConnection.ConnectionString = MyConn;        
    string mySql = "select * from Nt_Info where Id=?";
    OleDbCommand myCommand = new OleDbCommand(mySql,myConnection);
    // A non-numeric Id becomes 0 through ToId.
    myCommand.Parameters.AddWithValue("@Id",ToId(TheId));
    myCommand.Connection.Open();
    OleDbDataReader myDataReader = myCommand.ExecuteReader();
    if(myDataReader.Read()) {
      ShowTemplate = ShowTemplate.Replace("[$NT_Title$]",myDataReader["Title"].ToString());
      ShowTemplate = ShowTemplate.Replace("[$NT_ClassName$]",HttpUtility.HtmlEncode(myDataReader["ClassName"].ToString()));
      ShowTemplate = ShowTemplate.Replace("[$NT_AddTime$]",myDataReader["AddTime"].ToString());
      ShowTemplate = ShowTemplate.Replace("[$NT_Views$]",myDataReader["Views"].ToString());
      ShowTemplate = ShowTemplate.Replace("[$NT_Digs$]",myDataReader["Digs"].ToString());
      string PicPath = myDataReader["PicPath"].ToString();
      // An empty path, or an absolute one whose scheme is not http or https, falls back to the ad
      // template; relative paths and web URLs become a linked image.
      if (PicPath=="" || !IsWebPath(PicPath)) {
        string AdsStr = NtToHtml.ReadTemplate("../ads/show.htm",Encoding.GetEncoding("gb2312"));
        ShowTemplate = ShowTemplate.Replace("[$NT_PicPath$]",AdsStr);
      }
      else {
        string PicUrl = HttpUtility.HtmlAttributeEncode(PicPath);
        ShowTemplate = ShowTemplate.Replace("[$NT_PicPath$]","<a href=\"" + PicUrl + "\" target='_blank'><img src=\"" + PicUrl + "\"></a>");
      }
      ShowTemplate = ShowTemplate.Replace("[$NT_Content$]",myDataReader["Content"].ToString());
      ShowTemplate = ShowTemplate.Replace("[$NT_Contact$]",HttpUtility.HtmlEncode(myDataReader["Contact"].ToString()));
      ShowTemplate = ShowTemplate.Replace("[$NT_LxType$]",HttpUtility.HtmlEncode(myDataReader["LxType"].ToString()));
      ShowTemplate = ShowTemplate.Replace("[$NT_TheArea$]",HttpUtility.HtmlEncode(myDataReader["TheArea"].ToString()));
      ShowTemplate = ShowTemplate.Replace("[$NT_InfoID$]",myDataReader["Id"].ToString());
      // Fills the related list with up to ten newer approved entries of the same ClassID.
      ShowTemplate = ShowTemplate.Replace("[$NT_RelatedInfo$]",RelatedInfo(myDataReader["ClassID"].ToString()));
    }
    else {
      // Redirect with its default end-response setting stops the request, so an unknown Id
      // produces no reply list, output or view count.
      Response.Redirect("../index.aspx");
    }
    myCommand.Connection.Close();

    ShowTemplate = ShowTemplate.Replace("[$NT_ShowMsg$]",ShowMsg(TheId));

    LiteralInfo.Text = NtConn.CopyRight(ShowTemplate);

    //增加浏览次数
    AddViews(TheId);
  }

  public void SaveInfos() {
    string InfoCheckCode = Request.Form["TheCode"];
    // The reply is rejected when the session has no code, when the posted TheCode differs, or when
    // the stored code is empty.
    if (Session["CheckCode"]==null || InfoCheckCode!=Session["CheckCode"].ToString() || Session["CheckCode"].ToString()=="") {
      Response.Write("<script>alert('验证码输入错误！');javascript:history.go(-1)</script>");
    }
    else {
      // Clearing the code after a match means the same code cannot be sent twice, since the
      // empty-string test above then rejects it.
      Session["CheckCode"] = "";
      string InfoID      = Request.Form["InfoID"];
      string InfoTitle   = Request.Form["InfoTitle"];
      string Content     = Request.Form["Content"];      
      Content            = NtPublic.ReWords(Content);
      string AddIp       = Request.UserHostAddress;

      string LocalConnection = NtConn.GetConnString();
      OleDbConnection myConnection = new OleDbConnection();
      myConnection.ConnectionString = LocalConnection; 

      string mySql;
      OleDbCommand myCommand;
      mySql = "insert into Nt_ReInfo (InfoID,InfoTitle,Content,AddIp)";
      mySql = mySql + " values (?,?,?,?)";
      myCommand = new OleDbCommand(mySql,myConnection);
      myCommand.Parameters.AddWithValue("@InfoID",InfoID ?? "");
      myCommand.Parameters.AddWithValue("@InfoTitle",InfoTitle ?? "");
      myCommand.Parameters.AddWithValue("@Content",Content ?? "");
      myCommand.Parameters.AddWithValue("@AddIp",AddIp ?? "");
      myCommand.Connection.Open();
      myCommand.ExecuteNonQuery();
      myCommand.Connection.Close();
      myConnection.Close();

      // InfoID is URL-encoded before it goes into the refresh and return links.
      InfoID = HttpUtility.UrlEncode(InfoID ?? "");
      Response.Write("<meta http-equiv=refresh content=3;url=../show-" + InfoID + ".aspx#Re>");
      Response.Write("<div align=center style=font-size:14px><br>恭喜您！您的留言已经发送成功！系统将在三秒钟后返回！</div>");
      Response.Write("<div align=center style=font-size:14px><br><a href=../show-" + InfoID + ".aspx#Re>【马上返回】</a></div>");
    }
  }

  public static string ShowMsg(string TheId) {
    string _strReturn = "";
    int i = 1;

    string LocalConnection = NtConn.GetConnString();
    OleDbConnection myConnection = new OleDbConnection();
    myConnection.ConnectionString = LocalConnection; 

    string mySql = "select * from Nt_ReInfo where InfoId=?";
    OleDbCommand myCommand = new OleDbCommand(mySql,myConnection);
    myCommand.Parameters.AddWithValue("@InfoId",ToId(TheId));
    myCommand.Connection.Open();
    OleDbDataReader myDataReader = myCommand.ExecuteReader();
    while (myDataReader.Read()) {
      string TempIp = myDataReader["AddIp"].ToString();
      // Splitting on both '.' and ':' keeps only the first two parts; the address needs at least
      // two of them, or the index below throws.
      string[] myIp = TempIp.Split('.',':');
      string ReIp = myIp[0] + "." + myIp[1] + ".*.*";
      _strReturn += "<div class=Ret>" + i + "楼：网友 " + ReIp + " 于 " + myDataReader["AddTime"].ToString() + " 说：</div>\r\n";
      _strReturn += "<div class=Rec>" + myDataReader["Content"].ToString() + "</div>\r\n";
      i = i + 1;
    }
    myCommand.Connection.Close();

    if (_strReturn=="") _strReturn = "&nbsp;暂时没有留言";
    return _strReturn;
  }

  /// <summary>
  /// Returns up to ten newest approved entries with the given ClassID as list items, each title cut
  /// to 14 characters; a 20-character title shows only its first 14.
  /// </summary>
  public static string RelatedInfo(string TheId) {
    string _strReturn = "";
    string LocalConnection = NtConn.GetConnString();
    OleDbConnection myConnection = new OleDbConnection();
    myConnection.ConnectionString = LocalConnection;

    string mySql = "select top 10 * from Nt_Info where ClassID=? and ShTF=1 order by AddTime desc,Id desc";
    OleDbCommand myCommand = new OleDbCommand(mySql,myConnection);
    myCommand.Parameters.AddWithValue("@ClassID",ToId(TheId));
    myCommand.Connection.Open();
    OleDbDataReader myDataReader = myCommand.ExecuteReader();
    while(myDataReader.Read()) {
      string TempTitle = myDataReader["Title"].ToString();
      if (TempTitle.Length>14) {
        _strReturn += "<li>·<a href=show-" + myDataReader["Id"].ToString() + ".aspx>" + TempTitle.Substring(0,14) + "</a></li>";
      }
      else {
        _strReturn += "<li>·<a href=show-" + myDataReader["Id"].ToString() + ".aspx>" + TempTitle + "</a></li>";
      }
    }
    myCommand.Connection.Close();

    return _strReturn;
  }

  /// <summary>
  /// Adds one to Views for the entry; a non-numeric Id becomes 0 and so updates only an entry with
  /// Id 0, if one exists.
  /// </summary>
  public void AddViews(string TheId) {
    myConnection.ConnectionString = MyConn;

    string mySql = "update Nt_Info set Views=Views+1 where Id = ?";
    OleDbCommand myCommand = new OleDbCommand(mySql,myConnection);
    myCommand.Parameters.AddWithValue("@Id",ToId(TheId));
    myCommand.Connection.Open();
    myCommand.ExecuteNonQuery();
    myCommand.Connection.Close();
  }

  /// <summary>
  /// Returns 0 for null or non-numeric text.
  /// </summary>
  private static int ToId(string TheId) {
    int _intReturn = 0;
    int.TryParse(TheId,out _intReturn);
    return _intReturn;
  }

  private static bool IsWebPath(string path) {
    Uri u;
    if (!Uri.TryCreate(path.Trim(),UriKind.Absolute,out u)) return true;
    return u.Scheme==Uri.UriSchemeHttp || u.Scheme==Uri.UriSchemeHttps;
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
