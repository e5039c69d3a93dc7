namespace Prirerio.Osprey.Common
{
    using System;
    using System.IO;
    using System.Text;
    using System.Web;
    using System.Web.Configuration;
    using System.Web.Mail;
    using System.Web.UI;

    /// <summary>
    /// The Logger class is used to log events on the site. All of its
    /// members are static.
    /// </summary>
    public sealed class Logger
    {
        /// <summary>
        /// Types of messages that can be logged
        /// </summary>
        public enum MessageType
        {
            /// <summary>
            /// The log writes the member name, not the number, so renaming a member changes the
            /// TYPE text in the files.
            /// </summary>
            INFO = 0,
            WARNING = 1,
            ERROR = 2,
            FATAL_EXCEPTION = 3
        }

        // get the folder path from web.config file 
        private static readonly string LOGDIR =
            WebConfigurationManager.AppSettings["LogFilePath"];

        // the log file name
        private static readonly string LOGFILE = string.Format("{0}.log.config",
            DateTime.Today.ToString("yyyyMMdd"));

        /// <summary>
        /// Both file names are fixed once, when the type first initialises, so the process keeps
        /// writing to files named with that day's yyyyMMdd date until the app domain restarts.
        /// </summary>
        private static readonly string ERRORLOGFILE = string.Format("{0}.errorlog.config",
            DateTime.Today.ToString("yyyyMMdd"));

        /// <summary>
        /// Private constructor so that the class can't be instantiated 
        /// outside of the class
        /// </summary>
        private Logger()
        { }

        /// <summary>
        /// Simple log of evenets that can written to a log file. This log 
        /// entry doesn't contail the USER information. 
        /// </summary>
        /// <param name="type">type of message</param>
        /// <param name="message">message</param>
        public static void LogMessage(MessageType type, string message)
        {
            // Every failure, including a missing LogFilePath setting, is swallowed so logging
            // never throws into the caller; the entry is simply lost.
            try
            {
                // get the handle of the stream writer
                using (StreamWriter w = OpenLogFile())
                {
                    // check to see if the ouput file is open
                    if (w != null)
                    {
                        // write the log entry to the file
                        w.WriteLine("-------------------------");
                        // DateTime.Now.ToString uses server local time and the current culture, so
                        // the DATE format follows the server locale.
                        w.WriteLine("DATE:{0}", DateTime.Now.ToString());
                        w.WriteLine("TYPE:{0}", type.ToString());
                        w.WriteLine("MESSAGE:{0}", message);
                        w.WriteLine("-------------------------");
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Simple log of evenets that can written to a log file. This log 
        /// entry does contain the USERS information. 
        /// </summary>
        /// <param name="user">Name of user</param>
        /// <param name="type">type of message</param>
        /// <param name="message">message</param>
        public static void LogMessage(string user, MessageType type, string message)
        {
            // Same layout as the overload above plus a USER line; a null user writes an empty
            // value.
            try
            {
                // get the handle of the stream writer
                using (StreamWriter w = OpenLogFile())
                {
                    // check to see if the ouput file is open
                    if (w != null)
                    {
                        // write the log entry to the file
                        w.WriteLine("-------------------------");
                        w.WriteLine("DATE:{0}", DateTime.Now.ToString());
                        w.WriteLine("TYPE:{0}", type.ToString());
                        w.WriteLine("USER:{0}", user);
                        w.WriteLine("MESSAGE:{0}", message);
                        w.WriteLine("-------------------------");
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Simple log of exceptions that can written to a log file. This log 
        /// entry doesn't contail the USER information. 
        /// </summary>
        /// <param name="type">type of message</param>
        /// <param name="exp">exception</param>
        public static void LogException(MessageType type, Exception exp)
        {
            // Only the first inner exception's message is written here; LogError walks the whole
            // chain.
            try
            {
                // get the handle of the stream writer
                using (StreamWriter w = OpenLogFile())
                {
                    // check to see if the ouput file is open
                    if (w != null)
                    {
                        // write the log entry to the file
                        w.WriteLine("-------------------------");
                        w.WriteLine("DATE:{0}", DateTime.Now.ToString());
                        w.WriteLine("TYPE:{0}", type.ToString());
                        // A null exp throws here, leaving the separator, DATE and TYPE lines in
                        // the file and dropping the rest.
                        w.WriteLine("SOURCE:{0}", exp.Source);
                        w.WriteLine("MESSAGE:{0} ", exp.Message);
                        w.WriteLine("TARGETSITE:{0} ", exp.TargetSite);
                        w.WriteLine("STACK TRACE:{0} ", exp.StackTrace);
                        // may be null
                        if (exp.InnerException != null)
                        {
                            w.WriteLine("INNEREXCEPTION:{0} ", exp.InnerException.Message);
                        }
                        w.WriteLine("-------------------------");
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Simple log of exceptions that can written to a log file. This log 
        /// entry does contail the USER information. 
        /// </summary>
        /// <param name="user">Name of user</param>
        /// <param name="type">type of message</param>
        /// <param name="exp">exception</param>
        public static void LogException(string user, MessageType type, Exception exp)
        {
            try
            {
                // get the handle of the stream writer
                using (StreamWriter w = OpenLogFile())
                {
                    // check to see if the ouput file is open
                    if (w != null)
                    {
                        // write the log entry to the file
                        w.WriteLine("-------------------------");
                        w.WriteLine("DATE:{0}", DateTime.Now.ToString());
                        w.WriteLine("TYPE:{0}", type.ToString());
                        w.WriteLine("USER:{0}", user);
                        w.WriteLine("SOURCE:{0}", exp.Source);
                        w.WriteLine("MESSAGE:{0} ", exp.Message);
                        w.WriteLine("TARGETSITE:{0} ", exp.TargetSite);
                        w.WriteLine("STACK TRACE:{0} ", exp.StackTrace);
                        // may be null
                        if (exp.InnerException != null)
                        {
                            w.WriteLine("INNEREXCEPTION:{0} ", exp.InnerException.Message);
                        }
                        w.WriteLine("-------------------------");
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Simple log of exceptions that can written to a log file. This log 
        /// entry picks out the query string of the page
        /// </summary>
        /// <param name="page">the owner page</param>
        /// <param name="type">type of message</param>
        /// <param name="exp">exception</param>
        public static void LogException(Page page, MessageType type, Exception exp)
        {
            try
            {
                // get the handle of the stream writer
                using (StreamWriter w = OpenLogFile())
                {
                    // check to see if the ouput file is open
                    if (w != null)
                    {
                        // write the log entry to the file
                        w.WriteLine("-------------------------");
                        w.WriteLine("DATE:{0}", DateTime.Now.ToString());
                        w.WriteLine("TYPE:{0}", type.ToString());
                        // The QUERY line appears only when the page and its request are available,
                        // in name=value&name=value form.
                        if (page != null && page.Request != null &&
                            page.Request.QueryString != null)
                        {
                            w.WriteLine("QUERY:{0}", page.Request.QueryString.ToString());
                        }
                        w.WriteLine("SOURCE:{0}", exp.Source);
                        w.WriteLine("MESSAGE:{0} ", exp.Message);
                        w.WriteLine("TARGETSITE:{0} ", exp.TargetSite);
                        w.WriteLine("STACK TRACE:{0} ", exp.StackTrace);
                        // may be null
                        if (exp.InnerException != null)
                        {
                            w.WriteLine("INNEREXCEPTION:{0} ", exp.InnerException.Message);
                        }
                        w.WriteLine("-------------------------");
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Simple log (USER)of exceptions that can written to a log file. This log 
        /// entry picks out the name of the user
        /// </summary>
        /// <param name="page">the owner page</param>
        /// <param name="user">the user that caused the exception</param>
        /// <param name="type">type of message</param>
        /// <param name="exp">exception</param>
        public static void LogException(Page page, string user, MessageType type, Exception exp)
        {
            try
            {
                // get the handle of the stream writer
                using (StreamWriter w = OpenLogFile())
                {
                    // check to see if the ouput file is open
                    if (w != null)
                    {
                        // write the log entry to the file
                        w.WriteLine("-------------------------");
                        w.WriteLine("DATE:{0}", DateTime.Now.ToString());
                        w.WriteLine("TYPE:{0}", type.ToString());
                        w.WriteLine("USER:{0}", user);
                        if (page != null && page.Request != null &&
                            page.Request.QueryString != null)
                        {
                            w.WriteLine("QUERY:{0}", page.Request.QueryString.ToString());
                        }
                        w.WriteLine("SOURCE:{0}", exp.Source);
                        w.WriteLine("MESSAGE:{0} ", exp.Message);
                        w.WriteLine("TARGETSITE:{0} ", exp.TargetSite);
                        w.WriteLine("STACK TRACE:{0} ", exp.StackTrace);
                        // may be null
                        if (exp.InnerException != null)
                        {
                            w.WriteLine("INNEREXCEPTION:{0} ", exp.InnerException.Message);
                        }
                        w.WriteLine("-------------------------");
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the entry once so the error log file and the support email carry identical text.
        /// Lines end in a bare newline rather than the platform line ending the other methods
        /// write.
        /// </summary>
        public static void LogError(HttpRequest req, string user, Exception exp)
        {
            try
            {
                // 500 is only the starting capacity; the builder grows for long stack traces.
                StringBuilder sb = new StringBuilder(500);
                sb.Append("-------------------------\n");
                sb.AppendFormat("DATE:{0}\n", DateTime.Now.ToString());
                sb.AppendFormat("USER:{0}\n", user);
                sb.AppendFormat("PATH:{0}\n", req != null ? req.PhysicalPath : null);
                if (req != null && req.QueryString != null)
                {
                    sb.AppendFormat("QUERY:{0}\n", req.QueryString.ToString());
                }
                sb.AppendFormat("SOURCE:{0}\n", exp.Source);
                sb.AppendFormat("MESSAGE:{0}\n", exp.Message);
                sb.AppendFormat("TARGETSITE:{0}\n", exp.TargetSite);
                sb.AppendFormat("STACK TRACE:{0}\n", exp.StackTrace);

                // Walks every nested inner exception, outermost first, writing one INNEREXCEPTION
                // line for each.
                Exception e = exp.InnerException;
                while (e != null)
                {
                    sb.AppendFormat("INNEREXCEPTION:{0}\n", e.Message);
                    e = e.InnerException;
                }

                sb.Append("-------------------------\n");

                // get the handle of the stream writer
                using (StreamWriter w = OpenErrorLogFile())
                {
                    // check to see if the ouput file is open
                    if (w != null)
                    {
                        // write the log entry to the file
                        w.Write(sb.ToString());
                    }
                }

                // email
                MailMessage msg = new MailMessage();
                // The email still goes out when the error log could not be opened, because a null
                // writer is skipped rather than treated as failure; a throw while writing the file
                // skips the email.
                msg.From = "no-reply@mailer.example";
                msg.To = ApplicationSettings.MailErrorAddress;
                msg.Subject = "Error Report";
                msg.Body = sb.ToString() + Environment.NewLine + Environment.NewLine;
                msg.Priority = MailPriority.High;
                // SmtpServer is static and shared by the whole process, so it is set again before
                // every send.
                SmtpMail.SmtpServer = ApplicationSettings.SMTPServer;
                // A send failure is swallowed like every other failure here, so a lost report
                // leaves no trace.
                SmtpMail.Send(msg);
            }
            catch
            { 
            }
        }

        /// <summary>
        /// Open the log file. First we create the folder to store all the
        /// error log files and we also create the file
        /// </summary>
        private static StreamWriter OpenLogFile()
        {
            // Returns null rather than throwing when the folder or file can't be opened; every
            // caller checks for null before writing.
            StreamWriter w = null;
            // The writer appends to the day's file; if another request holds it open for writing,
            // this open fails and that entry is lost.
            try
            {
                // check to see if the folder exists if it doesn't then try 
                // and create it
                if (!Directory.Exists(LOGDIR))
                {
                    // A missing LogFilePath setting leaves LOGDIR null, which makes this throw and
                    // the method return null.
                    Directory.CreateDirectory(LOGDIR);
                }
                // open the log file for writing
                w = new StreamWriter(string.Format(@"{0}/{1}", LOGDIR,
                    LOGFILE), true);
            }
            catch
            {
            }

            return w;
        }

        /// <summary>
        /// Same as OpenLogFile but for the separate error log, which only LogError writes to.
        /// </summary>
        private static StreamWriter OpenErrorLogFile()
        {
            StreamWriter w = null;
            try
            {
                // check to see if the folder exists if it doesn't then try 
                // and create it
                if (!Directory.Exists(LOGDIR))
                {
                    Directory.CreateDirectory(LOGDIR);
                }
                // open the log file for writing
                w = new StreamWriter(string.Format(@"{0}/{1}", LOGDIR,
                    ERRORLOGFILE), true);
            }
            catch
            {
            }

            return w;
        }
    }
}
