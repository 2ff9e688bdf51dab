/*
 * Fills the orders and customers grids from asynchronous SQL queries, showing three ways to wait
 * on them through the wait handles of their IAsyncResult objects: one handle with WaitOne, two
 * with WaitAll and two with WaitAny. Page_Load calls only GetWaitAnyData. Each method builds its
 * own connection and commands, opens the connection and starts the readers. It then blocks the
 * request thread until they finish, binds the readers to the grids and closes the connection.
 */
using System;
using System.Data;
using System.Configuration;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace AdoAsyncDB
{
    public partial class WaitMethod : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            GetWaitAnyData();
        }

        /// <summary>
        /// 使用WaitHandle的WaitOne方法演示异步数据库方法
        /// </summary>
        private void GetWaitData()
        {
            SqlConnection conn;
            SqlCommand cmd = new SqlCommand();
            conn = new SqlConnection();
            //定义连接字符串
            conn.ConnectionString = ConfigurationManager.ConnectionStrings["NorthWindDB"].ConnectionString;
            // Joins each order to its customer by CustomerID and returns the first 50 rows, sorted
            // by company name and then contact name.
            cmd.CommandText = "select top 50 Customers.CompanyName,Customers.ContactName,customers.ContactTitle,\r\n                            orders.OrderID,Orders.OrderDate,Orders.RequiredDate,orders.ShippedDate\r\n                            from Orders,Customers\r\n                            where Orders.CustomerID=customers.CustomerID\r\n                            order by customers.CompanyName,customers.ContactName";
            cmd.CommandType = CommandType.Text;//指定命令类型
            cmd.Connection = conn;
            conn.Open();

            SqlDataReader dr;
            //异步取资料
            IAsyncResult iResult = cmd.BeginExecuteReader();
            //用WaitHandle的WaitOne方法等待异步完成
            WaitHandle wh = iResult.AsyncWaitHandle;
            // WaitOne with no timeout blocks until the query completes and then returns true, so
            // the body runs every time and EndExecuteReader finds a finished query.
            if (wh.WaitOne())
            {
                dr = cmd.EndExecuteReader(iResult);
                //设置数据源并且绑定
                gvOrders.DataSource = dr;
                gvOrders.DataBind();
                conn.Close();
            }
        }

        /// <summary>
        /// 使用WaitHanlde的WaitAll方法，演示异步数据库方法
        /// </summary>
        private void GetWaitAllData()
        {
            SqlConnection conn;
            SqlCommand cmd = new SqlCommand();
            SqlCommand cmd2 = new SqlCommand();
            SqlDataReader dr1, dr2;
            IAsyncResult iResult1, iResult2;
            WaitHandle[] whArr = new WaitHandle[2];
            conn = new SqlConnection();
            //定义连接字符串
            conn.ConnectionString = ConfigurationManager.ConnectionStrings["NorthWindDB"].ConnectionString;
            // Returns only rows with that exact company name, which may be none.
            cmd2.CommandText = "select * from customers where companyName='Alfreds Futterkiste'";
            cmd2.CommandType = CommandType.Text;//指定命令类型
            cmd2.Connection = conn;

            cmd.CommandText = "select top 50 Customers.CompanyName,Customers.ContactName,customers.ContactTitle,\r\n                            orders.OrderID,Orders.OrderDate,Orders.RequiredDate,orders.ShippedDate\r\n                            from Orders,Customers\r\n                            where Orders.CustomerID=customers.CustomerID\r\n                            order by customers.CompanyName,customers.ContactName";
            cmd.CommandType = CommandType.Text;//指定命令类型
            cmd.Connection = conn;
            conn.Open();

            // Both commands are started before either is awaited, so both are in flight before the
            // wait begins.
            iResult2 = cmd2.BeginExecuteReader();
            iResult1 = cmd.BeginExecuteReader();
            WaitHandle wh2 = iResult2.AsyncWaitHandle;
            WaitHandle wh1 = iResult1.AsyncWaitHandle;
            // The array order sets the meaning of the indexes: 0 is cmd2, the single-customer
            // query, and 1 is cmd, the orders query.
            whArr[0] = wh2;
            whArr[1] = wh1;

            // WaitAll returns only after both handles are set, so neither EndExecuteReader call
            // below has to wait.
            WaitHandle.WaitAll(whArr);
            dr2 = cmd2.EndExecuteReader(iResult2);
            dr1 = cmd.EndExecuteReader(iResult1);

            gvCustomers.DataSource = dr2;
            gvCustomers.DataBind();

            gvOrders.DataSource = dr1;
            gvOrders.DataBind();

            // The close comes after both grids have bound, since DataBind reads the rows through
            // the still-open readers.
            conn.Close();
        
        }
       /// <summary>
        /// 使用WaitHanlde的WaitAny方法，演示异步数据库方法
        /// </summary>
        private void GetWaitAnyData()
        {
            SqlConnection conn;
            SqlCommand cmd = new SqlCommand();
            SqlCommand cmd2 = new SqlCommand();
            SqlDataReader dr1, dr2;
            IAsyncResult iResult1, iResult2;
            WaitHandle[] whArr = new WaitHandle[2];
            conn = new SqlConnection();
            //定义连接字符串
            conn.ConnectionString = ConfigurationManager.ConnectionStrings["NorthWindDB"].ConnectionString;
            cmd2.CommandText = "select * from customers where companyName='Alfreds Futterkiste'";
            cmd2.CommandType = CommandType.Text;//指定命令类型
            cmd2.Connection = conn;

            // Same join as in GetWaitData, but limited to 5 rows.
            cmd.CommandText = "select top 5 Customers.CompanyName,Customers.ContactName,customers.ContactTitle,\r\n                            orders.OrderID,Orders.OrderDate,Orders.RequiredDate,orders.ShippedDate\r\n                            from Orders,Customers\r\n                            where Orders.CustomerID=customers.CustomerID\r\n                            order by customers.CompanyName,customers.ContactName";
            cmd.CommandType = CommandType.Text;//指定命令类型
            cmd.Connection = conn;
            conn.Open();

            // The try begins after Open has succeeded, so the finally only ever closes an opened
            // connection.
            try
            {
                iResult2 = cmd2.BeginExecuteReader();
                iResult1 = cmd.BeginExecuteReader();
                WaitHandle wh2 = iResult2.AsyncWaitHandle;
                WaitHandle wh1 = iResult1.AsyncWaitHandle;
                // As in GetWaitAllData, index 0 is cmd2 with gvCustomers and index 1 is cmd with
                // gvOrders.
                whArr[0] = wh2;
                whArr[1] = wh1;

                int i;
                // Two passes, one per command; each pass handles whichever query has finished, so
                // the grids bind in completion order rather than start order.
                for (i = 0; i < 2; i++)
                {
                    // With no timeout, WaitAny blocks until a handle is set and returns its index.
                    // If both are already set it returns the lower index, so cmd2 (index 0) is
                    // handled on the first pass and cmd on the second.
                    int index = WaitHandle.WaitAny(whArr);

                    if (index == 0)
                    {
                        dr2 = cmd2.EndExecuteReader(iResult2);
                        gvCustomers.DataSource = dr2;
                        gvCustomers.DataBind();
                    }
                    else if (index == 1)
                    {
                        dr1 = cmd.EndExecuteReader(iResult1);
                        gvOrders.DataSource = dr1;
                        gvOrders.DataBind();
                    }
                    // A finished command's handle stays set, so it is swapped for one that is never set and
                    // the next pass waits for the other command.
                    whArr[index] = new ManualResetEvent(false);
                }
            }
            finally
            {
                // The connection is closed after both passes of the loop have bound their grids, or
                // as soon as one of them fails.
                conn.Close();
            }



        }

    }
}
