<%@ Page Language="C#" %>
<%@ Import Namespace="System.Collections" %>
<%@ Import Namespace="System.Text" %>
<%@ Import Namespace="Prirerio.Osprey.Common" %>
<%@ Import Namespace="Prirerio.Osprey.Common.Constants" %>
<script runat="server">
    // A few of Prirerio.Osprey.Common's helpers as a page of the firm's web application uses them.
    protected void Page_Load(object sender, EventArgs e)
    {
        groupName.Text = ApplicationSettings.GroupName;
        sharedPath.Text = ApplicationSettings.SharedFilePath;
        contentSearch.Text = ApplicationSettings.EnableContentSearch.ToString();

        SortedList branches = new SortedList { { "London", "LON" }, { "Leeds", "LDS" }, { "Bristol", "BRS" } };
        ControlHelper.FillDropDownList(branch, branches, true, "LDS");

        byte[] text = Encoding.UTF8.GetBytes("Matter 42: lease renewal for Acme Ltd");
        byte[] zipped, unzipped;
        ArchiveOperations.Zip(text, out zipped);
        ArchiveOperations.Unzip(zipped, out unzipped);
        zip.Text = string.Format("{0} bytes zipped to {1} and back: {2}", text.Length, zipped.Length, Encoding.UTF8.GetString(unzipped));

        string secret = Encryption.Encrypt("client £ 42", EncryptionMethod.TripleDES);
        encryption.Text = secret + " decrypts to " + Encryption.Decrypt(secret, EncryptionMethod.TripleDES);

        Logger.LogMessage(Logger.MessageType.INFO, "Example page shown");
        logged.Text = "entry written to the day's log under LogFilePath";
        UIControlOperations.PopupMessage("Welcome to the example page");
    }
</script>
<html>
<head><title>Prirerio.Osprey.Common example</title></head>
<body>
<form id="form1" runat="server">
    <h1>Prirerio.Osprey.Common example</h1>
    <p>groupName: <asp:Label ID="groupName" runat="server" /></p>
    <p>SharedFilePath: <asp:Label ID="sharedPath" runat="server" /></p>
    <p>EnableContentSearch: <asp:Label ID="contentSearch" runat="server" /></p>
    <p>Branch: <asp:DropDownList ID="branch" runat="server" /></p>
    <p>Zip: <asp:Label ID="zip" runat="server" /></p>
    <p>Encryption: <asp:Label ID="encryption" runat="server" /></p>
    <p>Logger: <asp:Label ID="logged" runat="server" /></p>
</form>
</body>
</html>
