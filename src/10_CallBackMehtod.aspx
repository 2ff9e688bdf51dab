<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="10_CallBackMehtod.aspx.cs" Inherits="AdoAsyncDB.CallBackMehtod" %>
<html>
<body>
    <form id="form1" runat="server">
        <asp:GridView ID="gvData" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="companyName" HeaderText="companyName" />
                <asp:BoundField DataField="contactName" HeaderText="contactName" />
                <asp:BoundField DataField="city" HeaderText="city" />
                <asp:BoundField DataField="postalCode" HeaderText="postalCode" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
