namespace Scada.Web.Plugins.ElasticReport.Model.Document
{
    /// <summary>
    /// Represents an elastic report section.
    /// <para>Представляет секцию упругого отчета.</para>
    /// </summary>
    internal class Section
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public Section()
        {
            // The strings start empty, and the subheading is shown unless it is turned off.
            ID = "";
            Type = "";
            Subheading = "";
            SubheadingVisible = true;
            // Table here is the document model Table from this namespace. It starts with no
            // columns or rows.
            Table = new Table();
        }

        /// <summary>
        /// Gets or sets the section ID.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Gets or sets the section type.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the section subheading.
        /// </summary>
        public string Subheading { get; set; }

        /// <summary>
        /// Gets or sets a value indicating that the section subheading must be visible.
        /// </summary>
        public bool SubheadingVisible { get; set; }

        /// <summary>
        /// Gets the section table.
        /// </summary>
        public Table Table { get; protected set; }
    }
}
