namespace Scada.Web.Plugins.ElasticReport.Model.Document
{
    /// <summary>
    /// Represents an elastic report table column.
    /// <para>Представляет столбец таблицы упругих отчетов.</para>
    /// </summary>
    internal class Column : Element
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public Column()
        {
        }
    }
}
