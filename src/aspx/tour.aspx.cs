/*
 * Lists tour entries, optionally for one area only. The "t" query value is HTML-encoded into the
 * template's class-name slot by ReadTemplet and used by RepeaterDataBind as the area filter. Rows
 * come back most viewed first, with Id breaking ties. They are paged ten at a time, with
 * page-number, previous and next links that carry the area along. Both steps run only on the first
 * request.
 */
namespace SeldeNo.aspx {
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using SeldeNo;
using System.Text.RegularExpressions;

public class tour : System.Web.UI.Page
{
  protected System.Web.UI.WebControls.HyperLink lnkPrev;
  protected System.Web.UI.WebControls.HyperLink lnkAll;
  protected System.Web.UI.WebControls.Literal LiteralDown;
  protected System.Web.UI.WebControls.Repeater InfoList;
  protected System.Web.UI.WebControls.Literal Literal;
  protected System.Web.UI.WebControls.Literal LiteralTop;
  protected System.Web.UI.WebControls.HyperLink lnkNext;

  private void Page_Load(object sender, System.EventArgs e) {
    if (!Page.IsPostBack) {
      ReadTemplet();
      RepeaterDataBind();
    }
  }

  public void ReadTemplet() {
    string keyword = Request.QueryString["t"];
    
    string TopTemplate  = NtToHtml.ReadTemplate("../templets/top.htm",Encoding.GetEncoding("gb2312"));
    string DownTemplate = NtToHtml.ReadTemplate("../templets/down.htm",Encoding.GetEncoding("gb2312"));
    string ListTemplate = NtToHtml.ReadTemplate("../templets/tour.htm",Encoding.GetEncoding("gb2312"));
    
    // Encoded because the query value goes straight into page markup.
    ListTemplate = ListTemplate.Replace("[$NT_ClassName$]",HttpUtility.HtmlEncode(keyword));
    ListTemplate = ListTemplate.Replace("[$NT_FreeAds$]",NtPublic.FreeAds());
    ListTemplate = ListTemplate.Replace("[$NT_Top$]",TopTemplate);
    ListTemplate = ListTemplate.Replace("[$NT_Down$]",DownTemplate);
    ListTemplate = ListTemplate.Replace("[$NT_InfoList$]","NT_InfoList");

    // The template must hold [$NT_InfoList$]; otherwise r[1] throws.
    string[] r = Regex.Split(ListTemplate,"NT_InfoList",RegexOptions.IgnoreCase);
    ListTemplate = r[0];
    LiteralTop.Text = ListTemplate;
    LiteralDown.Text = NtConn.CopyRight(r[1]);           
  }

  private void RepeaterDataBind() {
    string keyword   = Request.QueryString["t"];
    // Turns a missing t into "" so the single empty-string test below covers both cases.
    if (keyword==""||keyword==null) keyword="";
    keyword = NtConn.ReString(keyword);

    string LocalConnection = NtConn.GetConnString();
    OleDbConnection myConnection = new OleDbConnection();
    myConnection.ConnectionString = LocalConnection; 

    string mySql = "";
    // An empty area lists all tours with no row cap; otherwise only rows whose TheArea equals the
    // value exactly.
    if (keyword=="")  mySql = "select * from Nt_Tour order by Views desc,Id"; 
    else mySql = "select * from Nt_Tour where TheArea=? order by Views desc,Id";
    OleDbDataAdapter myAdapter = new OleDbDataAdapter(mySql,myConnection);
    // The parameter is added only for the filtered query, the one that has a "?" marker.
    if (keyword!="") myAdapter.SelectCommand.Parameters.AddWithValue("@TheArea",keyword ?? "");
    DataSet myDataset = new DataSet();
    myAdapter.Fill(myDataset);      

    //设置分页属性
    PagedDataSource myObject = new PagedDataSource();
    myObject.DataSource = myDataset.Tables[0].DefaultView;      
    myObject.AllowPaging = true;
    myObject.PageSize = 10;
    int i = 1;
    if (Request.QueryString["p"]!=null) i = System.Convert.ToInt32(Request.QueryString["p"]);
    myObject.CurrentPageIndex = i-1;

    // Four page numbers each side of the current page; with 45 rows PageCount is 5, and p=1 gives
    // a highlighted 1 followed by links 2 to 5.
    for (int m=i-4;m<=i+4;m++) {
      if (m<1) {
        lnkAll.Text = "";
      }
      else if (m>myObject.PageCount) {
        lnkAll.Text = lnkAll.Text;
      }
      else if (m==i) {
        lnkAll.Text += " <span class=thisPage>" + m.ToString() + "</span> ";
      }
      else {
        // The area is attribute-encoded because it sits inside a quoted href.
        lnkAll.Text += " <a href=\"tour.aspx?t=" + HttpUtility.HtmlAttributeEncode(keyword) + "&p=" + m.ToString() + "\">" + m.ToString() + "</a> ";
      }
    }

    if (!myObject.IsFirstPage) {
      lnkPrev.NavigateUrl = "tour.aspx?t=" + keyword + "&p=" + (i-1);
    }

    if (!myObject.IsLastPage) {
      lnkNext.NavigateUrl = "tour.aspx?t=" + keyword + "&p=" + (i+1);                
    }

    InfoList.DataSource = myObject;
    InfoList.DataBind();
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
  /// Removes "&lt;br&gt;" and keeps at most len characters; "ab&lt;br&gt;cdef" with len 4 gives
  /// "abcd".
  /// </summary>
  public string CutStr(object str,int len) {    
    str = str.ToString().Replace("<br>","");
    if (str.ToString().Length>len) return str.ToString().Substring(0,len);
    else return str.ToString();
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
