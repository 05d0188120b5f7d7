/*
 * Keeps the whole "sell" table as a DataSet in the application cache and reloads it whenever that
 * entry is dropped. RefreshCache fills the DataSet, inserts it with a file dependency and itself
 * as the removal callback, and raises blnReflash. Application_Start and Session_Start call it
 * directly, and the page reads both the entry and the flag.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;

using System.Data;
using System.Data.SqlClient;
using System.Web.Caching;

namespace SqlDataCache
{
	/// <summary>
	/// Global 的摘要说明。
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		#region "初始化定义数据连接与sql语句"
		public const string ConnStr ="server=(local);database=onnetbooksell;Trusted_Connection=yes";
		public const string strSQL = "SELECT * FROM sell";

		#endregion

		//获取应用程序级别的Cache对象
		private System.Web.Caching.Cache _cache = null;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// True after each load until a page request reads and clears it; being static, it is
		/// shared by all requests.
		/// </summary>
		public static bool blnReflash=false;

		public Global()
		{
			InitializeComponent();
		}	
		protected void Application_Start(Object sender, EventArgs e)
		{
			
			//将Cache对象变量引用此应用程序级别的Cache对象
			_cache = Context.Cache;

			//调用缓存刷新函数，使缓存1进入系统
			RefreshCache(null, null, (CacheItemRemovedReason)0);
		}
 
		protected void Session_Start(Object sender, EventArgs e)
		{
			// Reason 0 matches no CacheItemRemovedReason member, so the Removed guard in
			// RefreshCache never skips these direct calls.
			if(HttpContext.Current.Cache["sell"] == null)
				RefreshCache(null, null, (CacheItemRemovedReason)0);
		}

		//缓存刷新函数
		public static void RefreshCache(string key, object item, CacheItemRemovedReason reason)
		{
			// An insert over the entry removes it too, with reason Removed; the new entry then stands
			// already, and loading again would replace it in turn, without end.
			if(reason == CacheItemRemovedReason.Removed && HttpRuntime.Cache["sell"] != null)
				return;

			//建立一个新的DataSet对象
			SqlDataAdapter thisAdapter = new SqlDataAdapter( strSQL, ConnStr );
			DataSet dsContent = new DataSet();
			// Fill opens and closes the connection itself; "sell" is the table name the page later
			// looks up in Tables.
			thisAdapter.Fill( dsContent, "sell" );

			//缓存失效后回调，去刷新缓存自身，维持永久缓存
			CacheItemRemovedCallback onRemove = new CacheItemRemovedCallback(RefreshCache);

			//文件依赖，当作为依赖的文件发生改变后，就刷新
			String dependencyfile = System.Configuration.ConfigurationSettings.AppSettings["dependencyFile"].ToString();

			//把建立的DataSet放到缓存中
			HttpRuntime.Cache.Insert("sell",dsContent,
				new CacheDependency( dependencyfile ),
				System.Web.Caching.Cache.NoAbsoluteExpiration,
				System.Web.Caching.Cache.NoSlidingExpiration,
				CacheItemPriority.High,onRemove);

			// Set on every load; WebForm1 tells of the reload and clears it.
			blnReflash=true;
		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_Error(Object sender, EventArgs e)
		{

		}

		protected void Session_End(Object sender, EventArgs e)
		{

		}

		protected void Application_End(Object sender, EventArgs e)
		{

		}

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// Only creates the container held in components.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
