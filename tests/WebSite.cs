using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using Xunit.Sdk;

namespace Osprey.Tests
{
    /// <summary>
    /// Runs a test's body inside an ASP.NET application domain over a folder with a web.config, so
    /// that settings, HttpContext and pages work as they do in a web request.
    /// </summary>
    public class WebSite : MarshalByRefObject
    {
        static readonly Dictionary<string, WebSite> sites = new Dictionary<string, WebSite>();

        /// <summary>The site "site" under the test output folder, whose web.config is tests/web.config.</summary>
        public static void Run(Action body)
        {
            Run("site", body);
        }

        /// <summary>Runs the body in the site over the named folder of the test output, its bin/ holding the test's assemblies.</summary>
        public static void Run(string name, Action body)
        {
            WebSite site;
            lock (sites)
                if (!sites.TryGetValue(name, out site))
                {
                    string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
                    Directory.CreateDirectory(Path.Combine(folder, "bin"));
                    foreach (string assembly in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                        File.Copy(assembly, Path.Combine(folder, "bin", Path.GetFileName(assembly)), true);
                    sites[name] = site = (WebSite)ApplicationHost.CreateApplicationHost(typeof(WebSite), "/", folder);
                }
            string failure = site.Invoke(body);
            if (failure != null)
                throw new XunitException(failure);
        }

        string Invoke(Action body)
        {
            try
            {
                body();
                return null;
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }

        /// <summary>Sets HttpContext.Current as a request to the host would, with a page as its handler.</summary>
        public static Page Request(string host)
        {
            HttpContext.Current = new HttpContext(new HttpRequest("default.aspx", "http://" + host + "/default.aspx", "a=1"), new HttpResponse(new StringWriter()));
            Page page = new Page();
            HttpContext.Current.Handler = page;
            return page;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
