/*
 * Applies schema changes to the live database with raw SQL, and most calls first look in
 * INFORMATION_SCHEMA.Columns so that repeating them is skipped rather than failing. Identifiers
 * are placed in bracket-quoted names after EscapeName. FormatData turns values into SQL literals,
 * and GetTypeName maps a CLR type to a SQL Server column type. In the generic methods the type
 * argument T decides the column type, not the default value.
 */
using System;
using System.Globalization;
using System.Linq;

namespace ZENRITIX.Data.Controllers
{
    public class SchemaController : DataController
    {
        /// <summary>
        /// SqlQuery fills these properties from the result columns of the same names.
        /// </summary>
        private class SchemaRow
        {
            public string table_catalog { get; set; }
            public string table_schema { get; set; }
            public string table_name { get; set; }
            public string column_name { get; set; }
            public int ordinal_position { get; set; }
            public string column_default { get; set; }
            public string is_nullable { get; set; }
            public string data_type { get; set; }
        }

        public bool TableExists(string tableName)
        {
            // A table counts as existing when it has at least one column row. A null name is sent
            // as an empty string so the parameter always has a value.
            var rows = Entities.Database.SqlQuery<SchemaRow>("select * from INFORMATION_SCHEMA.Columns where table_name=@p0", tableName ?? string.Empty).ToList();
            return (rows.Count > 0);
        }

        public bool ColumnExists(string tableName, string columnName)
        {
            var rows = Entities.Database.SqlQuery<SchemaRow>("select * from INFORMATION_SCHEMA.Columns where table_name=@p0 and column_name=@p1", tableName ?? string.Empty, columnName ?? string.Empty).ToList();
            // Exactly one row is required, so a table and column pair found in more than one
            // schema reports false.
            return (rows.Count == 1);
        }

        public void AddTable(string tableName)
        {
            if (TableExists(tableName))
                return;
            // A new table starts with only an auto-incrementing int Id primary key, and other
            // columns come from AddColumn.
            Entities.Database.ExecuteSqlCommand(string.Format("CREATE TABLE [{0}](Id INT PRIMARY KEY IDENTITY(1,1) NOT NULL)", EscapeName(tableName)));
        }


        public void DropColumn(string tableName, string columnName)
        {
            if (!ColumnExists(tableName, columnName))
                return;
            Entities.Database.ExecuteSqlCommand(string.Format("ALTER TABLE [{0}] DROP COLUMN [{1}]", EscapeName(tableName), EscapeName(columnName)));
        }

        public void DropTable(string tableName)
        {
            if (!TableExists(tableName))
                return;
            Entities.Database.ExecuteSqlCommand(string.Format("DROP TABLE [{0}]", EscapeName(tableName)));
        }

        public void ExecuteSQL(string sql, params object[] parameters)
        {
            Entities.Database.ExecuteSqlCommand(sql, parameters);
        }

        /// <summary>
        /// Existing nulls are filled with the default first, because SQL Server refuses to make a
        /// column NOT NULL while any row still holds null.
        /// </summary>
        public void DisableNulls<T>(string tableName, string columnName, T defaultValue, int maxLength = 200)
        {
            if (!ColumnExists(tableName, columnName))
                return;
            string dataValue = FormatData(typeof(T), defaultValue);
            Entities.Database.ExecuteSqlCommand(string.Format("UPDATE [{0}] SET [{1}] = {2} WHERE [{1}] IS NULL", EscapeName(tableName), EscapeName(columnName), dataValue));
            // The type is restated from T and maxLength, so a T that differs from the current
            // column also changes the column type.
            string typeName = GetTypeName(typeof(T), maxLength);
            Entities.Database.ExecuteSqlCommand(string.Format("ALTER TABLE [{0}] ALTER COLUMN [{1}] {2} NOT NULL", EscapeName(tableName), EscapeName(columnName), typeName));
        }

        public void AddColumn<T>(string tableName, string columnName, bool allowNulls = true, T defaultValue = default(T), int maxLength = 200)
        {
            if (ColumnExists(tableName, columnName))
                return;
            // A failed type mapping throws before any SQL runs.
            string typeName = GetTypeName(typeof(T), maxLength);
            if (allowNulls)
            {

                Entities.Database.ExecuteSqlCommand(string.Format("ALTER TABLE [{0}] ADD [{1}] {2} NULL", EscapeName(tableName), EscapeName(columnName), typeName));
            }
            else
            {
                string dataValue = FormatData(typeof(T), defaultValue);
                // The DEFAULT clause gives existing rows a value, which a NOT NULL column added to
                // a table that already has rows needs.
                Entities.Database.ExecuteSqlCommand(string.Format("ALTER TABLE [{0}] ADD [{1}] {2} NOT NULL DEFAULT {3}", EscapeName(tableName), EscapeName(columnName), typeName, dataValue));
            }
        }

        /// <summary>
        /// Unlike DropColumn, no existence check runs first.
        /// </summary>
        public void RemoveColumn(string tableName, string columnName)
        {
            Entities.Database.ExecuteSqlCommand(string.Format("ALTER TABLE [{0}] DROP COLUMN [{1}]", EscapeName(tableName), EscapeName(columnName)));
        }

        public void AlterColumn<T>(string tableName, string columnName, bool allowNulls = true, T defaultValue = default(T), int maxLength = 200)
        {
            if (!ColumnExists(tableName, columnName))
                return;
            string typeName = GetTypeName(typeof(T), maxLength);
            if (allowNulls)
            {

                Entities.Database.ExecuteSqlCommand(string.Format("ALTER TABLE [{0}] ALTER COLUMN [{1}] {2} NULL", EscapeName(tableName), EscapeName(columnName), typeName));
            }
            else
            {
                string dataValue = FormatData(typeof(T), defaultValue);
                // Same order as DisableNulls: nulls are replaced before NOT NULL is applied.
                Entities.Database.ExecuteSqlCommand(string.Format("UPDATE [{0}] SET [{1}] = {2} WHERE [{1}] IS NULL", EscapeName(tableName), EscapeName(columnName), dataValue));
                Entities.Database.ExecuteSqlCommand(string.Format("ALTER TABLE [{0}] ALTER COLUMN [{1}] {2} NOT NULL", EscapeName(tableName), EscapeName(columnName), typeName));
                Entities.Database.ExecuteSqlCommand(string.Format("ALTER TABLE [{0}] ALTER COLUMN [{1}] DROP DEFAULT", EscapeName(tableName), EscapeName(columnName), dataValue));
                Entities.Database.ExecuteSqlCommand(string.Format("ALTER TABLE [{0}] ALTER COLUMN [{1}] SET DEFAULT {2}", EscapeName(tableName), EscapeName(columnName), dataValue));
            }
        }

        /// <summary>
        /// Doubles closing brackets, so a name such as a]b becomes a]]b and stays inside the [ ]
        /// quotes.
        /// </summary>
        private static string EscapeName(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }

        /// <summary>
        /// Nullable&lt;T&gt; is unwrapped first, so int? maps to int; nullability comes separately
        /// from the NULL or NOT NULL clause.
        /// </summary>
        private string GetTypeName(Type t, int maxLength)
        {
            if (t.Name == "Nullable`1")
            {
                t = t.GenericTypeArguments[0];
            }
            switch (t.Name)
            {
                case "String":
                    // A maxLength of 0 selects ntext, negative values throw, and 1 to 4000 gives
                    // nvarchar(n), for example 200 gives nvarchar(200).
                    if (maxLength == 0)
                    {
                        return "ntext";
                    }
                    else if (maxLength <= 0)
                    {
                        throw new Exception("String column length must be greater than 0");
                    }
                    else if (maxLength > 4000)
                    {
                        throw new Exception("String column length greater than 4000 not supported");
                    }
                    else
                    {
                        return string.Format("nvarchar({0})", maxLength);
                    }

                case "Int32":
                    return "int";
                case "Int64":
                    return "bigint";
                case "Single":
                    return "real";
                case "Double":
                    return "float";
                case "Boolean":
                    return "bit";
                case "DateTime":
                    return "datetime";
                default:
                    throw new Exception("Unsupported type '" + t.ToString() + "'");
            }
        }

        /// <summary>
        /// Builds a literal for string concatenation. Strings are quoted with their single quotes
        /// doubled, numbers use the invariant culture so 1.5 never becomes 1,5, booleans become 1
        /// or 0, and dates use a yyyy-MM-ddTHH:mm:ss form with no fractional seconds.
        /// </summary>
        private string FormatData(Type t, object value)
        {
            if (t.Name == "Nullable`1")
            {
                t = t.GenericTypeArguments[0];
            }
            string typeName = t.Name;
            switch (typeName)
            {
                case "String":

                    // A null string becomes the empty literal '', and O'Brien becomes 'O''Brien'.
                    string escapedString = (value ?? string.Empty).ToString().Replace("'", "''");
                    return string.Format("'{0}'", escapedString);

                case "Int32":
                case "Int64":
                case "Single":
                case "Double":
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                case "Boolean":
                    return (bool)value ? "1" : "0";
                case "DateTime":
                    return string.Format("'{0}'", ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
                default:
                    throw new Exception("Unsupported type '" + t.ToString() + "'");
            }
        }

    }
}
