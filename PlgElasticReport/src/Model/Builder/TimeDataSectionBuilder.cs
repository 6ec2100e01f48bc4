/*
 * Builds a report section whose rows are time points of the work period and whose columns come
 * from the section's column groups. GenerateSection prepares a SectionContext from the groups and
 * adds the header. It then walks the time points through a delegate from CreateTimePointFunc,
 * adding one data row per point together with the following point. Last, it appends one total row
 * for each aggregate function enabled in the section statistics. The ColumnTag on each column
 * carries state from one row to the next, such as the cached channel value used by Diff and
 * DiffNext and the running totals. Rows must therefore be added in time order.
 */
using Scada.Client;
using Scada.Data.Tables;
using Scada.Web.Plugins.ElasticReport.Config;
using Scada.Web.Plugins.ElasticReport.Model.Document;
using System;

namespace Scada.Web.Plugins.ElasticReport.Model.Builder
{
    /// <summary>
    /// The class represents a section builder which handles table rows are grouped by time.
    /// <para>Класс, представляющий построитель раздела, обрабатывающего строки таблицы, сгруппированые по времени.</para>
    /// </summary>
    internal class TimeDataSectionBuilder : XDataSectionBuilder
    {
        /// <summary>
        /// Protected constructor
        /// <para>Защищённый конструктор</para>
        /// </summary>
        protected TimeDataSectionBuilder()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// <para>Конструктор</para>
        /// </summary>
        public TimeDataSectionBuilder(DataAccess dataAccess)
            : base(dataAccess)
        {
        }


        /// <summary>
        /// Добавить заголовок
        /// </summary>
        protected void AddHeader(Table table, TimeDataSectionConfig sectionConfig, SectionContext sectionContext)
        {
            // The date column always comes first. The time column is added only when
            // TimeColumnExists is set, which GenerateSection does for Hour detailing.
            table.Columns.Add(new Column { Style = "col-date" });
            Cell dateCell1 = new Cell { Text = PlgPhrases.DateCell, Style = "cell-hdr" };
            Cell timeCell1 = null;

            if (sectionContext.TimeColumnExists)
            {
                table.Columns.Add(new Column { Style = "col-time" });
                timeCell1 = new Cell { Text = PlgPhrases.TimeCell, Style = "cell-hdr" };
            }

            // With column groups present the header takes two rows. The date and time cells span
            // both rows, and the group overload of GenerateHeader fills the rest of both rows.
            if (sectionConfig.Stats.ColumnGroupsPresent)
            {
                Row row1 = new Row { Style = "row-hdr" };
                Row row2 = new Row { Style = "row-hdr" };
                table.Rows.Add(row1);
                table.Rows.Add(row2);

                dateCell1.RowSpan = 2;
                row1.Cells.Add(dateCell1);

                if (timeCell1 != null)
                {
                    timeCell1.RowSpan = 2;
                    row1.Cells.Add(timeCell1);
                }

                GenerateHeader(table, row1, row2, sectionConfig.ColumnGroups);
            }
            else
            {
                // Without groups a single header row is built from the flat list of column
                // configs.
                Row row = new Row { Style = "row-hdr" };
                table.Rows.Add(row);
                row.Cells.Add(dateCell1);

                if (timeCell1 != null)
                    row.Cells.Add(timeCell1);

                GenerateHeader(table, row, sectionContext.ColumnConfigs);
            }
        }

        /// <summary>
        /// Добавить строку данных
        /// </summary>
        protected void AddDataRow(Table table, DateTime curDT, DateTime nextDT,
            TimeDataSectionConfig sectionConfig, DocContext docContext, SectionContext sectionContext)
        {
            // создание ячеек
            Row row = new Row { Style = "row-def" };
            table.Rows.Add(row);

            Cell dateCell = new Cell { Text = Localization.ToLocalizedDateString(curDT), Style = "cell-data-hdr" };
            row.Cells.Add(dateCell);

            if (sectionContext.TimeColumnExists)
            {
                Cell timeCell = new Cell { Text = Localization.ToLocalizedTimeString(curDT), Style = "cell-data-hdr" };
                row.Cells.Add(timeCell);
            }

            // Tables are loaded around both curDT and nextDT so that DiffNext can read the value
            // at the following time point. Both use the section's time detailing.
            NeighbourTables curTables = new NeighbourTables();
            NeighbourTables nextTables = new NeighbourTables();
            curTables.Init(curDT, sectionConfig.TimeDataSectionOpt.TimeDetailing, docContext, dataAccess);
            nextTables.Init(nextDT, sectionConfig.TimeDataSectionOpt.TimeDetailing, docContext, dataAccess);

            bool invarNum = docContext.BuildOptions.InvariantNumbers;

            foreach (TimeDataSectionConfig.Column column in sectionContext.ColumnConfigs)
            {
                // The ColumnTag is shared by every row of the section, so its cached value and
                // totals build up as rows are added.
                ColumnTag columnTag = column.GetTag<ColumnTag>();
                // The base style "cell-data" is passed together with the column's configured cell
                // style.
                string cellStyle = ElemStyles.SelectStyle("cell-data", columnTag.CellStyle);
                Cell cell = new Cell { Style = cellStyle };
                SetCellData(cell, column, curTables, nextTables, curDT, nextDT, invarNum);
                row.Cells.Add(cell);
            }

            // учёт статистики
            sectionContext.DataRowCnt++;
        }

        /// <summary>
        /// Set the cell data
        /// </summary>
        protected void SetCellData(Cell cell, TimeDataSectionConfig.Column columnConfig,
            NeighbourTables curTables, NeighbourTables nextTables, DateTime curDT, DateTime nextDT, bool invarNum)
        {
            ColumnTag columnTag = columnConfig.GetTag<ColumnTag>();
            int cnlNum = columnConfig.CnlNum;

            // вычисление значения ячейки
            switch (columnConfig.CalcType)
            {
                // The value at curDT is written to the cell and added to the column totals.
                case SectionConfig.CalcType.Val:
                    SrezTableLight.CnlData cnlData = GetCnlData(curTables, curDT, cnlNum);
                    SetCellData(cell, cnlData, columnTag.CnlProps, invarNum);
                    columnTag.IncTotals(cnlData);
                    break;
                // The change since the previous row is the current value minus the value cached by
                // the previous row. For example, a cache of 100 and a current value of 130 gives
                // 30, which is also added to the totals.
                case SectionConfig.CalcType.Diff:
                {
                        cnlData = GetCnlData(curTables, curDT, cnlNum);
                        double val = cnlData.Val;
                        int stat = cnlData.Stat;
                        // A status above zero counts as a loaded value. A zero status, or a NaN
                        // cache, makes the cell "---".
                        bool valLoaded = stat > 0;
                        if (valLoaded && !double.IsNaN(columnTag.CachedCnlVal))
                        {
                            // вычисление приращения
                            double diff = val - columnTag.CachedCnlVal;
                            SetCellData(cell, diff, stat, columnTag.CnlProps, invarNum);
                            columnTag.IncTotals(diff, stat);
                        }
                        else
                        {
                            cell.Text = "---";
                        }
                        // The cache is set to NaN when the value is missing, so one gap also
                        // blanks the difference in the next row.
                        columnTag.CachedCnlVal = valLoaded ? val : double.NaN;
                        break;
                    }
                // The next value minus the current one. The current value normally comes from the
                // cache, which the previous row set to its next value, so it is read again only
                // when the cache is NaN. For example, 50 now and 65 next gives 15, stored with the
                // next point's status.
                case SectionConfig.CalcType.DiffNext:
                {
                    double curVal = columnTag.CachedCnlVal;
                    bool curValLoaded = !double.IsNaN(curVal);
                    if (!curValLoaded)
                    {
                        cnlData = GetCnlData(curTables, curDT, cnlNum);
                        curVal = cnlData.Val;
                        curValLoaded = cnlData.Stat > 0;
                    }

                    SrezTableLight.CnlData nextCnlData = GetCnlData(nextTables, nextDT, cnlNum);
                    double nextVal = nextCnlData.Val;
                    int nextStat = nextCnlData.Stat;
                    bool nextValLoaded = nextStat > 0;
                    if (curValLoaded && nextValLoaded)
                    {
                        double diff = nextVal - curVal;
                        SetCellData(cell, diff, nextStat, columnTag.CnlProps, invarNum);
                        columnTag.IncTotals(diff, nextStat);
                    }
                    else
                    {
                        cell.Text = "---";
                    }

                    // The next value is cached so the following row can use it as its current
                    // value.
                    columnTag.CachedCnlVal = nextValLoaded ? nextVal : double.NaN;
                    break;
                }
                // The constant text is copied as is, and IsNumber comes from the tag so that
                // numeric constants can be treated as numbers.
                case SectionConfig.CalcType.Const:
                    cell.Text = columnConfig.Value;
                    cell.IsNumber = columnTag.ConstIsNumber;
                    break;
                // Only the formula is set and the text is left untouched.
                case SectionConfig.CalcType.Formula:
                    cell.Formula = columnConfig.Value;
                    break;
                // FirstVal, LastVal, Now and Undefined are not computed here and show the
                // not-supported phrase.
                default:
                    cell.Text = PlgPhrases.CellNotSupported;
                    break;
            }
        }

        /// <summary>
        /// Delegate that returns the time point of a data row with the specified index
        /// </summary>
        protected delegate DateTime GetTimePointDelegate(DateTime workStartDT, DateTime workEndDT, int dataRowInd);

        /// <summary>
        /// Create function that returns the time point of a data row
        /// </summary>
        protected GetTimePointDelegate CreateTimePointFunc(TimeDataSectionConfig.TimeDetailing timeDetailing)
        {
            // The delegate maps a row index to its time point. Hour, Day and Month add that many
            // units to the work start, so for Day with a start on the 1st, index 3 gives the 4th.
            // AddMonths follows calendar month lengths.
            switch (timeDetailing)
            {
                case TimeDataSectionConfig.TimeDetailing.Hour:
                    return (workStartDT, workEndDT, dataRowInd) =>
                        {
                            return workStartDT.AddHours(dataRowInd);
                        };
                case TimeDataSectionConfig.TimeDetailing.Day:
                    return (workStartDT, workEndDT, dataRowInd) =>
                        {
                            return workStartDT.AddDays(dataRowInd);
                        };
                case TimeDataSectionConfig.TimeDetailing.Month:
                    return (workStartDT, workEndDT, dataRowInd) =>
                    {
                        return workStartDT.AddMonths(dataRowInd);
                    };
                // Index 0 gives the start and 1 gives the end; any other index gives
                // DateTime.MaxValue. MaxValue is after workEndDT, so the loop in GenerateSection
                // stops after the end row. Without skipping this gives two rows, start and end;
                // with SkipFirstRow it gives only the end row.
                case TimeDataSectionConfig.TimeDetailing.BeginEnd:
                    return (workStartDT, workEndDT, dataRowInd) =>
                        {
                            switch (dataRowInd)
                            {
                                case 0:
                                    return workStartDT;
                                case 1:
                                    return workEndDT;
                                default:
                                    return DateTime.MaxValue;
                            }
                        };
                // Any other detailing value throws.
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Generate the section based on the section config
        /// </summary>
        public Section GenerateSection(TimeDataSectionConfig sectionConfig, DocContext docContext)
        {
            Section section = new Section();
            SectionContext sectionContext = new SectionContext();
            sectionContext.Init(sectionConfig.ColumnGroups, dataAccess);
            TimeDataSectionConfig.TimeDetailing timeDetailing = sectionConfig.TimeDataSectionOpt.TimeDetailing;
            sectionContext.TimeColumnExists = timeDetailing == TimeDataSectionConfig.TimeDetailing.Hour;

            // With no columns the section is returned with no header or rows.
            if (sectionContext.ColumnCnt > 0)
            {
                Table table = section.Table;

                AddHeader(table, sectionConfig, sectionContext);

                // add data rows
                GetTimePointDelegate getTimePointFunc = CreateTimePointFunc(timeDetailing);
                DateTime workStartDT = docContext.WorkStartDT;
                DateTime workEndDT = docContext.WorkEndDT;
                int dataRowInd = 0;
                // SkipFirstRow moves the index to 1, so the first row starts at the second time
                // point.
                DateTime dataRow1DT = sectionConfig.TimeDataSectionOpt.SkipFirstRow
                    ? getTimePointFunc(workStartDT, workEndDT, ++dataRowInd) : workStartDT;
                DateTime dataRow2DT;

                // workEndDT is included, and each row receives its successor time as nextDT. For
                // example, with Hour detailing from 00:00 to 03:00 there are four rows (00, 01,
                // 02, 03), and the last one gets 04:00 as its next time.
                while (dataRow1DT <= workEndDT)
                {
                    dataRow2DT = getTimePointFunc(workStartDT, workEndDT, ++dataRowInd);
                    AddDataRow(table, dataRow1DT, dataRow2DT, sectionConfig, docContext, sectionContext);
                    dataRow1DT = dataRow2DT;
                }

                // add statistics rows
                int rowInd = 0;
                // The functions are visited in enum declaration order. Only those enabled in the
                // options merged from all columns add a row, and rowInd counts the rows added so
                // far.
                foreach (AggregateFunc aggrFunc in Enum.GetValues(typeof(AggregateFunc)))
                {
                    if (sectionConfig.Stats.AggrOptions.GetOption(aggrFunc))
                        AddTotalRow(table, docContext, sectionContext, aggrFunc, rowInd++);
                }
            }

            return section;
        }
    }
}
