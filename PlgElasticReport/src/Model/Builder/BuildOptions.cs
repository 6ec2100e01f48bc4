namespace Scada.Web.Plugins.ElasticReport.Model.Builder
{
    /// <summary>
    /// Represents elastic report builder options.
    /// <para>Представляет параметры построителя упругих отчетов.</para>
    /// </summary>
    internal class BuildOptions
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public BuildOptions()
        {
            // Numbers use the invariant format unless a caller turns this off, so output does not
            // depend on the server culture.
            InvariantNumbers = true;
        }

        /// <summary>
        /// Gets or sets a value indicating that invariant number format must be used.
        /// </summary>
        public bool InvariantNumbers { get; set; }
    }
}
