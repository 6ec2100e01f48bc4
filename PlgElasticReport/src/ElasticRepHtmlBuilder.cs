using Scada.Client;
using Scada.Web.Plugins.ElasticReport.Config;
using Scada.Web.Plugins.ElasticReport.Model.Builder;
using Scada.Web.Plugins.ElasticReport.Model.Document;
using System;
using System.Text;

namespace Scada.Web.Plugins.ElasticReport
{
    /// <summary>
    /// Represents a report builder that generates HTML document.
    /// <para>Представляет построитель отчёта, который создаёт HTML-документ.</para>
    /// </summary>
    internal class ElasticRepHtmlBuilder
    {
        /// <summary>
        /// The data access object to get current and archived data.
        /// </summary>
        protected readonly DataAccess dataAccess;


        /// <summary>
        /// Prevents a default instance of the ElasticRepHtmlBuilder class from being created.
        /// </summary>
        protected ElasticRepHtmlBuilder() { }

        /// <summary>
        /// Initializes a new instance of the ElasticRepHtmlBuilder class.
        /// </summary>
        public ElasticRepHtmlBuilder(DataAccess dataAccess)
        {
            // A builder without a data source cannot generate anything, so construction fails at
            // once.
            if (dataAccess == null)
                throw new ArgumentNullException("dataAccess");

            this.dataAccess = dataAccess;
        }


        /// <summary>
        /// Appends a heading rows as HTML.
        /// </summary>
        protected void AppendHeadingHtml(StringBuilder sbHtml, string heading, string info)
        {
            // Heading and info text are HTML-encoded with line breaks kept. Only the surrounding
            // markup is literal.
            sbHtml
                .Append(@"<h1 class='row-heading'>")
                .Append(WebUtils.HtmlEncodeWithBreak(heading))
                .AppendLine(@"</h1>")
                .Append(@"<div class='row-info'>")
                .Append(WebUtils.HtmlEncodeWithBreak(info))
                .AppendLine(@"</div>");
        }

        /// <summary>
        /// Appends a section rows as HTML.
        /// </summary>
        protected void AppendSectionHtml(StringBuilder sbHtml, Section section)
        {
            // The section type is lowercased to form a second CSS class. For example, type
            // "Fields" gives class "section fields".
            sbHtml
                .Append(@"<div id='").Append(section.ID).Append(@"' class='section ")
                .Append(section.Type.ToLowerInvariant()).AppendLine(@"'>");

            // A subheading is written only when the section asks for it. An empty subheading still
            // produces a row.
            if (section.SubheadingVisible)
                AppendSubheadingHtml(sbHtml, section.Subheading);

            AppendTableHtml(sbHtml, section.Table);

            sbHtml.AppendLine(@"</div>");
        }

        /// <summary>
        /// Appends a section subheading rows as HTML.
        /// </summary>
        protected void AppendSubheadingHtml(StringBuilder sbHtml, string subheading)
        {
            // An empty subheading renders as a non-breaking space, so the h2 keeps its line
            // height.
            sbHtml
                .Append(@"<h2 class='row-subheading'>")
                .Append(string.IsNullOrEmpty(subheading) ? @"&nbsp;" : WebUtils.HtmlEncodeWithBreak(subheading))
                .AppendLine(@"</h2>");
        }

        /// <summary>
        /// Appends a table rows as HTML.
        /// </summary>
        protected void AppendTableHtml(StringBuilder sbHtml, Table table)
        {
            sbHtml.AppendLine(@"<table>");

            // The colgroup is emitted only when the model defines columns. Otherwise the browser
            // sizes the columns.
            if (table.Columns.Count > 0)
            {
                sbHtml.AppendLine(@"<colgroup>");

                foreach (Column column in table.Columns)
                {
                    AppendColumnHtml(sbHtml, column);
                }

                sbHtml.AppendLine(@"</colgroup>");
            }

            foreach (Row row in table.Rows)
            {
                AppendRowHtml(sbHtml, row);
            }

            sbHtml.AppendLine(@"</table>");
        }

        /// <summary>
        /// Appends column HTML.
        /// </summary>
        protected void AppendColumnHtml(StringBuilder sbHtml, Column column)
        {
            sbHtml.Append(@"<col");

            if (column.Style != "")
                sbHtml.Append(" class='").Append(column.Style).Append("'");

            sbHtml.AppendLine(@">");
        }

        /// <summary>
        /// Appends row HTML.
        /// </summary>
        protected void AppendRowHtml(StringBuilder sbHtml, Row row)
        {
            sbHtml.Append(@"<tr");

            if (row.Style != "")
                sbHtml.Append(" class='").Append(row.Style).Append("'");

            sbHtml.AppendLine(@">");

            foreach (Cell cell in row.Cells)
            {
                AppendCellHtml(sbHtml, cell);
            }

            sbHtml.AppendLine(@"</tr>");
        }

        /// <summary>
        /// Appends cell HTML.
        /// </summary>
        protected void AppendCellHtml(StringBuilder sbHtml, Cell cell)
        {
            sbHtml.Append(@"<td");

            if (cell.Style != "")
                sbHtml.Append(" class='").Append(cell.Style).Append("'");

            // Span attributes are written only for values above 1, because 1 is already the HTML
            // default.
            if (cell.ColSpan > 1)
                sbHtml.Append(" colspan='").Append(cell.ColSpan).Append("'");

            if (cell.RowSpan > 1)
                sbHtml.Append(" rowspan='").Append(cell.RowSpan).Append("'");

            string text;
            // Cells with no text show a blank space. If such a cell has a formula, it shows a "not
            // supported" phrase, because formulas are not evaluated in HTML.
            if (string.IsNullOrEmpty(cell.Text))
                text = string.IsNullOrEmpty(cell.Formula) ? "&nbsp;" : PlgPhrases.CellNotSupported;
            else
                text = WebUtils.HtmlEncodeWithBreak(cell.Text);

            sbHtml.Append(">").Append(text).AppendLine(@"</td>");
        }

        /// <summary>
        /// Generates a report as HTML.
        /// </summary>
        /// <param name="startDate">The start date of the report interval in the server time zone.</param>
        /// <param name="endDate">The end date of the report interval in the server time zone.</param>
        public string GenerateHtml(
            ElasticRepConfig config, DateTime startDate, DateTime endDate, out string title)
        {
            StringBuilder sbHtml = new StringBuilder();
            DocBuilder docBuilder = new DocBuilder(dataAccess);
            // Numbers are formatted for display here, unlike the Excel and PDF builders, which
            // pass default build options.
            Sheet sheetModel = docBuilder.GenerateDocument(config, startDate, endDate, 
                new BuildOptions { InvariantNumbers = false });

            AppendHeadingHtml(sbHtml, sheetModel.Heading, sheetModel.Info);

            foreach (Section sectionModel in sheetModel.Sections)
            {
                AppendSectionHtml(sbHtml, sectionModel);
            }

            // The report title returned to the caller is the sheet heading.
            title = sheetModel.Heading;
            return sbHtml.ToString();
        }
    }
}
