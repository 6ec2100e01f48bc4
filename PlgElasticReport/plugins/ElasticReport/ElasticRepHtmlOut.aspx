<%@ Page Language="C#" AutoEventWireup="true" Inherits="Scada.Web.Plugins.ElasticReport.WFrmElasticRepHtmlOut" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Elastic Report</title>
</head>
<body>
    <form id="frmElasticRepHtmlOut" runat="server">
        <asp:Button ID="btnClose" runat="server" Text="Close" OnClientClick="window.close(); return false;" />
    </form>
    <%= reportHtml %>
</body>
</html>
