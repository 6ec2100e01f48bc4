namespace Scada.Web.Plugins.ElasticReport.Config
{
    /// <summary>
    /// Specifies the aggregate functions; total rows and columns follow this order.
    /// <para>Задаёт агрегатные функции; строки и столбцы итогов следуют этому порядку.</para>
    /// </summary>
    public enum AggregateFunc
    {
        /// <summary>
        /// Сумма
        /// </summary>
        Sum,

        /// <summary>
        /// Среднее
        /// </summary>
        Avg,

        /// <summary>
        /// Минимум
        /// </summary>
        Min,

        /// <summary>
        /// Максимум
        /// </summary>
        Max
    }
}
