<%@ Page Language="C#" AutoEventWireup="true" Inherits="Scada.Web.Plugins.ElasticReport.WFrmElasticRepPdfOut" %>
