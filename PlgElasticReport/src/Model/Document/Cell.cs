namespace Scada.Web.Plugins.ElasticReport.Model.Document
{
    /// <summary>
    /// Represents an elastic report table cell.
    /// <para>Представляет ячейку таблицы упругих отчетов.</para>
    /// </summary>
    internal class Cell : Element
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public Cell()
        {
            // Text and Formula start empty rather than null, and spans of 1 mean a single grid
            // cell. Index -1 means no value index has been assigned yet, and IsNumber starts
            // false.
            Text = "";
            Formula = "";
            ColSpan = 1;
            RowSpan = 1;
            Index = -1;
            IsNumber = false;
        }

        /// <summary>
        /// Gets or sets the cell text.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the cell formula.
        /// </summary>
        public string Formula { get; set; }

        /// <summary>
        /// Gets or sets the column span.
        /// </summary>
        public int ColSpan { get; set; }

        /// <summary>
        /// Gets or sets the row span.
        /// </summary>
        public int RowSpan { get; set; }

        /// <summary>
        /// Gets or sets an index that matches the cell with a value.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets a value indicating that the table cell displays a number.
        /// </summary>
        public bool IsNumber { get; set; }
    }
}
