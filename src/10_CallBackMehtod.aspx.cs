using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace AdoAsyncDB
{
    public partial class CallBackMehtod : System.Web.UI.Page
    {
        // Set when CallBackMethod ends, whether or not it bound the grid.
        private readonly System.Threading.ManualResetEvent bound = new System.Threading.ManualResetEvent(false);

        protected void Page_Load(object sender, EventArgs e)
        {
            GetCallBackData();
        }

        /// <summary>
        /// 采用回调模式，演示异步数据库方法
        /// </summary>
        private void GetCallBackData()
        {
            SqlConnection conn;
            SqlCommand cmd = new SqlCommand();

            conn = new SqlConnection();
            //定义连接字符串
            conn.ConnectionString = ConfigurationManager.ConnectionStrings["NorthWindDB"].ConnectionString;
            cmd.CommandText = "select top 20 companyName,contactName,city,postalCode from dbo.Customers";
            cmd.CommandType = CommandType.Text;//指定命令类型
            cmd.Connection = conn;
            conn.Open();

            // cmd is passed as the state object so the callback can get it back and end the same
            // command. The callback runs when the query completes, not on this thread.
            IAsyncResult iResult = cmd.BeginExecuteReader(new AsyncCallback(CallBackMethod), cmd);
            // The wait lasts until the callback has bound the grid, however long the query takes,
            // so the connection is closed below only after that, and while the page is still running.
            bound.WaitOne();

            conn.Close();
        }

        /// <summary>
        /// 采用回调方式的异步数据库方法，异步完成时会调用该方法
        /// </summary>
        /// <param name="IResult">异步方法执行状态</param>
        public void CallBackMethod(IAsyncResult IResult)
        {
            try
            {
                //获取传递来的cmd数据库命令对象
                SqlCommand cmd = (SqlCommand)IResult.AsyncState;
                // The cast depends on the state object being the SqlCommand passed to
                // BeginExecuteReader in GetCallBackData.
                SqlDataReader dr = cmd.EndExecuteReader(IResult);

                //获取数据，绑定视图
                gvData.DataSource = dr;
                gvData.DataBind();
            }
            finally
            {
                bound.Set();
            }

        
        }

    }
}
