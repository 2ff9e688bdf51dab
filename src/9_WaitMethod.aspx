<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="9_WaitMethod.aspx.cs" Inherits="AdoAsyncDB.WaitMethod" %>
<html>
<body>
    <form id="form1" runat="server">
        <asp:GridView ID="gvCustomers" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="CustomerID" HeaderText="CustomerID" />
                <asp:BoundField DataField="CompanyName" HeaderText="CompanyName" />
                <asp:BoundField DataField="ContactName" HeaderText="ContactName" />
                <asp:BoundField DataField="ContactTitle" HeaderText="ContactTitle" />
                <asp:BoundField DataField="City" HeaderText="City" />
                <asp:BoundField DataField="PostalCode" HeaderText="PostalCode" />
            </Columns>
        </asp:GridView>
        <asp:GridView ID="gvOrders" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="CompanyName" HeaderText="CompanyName" />
                <asp:BoundField DataField="ContactName" HeaderText="ContactName" />
                <asp:BoundField DataField="ContactTitle" HeaderText="ContactTitle" />
                <asp:BoundField DataField="OrderID" HeaderText="OrderID" />
                <asp:BoundField DataField="OrderDate" HeaderText="OrderDate" />
                <asp:BoundField DataField="RequiredDate" HeaderText="RequiredDate" />
                <asp:BoundField DataField="ShippedDate" HeaderText="ShippedDate" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
