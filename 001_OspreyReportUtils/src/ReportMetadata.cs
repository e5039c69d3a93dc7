using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection.Emit;

using DevExpress.XtraReports;
using DevExpress.XtraReports.Serialization;
using DevExpress.XtraReports.UI;

namespace OspreyReportUtils
{
    [Serializable]
    public class ReportMetadata : IXRSerializable
    {
        string name;
        string entityName;
        DatabaseObjectType entityType;
        string[] columns;
        string filtering;
        Filter[] filters;

        public ReportMetadata()
        {
        }

        #region Properties
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string EntityName
        {
            get { return entityName; }
            set { entityName = value; }
        }
        public DatabaseObjectType EntityType
        {
            get { return entityType; }
            set { entityType = value; }
        }
        public string[] Columns
        {
            get { return columns; }
            set { columns = value; }
        }
        public string Filtering
        {
            get { return filtering; }
            set { filtering = value; }
        }
        public Filter[] Filters
        {
            get { return filters; }
            set { filters = value; }
        }
        #endregion

        #region IXRSerializable Members

        /// <summary>
        /// Reads back the four keys SerializeProperties writes, so key names must match between the
        /// two methods. A missing key gives an empty string, or DatabaseObjectType.None for
        /// EntityType.
        /// </summary>
        public void DeserializeProperties(XRSerializer serializer)
        {
            this.Name = serializer.DeserializeString("Name", "");
            this.EntityName = serializer.DeserializeString("EntityName", "");
            this.EntityType = (DatabaseObjectType)serializer.DeserializeEnum("EntityType", typeof(DatabaseObjectType), DatabaseObjectType.None);
            this.Filtering = serializer.DeserializeString("Filtering", "");
        }

        /// <summary>
        /// Returns a new empty array on each call, so no child objects are written with this
        /// description.
        /// </summary>
        public IList SerializableObjects
        {
            get { return new object[] { }; }
        }

        /// <summary>
        /// Each key written here needs a matching read in DeserializeProperties, or its value is
        /// lost on load.
        /// </summary>
        public void SerializeProperties(XRSerializer serializer)
        {
            serializer.SerializeString("Name", this.Name);
            serializer.SerializeString("EntityName", this.EntityName);
            serializer.SerializeEnum("EntityType", this.EntityType);
            serializer.SerializeString("Filtering", this.Filtering);
        }
        #endregion
    }
}
