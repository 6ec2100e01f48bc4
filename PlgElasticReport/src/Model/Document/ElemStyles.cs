namespace Scada.Web.Plugins.ElasticReport.Model.Document
{
    /// <summary>
    /// Defines element styles of an elastic report document object model.
    /// <para>Определяет стили элементов объектной модели документа упруового отчета.</para>
    /// </summary>
    internal static class ElemStyles
    {
        /// <summary>
        /// The constant indicating that no style specified.
        /// </summary>
        public const string Empty = "";

        /// <summary>
        /// The constant indicating the style of the first column having the date type.
        /// </summary>
        public const string DateColumn = "col-date";

        /// <summary>
        /// The constant indicating the style of the second column having the time type.
        /// </summary>
        public const string TimeColumn = "col-time";

        /// <summary>
        /// The constant indicating the style of the third column.
        /// </summary>
        public const string CaptionColumn = "col-cap";

        /// <summary>
        /// The constant indicating the style of the fourth column.
        /// </summary>
        public const string TotalColumn = "col-tot";

        /// <summary>
        /// The constant indicating the default column style.
        /// </summary>
        public const string DefaultColumn = "col-def";


        /// <summary>
        /// The constant indicating the heading row style.
        /// </summary>
        public const string HeadingRow = "row-heading";

        /// <summary>
        /// The constant indicating the subheading row style.
        /// </summary>
        public const string SubheadingRow = "row-subheading";

        /// <summary>
        /// The constant indicating the info row style.
        /// </summary>
        public const string InfoRow = "row-info";

        /// <summary>
        /// The constant indicating the header row style.
        /// </summary>
        public const string HeaderRow = "row-hdr";

        /// <summary>
        /// The constant indicating the group header row style.
        /// </summary>
        public const string GroupHeaderRow = "row-gr-hdr";

        /// <summary>
        /// The constant indicating the total row style.
        /// </summary>
        public const string TotalRow = "row-tot";

        /// <summary>
        /// The constant indicating the default row style.
        /// </summary>
        public const string DefaultRow = "row-def";


        /// <summary>
        /// The constant indicating the cell style for the heading.
        /// </summary>
        public const string HeadingCell = "cell-heading";

        /// <summary>
        /// The constant indicating the cell style for the subheading.
        /// </summary>
        public const string SubheadingCell = "cell-subheading";

        /// <summary>
        /// The constant indicating the cell style for the info.
        /// </summary>
        public const string InfoCell = "cell-info";

        /// <summary>
        /// The constant indicating the header cell style.
        /// </summary>
        public const string HeaderCell = "cell-hdr";

        /// <summary>
        /// The constant indicating the group header cell style.
        /// </summary>
        public const string GroupHeaderCell = "cell-gr-hdr";

        /// <summary>
        /// The constant indicating the cell style in the first column describing the row data.
        /// </summary>
        public const string CaptionCell = "cell-cap";

        /// <summary>
        /// The constant indicating the header cell style in the second column containing the data.
        /// </summary>
        public const string DataHeaderCell = "cell-data-hdr";

        /// <summary>
        /// The constant indicating the header cell style in the third column containing the calculated data.
        /// </summary>
        public const string TotalHeaderCell = "cell-tot-hdr";

        /// <summary>
        /// The constant indicating the cell style containing the data.
        /// </summary>
        public const string DataCell = "cell-data";

        /// <summary>
        /// The constant indicating the cell style containing the calculated data.
        /// </summary>
        public const string TotalCell = "cell-tot";

        /// <summary>
        /// The constant indicating the cell style containing the field.
        /// </summary>
        public const string FieldCell = "cell-field";


        /// <summary>
        /// Selects the non empty style.
        /// </summary>
        public static string SelectStyle(params string[] styles)
        {
            // Returns the last non-empty name, so later arguments override earlier ones.
            // SelectStyle("col-def", "col-cap") gives "col-cap", and SelectStyle("col-def", "",
            // null) gives "col-def". These names take effect in PDF output only when
            // PdfStyles.SetStyle finds a loaded style, width or height of the same name.
            for (int i = (styles == null ? 0 : styles.Length) - 1; i >= 0; i--)
            {
                // Null and empty entries are skipped alike.
                string style = styles[i];
                if (!string.IsNullOrEmpty(style))
                    return style;
            }

            // Reached for a null array, an empty array or all empty names. Empty means no style.
            return ElemStyles.Empty;
        }
    }
}
