<%@ Page Language="C#" AutoEventWireup="true" Inherits="Scada.Web.Plugins.ElasticReport.WFrmElasticRep" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Elastic Report</title>
</head>
<body>
    <form id="frmElasticRep" runat="server">
        <asp:ScriptManager ID="ScriptMan" runat="server" />
        <script type="text/javascript">
            function generateReport(reportID, startDate, endDate) {
                var page = document.getElementById("<%= rbExcelFormat.ClientID %>").checked ? "ElasticRepExcelOut.aspx" :
                    document.getElementById("<%= rbPdfFormat.ClientID %>").checked ? "ElasticRepPdfOut.aspx" : "ElasticRepHtmlOut.aspx";
                window.open(page + "?reportID=" + reportID + "&startDate=" + startDate + "&endDate=" + endDate);
                document.getElementById("<%= lblGenStarted.ClientID %>").style.display = "";
            }
        </script>
        <asp:UpdatePanel ID="upnlMessage" runat="server">
            <ContentTemplate>
                <asp:Panel ID="pnlErrMsg" runat="server" Visible="false">
                    <asp:Label ID="lblErrMsg" runat="server" />
                </asp:Panel>
            </ContentTemplate>
        </asp:UpdatePanel>
        <h1><asp:Label ID="lblTitle" runat="server" Text="Elastic Report" /></h1>
        <asp:MultiView ID="mvPeriod" runat="server">
            <asp:View ID="viewDayPeriod" runat="server">
                <asp:Label ID="lblDateFrom" runat="server" AssociatedControlID="txtDateFrom" Text="From" />
                <asp:TextBox ID="txtDateFrom" runat="server" />
                <asp:Label ID="lblDateTo" runat="server" AssociatedControlID="txtDateTo" Text="To" />
                <asp:TextBox ID="txtDateTo" runat="server" />
            </asp:View>
            <asp:View ID="viewMonthPeriod" runat="server">
                <asp:Label ID="lblMonthFrom" runat="server" AssociatedControlID="ddlMonthFrom" Text="From" />
                <asp:DropDownList ID="ddlMonthFrom" runat="server" />
                <asp:DropDownList ID="ddlYearFrom" runat="server" />
                <asp:Label ID="lblMonthTo" runat="server" AssociatedControlID="ddlMonthTo" Text="To" />
                <asp:DropDownList ID="ddlMonthTo" runat="server" />
                <asp:DropDownList ID="ddlYearTo" runat="server" />
            </asp:View>
        </asp:MultiView>
        <asp:Label ID="lblFormat" runat="server" Text="Format" />
        <asp:Panel ID="pnlFormat" runat="server">
            <asp:RadioButton ID="rbExcelFormat" runat="server" GroupName="Format" Checked="true" />
            <asp:Label ID="lblExcelFormat" runat="server" AssociatedControlID="rbExcelFormat" Text="Excel" />
            <asp:RadioButton ID="rbPdfFormat" runat="server" GroupName="Format" />
            <asp:Label ID="lblPdfFormat" runat="server" AssociatedControlID="rbPdfFormat" Text="PDF" />
            <asp:RadioButton ID="rbHtmlFormat" runat="server" GroupName="Format" />
            <asp:Label ID="lblHtmlFormat" runat="server" AssociatedControlID="rbHtmlFormat" Text="HTML" />
        </asp:Panel>
        <asp:UpdatePanel ID="upnlGenReport" runat="server">
            <ContentTemplate>
                <asp:Button ID="btnGenReport" runat="server" Text="Generate" OnClick="btnGenReport_Click" />
                <asp:Label ID="lblGenStarted" runat="server" Text="Report generation started" style="display: none" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
