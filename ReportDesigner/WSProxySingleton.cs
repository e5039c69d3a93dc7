using Microsoft.Win32;
using ReportDesigner.Service;

namespace ReportDesigner
{
    /// <summary>
    /// Hands out the one proxy of the report service. Its Url is the server address setting, kept
    /// in the registry under Constants.AppRegistryKey, followed by Constants.ServicePath.
    /// </summary>
    public class WSProxySingleton
    {
        public const string ServerAddressKey = "ServerAddress";
        private static ReportDesignerConnector _instance;

        private WSProxySingleton()
        {
        }

        public static RegistryHelper Settings
        {
            get { return new RegistryHelper(Registry.CurrentUser, Constants.AppRegistryKey); }
        }

        public static ReportDesignerConnector GetInstance()
        {
            if (_instance == null)
            {
                string server = Settings.Read(ServerAddressKey) ?? string.Empty;
                if (server.Length > 0 && !server.EndsWith("/"))
                    server += "/";
                _instance = new ReportDesignerConnector();
                _instance.Url = server + Constants.ServicePath;
            }
            return _instance;
        }
    }
}
