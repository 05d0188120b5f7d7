using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.Caching;

namespace SqlDataCache
{
	/// <summary>
	/// WebForm1 的摘要说明。
	/// </summary>
	public class WebForm1 : System.Web.UI.Page
	{

		protected System.Web.UI.WebControls.DataGrid DataGrid1;
		protected System.Web.UI.WebControls.Label cacheStatus;

		private void Page_Load(object sender, System.EventArgs e)
		{
			//获取缓存中的DataSet
			DataSet dsContent;
			//如果在缓存中没有此DataSet，则再次调用Global.RefreshCache函数，
			//使缓存进入系统
			while((dsContent = (DataSet)Cache["sell"]) == null)
			{
				// Reloading here rather than waiting for a callback; the loop reads again, so the page
				// holds the data even when the entry is removed again in between.
				Global.RefreshCache(null, null, (CacheItemRemovedReason)0);
			}
			// Shown after any load of the data, this request's own, Session_Start's or the
			// removal callback's; the flag is then cleared, so the next request shows the cache.
			if(Global.blnReflash)
			{
				Global.blnReflash=false;
				cacheStatus.Text = "缓存在时间：" 
					+ System.DateTime.Now.ToString() + "刷新";
			}
			else
				cacheStatus.Text = "DataSet来自于缓存";

			//绑定DataGrid1
			DataGrid1.DataSource = dsContent.Tables["sell"].DefaultView;
			// The grid binds the table's default view, so it shows all rows in database order.
			DataGrid1.DataBind();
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
