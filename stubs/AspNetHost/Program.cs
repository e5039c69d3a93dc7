// Stand-in for IIS / xsp (Debian's xsp4 does not start under this Mono): serves an ASP.NET
// application folder (.asmx/.aspx, web.config, bin/) at http://127.0.0.1:PORT/ by handing each
// request, with its method, headers, query and body, to ASP.NET through System.Web.Hosting.
// Usage: mono AspNetHost.exe FOLDER PORT
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace AspNetHost
{
    class Program
    {
        static void Main(string[] args)
        {
            string folder = Path.GetFullPath(args[0]);
            int port = int.Parse(args[1]);
            // The application's domain loads this assembly from the folder's bin/.
            string bin = Path.Combine(folder, "bin");
            Directory.CreateDirectory(bin);
            string self = typeof(Program).Assembly.Location;
            File.Copy(self, Path.Combine(bin, Path.GetFileName(self)), true);
            Listener listener = (Listener)ApplicationHost.CreateApplicationHost(typeof(Listener), "/", folder);
            listener.Start(port);
            Console.WriteLine("Serving {0} at http://127.0.0.1:{1}/", folder, port);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>Runs in the application's domain: takes requests from HttpListener and hands them to HttpRuntime.</summary>
    public class Listener : MarshalByRefObject
    {
        HttpListener listener;

        public void Start(int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        void Accept()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => HttpRuntime.ProcessRequest(new ListenerWorkerRequest(context)));
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>One HttpListener request as ASP.NET sees it; the response is buffered and sent at the end.</summary>
    class ListenerWorkerRequest : HttpWorkerRequest
    {
        readonly HttpListenerContext context;
        readonly byte[] body;
        readonly MemoryStream output = new MemoryStream();
        bool ended;

        public ListenerWorkerRequest(HttpListenerContext context)
        {
            this.context = context;
            MemoryStream input = new MemoryStream();
            context.Request.InputStream.CopyTo(input);
            body = input.ToArray();
        }

        HttpListenerRequest Request { get { return context.Request; } }

        public override string GetUriPath() { return Request.Url.AbsolutePath; }
        public override string GetQueryString() { return Request.Url.Query.TrimStart('?'); }
        public override string GetRawUrl() { return Request.RawUrl; }
        public override string GetHttpVerbName() { return Request.HttpMethod; }
        public override string GetHttpVersion() { return "HTTP/" + Request.ProtocolVersion; }
        public override string GetRemoteAddress() { return Request.RemoteEndPoint.Address.ToString(); }
        public override int GetRemotePort() { return Request.RemoteEndPoint.Port; }
        public override string GetLocalAddress() { return Request.LocalEndPoint.Address.ToString(); }
        public override int GetLocalPort() { return Request.LocalEndPoint.Port; }
        public override string GetServerName() { return Request.Url.Host; }
        public override string GetAppPath() { return HttpRuntime.AppDomainAppVirtualPath; }
        public override string GetAppPathTranslated() { return HttpRuntime.AppDomainAppPath; }
        public override string GetFilePath() { return GetUriPath(); }
        /// <summary>
        /// Path info is always empty and the whole path counts as the file path, unlike IIS, which
        /// splits off what follows the handler file, as in /Service.asmx/Method.
        /// </summary>
        public override string GetPathInfo() { return ""; }

        public override string GetFilePathTranslated()
        {
            return MapPath(GetFilePath());
        }

        public override string MapPath(string virtualPath)
        {
            string relative = virtualPath.Substring(Math.Min(virtualPath.Length, GetAppPath().TrimEnd('/').Length)).TrimStart('/');
            return Path.Combine(GetAppPathTranslated(), relative.Replace('/', Path.DirectorySeparatorChar));
        }

        public override string GetKnownRequestHeader(int index)
        {
            return Request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return Request.Headers[name];
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            return Request.Headers.AllKeys.Where(key => GetKnownRequestHeaderIndex(key) < 0)
                .Select(key => new[] { key, Request.Headers[key] }).ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return body; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int GetTotalEntityBodyLength() { return body.Length; }
        public override int GetPreloadedEntityBodyLength() { return body.Length; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            context.Response.StatusCode = statusCode;
            context.Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            // Content-Length and Transfer-Encoding from ASP.NET are dropped because EndOfRequest
            // sets the length from the buffered output, so a chunked response goes out whole.
            if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                context.Response.ContentType = value;
            else if (!name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase) && !name.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                context.Response.Headers[name] = value;
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            output.Write(data, 0, length);
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (FileStream file = File.OpenRead(filename))
            {
                file.Position = offset;
                byte[] data = new byte[length < 0 ? file.Length - offset : length];
                int read = file.Read(data, 0, data.Length);
                output.Write(data, 0, read);
            }
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            throw new NotSupportedException();
        }

        public override void FlushResponse(bool finalFlush)
        {
            // A flush that is not final sends nothing, unlike IIS, which sends the buffered output
            // at each flush; the client gets the whole response only once the request ends.
            if (finalFlush)
                EndOfRequest();
        }

        public override void EndOfRequest()
        {
            if (ended)
                return;
            ended = true;
            try
            {
                context.Response.ContentLength64 = output.Length;
                output.Position = 0;
                output.CopyTo(context.Response.OutputStream);
                context.Response.Close();
            }
            catch (HttpListenerException)
            {
            }
        }
    }
}
