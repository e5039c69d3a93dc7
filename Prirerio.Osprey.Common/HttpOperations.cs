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
            if (cookie == null)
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
