/*
 * Holds the description of a report's data source: a name, an entity name and type, a column list,
 * a filtering string and a set of filters. It implements the DevExpress IXRSerializable interface,
 * so the report serializer can store it as flat keys and rebuild it later. SerializeProperties
 * writes each array as a count key followed by indexed keys, and DeserializeProperties reads the
 * count first and uses it to size the array.
 */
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
        /// <summary>
        /// A null array and an empty array are treated differently: null writes no ColumnCount and
        /// loads back as null, while an empty array writes a count of 0 and loads back as an empty
        /// array.
        /// </summary>
        string[] columns;
        string filtering;
        Filter[] filters;

        /// <summary>
        /// Leaves every field at its default, so Columns and Filters are null until they are set or
        /// loaded.
        /// </summary>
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
        /// <summary>
        /// The getter returns the stored array itself, so changes a caller makes to its elements
        /// change this object.
        /// </summary>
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
        /// Reads back the keys SerializeProperties writes, so key names must match between the
        /// two methods. A missing key gives an empty string, or DatabaseObjectType.None for
        /// EntityType; with no count written, Columns and Filters stay null.
        /// </summary>
        public void DeserializeProperties(XRSerializer serializer)
        {
            this.Name = serializer.DeserializeString("Name", "");
            this.EntityName = serializer.DeserializeString("EntityName", "");
            this.EntityType = (DatabaseObjectType)serializer.DeserializeEnum("EntityType", typeof(DatabaseObjectType), DatabaseObjectType.None);
            this.Filtering = serializer.DeserializeString("Filtering", "");

            // A default of -1 means no ColumnCount key was written. For example, three stored
            // columns give ColumnCount=3 and keys Column0 to Column2, and this loop rebuilds a
            // three-slot array from them. A missing ColumnN key leaves null in that slot.
            int columnCount = (int)serializer.DeserializeValue("ColumnCount", typeof(int), -1);
            if (columnCount >= 0)
            {
                this.Columns = new string[columnCount];
                for (int i = 0; i < columnCount; i++)
                    this.Columns[i] = serializer.DeserializeString("Column" + i, null);
            }
            // Each filter uses four keys built from its index. Filter 1, for example, reads
            // Filter1Type, Filter1Name, Filter1Label and Filter1Value.
            int filterCount = (int)serializer.DeserializeValue("FilterCount", typeof(int), -1);
            if (filterCount >= 0)
            {
                this.Filters = new Filter[filterCount];
                for (int i = 0; i < filterCount; i++)
                {
                    this.Filters[i] = new Filter();
                    this.Filters[i].FilterType = serializer.DeserializeString("Filter" + i + "Type", null);
                    this.Filters[i].Name = serializer.DeserializeString("Filter" + i + "Name", null);
                    this.Filters[i].Label = serializer.DeserializeString("Filter" + i + "Label", null);
                    this.Filters[i].Value = serializer.DeserializeString("Filter" + i + "Value", null);
                }
            }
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
            // Pairs with the DeserializeEnum call, which falls back to DatabaseObjectType.None
            // when this key is absent.
            serializer.SerializeEnum("EntityType", this.EntityType);
            serializer.SerializeString("Filtering", this.Filtering);

            // Columns and Filters are written item by item after their counts.
            if (this.Columns != null)
            {
                // The count must be written before the items, because the reader sizes the array
                // from it before reading any ColumnN key.
                serializer.SerializeValue("ColumnCount", this.Columns.Length, typeof(int));
                for (int i = 0; i < this.Columns.Length; i++)
                    serializer.SerializeString("Column" + i, this.Columns[i]);
            }
            if (this.Filters != null)
            {
                serializer.SerializeValue("FilterCount", this.Filters.Length, typeof(int));
                for (int i = 0; i < this.Filters.Length; i++)
                {
                    // These key strings are built by concatenation and must match
                    // DeserializeProperties exactly. A change in either method alone leaves that
                    // filter field null on load.
                    serializer.SerializeString("Filter" + i + "Type", this.Filters[i].FilterType);
                    serializer.SerializeString("Filter" + i + "Name", this.Filters[i].Name);
                    serializer.SerializeString("Filter" + i + "Label", this.Filters[i].Label);
                    serializer.SerializeString("Filter" + i + "Value", this.Filters[i].Value);
                }
            }
        }
        #endregion
    }
}
