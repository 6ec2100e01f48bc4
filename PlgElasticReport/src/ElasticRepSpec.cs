namespace Scada.Web.Plugins.ElasticReport
{
    /// <summary>
    /// Спецификация отчёта АРМ КП.
    /// <para>APCS report specification.</para>
    /// </summary>
    public class ElasticRepSpec : ReportSpec
    {
        /// <summary>
        /// Получить код типа.
        /// </summary>
        public override string TypeCode
        {
            get
            {
                // This type code identifies the report type among the report specifications.
                return "ElasticRep";
            }
        }
        /// <summary>
        /// Получить наименование.
        /// </summary>
        public override string Name
        {
            get
            {
                return Localization.UseRussian ? "Гибкий отчёт" : "Elastic report";
            }
        }

        /// <summary>
        /// Получить URL формирования отчёта.
        /// </summary>
        public override string GetUrl(int reportID)
        {
            // The report page receives the report ID as a query parameter. The "~" makes the URL
            // relative to the site root.
            return "~/plugins/ElasticReport/ElasticRep.aspx?reportID=" + reportID;
        }
    }
}
