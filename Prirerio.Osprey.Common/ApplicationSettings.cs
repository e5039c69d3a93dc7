/*
 * Resolves per-site configuration for a web application, keyed by the host name of the current
 * HTTP request. Most getters first call UseSettingsDB, which checks web config for a connection
 * string named Ospreytm_Settings and stores it in a static field as a side effect. If it is found,
 * the value comes from a stored procedure in that settings database, looked up by host and key;
 * otherwise the getter reads an appSettings key, which usually has the same name. Some getters
 * then post-process the raw text: they parse integers, turn Y flags into bools, add trailing
 * separators to paths, or cache the session timeout per host. The nested CachedData class keeps
 * per-host and per-user values in the application cache. Every member except the constants,
 * EnableDocumentActiveX and Version needs a live HttpContext.Current.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Configuration;
using System.Web.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace Prirerio.Osprey.Common
{
    /// <summary>
    /// All members are static and the constructor is private. Apart from ApplicationTimeout and
    /// CachedData, nothing is cached, so each property read repeats the config check and, when the
    /// settings database is in use, runs a stored procedure.
    /// </summary>
    public sealed class ApplicationSettings
    {
        public const string OspreyDocuments = "_Temp";
        /// <summary>
        /// Same folder as StylePath, but prefixed with ..\ so that it resolves from one directory
        /// level deeper.
        /// </summary>
        public const string ReportStylePath = @"..\styles\default\";
        public const string StylePath = @"styles\default\";

        /// <summary>
        /// Holds the settings database connection string. Only UseSettingsDB writes it, each time
        /// it finds the entry, so the value is meaningful only after that call has returned true.
        /// The stored-procedure helpers below read it.
        /// </summary>
        static private string _settingsConstring;

        #region ProgramSettingsStoredProcedures

        /// <summary>
        /// Wraps the two stored procedures of the settings database. Each returns the scalar result
        /// cast to string, so a null result reaches the property getters as null.
        /// </summary>
        private class ProgramSettingsStoredProcedures
        {
            #region GetDomainConnectionString

            /// <summary>
            /// The domain ID is the only parameter value, and the result is the whole connection
            /// string for that host's site database.
            /// </summary>
            public static string GetDomainConnectionString(string settingsDBConnString, string domainID)
            {

                return (string)SqlHelper.ExecuteScalar(settingsDBConnString, "GetDomainConnectionString", new object[] {
                    domainID
                });
            }


            #endregion

            #region GetDomainKeyValue

            /// <summary>
            /// The parameter values are given as an object array, domain first and key second, so
            /// this order has to match the procedure's parameters.
            /// </summary>
            public static string GetDomainKeyValue(string settingsDBConnString, string domainID, string applicationKey)
            {

                return (string)SqlHelper.ExecuteScalar(settingsDBConnString, "GetDomainKeyValue", new object[] {
                    domainID,
                    applicationKey
                });
            }


            #endregion
        }

        #endregion

        /// <summary>
        /// Connection string to the Law Firm database
        /// </summary>
        static public string ConnString
        {
            // When the settings database is in use, each host gets its own connection string.
            // Otherwise one value is shared by every host, read from appSettings key
            // PlainconnString rather than from the connectionStrings section.
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    // Url.Host is only the host name, without port or path, so two sites on the
                    // same host but on different ports resolve to the same settings.
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainConnectionString(
                        _settingsConstring, domainID);
                }
                else
                {
                    return WebConfigurationManager.AppSettings["PlainconnString"];
                }
            }
        }

        /// <summary>
        /// The flag is returned as raw text, and the caller decides how to interpret it.
        /// </summary>
        static public string AllowHTMLBanner
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "allowHTMLBanner");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["allowHTMLBanner"];
                }
            }
        }

        /// <summary>
        /// Cached in the application-wide cache under a key that holds the request host, as the
        /// site's database it comes from depends on the host.
        /// </summary>
        static public int ApplicationTimeout
        {
            // Caches the result in the application-wide Cache; on a cache miss it calls
            // GetApplicationTimeoutFromDB, which connects through ConnString to the host's own
            // database.
            get
            {
                // Default of 480 is overwritten on both branches; the database helper also falls
                // back to 480 when the column is NULL or sysinfo has no row.
                int value = 480;

                // For example, host site1 gives the key site1_ApplicationTimeout, so each host
                // caches its own value.
                string cacheKey = HttpContext.Current.Request.Url.Host + "_ApplicationTimeout";
                // A null entry means this host has not been read yet, or the cache has evicted its
                // entry, so the database is queried again.
                if (HttpContext.Current.Cache[cacheKey] == null)
                {
                    value = GetApplicationTimeoutFromDB();

                    // Stored through the indexer with no expiry or dependency, so a later change
                    // in sysinfo is not seen until the entry is evicted or the application
                    // restarts.
                    HttpContext.Current.Cache[cacheKey] = value;
                }
                else
                {
                    // The cached object is the boxed int stored above, and Convert.ToInt32 unboxes
                    // it.
                    value = Convert.ToInt32(HttpContext.Current.Cache[cacheKey]);
                }

                return value;
            }
        }

        /// <summary>
        /// The value comes back as raw text under key bypassLicencing, and callers compare it
        /// themselves.
        /// </summary>
        static public string BypassLicencing
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "bypassLicencing");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["bypassLicencing"];
                }
            }
        }
        /// <summary>
        /// Reads only web config and never the settings database. A missing key gives true.
        /// Otherwise only an exact, case-sensitive Y gives true, so y gives false, unlike the
        /// lower-casing flags further down.
        /// </summary>
        public static bool EnableDocumentActiveX
        {
            get
            {
                return WebConfigurationManager.AppSettings["EnableDocumentActiveX"] == null ? true : WebConfigurationManager.AppSettings["EnableDocumentActiveX"] == "Y";
            }
        }

        /// <summary>
        /// Uses ConfigurationManager rather than WebConfigurationManager and ignores the settings
        /// database. A missing key gives 1.0.
        /// </summary>
        public static string Version
        {
            get
            {
                string val = ConfigurationManager.AppSettings["OfficePluginVersion"];
                return val == null ? "1.0" : val;
            }
        }
             

        /// <summary>
        /// The value is returned as raw text under key bypassPCCheck.
        /// </summary>
        static public string BypassPCCheck
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "bypassPCCheck");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["bypassPCCheck"];
                }
            }
        }

        /// <summary>
        /// Connection string to the Control database
        /// </summary>
        static public string ControlDb
        {
            // Stored under key ControlDb as a plain key value, not through
            // GetDomainConnectionString as ConnString is.
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "ControlDb");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["ControlDb"];
                }
            }
        }

        /// <summary>
        /// Command Timeout
        /// </summary>
        static public int CommandTimeout
        {
            // The key is spelled CommandTimeOut in both sources. Int32.Parse has no default, so a
            // missing value (null) throws ArgumentNullException and non-numeric text throws
            // FormatException.
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return Int32.Parse(ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "CommandTimeOut"));
                }
                else
                {
                    return Int32.Parse(WebConfigurationManager.AppSettings["CommandTimeOut"]);
                }
            }
        }

        static public string DiaryURL
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "diaryURL");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["diaryURL"];
                }
            }
        }

        /// <summary>
        /// The value is returned as raw text, not turned into a bool as EnableKPI and similar flags
        /// are.
        /// </summary>
        static public string EnableDocArchiving
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "EnableDocArchiving");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["EnableDocArchiving"];
                }
            }
        }

        static public string ExcelDocumentControlVersion
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "ExcelDocumentControlVersion");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["ExcelDocumentControlVersion"];
                }
            }
        }

        /// <summary>
        /// The class ID is returned as raw text, without any GUID check here.
        /// </summary>
        static public string ExcelDocumentControlClassID
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "ExcelDocumentControlClassID");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["ExcelDocumentControlClassID"];
                }
            }
        }

        static public string FlashBanner
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "flashBanner");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["flashBanner"];
                }
            }
        }

        /// <summary>
        /// The database key is groupName; the lookup by host is the same as in the other string
        /// getters.
        /// </summary>
        static public string GroupName
        {
            get
            {
                if (UseSettingsDB())
                {
	                string domainID;
	                domainID = HttpContext.Current.Request.Url.Host;
            	
	                return ProgramSettingsStoredProcedures.GetDomainKeyValue(
		                _settingsConstring, domainID, "groupName");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["groupName"];
                }
            }
        }
        
        /// <summary>
        /// Normalises the path. Null and empty both give an empty string; any other value gets a
        /// trailing backslash.
        /// </summary>
        static public string NotConvertedDocumentsPath
        {
            get
            {
                string retString;
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    retString = ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "NotConvertedDocumentsPath");
                }
                else
                {
                    retString = WebConfigurationManager.AppSettings["NotConvertedDocumentsPath"];
                }
                // A missing key (null) counts as empty.
                if (System.String.IsNullOrEmpty(retString)) return System.String.Empty;
                // For example, D:\Docs becomes D:\Docs\, and D:\Docs\ is returned unchanged, so
                // callers can append a file name directly.
                if (!retString.EndsWith("\\"))
                {
                    retString  = retString  + "\\";
                }
                return retString;
            }
        }

        static public string MailErrorAddress
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "MailErrorAddress");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["MailErrorAddress"];
                }
            }
        }

        /// <summary>
        /// The same parsing rules as CommandTimeout apply: a missing or non-numeric value throws
        /// instead of defaulting.
        /// </summary>
        static public Int32 ReportMaxPages
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return Int32.Parse(ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "ReportMaxPages"));
                }
                else
                {
                    return Int32.Parse(WebConfigurationManager.AppSettings["ReportMaxPages"]);
                }
            }
        }
        
        /// <summary>
        /// Both the settings database and appSettings use the key sk, not the property name.
        /// </summary>
        static public string OspreyDocumentServiceAuthTicket
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;
                    
                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "sk");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["sk"];
                }
            }
        }

        static public string PrirerioURL
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "prirerioURL");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["prirerioURL"];
                }
            }
        }

        /// <summary>
        /// The key is lower-case pelvivik, and the result is a string rather than a bool.
        /// </summary>
        static public string IsPelviVik
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "pelvivik");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["pelvivik"];
                }
            }
        }

        static public string SecureConnection
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "secureConnection");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["secureConnection"];
                }
            }
        }

        /// <summary>
        /// The key is lower camel case, smtpServer, in both sources.
        /// </summary>
        static public string SMTPServer
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "smtpServer");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["smtpServer"];
                }
            }
        }
        
        /// <summary>
        /// SQl Server name for active connection
        /// </summary>
        static public string SqlServer
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "SqlServer");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["SqlServer"];
                }
            }
        }

        static public string SupportURL
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "supportURL");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["supportURL"];
                }
            }
        }

        static public string SupportEmailAddress
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "supportEmailAddress");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["supportEmailAddress"];
                }
            }
        }

        static public string TMNLISSourceID
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "TMNLISSourceID");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["TMNLISSourceID"];
                }
            }
        }

        static public string WebPubProgURL
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "WebPubProgURL");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["WebPubProgURL"];
                }
            }
        }

        static public string WordDocumentControlVersion
        {
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "WordDocumentControlVersion");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["WordDocumentControlVersion"];
                }
            }
        }

        /// <summary>
        /// WordDocumentControlCLSID allows control of the WordDocumentV9 version
        /// installed on the client machine to be securely verified. This value 
        /// should match the CLSID attribute in the &lt;object&gt; tag checked by
        /// the WordDocumentV9HTML_0803.inc file. This value should be castable 
        /// to a GUID.
        /// </summary>
        static public string WordDocumentControlCLSID
        {
            // The value is passed through unchanged, so any check that it is a valid GUID is left
            // to the caller.
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "WordDocumentControlCLSID");
                }
                else
                {
                    return WebConfigurationManager.AppSettings["WordDocumentControlCLSID"];
                }

            }
        }

        /// <summary>
        /// Number of rows per page in the dynamic form
        /// </summary>
        static public  Int32 DynamicFormPageSize
        {
            // Int32.Parse throws on a missing or non-numeric value, so both sources must define
            // the key.
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return Int32.Parse(ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "DynamicFormPageSize"));
                }
                else
                {
                    return Int32.Parse(WebConfigurationManager.AppSettings["DynamicFormPageSize"]);
                }
            }
        }

        /// <summary>
        /// Maximum attachment size in megabytes
        /// </summary>
        static public  Int32 MaxAttachmentSizeMb
        {
            // The value is in megabytes and is not converted to bytes here; a missing or
            // non-numeric value throws.
            get
            {
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    return Int32.Parse(ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "MaxAttachmentSizeMb"));
                }
                else
                {
                    return Int32.Parse(WebConfigurationManager.AppSettings["MaxAttachmentSizeMb"]);
                }
            }
        }

        /// <summary>
        /// This is the Shared File Path
        /// </summary>
        static public string  SharedFilePath
        {
            get
            {
                string retString; 
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    retString = ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "SharedFilePath");
                }
                else
                {
                    retString = WebConfigurationManager.AppSettings["SharedFilePath"];
                }
                // Returns an empty string rather than a lone separator, so an unset path stays
                // distinguishable from a root path.
                if (System.String.IsNullOrEmpty(retString)) return System.String.Empty;
                if (! retString.EndsWith("\\"))
                {
                    retString = retString  + "\\";
                }
                return retString ;
            }
        }

        /// <summary>
        /// This is the Shared File Url
        /// </summary>
        static public string  SharedFileUrl
        {
            // Uses the same normalisation as SharedFilePath but with a forward slash, for URLs.
            // For example, files becomes files/.
            get
            {
                string retString; 
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;
                    
                    retString = ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "SharedFileUrl");
                }
                else
                {
                    retString = WebConfigurationManager.AppSettings["SharedFileUrl"];
                }
                if (System.String.IsNullOrEmpty(retString)) return System.String.Empty;
                if (! retString.EndsWith("/"))
                {
                    retString  = retString  + "/";
                }
                return retString ;
            }
        }

        /// <summary>
        /// This is the virtual path of the application
        /// </summary>
        static public string  ApplicationVirtualPath
        {
            // For example, /app becomes /app/. An empty or missing value stays empty rather than
            // becoming /.
            get
            {
                string retString;
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    retString = ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "ApplicationVirtualPath");
                }
                else
                {
                    retString = WebConfigurationManager.AppSettings["ApplicationVirtualPath"];
                }
                if (System.String.IsNullOrEmpty(retString)) return System.String.Empty;
                if (! retString.EndsWith("/"))
                {
                    retString  = retString  + "/";
                }
                return retString ;
            }
        }

        /// <summary>
        /// This key indicates where content search should be available 
        /// </summary>
        static public bool EnableContentSearch
        {
            // Lower-cases the value before comparing, so Y and y give true, while Yes or N give
            // false.
            get
            {
                string retString;
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;
                    
                    try
                    {
                        retString = ProgramSettingsStoredProcedures.GetDomainKeyValue(
                            _settingsConstring, domainID, "EnableContentSearch");
                        return retString.ToLower().Equals("y");
                    }
                    catch
                    {
                        // The bare catch turns both a missing key (null, so ToLower throws
                        // NullReferenceException) and any stored-procedure failure into false.
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        // A missing appSettings key gives null here, and the catch below turns
                        // that into false.
                        retString = WebConfigurationManager.AppSettings["EnableContentSearch"];
                        return retString.ToLower().Equals("y");
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// This key indicates where KPI should be loaded after page or when reguested
        /// </summary>
        static public bool KPILoadOnDemand
        {
            // Uses the same Y/y rule and catch-all fallback to false as EnableContentSearch, with
            // key KPILoadOnDemand.
            get
            {
                string retString;
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;
                    
                    try
                    {
                        retString = ProgramSettingsStoredProcedures.GetDomainKeyValue(
                            _settingsConstring, domainID, "KPILoadOnDemand");
                        return retString.ToLower().Equals("y");
                    }
                    catch
                    {
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        retString = WebConfigurationManager.AppSettings["KPILoadOnDemand"];
                        return retString.ToLower().Equals("y");
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// This key indicates where KPI should be shown on the home page
        /// </summary>
        static public bool EnableKPI
        {
            // Any error, including a missing key, leaves the flag off.
            get
            {
                string retString;
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;
                    
                    try
                    {
                        retString = ProgramSettingsStoredProcedures.GetDomainKeyValue(
                            _settingsConstring, domainID, "EnableKPI");
                        return retString.ToLower().Equals("y");
                    }
                    catch
                    {
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        retString = WebConfigurationManager.AppSettings["EnableKPI"];
                        return retString.ToLower().Equals("y");
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
        }
        /// <summary>
        ///  If ExchangeIntegration the key of DocumentControl option to save as eMail or edit an eMail 
        ///  in Exchange environment. Otherwise, selecting those options will allow to SAVE or EDIT attachments.
        /// </summary>
        static public bool ExchangeIntegration
        {
            // In the settings-database branch, a null value gives false through the null test, but
            // an exception from the lookup is not caught and reaches the caller. The config branch
            // catches everything and returns false.
            get
            {
                string retString;
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    retString = ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "ExchangeIntegration");
                    //if no value found then by default it is false, else taking the value actually returned
                    return retString != null && retString.ToLower().Equals("y");   
                }
                else
                {
                    try
                    {
                        retString = WebConfigurationManager.AppSettings["ExchangeIntegration"];
                        return retString.ToLower().Equals("y");
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Queries the site database that ConnString selects for the current host, so it too
        /// depends on HttpContext.Current and, through it, on the settings database.
        /// </summary>
        static private int GetApplicationTimeoutFromDB()
        {
            object retVal;
            using (SqlConnection conn = new SqlConnection(ConnString))
            {
                using (SqlCommand cmd = new SqlCommand("SELECT ApplicationTimeout FROM sysinfo", conn))
                {
                    // The connection is opened inside both using blocks, so disposal closes it
                    // even if the query throws.
                    conn.Open();

                    // ExecuteScalar returns null, not DBNull, when sysinfo has no rows.
                    retVal = cmd.ExecuteScalar(); 
                }
            }

            // A NULL column value gives 480 as well; anything else goes through Convert.ToInt32,
            // so for example a numeric 30 gives 30.
            return retVal == null || retVal == DBNull.Value ? 480 :  Convert.ToInt32(retVal);
        }

        /// <summary>
        /// The result is never null: null becomes an empty string, and every other value, empty or
        /// not, is returned unchanged with no separator added.
        /// </summary>
        static public string ExchangeURL
        {
            get
            {
                string retString;
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    retString = ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "ExchangeURL");
                }
                else
                {
                    retString = WebConfigurationManager.AppSettings["ExchangeURL"];
                }
                if (retString == System.String.Empty) return System.String.Empty;
                if (retString == null)
                {
                    retString = System.String.Empty;
                }
                return retString;
            }
        }

        /// <summary>
        /// Follows the same never-null rule as ExchangeURL, for key IntegratedMailClient.
        /// </summary>
        static public string IntegratedMailClient
        {
            get
            {
                string retString;
                if (UseSettingsDB())
                {
                    string domainID;
                    domainID = HttpContext.Current.Request.Url.Host;

                    retString = ProgramSettingsStoredProcedures.GetDomainKeyValue(
                        _settingsConstring, domainID, "IntegratedMailClient");
                }
                else
                {
                    retString = WebConfigurationManager.AppSettings["IntegratedMailClient"];
                }
                if (retString == System.String.Empty) return System.String.Empty;
                if (retString == null)
                {
                    retString = System.String.Empty;
                }
                return retString;
            }
        }
        
        //Private constructor to avoid instantation
        private ApplicationSettings()
        {}
        /// <summary>
        /// Called at the start of nearly every getter, which re-reads config each time. The name
        /// lookup is the real test, because the count also includes connection strings inherited
        /// from higher-level config files.
        /// </summary>
        private static bool UseSettingsDB()
        {
            if (WebConfigurationManager.ConnectionStrings.Count > 0)
            {
                try
                {
                    // The indexer returns null for an unknown name, so reading .ConnectionString
                    // throws the NullReferenceException caught below, which means not found.
                    _settingsConstring = WebConfigurationManager.ConnectionStrings[
                        "Ospreytm_Settings"].ConnectionString;
                    return true;
                }
                catch(NullReferenceException)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Holds per-host values in the application-wide Cache. The keys combine the request host
        /// with a suffix, so sites on one server do not share entries.
        /// </summary>
        public class CachedData
        {
            #region User Access methods
            /// <summary>
            /// The key upper-cases both parts. For example, user ab1 on host site1 maps to
            /// AB1_SITE1_Menu, so a lookup matches whatever the case of the user ID or host. A null
            /// userID throws.
            /// </summary>
            public static DataTable GetUserAccessData(string userID)
            {
                HttpContext currentContext = HttpContext.Current;
                string _domainID = currentContext.Request.Url.Host;

                // The entry is read twice, and an eviction in between makes the second read return
                // null, which the cast passes through.
                if (currentContext.Cache[userID.ToUpper() + "_" + _domainID.ToUpper() + "_Menu"] == null)
                    return null;

                return (DataTable)currentContext.Cache[userID.ToUpper() + "_" + _domainID.ToUpper() + "_Menu"];
            }
            /// <summary>
            /// The key must be built exactly as in GetUserAccessData. Passing null removes the
            /// entry instead of storing it.
            /// </summary>
            public static void SetUserAccessData(string userID, DataTable menu)
            {
                HttpContext currentContext = HttpContext.Current;
                string _domainID = currentContext.Request.Url.Host;

                if (menu == null)
                    currentContext.Cache.Remove(userID.ToUpper() + "_" + _domainID.ToUpper() + "_Menu");
                else
                    currentContext.Cache[userID.ToUpper() + "_" + _domainID.ToUpper() + "_Menu"] = menu;

            }
            #endregion User Access methods
            #region Practice Management

            /// <summary>
            /// Name of the practice 
            /// </summary>
            static public string PracticeName
            {
                // Unlike the menu keys, this key uses the host without upper-casing, for example
                // site1_practiceName. A missing entry gives an empty string rather than null.
                get
                {
                    HttpContext currentContext = HttpContext.Current;
                    string _domainID = currentContext.Request.Url.Host;

                    if (currentContext.Cache[_domainID + "_practiceName"] == null)
                        return "";
                    else
                        return currentContext.Cache[_domainID + "_practiceName"].ToString();
                }
                set
                {
                    string _domainID = HttpContext.Current.Request.Url.Host;
                    // The value is stored with no expiry, so it stays until it is evicted or set
                    // again for the same host.
                    HttpContext.Current.Cache[_domainID + "_practiceName"] = value;
                }
            }


            #endregion Practice Management

        }


    }
}
