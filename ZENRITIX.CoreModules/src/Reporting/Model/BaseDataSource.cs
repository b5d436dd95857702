/*
 * Gives each report model object the single-record mail-merge behaviour that Aspose.Words expects.
 * Fields and child tables are found by reflecting over the object's own public properties, and the
 * object yields exactly one row. Derived classes only add properties. The constructor that takes
 * an id also hands the new instance, its object type and the id to
 * ReportContextBuilder.LoadTagProperties; this runs before the derived constructor body, so no
 * derived state is set yet at that point.
 */
using System;
using System.Collections.Generic;
using Aspose.Words.Reporting;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;

namespace ZENRITIX.CoreModules.Reporting.Model
{
    public abstract class BaseDataSource : SelectableItem, IMailMergeDataSource
    {
        private string tableName = null;
        private bool loaded = false;

        public ItemList<ReportTag> TagProperties { get; } = new ItemList<ReportTag>("TagProperties");

        public BaseDataSource(string tableName)
        {
            this.tableName = tableName;
        }

        public BaseDataSource(string tableName, int id, Data.Model.ObjectType objectType)
        {
            this.tableName = tableName;

            ReportContextBuilder.LoadTagProperties(this, objectType, id);
        }

        /// <summary>
        /// A dotted path such as "A.B" is walked one property at a time, starting from this object.
        /// A missing property or a null step throws, and the exception is turned into null. A final
        /// value that is not a data source also throws and comes back as null, which Aspose treats
        /// as no child table.
        /// </summary>
        public IMailMergeDataSource GetChildDataSource(string tableName)
        {
            try
            {
                string[] properties = tableName.Split(new char[] { '.' });
                object currentObject = this;

                foreach (string property in properties)
                {
                    currentObject = currentObject.GetType().GetProperty(property).GetValue(currentObject);
                }

                return (IMailMergeDataSource)currentObject;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// An unknown field name makes GetProperty return null, so the GetValue call throws and the
        /// field is reported as absent: the method returns false with a null value.
        /// </summary>
        public bool GetValue(string fieldName, out object fieldValue)
        {
            try
            {
                fieldValue = this.GetType().GetProperty(fieldName).GetValue(this);
                return true;
            }
            catch(Exception ex)
            {
                fieldValue = null;
                return false;
            }
        }

        /// <summary>
        /// Yields one row: true on the first call and false on every later call. loaded is never
        /// reset, so a second pass over the same object sees no rows.
        /// </summary>
        public bool MoveNext()
        {
            if (!loaded)
            {
                loaded = true;
                return true;
            }

            return false;
        }

        public string TableName
        {
            get
            {
                return tableName;
            }
        }

        public int ReportIndex { get; set; }
    }
}
