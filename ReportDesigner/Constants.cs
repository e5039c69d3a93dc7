/*
 * Holds application-wide settings: the name used as message-box caption and event-log source,
 * report naming patterns, the service path and a page size.
 */
using System;

namespace ReportDesigner {
	public class Constants {
		private static string _applicationName = "Report Designer";
		public const string EncryptionToken = "ENCRYPTION_TOKEN_PLACEHOLDER";
		public const string NewReportPrefix = "Report";
		public const string ServicePath = "services/ReportDesignerConnector.asmx";
		/// <summary>
		/// Built once, from the starting name, as "Software\Report Designer\Settings"; setting
		/// ApplicationName later leaves it unchanged.
		/// </summary>
		public readonly static string AppRegistryKey = String.Format("Software\\{0}\\Settings", _applicationName);
		public readonly static string NewReportPatternName = "Report{0}";
		public static int PageSize = 20;

		public static string ApplicationName {
			get { return _applicationName; }
			set { _applicationName = value; }
		}
	}
}
