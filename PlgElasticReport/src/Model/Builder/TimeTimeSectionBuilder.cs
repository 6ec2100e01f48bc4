/*
 * Lays out one channel as a grid, with one row per calendar day of the working period, 24 hour
 * columns, and extra total columns and total rows for each enabled aggregate function.
 * GenerateSection creates a SectionContext and then calls AddHeader, AddDataRow for each day in
 * date order, and AddTotalRow for each aggregate, in that order. The total-row formulas count back
 * over the data rows already added. The SectionContext carries the channel properties, the
 * per-hour column totals and the carried-over hour value from row to row. Each total cell gets
 * both a computed value and a relative spreadsheet formula.
 */
using Scada.Client;
using Scada.Data.Tables;
using Scada.Web.Plugins.ElasticReport.Config;
using Scada.Web.Plugins.ElasticReport.Model.Document;
using System;

namespace Scada.Web.Plugins.ElasticReport.Model.Builder
{
    /// <summary>
    /// Base generator for sections with a rectangular structure by 24 columns for each hour and rows for each date.
    /// </summary>
    internal class TimeTimeSectionBuilder : SectionBuilder
    {
        /// <summary>
        /// Generation context related to the section.
        /// </summary>
        protected class SectionContext
        {
            /// <summary>
            /// Starts with no channel properties and no column totals; Init must run before any row
            /// is added, because AddDataRow and AddTotalRow index ColTotals.
            /// </summary>
            public SectionContext()
            {
                CnlProps = null;
                // NaN means no value is cached, so the first Diff cell of the section shows "---"
                // and the first DiffNext cell reads its current value from the hour table.
                CachedCnlVal = double.NaN;
                ColTotals = null;
                DataRowCnt = 0;
            }

            /// <summary>
            /// Carried from one hour cell to the next, also across day rows: for Diff it holds the
            /// previous hour's value, for DiffNext the value of the hour about to be processed; NaN
            /// when that value was undefined.
            /// </summary>
            public double CachedCnlVal { get; set; }
            public Scada.Data.Models.InCnlProps CnlProps;
            /// <summary>
            /// One accumulator per hour of day, indexed 0 to 23, gathering that hour's column over
            /// all data rows for the total rows.
            /// </summary>
            public TotalData[] ColTotals;
            /// <summary>
            /// Incremented by AddDataRow and used by AddTotalRow to reach back to the first data
            /// row in the column formulas.
            /// </summary>
            public int DataRowCnt;

            /// <summary>
            /// Loads the channel properties used for formatting and allocates fresh column totals,
            /// so a second call discards totals gathered so far.
            /// </summary>
            public void Init(SectionConfig.DataItem dataItem, Scada.Client.DataAccess dataAccess)
            {
                CnlProps = dataAccess.GetCnlProps(dataItem.CnlNum);
                ColTotals = new TotalData[24];

                for (int i = 0; i < 24; i++)
                {
                    ColTotals[i] = new TotalData();
                }
            }
        }


        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        protected TimeTimeSectionBuilder()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TimeTimeSectionBuilder(Scada.Client.DataAccess dataAccess)
            : base(dataAccess)
        {
        }


        /// <summary>
        /// Adds table header to the report.
        /// </summary>
        protected void AddHeader(Table table, SectionConfig.DataItem dataItem)
        {
            // Columns are the date, then 24 hours, then one per enabled aggregate; AddDataRow,
            // AddTotalRow and AddEmptyTotalCells walk the aggregates in the same Enum.GetValues
            // order, which keeps total cells under their headers.
            Row headerRow = new Row { Style = "row-hdr" };
            table.Rows.Add(headerRow);

            table.Columns.Add(new Column { Style = "col-date" });
            Cell dateCell = new Cell { Text = PlgPhrases.DateCell, Style = "cell-hdr" };
            headerRow.Cells.Add(dateCell);

            // columns
            string columnStyle = ElemStyles.SelectStyle(new string[] { "col-def", dataItem.ColumnStyle });
            for (int j = 0; j < 24; j++)
            {
                table.Columns.Add(new Column { Style = columnStyle });
                Cell hourCell = new Cell { Text = HourToStr(j), Style = "cell-hdr" };
                headerRow.Cells.Add(hourCell);
            }

            // header of totals
            foreach (AggregateFunc aggrFunc in Enum.GetValues(typeof(AggregateFunc)))
            {
                // Only aggregates enabled for the data item get a column.
                if (dataItem.AggrOptions.GetOption(aggrFunc))
                {
                    table.Columns.Add(new Column { Style = "col-tot" });
                    Cell totCell = new Cell { Text = GetTotalHeaderText(aggrFunc), Style = "cell-hdr" };
                    headerRow.Cells.Add(totCell);
                }
            }
        }

        /// <summary>
        /// Adds table data row to the report.
        /// </summary>
        protected void AddDataRow(Table table, DateTime curDate, int startHour, int endHour, 
            SectionConfig.DataItem dataItem, DocContext docContext, SectionContext sectionContext)
        {
            Row dataRow = new Row { Style = "row-def" };
            table.Rows.Add(dataRow);
            Cell dateCell = new Cell { Text = Scada.Localization.ToLocalizedDateString(curDate), Style = "cell-data-hdr" };
            dataRow.Cells.Add(dateCell);

            // The day's hour table is fetched once and shared by all 24 cells of the row.
            SrezTableLight hourTable = docContext.GetHourTable(curDate, dataAccess);
            bool invarNum = docContext.BuildOptions.InvariantNumbers;
            Scada.Data.Models.InCnlProps cnlProps = sectionContext.CnlProps;
            TotalData rowTotal = new TotalData();          
            // A local copy of the cache is used in the loop and written back at the end, so the
            // next day's row continues the Diff or DiffNext chain from hour 23 of this one.
            double cachedCnlVal = sectionContext.CachedCnlVal;
            string cellStyle = string.IsNullOrEmpty(dataItem.CellStyle) ? "cell-data" : dataItem.CellStyle;

            for (int hour = 0; hour < 24; hour++)
            {
                TotalData colTotal = sectionContext.ColTotals[hour];
                Cell dataCell = new Cell { Style = cellStyle };

                // Hours before startHour on the first day or after endHour on the last day get an
                // empty cell and leave the totals and cached value untouched.
                if (startHour <= hour && hour <= endHour)
                {
                    // DiffNext at hour 23 needs hour 0 of the following day, which is in the next
                    // day's hour table; for earlier hours the next hour is in the same table.
                    SrezTableLight nextHourTable = hour < 23
                        ? hourTable
                        : docContext.GetHourTable(curDate.AddDays(1), dataAccess);

                    SetCellData(dataCell, dataItem, cnlProps, colTotal, rowTotal, ref cachedCnlVal,
                        hourTable, nextHourTable, curDate, hour, invarNum);
                }

                dataRow.Cells.Add(dataCell);
            }

            // totals
            int itemIndex = 0;
            // Row totals come from rowTotal, which only holds the defined values of this row.
            foreach (AggregateFunc aggrFunc in Enum.GetValues(typeof(AggregateFunc)))
            {
                if (dataItem.AggrOptions.GetOption(aggrFunc))
                {
                    Cell totalCell = new Cell { Style = "cell-tot" };
                    dataRow.Cells.Add(totalCell);

                    switch (aggrFunc)
                    {
                        case AggregateFunc.Sum:
                            SetSumCellData(totalCell, rowTotal, cnlProps, invarNum);
                            break;
                        case AggregateFunc.Avg:
                            SetAvgCellData(totalCell, rowTotal, cnlProps, invarNum);
                            break;
                        case AggregateFunc.Min:
                            SetMinCellData(totalCell, rowTotal, cnlProps, invarNum);
                            break;
                        case AggregateFunc.Max:
                            SetMaxCellData(totalCell, rowTotal, cnlProps, invarNum);
                            break;
                    }

                    // The range covers the 24 hour cells to the left and skips total cells already
                    // added in this row: the first total cell uses columns -24 to -1, the second
                    // -25 to -2.
                    totalCell.Formula = GetRowTotalFormula(aggrFunc, -(24 + itemIndex), -(itemIndex + 1));
                    itemIndex++;
                }
            }

            // Saving the cache and counting the row are needed by the next AddDataRow and by the
            // total-row formulas.
            sectionContext.CachedCnlVal = cachedCnlVal;
            sectionContext.DataRowCnt++;
        }

        /// <summary>
        /// Adds table total row to the report.
        /// </summary>
        protected void AddTotalRow(Table table, 
            SectionConfig.DataItem dataItem, DocContext docContext, SectionContext sectionContext, 
            AggregateFunc aggrFunc, int totalRowCnt)
        {
            Row totalRow = new Row { Style = "row-tot" };
            table.Rows.Add(totalRow);
            Cell hdrCell = new Cell { Text = GetTotalHeaderText(aggrFunc), Style = "cell-tot-hdr" };
            totalRow.Cells.Add(hdrCell);

            bool invarNum = docContext.BuildOptions.InvariantNumbers;
            Scada.Data.Models.InCnlProps cnlProps = sectionContext.CnlProps;
            // With 3 data rows, the first total row (totalRowCnt 0) covers rows -3 to -1 and the
            // second covers -4 to -2, skipping total rows already above it; the header row is not
            // counted.
            string colFormula = GetColumnTotalFormula(aggrFunc, 
                -(sectionContext.DataRowCnt + totalRowCnt), -(totalRowCnt + 1));

            for (int hour = 0; hour < 24; hour++)
            {
                Cell totCell = new Cell { Style = "cell-tot" };
                totalRow.Cells.Add(totCell);
                TotalData totals = sectionContext.ColTotals[hour];
                // The formula is relative, so the same text fits every hour column, while the
                // shown value comes from that hour's column totals.
                totCell.Formula = colFormula;

                if (aggrFunc == AggregateFunc.Sum)
                    SetSumCellData(totCell, totals, cnlProps, invarNum);
                else if (aggrFunc == AggregateFunc.Avg)
                    SetAvgCellData(totCell, totals, cnlProps, invarNum);
                else if (aggrFunc == AggregateFunc.Min)
                    SetMinCellData(totCell, totals, cnlProps, invarNum);
                else if (aggrFunc == AggregateFunc.Max)
                    SetMaxCellData(totCell, totals, cnlProps, invarNum);
            }

            // Total rows leave the row-total area blank, with one empty cell per enabled aggregate
            // so the row is as wide as the header.
            AddEmptyTotalCells(totalRow, dataItem);
        }

        /// <summary>
        /// Formats the specified hour.
        /// </summary>
        protected string HourToStr(int hour)
        {
            // DateTime.MinValue plus the hour gives a plain time of day, and "t" is the culture's
            // short time pattern, so hour 13 may show as 13:00 or 1:00 PM.
            DateTime time = DateTime.MinValue.AddHours(hour);
            return time.ToString("t", Scada.Localization.Culture);
        }

        /// <summary>
        /// Sets the cell data in accordance with the report item configuration.
        /// </summary>
        protected void SetCellData(Cell cell, SectionConfig.DataItem dataItemConfig, Scada.Data.Models.InCnlProps cnlProps, TotalData colTotal,
            TotalData rowTotal, ref double cachedCnlVal, SrezTableLight hourTable, SrezTableLight nextHourTable, DateTime date, int hour, bool invarNum)
        {
            int cnlNum = dataItemConfig.CnlNum;
            DateTime dateTime = date.AddHours(hour);

            // Totals are updated only through IncTotals, which skips values whose status is not
            // positive.
            switch (dataItemConfig.CalcType)
            {
                // Reads only this hour's table, without falling back to neighbouring hours; an
                // undefined value is still formatted with its status.
                case SectionConfig.CalcType.Val:
                    // исходное значение
                    var cnlData = GetCnlData(hourTable, dateTime, cnlNum);
                    SetCellData(cell, cnlData, cnlProps, invarNum);
                    colTotal.IncTotals(cnlData);
                    rowTotal.IncTotals(cnlData);
                    break;

                case SectionConfig.CalcType.Diff:
                    // разность значений за текущий и предыдущий часы
                    cnlData = GetCnlData(hourTable, dateTime, cnlNum);
                    double val = cnlData.Val;
                    int stat = cnlData.Stat;
                    bool valDefined = stat > 0;

                    if (valDefined && !double.IsNaN(cachedCnlVal))
                    {
                        // отображается разница между кэшированным значением, которое является значением за предыдущий час
                        // или NaN, и текущим значением; 
                        // полученная разница используется только в том случае, если значение текущего часа определено
                        double diff = val - cachedCnlVal;
                        // Example: hour 4 read 100 and hour 5 reads 120, so the hour 5 cell shows
                        // 20 with the status of hour 5.
                        SetCellData(cell, diff, stat, cnlProps, invarNum);
                        colTotal.IncTotals(diff, stat);
                        rowTotal.IncTotals(diff, stat);
                    }
                    else
                    {
                        cell.Text = "---";
                    }

                    // кэширование значения текущего часа, если оно определено;
                    // использование NaN, если значение текущего часа не определено, для исключения получения разницы с предыдущим часом
                    cachedCnlVal = valDefined ? val : double.NaN;
                    break;

                // The cell for hour h shows value(h+1) minus value(h) with the status of hour h+1;
                // value(h) usually comes from the cache set by the previous cell, and the table is
                // read only when that cache is NaN.
                case SectionConfig.CalcType.DiffNext:
                    // разность значений текущего и следующего часов

                    // рассчитывается значение текущего часа при отсутствии кэшированного значения
                    double currentVal = cachedCnlVal;
                    bool currentValDefined = !double.IsNaN(currentVal);

                    if (!currentValDefined)
                    {
                        cnlData = GetCnlData(hourTable, dateTime, cnlNum);
                        currentVal = cnlData.Val;
                        currentValDefined = cnlData.Stat > 0;
                    }

                    // рассчитывается разница на основе значений разных часовых таблиц
                    cnlData = GetCnlData(nextHourTable, dateTime.AddHours(1.0), cnlNum);
                    double nextVal = cnlData.Val;
                    int nextStat = cnlData.Stat;
                    bool nextValDefined = nextStat > 0;

                    // Example: hour 10 is 50 and hour 11 is 65, so the hour 10 cell shows 15, and
                    // the hour 11 cell then reuses 65 from the cache.
                    if (currentValDefined && nextValDefined)
                    {
                        double diff = nextVal - currentVal;
                        SetCellData(cell, diff, nextStat, cnlProps, invarNum);
                        colTotal.IncTotals(diff, nextStat);
                        rowTotal.IncTotals(diff, nextStat);
                    }
                    else
                    {
                        cell.Text = "---";
                    }

                    // кэширование значения следующего часа, если оно определено
                    cachedCnlVal = nextValDefined ? nextVal : double.NaN;
                    break;

                default:
                    // Any other calculation type adds nothing to the totals and leaves the cache
                    // unchanged.
                    cell.Text = PlgPhrases.CellNotSupported;
                    break;
            }
        }

        /// <summary>
        /// Adds empty cells for row and column totals.
        /// </summary>
        protected void AddEmptyTotalCells(Row totRow, SectionConfig.DataItem dataItem)
        {
            foreach (AggregateFunc aggrFunc in Enum.GetValues(typeof(AggregateFunc)))
            {
                if (dataItem.AggrOptions.GetOption(aggrFunc))
                {
                    totRow.Cells.Add(new Cell { Style = "cell-tot" });
                }
            }
        }


        /// <summary>
        /// Generates the section using the specified configuration.
        /// </summary>
        public Section GenerateSection(
            TimeTimeSectionConfig sectionConfig, DocContext docContext)
        {
            Section section = new Section();
            SectionContext sectionContext = new SectionContext();
            SectionConfig.DataItem dataItem = sectionConfig.DataItem;
            // Init has to run before the header and rows because the rows read the channel
            // properties and column totals.
            sectionContext.Init(dataItem, dataAccess);
            Table table = section.Table;

            // header
            AddHeader(table, dataItem);

            // data rows
            DateTime startDate = docContext.WorkStartDT.Date;
            DateTime endDate = docContext.WorkEndDT.Date;
            DateTime curDate;

            for (curDate = startDate; curDate <= endDate; curDate = curDate.AddDays(1))
            {
                // Example: a period from 08:00 on one day to 17:00 on the next gives two rows, the
                // first covering hours 8 to 23 (9 to 23 with SkipFirstHour) and the second hours 0
                // to 17.
                int startHour = (curDate == startDate) ? 
                    docContext.WorkStartDT.Hour + (sectionConfig.TimeTimeSectionOpt.SkipFirstHour ? 1 : 0) : 0;
                int endHour = (curDate == endDate) ? docContext.WorkEndDT.Hour : 23;
                AddDataRow(table, curDate, startHour, endHour, dataItem, docContext, sectionContext);
            }

            // total rows
            int itemIndex = 0;
            // Total rows follow all data rows and are numbered by itemIndex so each formula can
            // skip the total rows above it.
            foreach (AggregateFunc aggrFunc in Enum.GetValues(typeof(AggregateFunc)))
            {
                if (dataItem.AggrOptions.GetOption(aggrFunc))
                {
                    AddTotalRow(table, dataItem, docContext, sectionContext, aggrFunc, itemIndex++);
                }
            }

            return section;
        }
    }
}
