using Scada.Client;
using Scada.Web.Plugins.ElasticReport.Config;
using Scada.Web.Plugins.ElasticReport.Model.Builder;
using Scada.Web.Plugins.ElasticReport.Model.Document;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Scada.Web.Plugins.ElasticReport
{
    /// <summary>
    /// Представляет построитель отчёта, который создаёт документ Excel.
    /// <para>Represents a report builder that generates Excel document.</para>
    /// </summary>
    public class ElasticRepExcelBuilder : Utils.Report.ExcelRepBuilder
    {
        /// <summary>
        /// Объект для получения актуальных и архивных данных.
        /// </summary>
        private readonly DataAccess dataAccess;

        /// <summary>
        /// Конфигурация отчёта.
        /// </summary>
        private ElasticRepConfig config;

        /// <summary>
        /// Дата и время начала формирования отчёта в часовом поясе сервера.
        /// </summary>
        private DateTime startDate;

        /// <summary>
        /// Дата и время окончания формирования отчёта в часовом поясе сервера.
        /// </summary>
        private DateTime endDate;

        /// <summary>
        /// Ширины столбцов по стилям.
        /// </summary>
        private Dictionary<string, double> columnWidths;

        /// <summary>
        /// Высоты строк по стилям.
        /// </summary>
        private Dictionary<string, double> rowHeights;

        /// <summary>
        /// Стили ячеек по их именам.
        /// </summary>
        private Dictionary<string, string> cellStyles;


        /// <summary>
        /// Запрещён конструктор без параметров.
        /// </summary>
        private ElasticRepExcelBuilder()
            : base()
        {
            // код инициализации помещён в конструктор с параметрами
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public ElasticRepExcelBuilder(DataAccess dataAccess)
            : this()
        {
            if (dataAccess == null)
                throw new ArgumentNullException("dataAccess");

            this.dataAccess = dataAccess;
            // SetParams must supply these fields before generation. The style dictionaries are
            // created only when document processing starts.
            config = null;
            startDate = DateTime.MinValue;
            endDate = DateTime.MinValue;
            columnWidths = null;
            rowHeights = null;
            cellStyles = null;
        }


        /// <summary>
        /// Получить наименование отчёта.
        /// </summary>
        public override string RepName
        {
            get
            {
                return Localization.UseRussian ? "Гибкий отчёт" : "Elastic report";
            }
        }

        /// <summary>
        /// Получить наименование файла шаблона.
        /// </summary>
        public override string TemplateFileName
        {
            get
            {
                return "ElasticRepExcel.xml";
            }
        }


        /// <summary>
        /// Инициализировать служебные объекты.
        /// </summary>
        private void InitProcObjects()
        {
            // The dictionaries are recreated for each processed template, so style names from a
            // previous run do not carry over.
            columnWidths = new Dictionary<string, double>();
            rowHeights = new Dictionary<string, double>();
            cellStyles = new Dictionary<string, string>();
        }

        /// <summary>
        /// Создать строку.
        /// </summary>
        private Row CreateRow(string rowStyle)
        {
            Row row = new Row(xmlDoc.CreateElement("Row", "urn:schemas-microsoft-com:office:spreadsheet"));

            // A row gets a height only if the template defined a row style with that name.
            // Otherwise it keeps the spreadsheet default.
            if (!string.IsNullOrEmpty(rowStyle) && rowHeights.TryGetValue(rowStyle, out double height))
                row.Height = height;

            return row;
        }

        /// <summary>
        /// Создать ячейку.
        /// </summary>
        private Cell CreateCell(string text, bool isNumber, string cellStyle, bool multiline)
        {
            XmlElement cellElem = xmlDoc.CreateElement("Cell", "urn:schemas-microsoft-com:office:spreadsheet");
            Cell cell = new Cell(cellElem);

            // Empty text produces a cell with no Data element, which is a truly blank cell.
            // Non-empty text is typed as Number or String.
            if (!string.IsNullOrEmpty(text))
            {
                XmlElement dataElem = xmlDoc.CreateElement("Data", "urn:schemas-microsoft-com:office:spreadsheet");
                cellElem.AppendChild(dataElem);
                cell.DataNode = dataElem;
                cell.DataType = isNumber ? "Number" : "String";

                // Multiline is used for heading, info and subheading, so their line breaks are
                // kept in the cell.
                if (multiline)
                    SetNodeTextWithBreak(dataElem, text);
                else
                    cell.Text = text;
            }

            // A style name that the template does not define leaves the cell on the default style.
            if (cellStyles.TryGetValue(cellStyle, out string styleID))
                cell.StyleID = styleID;

            return cell;
        }

        /// <summary>
        /// Добавить в таблицу строку со строками шапки отчёта.
        /// </summary>
        private void AppendHeading(Table table, string heading, string info)
        {
            // The heading and the info each take their own row with a single cell.
            Row headingRow = CreateRow("row-heading");
            Cell headingCell = CreateCell(heading, false, "cell-heading", true);
            headingRow.AppendCell(headingCell);
            table.AppendRow(headingRow);

            Row infoRow = CreateRow("row-info");
            Cell infoCell = CreateCell(info, false, "cell-info", true);
            infoRow.AppendCell(infoCell);
            table.AppendRow(infoRow);
        }

        /// <summary>
        /// Добавить столбцы в таблицу.
        /// </summary>
        private void AppendColumns(Table table, Sheet sheetModel)
        {
            // One spreadsheet column is created per column position. Its width is the largest
            // width any section gives that position. For example, sections with widths [50, 80]
            // and [60] give [60, 80]. A style the template does not know counts as width 0.
            List<double> widths = new List<double>();

            foreach (Section sectionModel in sheetModel.Sections)
            {
                List<Model.Document.Column> columns = sectionModel.Table.Columns;
                int curListLen = widths.Count;

                for (int i = 0, cnt = columns.Count; i < cnt; i++)
                {
                    Model.Document.Column column = columns[i];
                    if (string.IsNullOrEmpty(column.Style) ||
                        !columnWidths.TryGetValue(column.Style, out double curWidth))
                    {
                        curWidth = 0;
                    }

                    if (i < curListLen)
                    {
                        if (widths[i] < curWidth)
                            widths[i] = curWidth;
                    }
                    else
                    {
                        widths.Add(curWidth);
                    }
                }
            }

            foreach (double width in widths)
            {
                Column column = new Column(xmlDoc.CreateElement("Column", "urn:schemas-microsoft-com:office:spreadsheet"));
                table.AppendColumn(column);
                column.Width = width;
            }
        }

        /// <summary>
        /// Добавить разделы в таблицу.
        /// </summary>
        private void AppendSection(Table table, Section sectionModel)
        {
            if (sectionModel.SubheadingVisible)
                AppendSubheading(table, sectionModel.Subheading);

            foreach (Model.Document.Row rowModel in sectionModel.Table.Rows)
            {
                AppendRow(table, rowModel);
            }
        }

        /// <summary>
        /// Добавить в таблицу строку с подзаголовком раздела.
        /// </summary>
        private void AppendSubheading(Table table, string subheading)
        {
            Row row = CreateRow("row-subheading");
            Cell cell = CreateCell(subheading, false, "cell-subheading", true);
            row.AppendCell(cell);
            table.AppendRow(row);
        }

        /// <summary>
        /// Добавить в таблицу строку.
        /// </summary>
        private void AppendRow(Table table, Model.Document.Row rowModel)
        {
            Row row = CreateRow(rowModel.Style);
            table.AppendRow(row);

            foreach (Model.Document.Cell cellModel in rowModel.Cells)
            {
                AppendCell(row, cellModel);
            }
        }

        /// <summary>
        /// Добавить в строку ячейку.
        /// </summary>
        private void AppendCell(Row row, Model.Document.Cell cellModel)
        {
            Cell cell = CreateCell(cellModel.Text, cellModel.IsNumber, cellModel.Style, false);
            cell.Formula = cellModel.Formula;
            // Model spans count the cell itself, while SpreadsheetML merges count only the extra
            // cells. So ColSpan 1 becomes MergeAcross 0.
            cell.MergeAcross = cellModel.ColSpan - 1;
            cell.MergeDown = cellModel.RowSpan - 1;

            // The model index is zero-based and ss:Index is one-based. A negative index leaves the
            // cell right after the previous one.
            if (cellModel.Index >= 0)
                cell.Index = cellModel.Index + 1;

            row.AppendCell(cell);
        }


        /// <summary>
        /// Установить параметры построителя отчёта.
        /// </summary>
        public override void SetParams(params object[] repParams)
        {
            // Parameters must arrive in the order config, start date, end date. A wrong type
            // throws on the cast.
            config = (ElasticRepConfig)repParams[0];
            startDate = (DateTime)repParams[1];
            endDate = (DateTime)repParams[2];
        }

        /// <summary>
        /// Выполнить необходимые действия перед обработкой документа.
        /// </summary>
        protected override void StartXmlDocProc()
        {
            // The dictionaries must exist before the directive search fills them during template
            // processing.
            InitProcObjects();
        }

        /// <summary>
        /// Выполнить необходимые действия после обработки документа.
        /// </summary>
        protected override void FinalXmlDocProc()
        {
            // The report is written into the first sheet's table. Sheets after the first are
            // removed at the end, so the template needs at least one.
            if (workbook.Worksheets.Count < 1 || workbook.Worksheets[0].Table == null)
                throw new Exception(WebPhrases.IncorrectRepTemplate);

            DocBuilder docBuilder = new DocBuilder(dataAccess);
            Sheet sheetModel = docBuilder.GenerateDocument(config, startDate, endDate, new BuildOptions());
            Table table = workbook.Worksheets[0].Table;
            // Template table attributes are dropped before rebuilding. In SpreadsheetML these can
            // include expanded row and column counts that would no longer match.
            table.RemoveTableNodeAttrs();
            table.RemoveAllColumns();
            table.RemoveAllRows();
            // Columns go in before any row, because SpreadsheetML expects Column elements ahead of
            // Row elements in a Table.
            AppendColumns(table, sheetModel);

            AppendHeading(table, sheetModel.Heading, sheetModel.Info);

            foreach (Section sectionModel in sheetModel.Sections)
            {
                AppendSection(table, sectionModel);
            }

            // Removing index 1 repeatedly leaves only the first sheet, the one that holds the
            // report.
            while (workbook.Worksheets.Count > 1)
            {
                workbook.RemoveWorksheet(1);
            }
        }

        /// <summary>
        /// Выполнить поиск директив в ячейке.
        /// </summary>
        protected override void FindDirectives(Cell cell)
        {
            XmlNode dataNode = cell.DataNode;

            // A "style" directive in a template cell names the style this cell defines. The cell
            // is then used as a sample for that style.
            if (dataNode != null && FindDirective(dataNode.InnerText, "style", out string style, out _))
                ProcVal(cell, style);
        }

        /// <summary>
        /// Выполнить необходимые действия над значениями.
        /// </summary>
        protected override void ProcVal(Cell cell, string valName)
        {
            // The prefix decides what is captured: "col-" takes the width of the column under the
            // cell, "row-" takes the row height, and "cell-" takes the style ID. A repeated name
            // overwrites the earlier value. Other prefixes are ignored, and a "col-" with no
            // matching column records nothing.
            if (valName.StartsWith("col-", StringComparison.Ordinal))
            {
                int cellIndex = cell.CalcIndex();
                Column column = cell.ParentRow.ParentTable.FindColumn(cellIndex);

                if (column != null)
                {
                    columnWidths[valName] = column.Width;
                    return;
                }
            }
            else if (valName.StartsWith("row-", StringComparison.Ordinal))
            {
                rowHeights[valName] = cell.ParentRow.Height;
                return;
            }
            else if (valName.StartsWith("cell-", StringComparison.Ordinal))
            {
                cellStyles[valName] = cell.StyleID;
            }
        }
    }
}
