using System;
using System.Diagnostics;
using System.IO;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraReports.UI;

namespace ReportDesigner
{
    public class Logger
    {
        /// <summary>
        /// Writes all the stack trace of the exception to the event log as well as to a file
        /// </summary>
        public static void CreateLog(Exception objException)
        {
            EventLog objEventLog;

            try
            {
                //Prepare parameters
                string sSource = Constants.ApplicationName.Replace(" ", "");

                //Confirm if the source is retgistered
                if (!EventLog.SourceExists(sSource))
                {
                    EventLog.CreateEventSource(sSource, sSource + " system log created at: " + DateTime.Now.ToString());
                }

                //Create EventLog instance
                objEventLog = new EventLog();
                objEventLog.Source = sSource;

                //Test the log file exists
                if (!File.Exists(logPath))
                {
                    //Create log file if not yet exists
                    try
                    {
                        StreamWriter SWCreate = File.CreateText(logPath);
                        SWCreate.WriteLine("   File created at: " + DateTime.Now.ToString());
                        SWCreate.WriteLine("------------------------------------------------------------");
                        SWCreate.Close();

                        //Log for file creation
                        objEventLog.WriteEntry("Log file created on: " + logPath, EventLogEntryType.Information);
                    }
                    catch (Exception objTempLogException)
                    {
                        //Log for file creation failure
                        objEventLog.WriteEntry("Log file could not be created at: " + DateTime.Now.ToString() + ", " + "\n" + objTempLogException.Message.Trim() + "\n" + objTempLogException.StackTrace.ToString(), EventLogEntryType.Error);
                    }
                }

                //Proceed if objException is not null
                if (objException != null)
                {
                    objEventLog.WriteEntry("!!!Error occurred at : " + DateTime.Now.ToString(), EventLogEntryType.Error);
                    objEventLog.WriteEntry(objException.Message, EventLogEntryType.Error);

                    //Write to the file
                    try
                    {
                        StreamWriter SWAppend = File.AppendText(logPath);
                        SWAppend.WriteLine("!!!Error occurred at : " + DateTime.Now.ToString());
                        SWAppend.WriteLine("   Error message     : " + objException.Message.Trim());
                        SWAppend.WriteLine("   Stack Trace       : " + objException.StackTrace.ToString().Trim());
                        SWAppend.Close();
                    }
                    catch
                    {
                        //Log failure to write to file
                        objEventLog.WriteEntry("Could not write to log file at: " + DateTime.Now.ToString(), EventLogEntryType.Error);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// RelativeSearchPath is often null, and concatenation treats null as empty, which leaves
        /// LogFile.log in the base directory.
        /// </summary>
        private static string logPath = (AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.RelativeSearchPath + "LogFile.log");
    }
}
