using System;
using Scada.Data.Tables;
using Scada.Web.Plugins.ElasticReport.Config;

namespace Scada.Web.Plugins.ElasticReport.Model.Builder
{
    /// <summary>
    /// The tables of the current and the two neighboring hours.
    /// <para>Таблицы текущего и двух соседних часов.</para>
    /// </summary>
    internal class NeighbourTables
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public NeighbourTables()
        {
            HourTable = null;
            PrevHourTable = null;
            NextHourTable = null;
        }


        /// <summary>
        /// Gets or sets the hour table.
        /// </summary>
        public SrezTableLight HourTable { get; set; }

        /// <summary>
        /// Gets or sets the table of the previous hour.
        /// </summary>
        public SrezTableLight PrevHourTable { get; set; }

        /// <summary>
        /// Gets or sets the table of the next hour.
        /// </summary>
        public SrezTableLight NextHourTable { get; set; }


        /// <summary>
        /// Initializes the neighboring tables.
        /// </summary>
        public void Init(DateTime dateTime, SectionConfig.TimeDetailing timeDetailing, DocContext docContext, Scada.Client.DataAccess dataAccess)
        {
            // The current hour table comes from the document cache and is null when the day lies
            // outside the work period days.
            HourTable = docContext.GetHourTable(dateTime, dataAccess);

            // Neighbouring hours are loaded only for day or month detailing and only when the
            // sheet allows the next hour; otherwise they are cleared.
            if (docContext.SheetOptions.AllowNextHour &&
                (timeDetailing == SectionConfig.TimeDetailing.Day || timeDetailing == SectionConfig.TimeDetailing.Month))
            {
                PrevHourTable = docContext.GetHourTable(dateTime.AddHours(-1), dataAccess);
                NextHourTable = docContext.GetHourTable(dateTime.AddHours(1), dataAccess);
            }
            else
            {
                PrevHourTable = null;
                NextHourTable = null;
            }
        }
    }
}
