/*
 * Builds a PDF report with MigraDoc from the document model that DocBuilder produces for the
 * configuration and date range. SetParams must be called before Make, because Make passes config,
 * startDate and endDate straight to DocBuilder. Make first checks and registers the font. It then
 * sets up page options and styles in DefineStyles, which also fills pdfStyles; all append methods
 * need pdfStyles. The heading and every model section are written as paragraphs and tables into a
 * single MigraDoc section with page-number footers. The rendered PDF is saved to memory and then
 * copied to the output stream.
 */
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using Scada.Client;
using Scada.Web.Plugins.ElasticReport.Config;
using Scada.Web.Plugins.ElasticReport.Model.Builder;
using Scada.Web.Plugins.ElasticReport.Model.Document;
using System;
using System.IO;

using Row = Scada.Web.Plugins.ElasticReport.Model.Document.Row;
using Section = MigraDocCore.DocumentObjectModel.Section;
using Table = MigraDocCore.DocumentObjectModel.Tables.Table;
using Column = MigraDocCore.DocumentObjectModel.Tables.Column;

namespace Scada.Web.Plugins.ElasticReport
{
    /// <summary>
    /// Представляет построитель отчёта, который создаёт документ PDF.
    /// <para>Represents a report builder that generates PDF document.</para>
    /// </summary>
    public class ElasticRepPdfBuilder : Utils.Report.RepBuilder
    {
        /// <summary>
        /// Имя файла описания стилей документа по умолчанию.
        /// </summary>
        private const string DefaultStylesFileName = "ElasticRepPdfDefault.xml";

        /// <summary>
        /// Имя файла со специфическими стилями документа.
        /// </summary>
        private const string CustomStylesFileName = "ElasticRepPdfCustom.xml";

        /// <summary>
        /// Объект для получения актуальных и архивных данных.
        /// </summary>
        private readonly DataAccess dataAccess;

        /// <summary>
        /// Имя шрифта.
        /// </summary>
        private string FontName = "Arial";

        /// <summary>
        /// Стили документа.
        /// </summary>
        private PdfStyles pdfStyles;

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
        /// Запрещён конструктор без параметров.
        /// </summary>
        private ElasticRepPdfBuilder()
            : base()
        {
            // код инициализации помещён в конструктор с параметрами
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public ElasticRepPdfBuilder(DataAccess dataAccess)
            : this()
        {
            // A null data access object is rejected here. The report parameters keep these empty
            // values until SetParams supplies them.
            this.dataAccess = dataAccess ?? throw new ArgumentNullException("dataAccess");
            pdfStyles = null;
            config = null;
            startDate = DateTime.MinValue;
            endDate = DateTime.MinValue;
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
        /// Получить формат отчёта.
        /// </summary>
        public override string RepFormat
        {
            get
            {
                return "PDF";
            }
        }


        /// <summary>
        /// Проверить наличие в Linux шрифтов, используемых для генерации PDF
        /// </summary>
        private void CheckFontOnLinux()
        {
            // Only Unix checks for font files; other platforms skip the check. The four file names
            // are the regular, bold, bold italic and italic faces built from the lowercased font
            // name, e.g. "Arial" gives arial.ttf, arialbd.ttf, arialbi.ttf and ariali.ttf under
            // /usr/share/fonts/truetype/.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                string baseFileName = FontName.ToLowerInvariant();
                string[] fileNames = new[]
                {
                    "/usr/share/fonts/truetype/" + baseFileName + ".ttf",
                    "/usr/share/fonts/truetype/" + baseFileName + "bd.ttf",
                    "/usr/share/fonts/truetype/" + baseFileName + "bi.ttf",
                    "/usr/share/fonts/truetype/" + baseFileName + "i.ttf"
                };

                foreach (string fileName in fileNames)
                {
                    // The first missing file stops the check, but the message lists all four
                    // expected paths, one per line, separated by commas.
                    if (!File.Exists(fileName))
                        throw new ScadaException(
                            PlgPhrases.FontNotFoundError + Environment.NewLine +
                            string.Join("," + Environment.NewLine, fileNames));
                }
            }
        }

        /// <summary>
        /// Определить стили документа.
        /// </summary>
        private void DefineStyles(Document migraDoc, string templateDir)
        {
            migraDoc.Styles["Normal"].Font.Name = FontName;
            migraDoc.Styles["Footer"].ParagraphFormat.Alignment = ParagraphAlignment.Center;

            // установка параметров документа по умолчанию
            try
            {
                // The option text must match a PageFormat member name. Any exception, whether from
                // looking up the option or from parsing it, falls back to A4.
                migraDoc.DefaultPageSetup.PageFormat =
                    (PageFormat)Enum.Parse(typeof(PageFormat), config.OutputOptions["PageFormat"]);
            }
            catch
            {
                migraDoc.DefaultPageSetup.PageFormat = PageFormat.A4;
            }

            try
            {
                // Same fallback scheme as the page format: a missing or unparsable "Orientation"
                // option gives Portrait.
                migraDoc.DefaultPageSetup.Orientation =
                    (Orientation)Enum.Parse(typeof(Orientation), config.OutputOptions["Orientation"]);
            }
            catch
            {
                migraDoc.DefaultPageSetup.Orientation = Orientation.Portrait;
            }

            // получение стилей из файлов
            pdfStyles = new PdfStyles();
            // The default style file is read before the custom one, so custom styles are appended
            // after the defaults in pdfStyles.Styles.
            pdfStyles.AppendFromFile(templateDir + DefaultStylesFileName);
            pdfStyles.AppendFromFile(templateDir + CustomStylesFileName);

            // The styles are added to the document before any content is built, so the style names
            // used later by SetStyle already exist in the document.
            foreach (Style style in pdfStyles.Styles)
            {
                migraDoc.Styles.Add(style);
            }
        }

        /// <summary>
        /// Добавить нумерацию страниц.
        /// </summary>
        private void AppendPageNumbers(Section migraSection)
        {
            // Because odd and even pages get separate footers, the even-page footer gets a clone
            // of the page-number paragraph. Without it, even pages would show no number.
            Paragraph footer = new Paragraph();
            footer.AddPageField();
            migraSection.PageSetup.OddAndEvenPagesHeaderFooter = true;
            migraSection.PageSetup.StartingNumber = 1;
            migraSection.Footers.Primary.Add(footer);
            migraSection.Footers.EvenPage.Add(footer.Clone());
        }

        /// <summary>
        /// Добавить заголовочные строки.
        /// </summary>
        private void AppendHeading(Section migraSection, string heading, string info)
        {
            // The heading and info lines become plain paragraphs, styled with the same
            // "row-heading" and "row-info" names as the Excel and HTML outputs.
            Paragraph paragraph = migraSection.AddParagraph(heading);
            pdfStyles.SetStyle(paragraph, "row-heading");

            paragraph = migraSection.AddParagraph(info);
            pdfStyles.SetStyle(paragraph, "row-info");
        }

        /// <summary>
        /// Добавить раздел.
        /// </summary>
        private void AppendSection(Section migraSection, Model.Document.Section sectionModel)
        {
            if (sectionModel.SubheadingVisible)
                AppendSubheading(migraSection, sectionModel.Subheading);

            // Only sections whose type text equals the Fields enum name are drawn without borders;
            // every other section type gets visible table borders.
            bool borderVisible = 
                sectionModel.Type != ElasticRepConfig.SectionType.Fields.ToString();
            AppendTable(migraSection, sectionModel.Table, borderVisible);
        }

        /// <summary>
        /// Добавить подзаголовок раздела.
        /// </summary>
        private void AppendSubheading(Section migraSection, string subheading)
        {
            Paragraph paragraph = migraSection.AddParagraph(subheading);
            pdfStyles.SetStyle(paragraph, "row-subheading");
        }

        /// <summary>
        /// Добавить таблицу.
        /// </summary>
        private void AppendTable(Section migraSection, Model.Document.Table tableModel, bool borderVisible)
        {
            // A table with no rows is skipped entirely, so no empty table with only columns is
            // emitted.
            if (tableModel.Rows.Count == 0)
                return;

            Table migraTable = new Table();
            migraTable.Borders.Visible = borderVisible;

            foreach (Model.Document.Column columnModel in tableModel.Columns)
            {
                Column migraColumn = migraTable.AddColumn();
                pdfStyles.SetStyle(migraColumn, columnModel.Style);
            }

            foreach (Row rowModel in tableModel.Rows)
            {
                var migraRow = migraTable.AddRow();
                pdfStyles.SetStyle(migraRow, rowModel.Style);

                for (int i = 0, cnt = rowModel.Cells.Count; i < cnt; i++)
                {
                    Model.Document.Cell cellModel = rowModel.Cells[i];
                    // A non-negative Index places the cell at that zero-based column; otherwise
                    // the cell uses its position in the list. E.g. cells [a, b] with b.Index = 3
                    // put a in column 0 and b in column 3. The chosen column must exist among the
                    // added columns.
                    var migraCell = migraRow.Cells[cellModel.Index >= 0 ? cellModel.Index : i];
                    // Non-empty text is used as is. Text that is empty or null, with no formula,
                    // becomes "". A formula with no text is not evaluated here, so such a cell
                    // shows the CellNotSupported phrase instead.
                    string text = !string.IsNullOrEmpty(cellModel.Text) || string.IsNullOrEmpty(cellModel.Formula)
                        ? cellModel.Text ?? ""
                        : PlgPhrases.CellNotSupported;
                    var paragraph = migraCell.AddParagraph(text);
                    // Spans are converted to merge counts: ColSpan 1 gives MergeRight 0, and
                    // ColSpan 3 merges the two cells to the right.
                    migraCell.MergeRight = cellModel.ColSpan - 1;
                    migraCell.MergeDown = cellModel.RowSpan - 1;
                    // The cell style name goes to both the paragraph and the cell, so both the
                    // text and the cell can take their formatting from the same style entry.
                    pdfStyles.SetStyle(paragraph, cellModel.Style);
                    pdfStyles.SetStyle(migraCell, cellModel.Style);
                }
            }

            migraSection.Add(migraTable);
        }

        /// <summary>
        /// Установить параметры построителя отчёта.
        /// </summary>
        public override void SetParams(params object[] repParams)
        {
            // The parameters are expected in this order: configuration, start date, end date. A
            // wrong type makes the cast throw.
            config = (ElasticRepConfig)repParams[0];
            startDate = (DateTime)repParams[1];
            endDate = (DateTime)repParams[2];
        }

        /// <summary>
        /// Сформировать документ заданного отчёта и записать его в выходной поток.
        /// </summary>
        public override void Make(Stream outStream, string templateDir)
        {
            // The font must be present and registered before any rendering starts, because
            // rendering needs it.
            CheckFontOnLinux();
            PdfFontResolver.Register(FontName);

            Document migraDoc = new Document();
            DefineStyles(migraDoc, templateDir);

            DocBuilder docBuilder = new DocBuilder(dataAccess);
            Sheet sheetModel = docBuilder.GenerateDocument(config, startDate, endDate, new BuildOptions());

            Section migraSection = migraDoc.AddSection();
            // The new section takes the page format resolved in DefineStyles, including the A4
            // fallback.
            migraSection.PageSetup.PageFormat = migraDoc.DefaultPageSetup.PageFormat;
            AppendPageNumbers(migraSection);
            AppendHeading(migraSection, sheetModel.Heading, sheetModel.Info);

            foreach (Model.Document.Section sectionModel in sheetModel.Sections)
            {
                AppendSection(migraSection, sectionModel);
            }

            // The true argument requests Unicode text encoding, so non-Latin text such as Russian
            // can be rendered.
            PdfDocumentRenderer pdfDocumentRenderer = new PdfDocumentRenderer(true)
            {
                Document = migraDoc
            };

            pdfDocumentRenderer.RenderDocument();

            // The whole PDF is saved to memory first and then written to outStream with a single
            // Write. outStream is neither flushed nor closed here.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                pdfDocumentRenderer.PdfDocument.Save(memoryStream);
                byte[] bytes = memoryStream.ToArray();
                outStream.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
