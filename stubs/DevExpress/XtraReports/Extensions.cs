// Stand-in for DevExpress.XtraReports.Extensions (DevExpress is served by no registry): the
// report storage extension that the designer opens and saves reports through, and the design
// extension that adds parameter types, their editors and their serialization.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.Extensions
{
    public class ReportStorageExtension
    {
        /// <summary>The storage registered for the whole program; the designer opens and saves through it.</summary>
        public static ReportStorageExtension RegisteredExtension { get; private set; }

        public static void RegisterExtensionGlobal(ReportStorageExtension extension)
        {
            RegisteredExtension = extension;
        }

        public virtual bool CanSetData(string url) { return false; }
        public virtual bool IsValidUrl(string url) { return false; }
        public virtual byte[] GetData(string url) { return new byte[0]; }
        public virtual void SetData(XtraReport report, string url) {}
        public virtual string GetNewUrl() { return string.Empty; }
        public virtual string SetNewData(XtraReport report, string defaultUrl) { return string.Empty; }
        public virtual bool GetStandardUrlsSupported(ITypeDescriptorContext context) { return false; }
        public virtual string[] GetStandardUrls(ITypeDescriptorContext context) { return new string[0]; }
    }

    public class ReportDesignExtension
    {
        /// <summary>The key under which a report's Extensions name its design extension.</summary>
        public const string ExtensionKey = "ReportDesignExtension";

        static readonly Dictionary<string, ReportDesignExtension> registered = new Dictionary<string, ReportDesignExtension>();

        public static void RegisterExtension(ReportDesignExtension extension, string contextName)
        {
            registered[contextName] = extension;
        }

        public static void AssociateReportWithExtension(XtraReport report, string contextName)
        {
            report.Extensions[ExtensionKey] = contextName;
        }

        /// <summary>The extension that the report is associated with, or null.</summary>
        public static ReportDesignExtension GetExtension(XtraReport report)
        {
            return report.Extensions.TryGetValue(ExtensionKey, out string name) && registered.TryGetValue(name, out ReportDesignExtension extension) ? extension : null;
        }

        public virtual Type[] GetEditableDataTypes() { return new Type[0]; }
        public virtual Type[] GetSerializableDataTypes() { return new Type[0]; }

        /// <summary>The standard parameter types and their names.</summary>
        public virtual void AddParameterTypes(IDictionary<Type, string> dictionary)
        {
            dictionary.Add(typeof(string), "String");
            dictionary.Add(typeof(DateTime), "Date");
            dictionary.Add(typeof(int), "Number (Integer)");
            dictionary.Add(typeof(double), "Number (Floating-point)");
            dictionary.Add(typeof(decimal), "Number (Decimal)");
            dictionary.Add(typeof(bool), "Boolean");
        }

        protected virtual RepositoryItem CreateRepositoryItem(Parameter parameter, Type dataType, XtraReport report)
        {
            return new RepositoryItemTextEdit();
        }

        protected virtual string SerializeData(object data, XtraReport report)
        {
            return Convert.ToString(data);
        }

        protected virtual object DeserializeData(string value, Type destType, XtraReport report)
        {
            return value;
        }

        /// <summary>The extension's editor for a type it names in GetEditableDataTypes; the standard text editor for any other.</summary>
        public RepositoryItem CreateEditor(Parameter parameter, XtraReport report)
        {
            return Array.IndexOf(GetEditableDataTypes(), parameter.Type) >= 0 ? CreateRepositoryItem(parameter, parameter.Type, report) : new RepositoryItemTextEdit();
        }

        internal bool Serializes(Type type)
        {
            return Array.IndexOf(GetSerializableDataTypes(), type) >= 0;
        }

        internal string Serialize(object data, XtraReport report) { return SerializeData(data, report); }
        internal object Deserialize(string value, Type type, XtraReport report) { return DeserializeData(value, type, report); }
    }
}
