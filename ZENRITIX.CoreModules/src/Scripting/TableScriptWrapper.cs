/*
 * Adapts host data for scripts: TableScriptWrapper builds a DataTable row by row and adds columns
 * as rows need them, while OutputConsole sends script text to the script host service, looked up
 * on every call.
 */
using System.Data;
using Milabex.WPF.Services;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.Scripting;

namespace ZENRITIX.CoreModules.Scripting
{
    public class TableScriptWrapper
    {
        public DataTable DataTable { get; private set; }

        public TableScriptWrapper()
        {
            this.DataTable = new DataTable();
        }

        public void AddHeaders(string[] headers)
        {
            foreach (var h in headers)
            {
                DataTable.Columns.Add(h);
            }
        }

        /// <summary>
        /// A row longer than the current column count first gets extra columns so the ItemArray
        /// assignment fits; e.g. with 2 headers, a 3-value row adds one column, and rows already
        /// present hold DBNull in it.
        /// </summary>
        public void AddRow(object[] rowData)
        {
            EnsureColumns(DataTable, rowData.Length);
            
            DataRow row = DataTable.NewRow();
            row.ItemArray = rowData;
            DataTable.Rows.Add(row);
        }

        /// <summary>
        /// Columns added with an empty name get a default generated name such as Column1 from the
        /// DataColumnCollection.
        /// </summary>
        private void EnsureColumns(DataTable table, int count)
        {
            while (table.Columns.Count < count)
            {
                table.Columns.Add("");
            }
        }
    }
    
    public class OutputConsole : IConsole
    {
        public void Write(string message)
        {
            ServiceManager.GetService<IScriptHostService>().OutputWrite(message);
        }

        /// <summary>
        /// Appends a carriage return and line feed; the formatted overloads below route through
        /// these two methods after string.Format.
        /// </summary>
        public void Writeline(string message)
        {
            ServiceManager.GetService<IScriptHostService>().OutputWrite($"{message}\r\n");
        }

        public void Write(string format, params object[] args)
        {
            Write(string.Format(format, args));
        }

        public void Writeline(string format, params object[] args)
        {
            Writeline(string.Format(format, args));
        }

        public void Clear()
        {
            ServiceManager.GetService<IScriptHostService>().ClearOutput();
        }
    }
}
