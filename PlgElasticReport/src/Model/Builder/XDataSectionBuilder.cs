/*
 * Shared base for sections whose data columns come from configured column groups.
 * SectionContext.Init flattens the groups into one column list and stores a ColumnTag, built from
 * each column and its group, in that column's Tag. GetColumnStyle and AddTotalRow later read the
 * tag, so Init must run first. GenerateHeader writes either one header row from a flat column list
 * or two rows from groups. AddTotalRow appends one total row per aggregate below the data rows and
 * fills only columns that enable that aggregate.
 */
using Scada.Data.Tables;
using Scada.Web.Plugins.ElasticReport.Config;
using Scada.Web.Plugins.ElasticReport.Model.Document;
using System.Collections.Generic;

namespace Scada.Web.Plugins.ElasticReport.Model.Builder
{
    /// <summary>
    /// Base generator for sections with columns depending on configuration.
    /// </summary>
    internal abstract class XDataSectionBuilder : SectionBuilder
    {
        /// <summary>
        /// Generation context related to the section.
        /// </summary>
        protected class SectionContext
        {
            /// <summary>
            /// Columns in group order; this order fixes the cell order of total rows.
            /// </summary>
            public List<TimeDataSectionConfig.Column> ColumnConfigs;
            /// <summary>
            /// AddTotalRow uses it to build the column formulas, so it must equal the number of
            /// data rows added before the total rows.
            /// </summary>
            public int DataRowCnt;
            /// <summary>
            /// When true, AddTotalRow adds a blank cell after the header cell so total cells line
            /// up with data columns that follow a time column.
            /// </summary>
            public bool TimeColumnExists;

            public SectionContext()
            {
                ColumnConfigs = null;
                DataRowCnt = 0;
                TimeColumnExists = false;
            }

            public int ColumnCnt
            {
                get
                {
                    // Zero until Init has built the list.
                    return ColumnConfigs == null ? 0 : ColumnConfigs.Count;
                }
            }

            public void Init(List<TimeDataSectionConfig.ColumnGroup> columnGroups, Scada.Client.DataAccess dataAccess)
            {
                ColumnConfigs = new List<TimeDataSectionConfig.Column>();

                foreach (TimeDataSectionConfig.ColumnGroup columnGroup in columnGroups)
                {
                    foreach (TimeDataSectionConfig.Column columnConfig in columnGroup.Columns)
                    {
                        ColumnTag columnTag = new ColumnTag();
                        columnTag.Init(columnConfig, columnGroup, dataAccess);
                        // The tag is kept on the configuration object itself, so header and total
                        // generation reach it through the column; calling Init again replaces the
                        // tags.
                        columnConfig.Tag = columnTag;
                        ColumnConfigs.Add(columnConfig);
                    }
                }
            }
        }


        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        protected XDataSectionBuilder()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public XDataSectionBuilder(Scada.Client.DataAccess dataAccess)
            : base(dataAccess)
        {
        }


        /// <summary>
        /// Gets the column style.
        /// </summary>
        private string GetColumnStyle(TimeDataSectionConfig.Column columnConfig)
        {
            // Uses the style held by the tag built in Init, falling back to col-def when it is
            // empty.
            ColumnTag columnTag = columnConfig.GetTag<ColumnTag>();

            if (!string.IsNullOrEmpty(columnTag.ColumnStyle))
            {
                return columnTag.ColumnStyle;
            }
            else
            {
                return "col-def";
            }
        }

        /// <summary>
        /// Generates the table header using the specified configuration.
        /// </summary>
        protected void GenerateHeader(Table table, Row hdrRow1, Row hdrRow2, 
            List<TimeDataSectionConfig.ColumnGroup> columnGroups)
        {
            // Indexes continue after cells the caller already placed in the first header row.
            int cellIndex = hdrRow1.Cells.Count;

            foreach (TimeDataSectionConfig.ColumnGroup columnGroup in columnGroups)
            {
                int columnCnt = columnGroup.Columns.Count;

                // A group without columns adds no table column and no header cell.
                if (columnCnt > 0)
                {
                    // An unnamed group has no caption: each column name spans both header rows, so
                    // the second row gets no cell for it.
                    if (string.IsNullOrEmpty(columnGroup.Name))
                    {
                        // объединение ячеек таблицы за две строки
                        foreach (TimeDataSectionConfig.Column columnConfig in columnGroup.Columns)
                        {
                            table.Columns.Add(new Column { Style = GetColumnStyle(columnConfig) });
                            Cell hdrCell = new Cell { Text = columnConfig.Name, RowSpan = 2, Index = cellIndex, Style = "cell-hdr" };
                            hdrRow1.Cells.Add(hdrCell);
                            cellIndex++;
                        }
                    }
                    else
                    {
                        // формирование группы ячеек шириной в соответствии с числом колонок
                        Cell hdrCell1 = new Cell { Text = columnGroup.Name, Index = cellIndex, Style = "cell-hdr" };

                        // A single-column group keeps the default span.
                        if (columnCnt > 1)
                            hdrCell1.ColSpan = columnCnt;

                        hdrRow1.Cells.Add(hdrCell1);

                        foreach (TimeDataSectionConfig.Column columnConfig in columnGroup.Columns)
                        {
                            table.Columns.Add(new Column { Style = GetColumnStyle(columnConfig) });
                            // Example: with one cell already in row 1, an unnamed group of two
                            // columns takes indexes 1 and 2, and a named group of three then gets
                            // a caption at index 3 spanning three columns and names at 3, 4 and 5
                            // in row 2, which has no cells under the row-spanning ones.
                            Cell hdrCell2 = new Cell { Text = columnConfig.Name, Index = cellIndex, Style = "cell-hdr" };
                            hdrRow2.Cells.Add(hdrCell2);
                            cellIndex++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Generates the table header using the specified configuration.
        /// </summary>
        protected void GenerateHeader(Table table, Row hdrRow, List<TimeDataSectionConfig.Column> columns)
        {
            // One header cell and one table column per column, with no groups or spans.
            foreach (TimeDataSectionConfig.Column columnConfig in columns)
            {
                table.Columns.Add(new Column { Style = GetColumnStyle(columnConfig) });
                Cell hdrCell = new Cell { Text = columnConfig.Name, Style = "cell-hdr" };
                hdrRow.Cells.Add(hdrCell);
            }
        }

        /// <summary>
        /// Generates the aggregate row.
        /// </summary>
        protected void AddTotalRow(Table table, DocContext docContext, SectionContext sectionContext, 
            AggregateFunc aggregateFunc, int totalRowCnt)
        {
            Row totalRow = new Row { Style = "row-tot" };
            table.Rows.Add(totalRow);
            Cell hdrCell = new Cell { Text = GetTotalHeaderText(aggregateFunc), Style = "cell-tot-hdr" };
            totalRow.Cells.Add(hdrCell);

            if (sectionContext.TimeColumnExists)
                totalRow.Cells.Add(new Cell { Style = "cell-tot-hdr" });

            bool invarNum = docContext.BuildOptions.InvariantNumbers;
            // Same relative range as the other builders: with 4 data rows, the first total row
            // covers rows -4 to -1 and the second -5 to -2.
            string colFormula = GetColumnTotalFormula(aggregateFunc, 
                -(sectionContext.DataRowCnt + totalRowCnt), -(totalRowCnt + 1));

            foreach (TimeDataSectionConfig.Column columnConfig in sectionContext.ColumnConfigs)
            {
                Cell totCell = new Cell { Style = "cell-tot" };
                totalRow.Cells.Add(totCell);
                ColumnTag columnTag = columnConfig.GetTag<ColumnTag>();

                // A column gets a value and formula only when it enables this row's aggregate,
                // otherwise its cell stays blank so later columns keep their positions; the column
                // tag supplies the accumulated totals.
                if (aggregateFunc == AggregateFunc.Sum && columnConfig.AggrOptions.CalcSum)
                {
                    SetSumCellData(totCell, columnTag, columnTag.CnlProps, invarNum);
                    totCell.Formula = colFormula;
                }
                else if (aggregateFunc == AggregateFunc.Avg && columnConfig.AggrOptions.CalcAvg)
                {
                    SetAvgCellData(totCell, columnTag, columnTag.CnlProps, invarNum);
                    totCell.Formula = colFormula;
                }
                else if (aggregateFunc == AggregateFunc.Min && columnConfig.AggrOptions.CalcMin)
                {
                    SetMinCellData(totCell, columnTag, columnTag.CnlProps, invarNum);
                    totCell.Formula = colFormula;
                }
                else if (aggregateFunc == AggregateFunc.Max && columnConfig.AggrOptions.CalcMax)
                {
                    SetMaxCellData(totCell, columnTag, columnTag.CnlProps, invarNum);
                    totCell.Formula = colFormula;
                }
            }
        }
    }
}
