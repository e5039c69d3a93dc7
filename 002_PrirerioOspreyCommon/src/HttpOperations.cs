namespace Prirerio.Osprey.Common
{
    using System.Web;

    /// <summary>
    /// Class that contains all the operations relating to the HTTP Cookies
    /// </summary>
    public class HttpOperations
    {
        public static bool CookieExists(HttpCookieCollection cookies,
            string cookieName)
        {
            HttpCookie cookie = cookies[cookieName];
            // A cookie that holds only a plain value, with no subkeys, is reported as absent too.
            if (cookie == null || !cookie.HasKeys)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
