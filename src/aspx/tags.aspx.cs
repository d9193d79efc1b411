/*
 * Renders keyword search results from a template. ReadTemplet fills the search template with the
 * top, bottom and free-ad sections and splits it at the list marker into the text above and below
 * the repeater. RepeaterDataBind reads "kwd" and "st", picks the table from "st", finds the newest
 * 1000 rows whose title contains the keyword and pages them ten at a time. GetLink applies the
 * same "st" rule, so each result links to the page kind that matches its table. Both steps run on
 * every request, postbacks included.
 */
namespace SeldeNo.aspx {
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using SeldeNo;
using System.Text.RegularExpressions;

public class tags : System.Web.UI.Page
{
  protected System.Web.UI.WebControls.Literal LiteralTop;
  protected System.Web.UI.WebControls.Literal LiteralDown;
  protected System.Web.UI.WebControls.HyperLink lnkPrev;
  protected System.Web.UI.WebControls.HyperLink lnkAll;
  protected System.Web.UI.WebControls.HyperLink lnkNext;
  protected System.Web.UI.WebControls.Repeater InfoList;

  private void Page_Load(object sender, System.EventArgs e) {
    ReadTemplet();
    RepeaterDataBind();
  }

  public void ReadTemplet() {
    string TopTemplate = NtToHtml.ReadTemplate("../templets/top.htm",
                                              System.Text.Encoding.GetEncoding("gb2312"));
    string DownTemplate = NtToHtml.ReadTemplate("../templets/down.htm",
                                              System.Text.Encoding.GetEncoding("gb2312"));
    string ListTemplate = NtToHtml.ReadTemplate("../templets/search.htm",
                                              System.Text.Encoding.GetEncoding("gb2312"));
    ListTemplate = ListTemplate.Replace("[$NT_Top$]",TopTemplate);
    ListTemplate = ListTemplate.Replace("[$NT_Down$]",DownTemplate);
    ListTemplate = ListTemplate.Replace("[$NT_FreeAds$]",NtPublic.FreeAds());
    ListTemplate = ListTemplate.Replace("[$NT_InfoList$]","NT_InfoList");

    // The template must contain [$NT_InfoList$]; without it the split gives one element and r[1]
    // throws.
    string[] r = Regex.Split(ListTemplate,"NT_InfoList",RegexOptions.IgnoreCase);
    ListTemplate = r[0];
    LiteralTop.Text = ListTemplate;

    LiteralDown.Text = NtConn.CopyRight(r[1]);          
  }

  private void RepeaterDataBind() {
    string keyword   = NtConn.ReString(Request.QueryString["kwd"]);
    string searchfor = NtConn.ReString(Request.QueryString["st"] ?? "");
    // Only letters are accepted as the table suffix; anything else, including an empty value,
    // falls back to "Info", so the query reads Nt_Info.
    if (!Regex.IsMatch(searchfor ?? "","^[A-Za-z]+$")) searchfor = "Info";

    string LocalConnection = NtConn.GetConnString();
    OleDbConnection myConnection = new OleDbConnection();
    myConnection.ConnectionString = LocalConnection; 

    string mySql = "select top 1000 * from Nt_" + searchfor + " where Title like ?";
    mySql = mySql + " order by AddTime desc";  

    OleDbDataAdapter myAdapter = new OleDbDataAdapter(mySql,myConnection);
    // The keyword is wrapped in % on both sides, so "car" matches any title containing "car"; an
    // empty keyword matches every title.
    myAdapter.SelectCommand.Parameters.AddWithValue("@Title","%" + keyword + "%");
    DataSet myDataset = new DataSet();
    myAdapter.Fill(myDataset);      

    //设置分页属性
    PagedDataSource myObject = new PagedDataSource();
    myObject.DataSource = myDataset.Tables[0].DefaultView;      
    myObject.AllowPaging = true;
    myObject.PageSize = 10;
    int i = 1;
    // Convert.ToInt32 throws if p is not numeric.
    if (Request.QueryString["p"]!=null) i = System.Convert.ToInt32(Request.QueryString["p"]);
    myObject.CurrentPageIndex = i-1;

    // Four page numbers each side of the current one; links point to search.aspx and carry st, the
    // URL-encoded keyword and p. Pages below 1 clear the text first, pages past PageCount add
    // nothing.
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
        lnkAll.Text += " <a href=\"search.aspx?st=" + searchfor + "&kwd=" + HttpUtility.UrlEncode(keyword) + 
                       "&p=" + m.ToString() + "\">" + m.ToString() + "</a> ";
      }
    }

    if (!myObject.IsFirstPage) {
      lnkPrev.NavigateUrl = "search.aspx?st=" + searchfor + "&kwd=" + HttpUtility.UrlEncode(keyword) + 
                            "&p=" + (i-1);
    }

    if (!myObject.IsLastPage) {
      lnkNext.NavigateUrl = "search.aspx?st=" + searchfor + "&kwd=" + HttpUtility.UrlEncode(keyword) + 
                            "&p=" + (i+1);                
    }

    InfoList.DataSource = myObject;
    InfoList.DataBind();
  }

  /// <summary>
  /// Maps a row Id to its detail page by "st": Info gives show-, Shop gives view-, any other
  /// letters give look-. With st=Shop and Id 7 the result is "view-7.aspx".
  /// </summary>
  public string GetLink(object str) {
    string searchfor = NtConn.ReString(Request.QueryString["st"] ?? "");
    if (!Regex.IsMatch(searchfor,"^[A-Za-z]+$")) searchfor = "Info";
    if (searchfor=="Info") str = "show-" + str + ".aspx";
    else if (searchfor=="Shop") str = "view-" + str + ".aspx"; 
    else str = "look-" + str + ".aspx";

    return str.ToString();
  }

  /// <summary>
  /// Removes "&lt;br&gt;" and keeps at most len characters.
  /// </summary>
  public string CutStr(object str,int len) {    
    str = str.ToString().Replace("<br>","");
    if (str.ToString().Length>len) return str.ToString().Substring(0,len);
    else return str.ToString();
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
