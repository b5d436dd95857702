using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using System;
using System.Linq;

namespace ZENRITIX.Data.Versioning.Updates
{
    /// <summary>
    /// Abstract class to represent a Version Update of the database schema. 
    /// </summary>
    public abstract class VersionUpdate
    {
        /// <summary>
        /// The year this update is associated with
        /// </summary>
        public abstract int ApplicationVersion { get; }

        /// <summary>
        /// The patch number for this update. These must be sequential within a particular year - but each year can start from zero.
        /// </summary>
        public abstract int ScriptNumber { get; }

        /// <summary>
        /// Applies the update. This can be overridden to perform the update. By default, writes the update to the database.
        /// </summary>
        public virtual void Apply()
        {
            using (var controller = new VersionController())
            {
                controller.AddVersion(new EF.Version() 
                { 
                    VersionMajor = this.ApplicationVersion, 
                    VersionMinor = this.ScriptNumber, 
                    Applied = DateTime.Now 
                });
            }
        }


        /// <summary>
        /// convenience method to add a table
        /// </summary>
        protected void AddTable(string tableName)
        {
            using (var controller = new SchemaController())
            {
                controller.AddTable(tableName);
            }
        }

        protected void RemoveColumn(string tableName, string columnName)
        {
            using (var controller = new SchemaController())
            {
                controller.RemoveColumn(tableName, columnName);
            }
        }

        /// <summary>
        /// convenience method to add a column
        /// </summary>
        protected void AddColumn<T>(string tableName, string columnName, bool allowNulls = true, T defaultValue = default(T), int maxLength = 0)
        {
            using (var controller = new SchemaController())
            {
                controller.AddColumn(tableName, columnName, allowNulls, defaultValue, maxLength);
            }
        }

        protected void AlterColumn<T>(string tableName, string columnName, bool allowNulls = true, T defaultValue = default(T), int maxLength = 0)
        {
            using (var controller = new SchemaController())
            {
                controller.AlterColumn(tableName, columnName, allowNulls, defaultValue, maxLength);
            }
        }

        /// <summary>
        /// convenience method to remove a column
        /// </summary>
        protected void DropColumn(string tableName, string columnName)
        {
            using (var controller = new SchemaController())
            {
                controller.DropColumn(tableName, columnName);
            }
        }

        /// <summary>
        /// convenience method to remove a table
        /// </summary>
        protected void DropTable(string tableName)
        {
            using (var controller = new SchemaController())
            {
                controller.DropTable(tableName);
            }
        }

        /// <summary>
        /// convenience method to disallow nulls in a column
        /// </summary>
        public void DisableNulls<T>(string tableName, string columnName, T defaultValue)
        {
            using (var controller = new SchemaController())
            {
                controller.DisableNulls(tableName, columnName, defaultValue, 200);
            }
        }

        public void ExecuteSQL(string sql, params object[] parameters)
        {
            using (var controller = new SchemaController())
            {
                controller.ExecuteSQL(sql, parameters);
            }
        }
    }
}
