/*
 * Checks the report model and its HTML rendering against the sample server data. The constructor
 * loads the dictionaries and keeps the DataAccess and ServerComm from the sample. Generate wraps a
 * sheet fragment in a configuration root, loads it from memory and builds a Sheet with DocBuilder,
 * so tests can read rows, cell texts and formulas directly. The sample-report test instead renders
 * HTML and flattens it to one line per row, which Row then matches cell by cell. Other tests cover
 * the work period on DocContext, gaps in hourly data, total formulas, and the placement and errors
 * of field columns.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using Scada;
using Scada.Client;
using Scada.Web.Plugins.ElasticReport;
using Scada.Web.Plugins.ElasticReport.Config;
using Scada.Web.Plugins.ElasticReport.Model.Builder;
using Scada.Web.Plugins.ElasticReport.Model.Document;
using Xunit;

namespace Tests
{
    public class HtmlReportTests
    {
        private readonly ServerComm serverComm;
        private readonly DataAccess dataAccess;

        public HtmlReportTests()
        {
            TestEnv.Init();
            dataAccess = TestEnv.SampleData(out serverComm, out _);
        }

        /// <summary>
        /// Joins cells into the form |a|b|c|, the shape a row takes after the sample test has
        /// flattened the HTML.
        /// </summary>
        private static string Row(params string[] cells)
        {
            return "|" + string.Join("|", cells) + "|";
        }

        /// <summary>
        /// Builds the model from an XML fragment holding one sheet's content, with default
        /// BuildOptions; the two dates are passed on unchanged.
        /// </summary>
        private Sheet Generate(string sheetXml, DateTime startDate, DateTime endDate)
        {
            ElasticRepConfig config = new ElasticRepConfig();
            config.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(
                "<ElasticReportConfig><Sheet>" + sheetXml + "</Sheet></ElasticReportConfig>")));
            return new DocBuilder(dataAccess).GenerateDocument(config, startDate, endDate, new BuildOptions());
        }

        /// <summary>
        /// Takes each cell's text in order, so whole rows can be compared as arrays.
        /// </summary>
        private static string[] Texts(Scada.Web.Plugins.ElasticReport.Model.Document.Row row)
        {
            return row.Cells.Select(cell => cell.Text).ToArray();
        }

        [Fact]
        public void SampleReportShowsTheServerData()
        {
            // Loads the configuration of report 1 from the path of UI object 1, using the web
            // cache and the server connection.
            ElasticRepConfig config = ElasticRepConfig.GetConfig(1, dataAccess.GetUiObjProps(1).Path, HttpRuntime.Cache, serverComm);
            string html = new ElasticRepHtmlBuilder(dataAccess).GenerateHtml(
                config, new DateTime(2026, 12, 1), new DateTime(2026, 12, 3), out string title);

            Assert.Equal("Energy report, 01/12/2026 - 03/12/2026", title);
            // one line a row: |cell|cell|...|
            html = System.Text.RegularExpressions.Regex.Replace(html, @"<tr[^>]*>\n|<td[^>]*>", "").Replace("</td>\n", "|");
            // Prefixes each following line with a bar, giving every row the leading bar that Row
            // produces.
            html = html.Replace("\n", "\n|");
            Assert.Contains("<div class='row-info'>Work period: 01/12/2026 00:00 - 03/12/2026 00:00. Generated: ", html);
            // daily: value, difference with the previous day, with the next day, constant
            Assert.Contains(Row("02/12/2026", "1,240.0", "240.0", "240.0", "0.25", "Not supported"), html);
            // Empty cells render as &nbsp;, so a column without a total still takes its place in
            // the row.
            Assert.Contains(Row("Total", "&nbsp;", "480.0", "710.0"), html);
            Assert.Contains(Row("Maximum", "1,480.0"), html);
            // hourly: hour 23 of a day takes the next hour from the following day
            Assert.Contains(Row("10.0", "10.0", "240.0", "10.0"), html);
            // --- is the text of a cell that has no value.
            Assert.Contains(Row("---", "---", "10.0"), html);
            // summary: first, last, difference and current values, total
            Assert.Contains(Row("Energy", "1,000.0", "1,480.0", "480.0", "2,000.5"), html);
            Assert.Contains(Row("Pressure", "2.00", "2.20", "0.20", "2.35"), html);
            Assert.Contains(Row("Total", "&nbsp;", "&nbsp;", "480.2"), html);
            // fields
            Assert.Contains(Row("Meter now: 2,000.5", "&nbsp;", "Start reading: 1,000.0"), html);
        }

        /// <summary>
        /// Every case runs from 10 Feb 2026 15:00 to 12 Feb 2026. Day with hour 12 gives 10 Feb
        /// 12:00 to 12 Feb 12:00, and prepend and append each add one day on their side. Month with
        /// day 31 and hour 8 gives 31 Jan to 28 Feb, with the day cut to February's last. Day 15
        /// with prepend starts on 14 Jan, and None leaves both ends at DateTime.MinValue.
        /// </summary>
        [Theory]
        [InlineData("Day", 12, 31, false, false, "2026-02-10 12:00", "2026-02-12 12:00")]
        [InlineData("Day", 12, 31, true, true, "2026-02-09 12:00", "2026-02-13 12:00")]
        [InlineData("Month", 8, 31, false, false, "2026-01-31 08:00", "2026-02-28 08:00")]
        [InlineData("Month", 8, 15, true, false, "2026-01-14 08:00", "2026-02-15 08:00")]
        [InlineData("None", 8, 15, true, true, "0001-01-01 00:00", "0001-01-01 00:00")]
        public void WorkPeriodFollowsTheSheetOptions(string unit, int hour, int day, bool prepend, bool append,
            string expectedStart, string expectedEnd)
        {
            ElasticRepConfig config = new ElasticRepConfig();
            config.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(string.Format(
                "<ElasticReportConfig><Sheet><SheetOptions><PeriodUnit>{0}</PeriodUnit><ReadingHour>{1}</ReadingHour>" +
                "<ReadingDay>{2}</ReadingDay></SheetOptions></Sheet></ElasticReportConfig>", unit, hour, day))));
            // A DocContext needs only the build options and the sheet options, so the work period
            // can be tested without any data.
            DocContext docContext = new DocContext(new BuildOptions(), config.SheetOpt);

            docContext.InitWorkPeriod(new DateTime(2026, 2, 10, 15, 0, 0), new DateTime(2026, 2, 12), prepend, append);

            Assert.Equal(expectedStart, docContext.WorkStartDT.ToString("yyyy-MM-dd HH:mm"));
            Assert.Equal(expectedEnd, docContext.WorkEndDT.ToString("yyyy-MM-dd HH:mm"));
        }

        [Fact]
        public void DifferencesSkipTheGapsInHourlyData()
        {
            // With AppendDay off and ReadingHour 10, the single day 2 Dec runs from 10:00 to 10:00
            // and holds one data row between the header and the total.
            Sheet sheet = Generate(
                "<SheetOptions><PeriodUnit>Day</PeriodUnit><ReadingHour>10</ReadingHour><AppendDay>false</AppendDay></SheetOptions>" +
                "<Section><SectionOptions><ID>s</ID><SectionType>TimeData</SectionType><TimeDetailing>Hour</TimeDetailing></SectionOptions>" +
                "<Table><ColumnGroup><Column cnlNum='101' calcType='Val' /><Column cnlNum='101' calcType='Diff' calcTotal='true' />" +
                "<Column cnlNum='101' calcType='DiffNext' calcTotal='true' /></ColumnGroup></Table></Section>",
                new DateTime(2026, 12, 2), new DateTime(2026, 12, 2));
            var rows = sheet.Sections[0].Table.Rows;

            // 10:00 to 10:00 of the same day is a single row
            Assert.Equal(3, rows.Count);
            // Val at 10:00 is 1340.0. Diff has no earlier value in the period and shows ---, while
            // DiffNext uses the 11:00 value: 1350.0 - 1340.0 = 10.0.
            Assert.Equal(new[] { "02/12/2026", "10:00:00", "1340.0", "---", "10.0" }, Texts(rows[1]));
            // The Diff total is 0.0 rather than ---, even though its only cell has no value.
            Assert.Equal(new[] { "Total", "", "", "0.0", "10.0" }, Texts(rows[2]));

            sheet = Generate(
                "<SheetOptions><PeriodUnit>Day</PeriodUnit><ReadingHour>10</ReadingHour></SheetOptions>" +
                "<Section><SectionOptions><ID>s</ID><SectionType>TimeData</SectionType><TimeDetailing>Hour</TimeDetailing></SectionOptions>" +
                "<Table><ColumnGroup><Column cnlNum='101' calcType='Val' /><Column cnlNum='101' calcType='Diff' calcTotal='true' />" +
                "<Column cnlNum='101' calcType='DiffNext' calcTotal='true' /></ColumnGroup></Table></Section>",
                new DateTime(2026, 12, 2), new DateTime(2026, 12, 3));
            rows = sheet.Sections[0].Table.Rows;

            // 11:00: Diff = 1350.0 - 1340.0 = 10.0; DiffNext is --- because 12:00 has no value.
            Assert.Equal(new[] { "02/12/2026", "11:00:00", "1350.0", "10.0", "---" }, Texts(rows[2]));
            // The missing reading at 12:00 leaves all three of its own cells without a value.
            Assert.Equal(new[] { "02/12/2026", "12:00:00", "---", "---", "---" }, Texts(rows[3]));
            // 13:00 has no previous value, so its Diff is ---; DiffNext = 1380.0 - 1370.0 = 10.0.
            Assert.Equal(new[] { "02/12/2026", "13:00:00", "1370.0", "---", "10.0" }, Texts(rows[4]));
            Assert.Equal(new[] { "02/12/2026", "14:00:00", "1380.0", "10.0", "10.0" }, Texts(rows[5]));
            // 25 data rows, 10:00 to 10:00 of the next day; the gap costs two differences, the first Diff has no previous value
            Assert.Equal(new[] { "Total", "", "", "220.0", "230.0" }, Texts(rows[26]));
            // The total formula covers all 25 data rows above it, including the row with the gap.
            Assert.Equal("=SUM(R[-25]C:R[-1]C)", rows[26].Cells[3].Formula);
        }

        [Fact]
        public void TotalsHaveTheirFormulas()
        {
            ElasticRepConfig config = ElasticRepConfig.GetConfig(1, dataAccess.GetUiObjProps(1).Path, HttpRuntime.Cache, serverComm);
            // The model of the sample report: section 0 is the daily table and section 1 is the
            // hourly table.
            Sheet sheet = new DocBuilder(dataAccess).GenerateDocument(config, new DateTime(2026, 12, 1), new DateTime(2026, 12, 3), new BuildOptions());
            var daily = sheet.Sections[0].Table.Rows;
            var hourly = sheet.Sections[1].Table.Rows;

            // two header rows, three data rows, then Sum, Avg, Min, Max
            Assert.Equal(new[] { "Total", "Average", "Minimum", "Maximum" }, daily.Skip(5).Select(row => row.Cells[0].Text));
            Assert.Equal("=SUM(R[-3]C:R[-1]C)", daily[5].Cells[2].Formula);
            // The average is written as SUM over COUNT. Each statistic row moves its relative
            // range back by one, so rows 5 to 8 all cover data rows 2 to 4.
            Assert.Equal("=SUM(R[-4]C:R[-2]C)/COUNT(R[-4]C:R[-2]C)", daily[6].Cells[2].Formula);
            Assert.Equal("=MIN(R[-5]C:R[-3]C)", daily[7].Cells[1].Formula);
            Assert.Equal("=MAX(R[-6]C:R[-4]C)", daily[8].Cells[1].Formula);
            // Not every statistic is given to every column: this column's Minimum cell has no
            // formula.
            Assert.Equal("", daily[7].Cells[2].Formula);

            // the row totals of the hourly table sum the 24 hour cells to their left
            Assert.Equal(new[] { "Total", "Average" }, hourly[0].Cells.Skip(25).Select(cell => cell.Text));
            Assert.Equal("=SUM(RC[-24]:RC[-1])", hourly[1].Cells[25].Formula);
            // The average range stops at RC[-2], which leaves out the total column just to its
            // left.
            Assert.Equal("=SUM(RC[-25]:RC[-2])/COUNT(RC[-25]:RC[-2])", hourly[1].Cells[26].Formula);
            Assert.Equal("240.0", hourly[1].Cells[25].Text);
            Assert.Equal("30.0", hourly[4].Cells[1].Text);
            // Row 4 is the column total under the three data rows: 30.0 in the first hour column.
            Assert.Equal("=SUM(R[-3]C:R[-1]C)", hourly[4].Cells[1].Formula);
        }

        [Fact]
        public void FieldColumnsKeepTheirIndexes()
        {
            string fields = "<SheetOptions><PeriodUnit>None</PeriodUnit></SheetOptions><Section><SectionOptions><ID>f</ID>" +
                "<SectionType>Fields</SectionType></SectionOptions><Table>{0}</Table></Section>";
            // The first field column is fixed at index 1 and the second, with no index, takes the
            // next position, 2. Index 0 stays empty, giving three columns. A named field shows as
            // "A: 1" and an unnamed one as its value alone.
            Sheet sheet = Generate(string.Format(fields,
                "<FieldColumn index='1'><Field name='A' calcType='Const' value='1' /></FieldColumn>" +
                "<FieldColumn><Field calcType='Const' value='2' /><Field calcType='Const' value='x' /></FieldColumn>"),
                DateTime.Today, DateTime.Today);
            var table = sheet.Sections[0].Table;

            Assert.Equal(3, table.Columns.Count);
            Assert.Equal(new[] { "", "A: 1", "2" }, Texts(table.Rows[0]));
            Assert.Equal(new[] { "", "", "x" }, Texts(table.Rows[1]));
            // "2" is marked as a number and "x" is not.
            Assert.True(table.Rows[0].Cells[2].IsNumber);
            Assert.False(table.Rows[1].Cells[2].IsNumber);

            // Two columns claiming index 1 fail, and the message is prefixed with the ID of the
            // section.
            ScadaException ex = Assert.Throws<ScadaException>(() => Generate(string.Format(fields,
                "<FieldColumn index='1' /><FieldColumn index='1' />"), DateTime.Today, DateTime.Today));
            Assert.Equal("Error generating the section \"f\": Incorrect column index", ex.Message);
        }
    }
}
