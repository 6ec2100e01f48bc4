using System;

namespace Utils.Report
{
    /// <summary>
    /// Specifies the day from which a task's reports start.
    /// <para>Задаёт день, с которого начинаются отчёты задачи.</para>
    /// </summary>
    public enum RepStartDate
    {
        /// <summary>
        /// The day the task runs.
        /// </summary>
        Today,

        /// <summary>
        /// The day before the task runs.
        /// </summary>
        Yesterday
    }

    /// <summary>
    /// Specifies the unit of a task's report period.
    /// <para>Задаёт единицу периода отчётов задачи.</para>
    /// </summary>
    public enum RepPeriodUnit
    {
        /// <summary>
        /// Days.
        /// </summary>
        Day,

        /// <summary>
        /// Calendar months.
        /// </summary>
        Month
    }

    /// <summary>
    /// Provides the time range of a report task.
    /// <para>Предоставляет временной диапазон задачи отчётов.</para>
    /// </summary>
    public static class RepUtils
    {
        /// <summary>
        /// Gets the start date of the reports at the specified moment.
        /// </summary>
        public static DateTime GetStartDate(RepStartDate startDate, DateTime nowDT)
        {
            return startDate == RepStartDate.Yesterday ? nowDT.Date.AddDays(-1) : nowDT.Date;
        }

        /// <summary>
        /// Turns a period of days or months into a start date and a number of days. A positive
        /// period runs forward from the start date, a negative one ends with it, zero counts as one;
        /// a period in months starts on the first day of the month.
        /// </summary>
        public static void NormalizeTimeRange(ref DateTime startDate, ref int period, RepPeriodUnit periodUnit)
        {
            startDate = startDate.Date;
            int count = Math.Max(Math.Abs(period), 1);

            if (periodUnit == RepPeriodUnit.Month)
            {
                startDate = new DateTime(startDate.Year, startDate.Month, 1);
                if (period < 0)
                    startDate = startDate.AddMonths(1 - count);
                period = (int)(startDate.AddMonths(count) - startDate).TotalDays;
            }
            else
            {
                if (period < 0)
                    startDate = startDate.AddDays(1 - count);
                period = count;
            }
        }
    }
}
