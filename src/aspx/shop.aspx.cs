/*
 * Builds a shop listing page from file templates and database rows. ReadTemplet loads the top,
 * bottom and shop templates and fills the category slots through ClassInfo using the "t" query
 * value. It then cuts the page at the list marker into the text above and below the repeater.
 * RepeaterDataBind queries approved shops for the same "t" value, pages them ten at a time by "p",
 * and builds the page-number, previous and next links. Both steps run only on the first request,
 * not on postbacks.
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

public class shop : System.Web.UI.Page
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
    string TheId = NtConn.ReString(Request.QueryString["t"]);
    string TopTemplate  = NtToHtml.ReadTemplate("../templets/top.htm",Encoding.GetEncoding("gb2312"));
    string DownTemplate = NtToHtml.ReadTemplate("../templets/down.htm",Encoding.GetEncoding("gb2312"));
    string ListTemplate = NtToHtml.ReadTemplate("../templets/shop.htm",Encoding.GetEncoding("gb2312"));

    // ClassInfo runs before top and bottom are inserted, so category placeholders inside those two
    // templates stay unfilled.
    ListTemplate = ClassInfo(ListTemplate,TheId);
    ListTemplate = ListTemplate.Replace("[$NT_Top$]",TopTemplate);
    ListTemplate = ListTemplate.Replace("[$NT_Down$]",DownTemplate);
    ListTemplate = ListTemplate.Replace("[$NT_InfoList$]","NT_InfoList");

    // The marker becomes the plain word NT_InfoList so the split can cut there; the template must
    // hold [$NT_InfoList$], or r has one element and r[1] throws.
    string[] r = Regex.Split(ListTemplate,"NT_InfoList",RegexOptions.IgnoreCase);
    ListTemplate = r[0];
    LiteralTop.Text = ListTemplate;
    LiteralDown.Text = NtConn.CopyRight(r[1]);           
  }

  /// <summary>
  /// Replaces the three category placeholders with the Nt_Type row whose Id matches TheId, or with
  /// one fixed default text when no row matches; non-numeric TheId becomes 0 through ToId.
  /// </summary>
  public static string ClassInfo(string ClassInfo,string TheId) {
    string LocalConnection = NtConn.GetConnString();
    OleDbConnection myConnection = new OleDbConnection();
    myConnection.ConnectionString = LocalConnection;

    string mySql = "select * from Nt_Type where Id=?";
    OleDbCommand myCommand = new OleDbCommand(mySql,myConnection);
    myCommand.Parameters.AddWithValue("@Id",ToId(TheId));
    myCommand.Connection.Open();
    OleDbDataReader myDataReader = myCommand.ExecuteReader();
    if (myDataReader.Read()) {
      ClassInfo = ClassInfo.Replace("[$NT_ClassName$]",myDataReader["ClassName"].ToString());
      ClassInfo = ClassInfo.Replace("[$NT_Keywords$]",myDataReader["Keywords"].ToString());
      ClassInfo = ClassInfo.Replace("[$NT_Description$]",myDataReader["Description"].ToString());
    }
    else {
      ClassInfo = ClassInfo.Replace("[$NT_ClassName$]","店铺黄页");
      ClassInfo = ClassInfo.Replace("[$NT_Keywords$]","店铺黄页");
      ClassInfo = ClassInfo.Replace("[$NT_Description$]","店铺黄页");      
    }
    myCommand.Connection.Close();

    return ClassInfo;
  }

  private void RepeaterDataBind() {
    string TheId = NtConn.ReString(Request.QueryString["t"]);

    string LocalConnection = NtConn.GetConnString();
    OleDbConnection myConnection = new OleDbConnection();
    myConnection.ConnectionString = LocalConnection; 

    string mySql = "";
    // "0" lists every approved shop; any other value matches shops whose big or small category
    // equals the id. Both keep only ShTF=1 rows and the newest 1000.
    if (TheId=="0")  mySql = "select top 1000 * from Nt_Shop where ShTF=1 order by AddTime desc";
    else  mySql = "select top 1000 * from Nt_Shop where (BigClass=? or ClassID=?) and ShTF=1 order by AddTime desc";  
    OleDbDataAdapter myAdapter = new OleDbDataAdapter(mySql,myConnection);
    if (TheId!="0") {
      // OleDb binds "?" markers by position, not by name, so these must be added in marker order.
      myAdapter.SelectCommand.Parameters.AddWithValue("@BigClass",ToId(TheId));
      myAdapter.SelectCommand.Parameters.AddWithValue("@ClassID",ToId(TheId));
    }
    DataSet myDataset = new DataSet();
    myAdapter.Fill(myDataset);      

    //设置分页属性
    PagedDataSource myObject = new PagedDataSource();
    myObject.DataSource = myDataset.Tables[0].DefaultView;      
    myObject.AllowPaging = true;
    myObject.PageSize = 10;
    int i = 1;
    // The page number is 1-based; Convert.ToInt32 throws if p is not numeric.
    if (Request.QueryString["p"]!=null) i = System.Convert.ToInt32(Request.QueryString["p"]);
    myObject.CurrentPageIndex = i-1;

    // Shows up to four page numbers each side of the current one. Pages below 1 come first and
    // clear the text; pages past PageCount add nothing. For example, 23 rows give PageCount 3, and
    // p=2 yields links to 1 and 3 around a highlighted 2.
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
        lnkAll.Text += " <a href=shop-" + TheId + "-" + m.ToString() + ".aspx>" + m.ToString() + "</a> ";
      }
    }

    if (!myObject.IsFirstPage) {
      lnkPrev.NavigateUrl = "shop-" + TheId + "-" + (i-1) + ".aspx";
    }

    if (!myObject.IsLastPage) {
      lnkNext.NavigateUrl = "shop-" + TheId + "-" + (i+1) + ".aspx";                
    }

    InfoList.DataSource = myObject;
    InfoList.DataBind();
  }

  /// <summary>
  /// Returns 0 for null or non-numeric text, so "abc" becomes 0.
  /// </summary>
  private static int ToId(string TheId) {
    int _intReturn = 0;
    int.TryParse(TheId,out _intReturn);
    return _intReturn;
  }

  /// <summary>
  /// Strips "&lt;br&gt;" then keeps at most len characters; "ab&lt;br&gt;cdef" with len 4 gives
  /// "abcd".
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
