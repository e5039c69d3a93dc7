/*
 * Adds ten lookup parameter types to the DevExpress report designer. It lists them as editable and
 * serializable, gives each a display name in the parameter-type list, and edits their values with
 * a lookup editor. Every value is saved as an empty string and read back as null, so values of
 * these types are not kept in a saved layout.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraReports.Extensions;
using DevExpress.XtraReports.UI;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraReports.Parameters;
using OspreyReportUtils;

namespace ReportDesigner
{
    public class LookupReportExtension : ReportDesignExtension
    {
        public LookupReportExtension()
            : base()
        {
        }

        /// <summary>
        /// Types listed here get their editor from CreateRepositoryItem.
        /// </summary>
        public override Type[] GetEditableDataTypes()
        {
            return new Type[] { typeof(OspreyReportUtils.FeeEarnerLookUp),
                                typeof(OspreyReportUtils.WorktypeLookUp), 
                                typeof(OspreyReportUtils.BranchLookUp),
                                typeof(OspreyReportUtils.DepartmentLookUp),
                                typeof(OspreyReportUtils.FranchiseLookUp),
                                typeof(OspreyReportUtils.UserLookUp),
                                typeof(OspreyReportUtils.CurrencyLookUp),
                                typeof(OspreyReportUtils.BankLookUp),
                                typeof(OspreyReportUtils.JournalLookUp),
                                typeof(OspreyReportUtils.PrivateLALookUp)
            };
        }

        /// <summary>
        /// The same editor, with no data source, serves every listed type; the empty NullText shows
        /// a null value as a blank field.
        /// </summary>
        protected override RepositoryItem CreateRepositoryItem(Parameter parameter, Type dataType, XtraReport report)
        {
            RepositoryItemLookUpEdit item = new RepositoryItemLookUpEdit();
            item.NullText = "";

            return item;

        }

        public override void AddParameterTypes(IDictionary<Type, string> dictionary)
        {
            // The base call comes first so the built-in types stay listed; Add throws
            // ArgumentException if a type is already in the dictionary, for example when called
            // twice on it.
            base.AddParameterTypes(dictionary);
            dictionary.Add(typeof(OspreyReportUtils.FeeEarnerLookUp), "Fee Earner");
            dictionary.Add(typeof(OspreyReportUtils.WorktypeLookUp), "Worktype");
            dictionary.Add(typeof(OspreyReportUtils.BranchLookUp), "Branch");
            dictionary.Add(typeof(OspreyReportUtils.DepartmentLookUp), "Department");
            dictionary.Add(typeof(OspreyReportUtils.FranchiseLookUp), "Franchise");
            dictionary.Add(typeof(OspreyReportUtils.UserLookUp), "User");
            dictionary.Add(typeof(OspreyReportUtils.CurrencyLookUp), "Currency");
            dictionary.Add(typeof(OspreyReportUtils.BankLookUp), "Bank");
            dictionary.Add(typeof(OspreyReportUtils.JournalLookUp), "Journal");
            dictionary.Add(typeof(OspreyReportUtils.PrivateLALookUp), "Private/LA");
            
        }

        /// <summary>
        /// Values of these types pass through SerializeData and DeserializeData when a layout is
        /// saved and loaded.
        /// </summary>
        public override Type[] GetSerializableDataTypes()
        {
            return new Type[] { typeof(OspreyReportUtils.FeeEarnerLookUp)
                                , typeof(OspreyReportUtils.WorktypeLookUp)
                                , typeof(OspreyReportUtils.BranchLookUp)
                                , typeof(OspreyReportUtils.DepartmentLookUp)
                                ,typeof(OspreyReportUtils.FranchiseLookUp)
                                ,typeof(OspreyReportUtils.UserLookUp)
                                ,typeof(OspreyReportUtils.CurrencyLookUp)
                                ,typeof(OspreyReportUtils.BankLookUp)
                                ,typeof(OspreyReportUtils.JournalLookUp)
                                ,typeof(OspreyReportUtils.PrivateLALookUp)
                                

            };
        }

        protected override string SerializeData(object data, XtraReport report)
        {
            // Every value is written as an empty string, whatever its data.
            return "";
        }

        protected override object DeserializeData(string value, Type destType, XtraReport report)
        {
                // Every stored string reads back as null, whatever the destination type.
                return null;
           
        }
    }
}
