/*
 * Runs checks inside the hosted ASP.NET site, where web.config and HttpContext exist.
 * ApplicationSettings reads its values from that configuration, and its cached data is held per
 * request host, keyed by user name without regard to case. Logger appends to per-day files and
 * mails errors. The mail path is checked end to end by a tiny SMTP responder on loopback that
 * records the whole session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web.Configuration;
using Prirerio.Osprey.Common;
using Xunit;

namespace Osprey.Tests
{
    public class SettingsAndLoggerTests
    {
        /// <summary>
        /// Builds the day's log path from the configured LogFilePath folder, today's date as
        /// yyyyMMdd and a suffix such as ".log.config" or ".errorlog.config".
        /// </summary>
        static string LogFile(string suffix)
        {
            return Path.Combine(WebConfigurationManager.AppSettings["LogFilePath"], DateTime.Today.ToString("yyyyMMdd") + suffix);
        }

        [Fact]
        public void SettingsComeFromWebConfig()
        {
            // Runs the body inside the hosted site, so that settings from its web.config and
            // HttpContext are available.
            WebSite.Run(SettingsComeFromWebConfigInRequest);
        }

        static void SettingsComeFromWebConfigInRequest()
        {
            WebSite.Request("site.local");
            Assert.StartsWith("Data Source=127.0.0.1", ApplicationSettings.ConnString);
            Assert.Equal("/srv/shared\\", ApplicationSettings.SharedFilePath);
            Assert.Equal("", ApplicationSettings.NotConvertedDocumentsPath);
            Assert.Equal(250, ApplicationSettings.ReportMaxPages);
            Assert.True(ApplicationSettings.EnableContentSearch);
            Assert.False(ApplicationSettings.EnableKPI);
            Assert.False(ApplicationSettings.KPILoadOnDemand);
            Assert.False(ApplicationSettings.EnableDocumentActiveX);
            Assert.Equal("1.0", ApplicationSettings.Version);
            Assert.Equal("banner.swf", ApplicationSettings.FlashBanner);

            DataTable menu = new DataTable();
            ApplicationSettings.CachedData.SetUserAccessData("jsmith", menu);
            ApplicationSettings.CachedData.PracticeName = "Smith & Co";
            // The entry stored under the lower-case name is found by the upper-case one, so the
            // user key ignores case.
            Assert.Same(menu, ApplicationSettings.CachedData.GetUserAccessData("JSMITH"));
            Assert.Equal("Smith & Co", ApplicationSettings.CachedData.PracticeName);
            // After the host changes, neither the stored user data nor the practice name is
            // visible, so cached data is kept apart per host.
            WebSite.Request("other.local");
            Assert.Null(ApplicationSettings.CachedData.GetUserAccessData("jsmith"));
            Assert.Equal("", ApplicationSettings.CachedData.PracticeName);
            WebSite.Request("site.local");
            // Storing null leaves nothing to read back for that user.
            ApplicationSettings.CachedData.SetUserAccessData("jsmith", null);
            Assert.Null(ApplicationSettings.CachedData.GetUserAccessData("jsmith"));
        }

        [Fact]
        public void LoggerWritesTheDaysFilesAndMailsErrors()
        {
            WebSite.Run(LoggerWritesTheDaysFilesAndMailsErrorsInRequest);
        }

        static void LoggerWritesTheDaysFilesAndMailsErrorsInRequest()
        {
            Logger.LogMessage(Logger.MessageType.WARNING, "disk nearly full");
            Logger.LogMessage("jsmith", Logger.MessageType.INFO, "signed in");
            // The inner exception's message is logged as its own INNEREXCEPTION entry next to the
            // outer message.
            Logger.LogException(Logger.MessageType.ERROR, new InvalidOperationException("outer", new Exception("inner cause")));
            string log = File.ReadAllText(LogFile(".log.config"));
            Assert.Contains("TYPE:WARNING", log);
            Assert.Contains("MESSAGE:disk nearly full", log);
            Assert.Contains("USER:jsmith", log);
            Assert.Contains("INNEREXCEPTION:inner cause", log);

            // An error from outside a request is logged too (its mail finds no server here).
            string nightly = "nightly posting failed " + Guid.NewGuid();
            // The Guid makes the message unique, so the assertion cannot match a line left in the
            // day's file by an earlier run.
            Logger.LogError(null, "batch", new Exception(nightly));
            Assert.Contains("MESSAGE:" + nightly, File.ReadAllText(LogFile(".errorlog.config")));

            // A minimal SMTP listener on this machine takes the error mail (smtpServer is 127.0.0.1).
            TcpListener listener = new TcpListener(IPAddress.Loopback, 25);
            listener.Start();
            // Receives on a pool thread, so the listener answers while LogError runs on this
            // thread.
            Task<string> mail = Task.Run(() => ReceiveMail(listener));
            // Sets HttpContext.Current so that LogError can be given the current request.
            WebSite.Request("site.local");
            Logger.LogError(System.Web.HttpContext.Current.Request, "jsmith", new Exception("posting failed", new Exception("deadlock")));
            // Waits up to 20 seconds for the SMTP session to end, either with QUIT or with a
            // closed connection.
            Assert.True(mail.Wait(20000));
            listener.Stop();

            string errors = File.ReadAllText(LogFile(".errorlog.config"));
            Assert.Contains("MESSAGE:posting failed", errors);
            Assert.Contains("INNEREXCEPTION:deadlock", errors);
            // The recipient and subject are checked in the raw SMTP transcript, not in the log
            // file.
            Assert.Contains("RCPT TO: <errors@firm.example>", mail.Result);
            Assert.Contains("Subject: Error Report", mail.Result);
            Assert.Contains("posting failed", mail.Result);
        }

        /// <summary>
        /// Plays the server side of one SMTP session and returns every line the client sent, both
        /// commands and message. It greets with 220 and answers 354 to DATA. It then takes lines
        /// silently until a lone dot, and replies 250 to the dot and to any other command. After
        /// QUIT it answers 221 and stops.
        /// </summary>
        static string ReceiveMail(TcpListener listener)
        {
            StringBuilder received = new StringBuilder();
            using (TcpClient client = listener.AcceptTcpClient())
            using (StreamReader reader = new StreamReader(client.GetStream()))
            using (StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
            {
                writer.WriteLine("220 localhost");
                bool data = false;
                // ReadLine returns null when the client closes the connection, which also ends the
                // loop without a QUIT.
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    received.AppendLine(line);
                    if (data)
                    {
                        if (line == ".")
                        {
                            data = false;
                            writer.WriteLine("250 queued");
                        }
                    }
                    else if (line.StartsWith("DATA"))
                    {
                        data = true;
                        writer.WriteLine("354 go ahead");
                    }
                    else if (line.StartsWith("QUIT"))
                    {
                        writer.WriteLine("221 bye");
                        break;
                    }
                    else
                        writer.WriteLine("250 ok");
                }
            }
            return received.ToString();
        }
    }
}
