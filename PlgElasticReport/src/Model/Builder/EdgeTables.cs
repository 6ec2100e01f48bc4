using Scada.Data.Tables;
using Scada.Web.Plugins.ElasticReport.Config;

namespace Scada.Web.Plugins.ElasticReport.Model.Builder
{
    /// <summary>
    /// Represents a pair of the first and next hour slice tables in the work period,
    /// and a pair of the last and previous hour slice tables in the work period.
    /// <para>Представляет пару таблиц часового среза первого и следующего часа в рабочем периоде,
    /// и пару таблиц часового среза последнего и предыдущего часа в рабочем периоде.</para>
    /// </summary>
    internal class EdgeTables
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public EdgeTables()
        {
            FirstHourTable = null;
            FirstHourTable2 = null;
            LastHourTable = null;
            LastHourTable2 = null;
        }


        /// <summary>
        /// Gets a table of an hour slice or a day slice of the first hour in the work period.
        /// </summary>
        public SrezTableLight FirstHourTable { get; set; }

        /// <summary>
        /// Gets a table of an hour slice or a day slice of the second hour in the work period.
        /// </summary>
        public SrezTableLight FirstHourTable2 { get; set; }

        /// <summary>
        /// Gets a table of an hour slice or a day slice of the last hour in the work period.
        /// </summary>
        public SrezTableLight LastHourTable { get; set; }

        /// <summary>
        /// Gets a table of an hour slice or a day slice before the last hour in the work period.
        /// </summary>
        public SrezTableLight LastHourTable2 { get; set; }


        /// <summary>
        /// Initializes the tables.
        /// </summary>
        public void Init(DocContext docContext, Scada.Client.DataAccess dataAccess)
        {
            // Cleared first so a re-used instance never keeps tables from an earlier period.
            FirstHourTable = null;
            FirstHourTable2 = null;
            LastHourTable = null;
            LastHourTable2 = null;

            if (docContext.SheetOptions.PeriodUnit != ElasticRepConfig.PeriodUnit.None)
            {
                // Both start and end tables come from the document cache, so they are null when
                // their day falls outside the cached days.
                FirstHourTable = docContext.GetHourTable(docContext.WorkStartDT, dataAccess);
                LastHourTable = docContext.GetHourTable(docContext.WorkEndDT, dataAccess);

                // The neighbouring slices one hour inside the period are loaded only when the
                // sheet allows the next hour.
                if (docContext.SheetOptions.AllowNextHour)
                {
                    FirstHourTable2 = docContext.GetHourTable(docContext.WorkStartDT.AddHours(1), dataAccess);
                    LastHourTable2 = docContext.GetHourTable(docContext.WorkEndDT.AddHours(-1), dataAccess);
                }
            }
        }
    }
}
