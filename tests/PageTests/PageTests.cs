using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using Npgsql;
using Xunit;

// Each test gets a page of the site that ./start serves, as a browser does, and checks what the page's
// code computed from src/App_Data/Northwind.sql.
public class PageTests
{
    static readonly HttpClient Http = new() { BaseAddress = new Uri("http://127.0.0.1:8080/") };

    // Customers in the order of Northwind.sql: CustomerID, CompanyName, ContactName, ContactTitle, City, PostalCode.
    static readonly List<string[]> Customers = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "../../../../../src/App_Data/Northwind.sql"))
        .Select(line => Regex.Match(line, @"^\('(\w{5})', '(.*?)', '(.*?)', '(.*?)', '(.*?)', '(.*?)'\)"))
        .Where(m => m.Success).Select(m => m.Groups.Values.Skip(1).Select(g => g.Value).ToArray()).ToList();

    // CompanyName, ContactName, City and PostalCode, as gvData shows them.
    static IEnumerable<string[]> Grid(IEnumerable<string[]> customers) => customers.Select(c => new[] { c[1], c[2], c[4], c[5] });

    // The text of each data cell of the grid, row by row.
    static List<string[]> Rows(string page, string grid) =>
        Regex.Matches(Regex.Match(page, $"<table[^>]* id=\"{grid}\".*?</table>", RegexOptions.Singleline).Value, "<tr>(.*?)</tr>", RegexOptions.Singleline)
            .Select(row => Regex.Matches(row.Groups[1].Value, "<td>(.*?)</td>").Select(cell => WebUtility.HtmlDecode(cell.Groups[1].Value)).ToArray())
            .Where(cells => cells.Length > 0).ToList();

    [Fact]
    public async Task PollMethodReportsEachPassAndTheTimeThenBindsEveryCustomer()
    {
        var page = await Http.GetStringAsync("8_PollMethod.aspx");
        var report = Regex.Match(page, "^程序已启动……<br/>((?:正在取资料……<br/>)+)资料取出完成,总其用时([0-9.]+)毫秒<");
        Assert.True(report.Success, page);
        int passes = report.Groups[1].Captures.Count;
        // Each pass sleeps 3 s, so the time covers at least that.
        Assert.InRange(double.Parse(report.Groups[2].Value, CultureInfo.InvariantCulture), 3000 * passes - 20, 60000);
        Assert.Equal(Grid(Customers), Rows(page, "gvData"));
    }

    [Fact]
    public async Task WaitMethodBindsTheCustomerAndTheFirstFiveOrders()
    {
        var page = await Http.GetStringAsync("9_WaitMethod.aspx");
        Assert.Equal(Customers.Where(c => c[1] == "Alfreds Futterkiste"), Rows(page, "gvCustomers"));
        var orders = Rows(page, "gvOrders");
        // The first five customers by CompanyName have one order each; the others come later.
        Assert.Equal(Customers.Take(5).Select(c => new[] { c[1], c[2], c[3] }), orders.Select(o => o[..3]));
        Assert.Equal(new[] { "10643", "10308", "10365", "10355", "10278" }, orders.Select(o => o[3]));
    }

    [Fact]
    public async Task CallBackMethodBindsTheFirstTwentyCustomers()
    {
        Assert.Equal(Grid(Customers.Take(20)), Rows(await Http.GetStringAsync("10_CallBackMehtod.aspx"), "gvData"));

        // A query that takes longer than a second, held up by a lock in the PostgreSQL that ./start runs, is bound too.
        await using var pg = new NpgsqlConnection("Host=127.0.0.1;Port=5433;Username=postgres;Database=Northwind");
        await pg.OpenAsync();
        await using (var tx = await pg.BeginTransactionAsync())
        {
            await new NpgsqlCommand("lock table dbo.customers", pg, tx).ExecuteNonQueryAsync();
            var page = Http.GetStringAsync("10_CallBackMehtod.aspx");
            await Task.Delay(2000);
            await tx.CommitAsync();
            Assert.Equal(Grid(Customers.Take(20)), Rows(await page, "gvData"));
        }
    }
}
