/*
 * Lays out named channel fields in a grid of columns: each field column config becomes one table
 * column, and its fields fill rows from top to bottom. Rows are shared by all columns; the table
 * has MaxFieldCount rows, and every added column appends exactly MaxFieldCount cells, so the rows
 * stay aligned. A column may request a position by Index; gaps before that position are filled
 * with empty columns. Cell values are computed like data-data cells but without totals, and a
 * named field is shown as "name: value" text.
 */
using System;
using Scada.Web.Plugins.ElasticReport.Config;
using Scada.Web.Plugins.ElasticReport.Model.Document;

namespace Scada.Web.Plugins.ElasticReport.Model.Builder
{
    /// <summary>
    /// Builds elements of the field section.
    /// <para>Строит элементы раздела полей.</para>
    /// </summary>
    internal class FieldSectionBuilder : SectionBuilder
    {
        /// <summary>
        /// Represents the section context.
        /// <para>Представляет контекст раздела.</para>
        /// </summary>
        protected class SectionContext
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
                // Starts empty and is filled once by GenerateSection, so all fields of the section
                // share the same first and last hour tables.
                EdgeHourTables = new EdgeTables();
            }
        }


        /// <summary>
        /// Initializes a new instance of the class used for inheriting.
        /// </summary>
        protected FieldSectionBuilder()
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public FieldSectionBuilder(Scada.Client.DataAccess dataAccess) : base(dataAccess)
        {
        }


        /// <summary>
        /// Adds an element of the field column and creates a cell under it.
        /// </summary>
        protected void AddColumn(Table table, FieldSectionConfig.FieldColumn fieldColumnConfig,
            FieldSectionConfig sectionConfig, DocContext docContext, SectionContext sectionContext)
        {
            // add the column
            string columnStyle = ElemStyles.SelectStyle(new[] { "col-def", fieldColumnConfig.ColumnStyle });
            table.Columns.Add(new Column { Style = columnStyle });
            // The row count is taken after the column is added and before the loop; after the
            // first column this equals MaxFieldCount, so every row is created by that first
            // column, real or empty.
            int rowCnt = table.Rows.Count;

            // add the row and the cell
            int maxFieldCnt = sectionConfig.Stats.MaxFieldCount;
            // The loop runs to MaxFieldCount regardless of this column's own field count.
            int colFieldCnt = fieldColumnConfig.Fields.Count;

            for (int rowIdx = 0; rowIdx < maxFieldCnt; rowIdx++)
            {
                // Rows past this column's last field get a cell that is styled but has no content.
                bool exists = rowIdx < colFieldCnt;
                FieldSectionConfig.Field fieldConfig = exists ? fieldColumnConfig.Fields[rowIdx] : null;
                Row row;

                // Existing rows are reused, so only the first added column's row styles take
                // effect; later columns' RowStyle settings are not applied.
                if (rowIdx < rowCnt)
                {
                    row = table.Rows[rowIdx];
                }
                else
                {
                    row = new Row();
                    // Example: if the first column has 3 fields and MaxFieldCount is 5, it creates
                    // rows 0 to 4, and rows 3 and 4 get only the default and column row styles.
                    row.Style = ElemStyles.SelectStyle(new[] { "row-def", fieldColumnConfig.RowStyle,
                        exists ? fieldConfig.RowStyle : "" });
                    table.Rows.Add(row);
                }

                Cell cell = new Cell();
                cell.Style = ElemStyles.SelectStyle(new[] { "cell-field", fieldColumnConfig.CellStyle,
                    exists ? fieldConfig.CellStyle : "" });

                if (exists)
                    SetCellData(cell, fieldConfig, docContext, sectionContext);

                // Each cell is appended to the end of its row, so a cell's position in the row
                // matches the order in which columns were added.
                row.Cells.Add(cell);
            }
        }

        /// <summary>
        /// Adds an empty element of the field column, and creates an empty cell under.
        /// </summary>
        protected void AddEmptyColumn(Table table, FieldSectionConfig sectionConfig)
        {
            // An empty column keeps the grid rectangular when a later column asks for a higher
            // Index.
            table.Columns.Add(new Column { Style = "col-def" });
            int rowCnt = table.Rows.Count;

            int maxFieldCnt = sectionConfig.Stats.MaxFieldCount;

            for (int rowIdx = 0; rowIdx < maxFieldCnt; rowIdx++)
            {
                Row row;

                if (rowIdx < rowCnt)
                {
                    row = table.Rows[rowIdx];
                }
                else
                {
                    // Rows created by an empty column get only the default row style.
                    row = new Row { Style = "row-def" };
                    table.Rows.Add(row);
                }

                Cell cell = new Cell { Style = "cell-field" };
                row.Cells.Add(cell);
            }
        }

        /// <summary>
        /// Sets data of the cell.
        /// </summary>
        protected void SetCellData(Cell cell, FieldSectionConfig.Field fieldConfig,
            DocContext docContext, SectionContext sectionContext)
        {
            int inCnlNum = fieldConfig.CnlNum;

            // Channel properties are read for every calculation type, including constants,
            // formulas and Now.
            Scada.Data.Models.InCnlProps inCnlProps = dataAccess.GetCnlProps(inCnlNum);
            EdgeTables edgeTables = sectionContext.EdgeHourTables;
            bool invariantNumbers = docContext.BuildOptions.InvariantNumbers;
            // Only a Const field whose config marks it as numeric sets this flag; it is applied
            // after the switch, because adding a name turns the cell into text.
            bool isNumberConst = false;

            switch (fieldConfig.CalcType)
            {
                case SectionConfig.CalcType.Val:
                    Scada.Data.Tables.SrezTableLight.CnlData curCnlData = dataAccess.GetCurCnlData(inCnlNum);
                    // Unlike the data-data builder, no totals are collected here.
                    SetCellData(cell, curCnlData, inCnlProps, invariantNumbers);
                    break;
                case SectionConfig.CalcType.FirstVal:
                    Scada.Data.Tables.SrezTableLight.CnlData firstCnlData = GetFirstCnlData(edgeTables, docContext.WorkStartDT, inCnlNum);
                    SetCellData(cell, firstCnlData, inCnlProps, invariantNumbers);
                    break;
                case SectionConfig.CalcType.LastVal:
                    Scada.Data.Tables.SrezTableLight.CnlData lastCnlData = GetLastCnlData(edgeTables, docContext.WorkEndDT, inCnlNum);
                    SetCellData(cell, lastCnlData, inCnlProps, invariantNumbers);
                    break;
                case SectionConfig.CalcType.Diff:
                    Scada.Data.Tables.SrezTableLight.CnlData firstCnlDataAlt = GetFirstCnlData(edgeTables, docContext.WorkStartDT, inCnlNum);
                    Scada.Data.Tables.SrezTableLight.CnlData lastCnlDataAlt = GetLastCnlData(edgeTables, docContext.WorkEndDT, inCnlNum);

                    // A difference is shown only when both edge values have a positive status, and
                    // it takes the last value's status; otherwise the cell shows "---".
                    if (firstCnlDataAlt.Stat > 0 && lastCnlDataAlt.Stat > 0)
                    {
                        SetCellData(cell, lastCnlDataAlt.Val - firstCnlDataAlt.Val, lastCnlDataAlt.Stat, inCnlProps, invariantNumbers);
                    }
                    else
                    {
                        cell.Text = "---";
                    }
                    break;
                case SectionConfig.CalcType.Const:
                    cell.Text = fieldConfig.Value;
                    isNumberConst = fieldConfig.ConstIsNumber;
                    break;
                case SectionConfig.CalcType.Formula:
                    cell.Formula = fieldConfig.Value;
                    break;
                case SectionConfig.CalcType.Now:
                    cell.Text = docContext.GenDT.ToLocalizedString();
                    break;
                default:
                    cell.Text = PlgPhrases.CellNotSupported;
                    break;
            }

            // Without a name, IsNumber is set from the flag, which replaces whatever the value
            // helpers set: for example, a Val field ends with IsNumber false.
            if (string.IsNullOrEmpty(fieldConfig.Name))
            {
                cell.IsNumber = isNumberConst;
            }
            else
            {
                // For example, a field named "Flow" with a value text of "12.5" becomes the text
                // "Flow: 12.5" and is no longer marked as a number.
                cell.Text = fieldConfig.Name + ": " + cell.Text;
                cell.IsNumber = false;
            }
        }


        /// <summary>
        /// Generates the specified section.
        /// </summary>
        public Section GenerateSection(FieldSectionConfig sectionConfig, DocContext docContext)
        {
            Section section = new Section();
            SectionContext sectionContext = new SectionContext();
            // The edge tables are loaded before any column is added, because SetCellData reads
            // them for first, last and difference values.
            sectionContext.EdgeHourTables.Init(docContext, dataAccess);

            Table table = section.Table;
            // Holds the number of columns added so far, which is also the index of the next free
            // position.
            int currentColIdx = 0;

            // adding all columns
            foreach (FieldSectionConfig.FieldColumn fieldColumn in sectionConfig.FieldColumns)
            {
                // Example: after two columns, currentColIdx is 2, and a column with Index 4 gets
                // empty columns at 2 and 3, lands at 4, and leaves currentColIdx at 5.
                if (fieldColumn.Index < 0)
                {
                    // если не указан индекс, то добавляем в колонку, следующую за последней
                    AddColumn(table, fieldColumn, sectionConfig, docContext, sectionContext);
                    currentColIdx++;
                }
                else if (currentColIdx <= fieldColumn.Index)
                {
                    // если индекс больше текущего индекса, то добавляем недостающие колонки, 
                    // после чего добавляем очередную колонку
                    while (currentColIdx < fieldColumn.Index)
                    {
                        AddEmptyColumn(table, sectionConfig);
                        currentColIdx++;
                    }

                    // An Index equal to currentColIdx adds the column directly, with no empty
                    // columns. An Index below it, for example two configs that both use Index 1,
                    // raises an error that DocBuilder reports with the section ID.
                    AddColumn(table, fieldColumn, sectionConfig, docContext, sectionContext);
                    currentColIdx++;
                }
                else
                {
                    // если на данной позиции уже есть колонка, то вызываем исключение
                    throw new ScadaException(PlgPhrases.IncorrectColumnIndex);
                }
            }

            // The section is returned with only its table filled; DocBuilder sets its ID, type and
            // subheading.
            return section;
        }
    }
}
