using System;
using Scada.Data.Tables;
using Scada.Web.Plugins.ElasticReport.Config;

namespace Scada.Web.Plugins.ElasticReport.Model.Builder
{
    /// <summary>
    /// Represents the document context.
    /// <para>Представляет контекст документа.</para>
    /// </summary>
    internal class DocContext
    {
        /// <summary>
        /// Initializes a new instance of the class used for inheriting.
        /// </summary>
        protected DocContext()
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public DocContext(BuildOptions buildOptions, ElasticRepConfig.SheetOptions sheetOptions)
        {
            // Both option objects are required because the work period and the hour cache are
            // derived from them.
            if (buildOptions == null)
                throw new ArgumentNullException("buildOptions");

            if (sheetOptions == null)
                throw new ArgumentNullException("sheetOptions");

            BuildOptions = buildOptions;
            SheetOptions = sheetOptions;
            // The generation time is taken once here, so every "Now" cell and the report info show
            // the same instant.
            GenDT = DateTime.Now;
            WorkStartDT = DateTime.MinValue;
            WorkEndDT = DateTime.MinValue;
            HourTableCache = null;
        }


        /// <summary>
        /// Builder options specific to the current report.
        /// </summary>
        public BuildOptions BuildOptions { get; protected set; }

        /// <summary>
        /// Options of the sheet.
        /// </summary>
        public ElasticRepConfig.SheetOptions SheetOptions { get; protected set; }

        /// <summary>
        /// Gets the report generation date and time.
        /// </summary>
        public DateTime GenDT { get; protected set; }

        /// <summary>
        /// Gets or sets the start date and time of the work period.
        /// </summary>
        public DateTime WorkStartDT { get; set; }

        /// <summary>
        /// Gets or sets the end date and time of the work period.
        /// </summary>
        public DateTime WorkEndDT { get; set; }

        /// <summary>
        /// Gets the table cache of hourly slices.
        /// <remarks>
        /// The table cache is needed to save time when selecting data,
        /// because one job report may contain multiple nested tables.
        /// </remarks>
        /// </summary>
        public SrezTableLight[] HourTableCache { get; protected set; }


        /// <summary>
        /// Initializes the work period of the report.
        /// </summary>
        public void InitWorkPeriod(DateTime startDate, DateTime endDate, bool prependDay, bool appendDay)
        {
            startDate = startDate.Date;
            endDate = endDate.Date;

            // A reversed range is collapsed to the single start day.
            if (endDate < startDate)
                endDate = startDate;

            if (SheetOptions.PeriodUnit == ElasticRepConfig.PeriodUnit.Day)
            {
                WorkStartDT = startDate.AddHours(SheetOptions.ReadingHour);
                WorkEndDT = endDate.AddHours(SheetOptions.ReadingHour);
            }
            else if (SheetOptions.PeriodUnit == ElasticRepConfig.PeriodUnit.Month)
            {
                // A month period starts at the reading day of the month before the start date,
                // e.g. start March and reading day 25 gives 25 Feb at the reading hour.
                startDate = startDate.AddMonths(-1);
                // The reading day is clamped to the month's length, e.g. reading day 31 in
                // February of a non-leap year becomes 28.
                WorkStartDT = new DateTime(startDate.Year, startDate.Month,
                    Math.Min(DateTime.DaysInMonth(startDate.Year, startDate.Month), SheetOptions.ReadingDay), 
                    SheetOptions.ReadingHour, 0, 0);
                WorkEndDT = new DateTime(endDate.Year, endDate.Month, 
                    Math.Min(DateTime.DaysInMonth(endDate.Year, endDate.Month), SheetOptions.ReadingDay), 
                    SheetOptions.ReadingHour, 0, 0);
            }
            else
            {
                WorkStartDT = DateTime.MinValue;
                WorkEndDT = DateTime.MinValue;
                // Without a period unit no day is prepended or appended, so the period stays at
                // MinValue.
                prependDay = false;
                appendDay = false;
            }

            if (prependDay)
                WorkStartDT = WorkStartDT.AddDays(-1);

            if (appendDay)
                WorkEndDT = WorkEndDT.AddDays(1);
        }

        /// <summary>
        /// Initializes the table cache of hourly slices.
        /// </summary>
        public void InitHourTableCache()
        {
            // One slot per calendar day touched by the period, e.g. 1 Mar 10:00 to 3 Mar 10:00
            // gives 3 slots.
            int cacheLen = SheetOptions.PeriodUnit == ElasticRepConfig.PeriodUnit.None ? 
                0 : (int)(WorkEndDT.Date - WorkStartDT.Date).TotalDays + 1;
            HourTableCache = new SrezTableLight[cacheLen];
        }

        /// <summary>
        /// Gets the hourly slice table from the cache.
        /// </summary>
        public SrezTableLight GetHourTable(DateTime dateTime, Scada.Client.DataAccess dataAccess)
        {
            // Times outside the cached days give a null table instead of a fresh read.
            int idx = (int)(dateTime.Date - WorkStartDT.Date).TotalDays;

            if (0 <= idx && idx < HourTableCache.Length)
            {
                SrezTableLight table = HourTableCache[idx];
                // Each day's table is read from the data cache at most once and then reused by
                // every section.
                if (table == null)
                {
                    table = dataAccess.DataCache.GetHourTable(dateTime);
                    HourTableCache[idx] = table;
                }
                return table;
            }
            else
            {
                return null;
            }
        }
    }
}
