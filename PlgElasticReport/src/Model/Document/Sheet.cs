using System.Collections.Generic;

namespace Scada.Web.Plugins.ElasticReport.Model.Document
{
    /// <summary>
    /// Represents an elastic report sheet.
    /// <para>Представляет лист упругого отчета.</para>
    /// </summary>
    internal class Sheet
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public Sheet()
        {
            // Heading and Info start empty and Sections starts as an empty list, so builders can
            // append without null checks. Only this class or subclasses can replace the list.
            Heading = "";
            Info = "";
            Sections = new List<Section>();
        }

        /// <summary>
        /// Gets or sets the sheet heading.
        /// </summary>
        public string Heading { get; set; }

        /// <summary>
        /// Gets or sets the sheet info.
        /// </summary>
        public string Info { get; set; }

        /// <summary>
        /// Gets the report sections.
        /// </summary>
        public List<Section> Sections { get; protected set; }
    }
}
