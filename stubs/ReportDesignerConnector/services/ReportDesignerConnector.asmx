<%@ WebService Language="C#" Class="ReportDesignerConnector.ReportDesignerConnector" %>
