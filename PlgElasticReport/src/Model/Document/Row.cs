using System.Collections.Generic;

namespace Scada.Web.Plugins.ElasticReport.Model.Document
{
    /// <summary>
    /// Represents an elastic report table row.
    /// <para>Представляет строку таблицы упругого отчета.</para>
    /// </summary>
    internal class Row : Element
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public Row()
        {
            // Cells starts empty, and only this class or subclasses can replace the list.
            Cells = new List<Cell>();
        }

        /// <summary>
        /// Gets the table cells.
        /// </summary>
        public List<Cell> Cells { get; protected set; }
    }
}
