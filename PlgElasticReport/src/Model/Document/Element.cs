namespace Scada.Web.Plugins.ElasticReport.Model.Document
{
    /// <summary>
    /// Represents an elastic report element can be styled.
    /// <para>Представляет элемент упругих отчетов, которые можно прописывать.</para>
    /// </summary>
    internal class Element
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public Element()
        {
            // Starts with no style; SelectStyle treats the empty name as unset and skips it.
            Style = ElemStyles.Empty;
        }

        /// <summary>
        /// Gets or sets the style name.
        /// </summary>
        public string Style { get; set; }
    }
}
