/*
 * Runs a customer query asynchronously while the page keeps writing progress lines to the
 * response, checking every three seconds whether the query has finished. When it has, the page
 * reports the elapsed time and binds the rows to gvData. Page_Load calls UsePollMethod on every
 * request, and all of the work happens on that one request thread.
 */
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
    public partial class PollMethod : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            UsePollMethod();
        }

        private void UsePollMethod()
        {
            SqlConnection conn;
            SqlCommand cmd = new SqlCommand();

            Response.Write("程序已启动……<br/>");
            conn = new SqlConnection(ConfigurationManager.ConnectionStrings["NorthWindDB"].ConnectionString);
            //定义所要执行的SQL命令
            cmd.CommandText = "select companyName,contactName,city,postalCode from dbo.Customers";
            cmd.CommandType = CommandType.Text;
            cmd.Connection = conn;
            conn.Open();
            SqlDataReader dr;
            IAsyncResult iResult;
            DateTime beginTime = DateTime.Now;
            //采用异步返回命令结果（仅返回结果集）
            iResult = cmd.BeginExecuteReader(CommandBehavior.CloseConnection);
            //循环等待异步进程完成
            while (!iResult.IsCompleted)
            {
                Response.Write("正在取资料……<br/>");
                // Flushing sends each progress line to the client right away instead of holding it
                // until the page finishes.
                Response.Flush();
         
                //以3秒为间隔，检查异步程序状态
                System.Threading.Thread.Sleep(3000);
            }

            //异步方法执行完成后，获取返回的结果集，赋给数据读取器
            dr = cmd.EndExecuteReader(iResult);
            DateTime endTime = DateTime.Now;
            // The span includes the last sleep: a query that takes 7 seconds fails the checks at
            // 0, 3 and 6 seconds, writes three progress lines and reports about 9000 ms.
            TimeSpan timeDiff = endTime.Subtract(beginTime);
            Response.Write("资料取出完成,总其用时" + timeDiff.TotalMilliseconds+"毫秒");
            Response.Flush();
          
            //获取数据源，并绑定视图
            gvData.DataSource = dr;
            gvData.DataBind();
            conn.Close();
        }
    }
}
