using System.Collections.Generic;

namespace Scada.Web.Plugins.ElasticReport.Model.Document
{
    /// <summary>
    /// Represents an elastic report table.
    /// <para>Представляет таблицу упругих отчетов.</para>
    /// </summary>
    internal class Table
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public Table()
        {
            // Both lists start empty and callers fill them; only this class or subclasses can
            // replace them.
            Columns = new List<Column>();
            Rows = new List<Row>();
        }

        /// <summary>
        /// Gets the table columns.
        /// </summary>
        public List<Column> Columns { get; protected set; }

        /// <summary>
        /// Gets the table rows.
        /// </summary>
        public List<Row> Rows { get; protected set; }
    }
}
