/*
 * Lists members whose ad title is not empty for an administrator, 16 per page, and acts on their
 * ads according to the act request value. Page_Load turns away requests that lack the Manager
 * session value, then runs one of four methods: search, toggle approval, clear an ad, or the plain
 * list. The two list methods fill a DataSet, page it with PagedDataSource and build numbered,
 * first, previous, next and last links that keep the query. The two update methods share the
 * myConnection field, run one parameterized update and redirect back to the referring page.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SeldeNo.admin
{
	public class freeads : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Repeater InfoList;
		protected System.Web.UI.WebControls.HyperLink lnkFirst;
		protected System.Web.UI.WebControls.HyperLink lnkPrev;
		protected System.Web.UI.WebControls.HyperLink lnkAll;
		protected System.Web.UI.WebControls.HyperLink lnkNext;
		protected System.Web.UI.WebControls.HyperLink lnkLast;
		protected System.Web.UI.WebControls.Label RCount;
		protected System.Web.UI.WebControls.Label lblPageCount;
		/// <summary>
		/// Set once for each page instance; every data method copies it into myConnection before
		/// use.
		/// </summary>
		protected string MyConn=SeldeNo.NtConn.GetConnString();
		protected OleDbConnection myConnection=new OleDbConnection();
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// The Manager session value is set only by the login page after a successful sign-in,
			// so without it nothing below runs.
			if(Session["Manager"]==null)
			{
				Response.Redirect("login.aspx");
				Response.End();
			}
			string act=Request["act"];
			if(act=="search")
				RepeaterSechBind();
			else if(act=="sh")
				ShAds();
			else if(act=="del")
				DelAds();
			else
				RepeaterDataBind();
		}
		private void RepeaterDataBind() 
		{
			myConnection.ConnectionString=MyConn;
			// Only rows with a non-empty AdsTitle count as ads; the highest UserPoint comes first,
			// and ties go to the newest Id.
			string strSql="select * from Nt_Member where len(AdsTitle)>0 order by UserPoint desc,Id desc";
			OleDbDataAdapter myCommand=new OleDbDataAdapter(strSql,myConnection);
			DataSet ds=new DataSet();
			myCommand.Fill(ds);

			//创建  PagedDataSource 对象
			PagedDataSource pds = new PagedDataSource();
			pds.DataSource=ds.Tables[0].DefaultView;
			pds.AllowPaging=true;//告诉PagedDataSource需要进行分页
			pds.PageSize=16;//每页显示16条
			//取得显示的当前页
			int curpage;
			if(Request.QueryString["p"]!=null)
				curpage=Convert.ToInt32(Request.QueryString["p"]);
			else 
				curpage=1;
			// PagedDataSource counts pages from zero while the p query value counts from one, so
			// p=3 selects index 2.
			pds.CurrentPageIndex=curpage-1;
			
			// With 35 matching rows and 16 per page, PageCount is 3 and DataSourceCount is 35.
			lblPageCount.Text = pds.PageCount.ToString();
			RCount.Text=pds.DataSourceCount.ToString();

			// Builds a window of up to four page numbers on each side of the current page. With
			// curpage=2 and 3 pages, i runs from -2 to 6: -2 to 0 clear the text, 1 and 3 become
			// links, 2 becomes a highlighted span, and 4 to 6 add nothing.
			for(int i=curpage-4;i<=curpage+4;i++) 
			{
				if(i<1) lnkAll.Text="";
				else if(i>pds.PageCount) lnkAll.Text=lnkAll.Text;
				else if(i==curpage) lnkAll.Text+=" <span class=thisPage>"+i.ToString()+"</span> ";
				else lnkAll.Text+=" <a href=freeads.aspx?p="+i.ToString()+">"+i.ToString()+"</a> ";
			}

			// On the first page the First and Previous links get no target.
			if(!pds.IsFirstPage)
			{
				lnkPrev.NavigateUrl="freeads.aspx?p="+(curpage-1);
				lnkFirst.NavigateUrl="freeads.aspx?p=1";
			}

			// On the last page the Next and Last links get no target.
			if(!pds.IsLastPage) 
			{
				lnkNext.NavigateUrl="freeads.aspx?p="+(curpage+1);
				lnkLast.NavigateUrl="freeads.aspx?p="+pds.PageCount;
			}
			InfoList.DataSource=pds;
			InfoList.DataBind();
		}
		private void RepeaterSechBind() 
		{
			string st=Request["st"];
			string kwd=Request["kwd"];
			string stParam=Server.UrlEncode(st);
			string kwdParam=Server.UrlEncode(kwd);
			if(kwd==null)
			{
				Response.Redirect("freeads.aspx");
				Response.End();
			}
			
			myConnection.ConnectionString=MyConn;
			// st picks the column by name, and removing ']' stops the value from closing the
			// bracketed identifier; only kwd is bound as a parameter.
			string strSql="select * from Nt_Member where ["+st.Replace("]","")+"] like ? and len(AdsTitle)>0 order by UserPoint desc,Id desc";
			OleDbDataAdapter myCommand=new OleDbDataAdapter(strSql,myConnection);
			// OleDb binds parameters by position, not by name; wrapping the value in % turns it
			// into a substring match, so "abc" becomes "%abc%".
			myCommand.SelectCommand.Parameters.AddWithValue("?","%"+kwd+"%");
			DataSet ds=new DataSet();
			myCommand.Fill(ds);

			//创建  PagedDataSource 对象
			PagedDataSource pds = new PagedDataSource();
			pds.DataSource=ds.Tables[0].DefaultView;
			pds.AllowPaging=true;//告诉PagedDataSource需要进行分页
			pds.PageSize=16;//每页显示16条
			//取得显示的当前页
			int curpage;
			if(Request.QueryString["p"]!=null)
				curpage=Convert.ToInt32(Request.QueryString["p"]);
			else 
				curpage=1;
			pds.CurrentPageIndex=curpage-1;
			
			lblPageCount.Text = pds.PageCount.ToString();
			RCount.Text=pds.DataSourceCount.ToString();

			for(int i=curpage-4;i<=curpage+4;i++) 
			{
				if(i<1) lnkAll.Text="";
				else if(i>pds.PageCount) lnkAll.Text=lnkAll.Text;
				else if(i==curpage) lnkAll.Text+=" <span class=thisPage>"+i.ToString()+"</span> ";
				else lnkAll.Text+=" <a href=freeads.aspx?act=search&st="+stParam+"&kwd="+kwdParam+"&p="+i.ToString()+">"+i.ToString()+"</a> ";
			}

			if(!pds.IsFirstPage)
			{
				lnkPrev.NavigateUrl="freeads.aspx?act=search&st="+stParam+"&kwd="+kwdParam+"&p="+(curpage-1);
				lnkFirst.NavigateUrl="freeads.aspx?act=search&st="+stParam+"&kwd="+kwdParam+"&p=1";
			}

			if(!pds.IsLastPage) 
			{
				lnkNext.NavigateUrl="freeads.aspx?act=search&st="+stParam+"&kwd="+kwdParam+"&p="+(curpage+1);
				lnkLast.NavigateUrl="freeads.aspx?act=search&st="+stParam+"&kwd="+kwdParam+"&p="+pds.PageCount;
			}
			InfoList.DataSource=pds;
			InfoList.DataBind();
		}
		/// <summary>
		/// A value of "1" shows the approved label; any other value, including an empty database
		/// field, shows the unapproved label.
		/// </summary>
		public string GetShText(object ShTF)
		{
			string ShText;
			if(ShTF.ToString()=="1")
				ShText="<font color=green>已审核</font>";
			else
				ShText="<font color=red>未审核</font></a>";
			return ShText;
		}
		public void ShAds() 
		{
			string Id=Request["Id"];
			string Sh=Request["Sh"];
			// Goes back to the page the click came from, or to the list when the browser sends no
			// referrer.
			string strPath=Request.ServerVariables["HTTP_REFERER"] ?? "freeads.aspx";
			myConnection.ConnectionString=MyConn;
			string strSql="";
			// Flips the approval state: Sh of "0" sets AdsShTF to 1, and any other value,
			// including a missing one, sets it to 0.
			if(Sh=="0")
				strSql="update Nt_Member set AdsShTF=1 where Id = ?";
			else
				strSql="update Nt_Member set AdsShTF=0 where Id = ?";
			OleDbCommand myCommand=new OleDbCommand(strSql,myConnection);
			myCommand.Parameters.AddWithValue("?",Id);
			myCommand.Connection.Open();
			myCommand.ExecuteNonQuery();
			myCommand.Connection.Close();
			Response.Redirect(strPath);
		}
		public void DelAds() 
		{
			string Id=Request["Id"];
			string strPath=Request.ServerVariables["HTTP_REFERER"] ?? "freeads.aspx";
			myConnection.ConnectionString=MyConn;
			// Blanks the ad fields but keeps the member row, so the member drops out of the list
			// because its AdsTitle length becomes 0.
			string strSql="update Nt_Member set AdsTitle='',AdsContent='',AdsUrl='' where Id = ?";
			OleDbCommand myCommand=new OleDbCommand(strSql,myConnection);
			myCommand.Parameters.AddWithValue("?",Id);
			myCommand.Connection.Open();
			myCommand.ExecuteNonQuery();
			myCommand.Connection.Close();
			Response.Redirect(strPath);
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
