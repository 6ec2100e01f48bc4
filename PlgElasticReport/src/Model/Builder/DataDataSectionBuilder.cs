/*
 * Builds a table section where each row lists its own cells, and each cell takes one channel's
 * current value, its value at the start or end of the work period, the difference of those two, a
 * constant, a formula or the generation time. GenerateSection sets up the section context from the
 * column groups and loads the edge hour tables once, then adds the header and each row group in
 * config order. Each group resets the per-column ColumnTag totals, adds its rows while
 * channel-based cells feed those totals, and then appends total rows. A section with no columns is
 * returned with an empty table.
 */
using Scada.Data.Tables;
using Scada.Web.Plugins.ElasticReport.Config;
using Scada.Web.Plugins.ElasticReport.Model.Document;
using System;

namespace Scada.Web.Plugins.ElasticReport.Model.Builder
{
    /// <summary>
    /// Builds elements of the data-data section.
    /// <para>Строит элементы раздела данные-данные.</para>
    /// </summary>
    internal class DataDataSectionBuilder : XDataSectionBuilder
    {
        /// <summary>
        /// Represents the section context.
        /// <para>Представляет контекст раздела.</para>
        /// </summary>
        protected class SectionContext : XDataSectionBuilder.SectionContext
        {
            /// <summary>
            /// The edge tables.
            /// </summary>
            public EdgeTables EdgeHourTables;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            public SectionContext()
            {
                // Starts empty; GenerateSection fills it through Init before any cell reads it,
                // and every cell of the section then shares the same first and last hour tables.
                EdgeHourTables = new EdgeTables();
            }
        }


        /// <summary>
        /// Initializes a new instance of the class used for inheriting.
        /// </summary>
        protected DataDataSectionBuilder()
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public DataDataSectionBuilder(Scada.Client.DataAccess dataAccess) : base(dataAccess)
        {
        }


        /// <summary>
        /// Adds a header of the specified table.
        /// </summary>
        protected void AddHeader(Table table, DataDataSectionConfig sectionConfig, SectionContext sectionContext)
        {
            // Stays null when the section has no row names, and both header branches test it, so a
            // caption header cell exists only when AddHeader has added the caption column.
            Cell rowNameHdr = null;

            // add a column for a name of a data row
            if (sectionConfig.Stats.RowNamesPresent)
            {
                // The caption column is added before any data column, matching AddDataRow, which
                // puts the caption cell first in each row.
                table.Columns.Add(new Column { Style = "col-cap" });
                rowNameHdr = new Cell { Text = PlgPhrases.CaptionCell, Style = "cell-hdr" };
            }

            // With column groups the header takes two rows, and GenerateHeader receives both of
            // them; otherwise one row is built from the flat ColumnConfigs list.
            if (sectionConfig.Stats.ColumnGroupsPresent)
            {
                // add header rows and all columns
                Row headerRow1 = new Row { Style = "row-hdr" };
                Row headerRow2 = new Row { Style = "row-hdr" };
                table.Rows.Add(headerRow1);
                table.Rows.Add(headerRow2);

                if (rowNameHdr != null)
                {
                    // The caption header spans both header rows and is placed in the first one
                    // only, so the second row holds no cell under it and its data headers stay
                    // aligned.
                    rowNameHdr.RowSpan = 2;
                    headerRow1.Cells.Add(rowNameHdr);
                }

                GenerateHeader(table, headerRow1, headerRow2, sectionConfig.ColumnGroups);
            }
            else
            {
                // add header row and all columns
                Row headerRow = new Row { Style = "row-hdr" };
                table.Rows.Add(headerRow);

                if (rowNameHdr != null)
                    headerRow.Cells.Add(rowNameHdr);

                GenerateHeader(table, headerRow, sectionContext.ColumnConfigs);
            }
        }

        /// <summary>
        /// Adds a data group.
        /// </summary>
        protected void AddDataRowGroup(Table table, DataDataSectionConfig sectionConfig,
            DataDataSectionConfig.RowGroup rowGroupConfig, DocContext docContext, SectionContext sectionContext)
        {
            // add header
            if (!string.IsNullOrEmpty(rowGroupConfig.Name))
            {
                // The group header is one cell across the whole width: for example, 5 data columns
                // plus a caption column give ColSpan 6.
                Row headerRow = new Row { Style = "row-gr-hdr" };
                table.Rows.Add(headerRow);
                Cell headerCell = new Cell
                {
                    Text = rowGroupConfig.Name,
                    ColSpan = sectionContext.ColumnCnt + (sectionConfig.Stats.RowNamesPresent ? 1 : 0),
                    Style = "cell-gr-hdr"
                };
                headerRow.Cells.Add(headerCell);
            }

            // reset cached totals
            foreach (TimeDataSectionConfig.Column columnConfig in sectionContext.ColumnConfigs)
            {
                // The ColumnTag totals live on the column configs and are shared by all groups of
                // the section, so they are cleared here to make each group's total rows cover only
                // that group's data rows.
                columnConfig.GetTag<ColumnTag>().ResetTotals();
            }

            // add data rows and calculate totals
            sectionContext.DataRowCnt = 0;

            // DataRowCnt, reset just above, is increased once per added row, so afterwards it
            // holds the row count of this group.
            foreach (DataDataSectionConfig.Row rowConfig in rowGroupConfig.Rows)
            {
                AddDataRow(table, sectionConfig, rowGroupConfig, rowConfig, docContext, sectionContext);
            }

            // add total rows according to the aggregate functions options
            int aggrRowNum = 0;

            // Functions are visited in enum declaration order, and a total row is added only when
            // both the section statistics and the group enable that function; aggrRowNum counts
            // only added rows, so if the first function is skipped the next added row still gets
            // number 0.
            foreach (AggregateFunc aggrFunc in Enum.GetValues(typeof(AggregateFunc)))
            {
                if (sectionConfig.Stats.AggrOptions.GetOption(aggrFunc) && rowGroupConfig.AggrOptions.GetOption(aggrFunc))
                    AddTotalRow(table, docContext, sectionContext, aggrFunc, aggrRowNum++);
            }
        }

        /// <summary>
        /// Adds a data row.
        /// </summary>
        protected void AddDataRow(Table table, DataDataSectionConfig sectionConfig,
            DataDataSectionConfig.RowGroup rowGroupConfig, DataDataSectionConfig.Row rowConfig,
            DocContext docContext, SectionContext sectionContext)
        {
            var row = new Row();
            // The style list runs from the default through the group style to the row's own style,
            // and ElemStyles.SelectStyle resolves the result from that order.
            row.Style = ElemStyles.SelectStyle(new[] { "row-def", rowGroupConfig.RowStyle, rowConfig.RowStyle });
            table.Rows.Add(row);

            // add a caption cell
            if (sectionConfig.Stats.RowNamesPresent)
            {
                Cell cell = new Cell() { Text = rowConfig.Name, Style = "cell-cap" };
                row.Cells.Add(cell);
            }

            // add data cells
            for (int colIdx = 0, colCnt = sectionContext.ColumnCnt; colIdx < colCnt; colIdx++)
            {
                ColumnTag colTag = sectionContext.ColumnConfigs[colIdx].GetTag<ColumnTag>();
                Cell cell = new Cell();
                // Cell styles follow the same pattern, from the default through the column, group
                // and row styles to the cell.
                cell.Style = ElemStyles.SelectStyle(new[] { "cell-data", colTag.CellStyle, rowGroupConfig.CellStyle, rowConfig.CellStyle });

                // A row may define fewer cells than there are columns; with 4 columns and 2 cell
                // configs, cells 2 and 3 stay empty but styled, so every row still gets ColumnCnt
                // cells.
                if (colIdx < rowConfig.Cells.Count)
                    SetCellData(cell, rowConfig.Cells[colIdx], colTag, docContext, sectionContext);

                row.Cells.Add(cell);
            }

            sectionContext.DataRowCnt++;
        }

        /// <summary>
        /// Sets data of the cell.
        /// </summary>
        protected void SetCellData(Cell cell, DataDataSectionConfig.Cell cellConfig, ColumnTag colTag,
            DocContext docContext, SectionContext sectionContext)
        {
            int inCnlNum = cellConfig.CnlNum;

            // Channel properties are read for every calculation type, including Const, Formula and
            // Now, which do not use them.
            Scada.Data.Models.InCnlProps inCnlProps = dataAccess.GetCnlProps(inCnlNum);
            EdgeTables edgeTables = sectionContext.EdgeHourTables;
            bool invariantNumbers = docContext.BuildOptions.InvariantNumbers;

            switch (cellConfig.CalcType)
            {
                case SectionConfig.CalcType.Val:
                    SrezTableLight.CnlData curCnlData = dataAccess.GetCurCnlData(inCnlNum);
                    SetCellData(cell, curCnlData, inCnlProps, invariantNumbers);
                    // Only Val, FirstVal, LastVal and a valid Diff feed the column totals;
                    // constants, formulas, Now and "---" cells leave them unchanged.
                    colTag.IncTotals(curCnlData);
                    break;
                case SectionConfig.CalcType.FirstVal:
                    // The first and last values are read from the section's edge tables at the
                    // work period bounds set up by DocContext.InitWorkPeriod.
                    SrezTableLight.CnlData firstCnlData = GetFirstCnlData(edgeTables, docContext.WorkStartDT, inCnlNum);
                    SetCellData(cell, firstCnlData, inCnlProps, invariantNumbers);
                    colTag.IncTotals(firstCnlData);
                    break;
                case SectionConfig.CalcType.LastVal:
                    SrezTableLight.CnlData lastCnlData = GetLastCnlData(edgeTables, docContext.WorkEndDT, inCnlNum);
                    SetCellData(cell, lastCnlData, inCnlProps, invariantNumbers);
                    colTag.IncTotals(lastCnlData);
                    break;
                case SectionConfig.CalcType.Diff:
                    SrezTableLight.CnlData firstCnlDataAlt = GetFirstCnlData(edgeTables, docContext.WorkStartDT, inCnlNum);
                    SrezTableLight.CnlData lastCnlDataAlt = GetLastCnlData(edgeTables, docContext.WorkEndDT, inCnlNum);

                    // Both edge values need a positive status; for example, a first value of 120.5
                    // and a last value of 150 give 29.5, shown and totalled with the last value's
                    // status.
                    if (firstCnlDataAlt.Stat > 0 && lastCnlDataAlt.Stat > 0)
                    {
                        double val = lastCnlDataAlt.Val - firstCnlDataAlt.Val;
                        SetCellData(cell, val, lastCnlDataAlt.Stat, inCnlProps, invariantNumbers);
                        colTag.IncTotals(val, lastCnlDataAlt.Stat);
                    }
                    else
                    {
                        // With a missing edge value the cell shows "---" and the totals are not
                        // increased.
                        cell.Text = "---";
                    }
                    break;
                case SectionConfig.CalcType.Const:
                    // The constant text is used as is, and the config alone decides whether it
                    // counts as a number.
                    cell.Text = cellConfig.Value;
                    cell.IsNumber = cellConfig.ConstIsNumber;
                    break;
                case SectionConfig.CalcType.Formula:
                    // Only Formula is set here; the cell's Text is left unchanged.
                    cell.Formula = cellConfig.Value;
                    break;
                case SectionConfig.CalcType.Now:
                    // GenDT is set once when the DocContext is created, so every Now cell in the
                    // document shows the same time.
                    cell.Text = docContext.GenDT.ToLocalizedString();
                    break;
                default:
                    // Any other calculation type produces a placeholder text instead of failing
                    // the section.
                    cell.Text = PlgPhrases.CellNotSupported;
                    break;
            }
        }


        /// <summary>
        /// Generates the specified section.
        /// </summary>
        public Section GenerateSection(DataDataSectionConfig sectionConfig, DocContext docContext)
        {
            Section section = new Section();
            SectionContext sectionContext = new SectionContext();
            // The column context is initialized first because ColumnCnt, checked below, comes from
            // it.
            sectionContext.Init(sectionConfig.ColumnGroups, dataAccess);
            // The edge tables are fetched through DocContext.GetHourTable, so hour tables loaded
            // here are cached for the other sections of the same document.
            sectionContext.EdgeHourTables.Init(docContext, dataAccess);

            // With zero columns no header or rows are added, and the section is returned with an
            // empty table.
            if (sectionContext.ColumnCnt > 0)
            {
                Table table = section.Table;
                AddHeader(table, sectionConfig, sectionContext);

                foreach (DataDataSectionConfig.RowGroup rowGroupConfig in sectionConfig.RowGroups)
                {
                    AddDataRowGroup(table, sectionConfig, rowGroupConfig, docContext, sectionContext);
                }
            }

            return section;
        }
    }
}
