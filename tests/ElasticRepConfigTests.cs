/*
 * Checks that ElasticRepConfig reads the sample elastic report into typed sections. It also checks
 * that a malformed configuration throws a ScadaException whose message joins a fixed prefix and
 * the reason. The sample holds one section of each of the four types, in order. The assertions pin
 * the sheet options, the column and row groups, the calculation types, and the statistics filled
 * in while loading.
 */
using System.IO;
using System.Linq;
using System.Text;
using Scada;
using Scada.Web.Plugins.ElasticReport.Config;
using Xunit;

namespace Tests
{
    public class ElasticRepConfigTests
    {
        private static ElasticRepConfig Load(string xml)
        {
            // TestEnv.Init runs before each load. The XML is passed as a UTF-8 stream, so the
            // inline cases need no file.
            TestEnv.Init();
            ElasticRepConfig config = new ElasticRepConfig();
            config.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
            return config;
        }

        private static string Sheet(string sections)
        {
            return "<ElasticReportConfig><Sheet>" + sections + "</Sheet></ElasticReportConfig>";
        }

        [Fact]
        public void LoadsTheFourSectionTypesOfTheSample()
        {
            ElasticRepConfig config = Load(File.ReadAllText(Path.Combine(TestEnv.ServerDataDir, "interface", "Reports", "ElasticRep1.xml")));

            Assert.Equal("Energy report", config.SheetOpt.Heading);
            Assert.Equal(ElasticRepConfig.PeriodUnit.Day, config.SheetOpt.PeriodUnit);
            Assert.Equal("Landscape", config.OutputOptions["Orientation"]);
            // Sections keep document order, and each gets the concrete class of its kind.
            Assert.Equal(new[] { typeof(TimeDataSectionConfig), typeof(TimeTimeSectionConfig), typeof(DataDataSectionConfig), typeof(FieldSectionConfig) },
                config.Sections.Select(s => s.GetType()));

            TimeDataSectionConfig timeData = (TimeDataSectionConfig)config.Sections[0];
            Assert.Equal("daily", timeData.SectionOpt.ID);
            Assert.Equal(SectionConfig.TimeDetailing.Day, timeData.TimeDataSectionOpt.TimeDetailing);
            Assert.True(timeData.Stats.ColumnGroupsPresent);
            // Stats is filled during loading. In this sample the first column group holds three
            // columns and the second holds two.
            Assert.Equal(new[] { 3, 2 }, timeData.ColumnGroups.Select(g => g.Columns.Count));
            SectionConfig.DataItem diff = timeData.ColumnGroups[0].Columns[1];
            Assert.Equal(SectionConfig.CalcType.Diff, diff.CalcType);
            // Aggregation flags are set per column: the difference column computes sum and average
            // but not minimum, while the section's own options enable maximum.
            Assert.True(diff.AggrOptions.CalcSum && diff.AggrOptions.CalcAvg && !diff.AggrOptions.CalcMin);
            Assert.True(timeData.ColumnGroups[1].Columns[0].ConstIsNumber);
            Assert.True(timeData.Stats.AggrOptions.CalcMax);

            TimeTimeSectionConfig timeTime = (TimeTimeSectionConfig)config.Sections[1];
            Assert.Equal(101, timeTime.DataItem.CnlNum);
            Assert.Equal(SectionConfig.CalcType.DiffNext, timeTime.DataItem.CalcType);

            DataDataSectionConfig dataData = (DataDataSectionConfig)config.Sections[2];
            Assert.True(dataData.Stats.RowNamesPresent);
            Assert.False(dataData.Stats.ColumnGroupsPresent);
            // Row names come out in document order, and the third row keeps its own style and a
            // Now cell at position 3.
            Assert.Equal(new[] { "Energy", "Pressure", "Note" }, dataData.RowGroups[0].Rows.Select(r => r.Name));
            Assert.Equal(SectionConfig.CalcType.Now, dataData.RowGroups[0].Rows[2].Cells[3].CalcType);
            Assert.Equal("row-def", dataData.RowGroups[0].Rows[2].RowStyle);

            FieldSectionConfig fields = (FieldSectionConfig)config.Sections[3];
            Assert.False(fields.SectionOpt.SubheadingVisible);
            // The two field columns give indexes -1 and 2, in document order.
            Assert.Equal(new[] { -1, 2 }, fields.FieldColumns.Select(c => c.Index));
            Assert.Equal(3, fields.Stats.MaxFieldCount);
            Assert.Equal(SectionConfig.CalcType.Const, fields.FieldColumns[1].Fields[0].CalcType);
        }

        /// <summary>
        /// Each case breaks one load rule: a root element other than ElasticReportConfig, a section
        /// without an ID, and two sections sharing the ID a.
        /// </summary>
        [Theory]
        [InlineData("<Report><Sheet /></Report>", "The report configuration element is missing")]
        [InlineData("<ElasticReportConfig><Sheet><Section><SectionOptions><SectionType>Fields</SectionType></SectionOptions></Section></Sheet></ElasticReportConfig>",
            "A section ID is missing")]
        [InlineData("<ElasticReportConfig><Sheet><Section><SectionOptions><ID>a</ID></SectionOptions></Section>" +
            "<Section><SectionOptions><ID>a</ID></SectionOptions></Section></Sheet></ElasticReportConfig>", "A section ID is duplicated")]
        public void WrongConfigurationThrowsWithTheLoadErrorText(string xml, string reason)
        {
            // Loading reports errors by throwing rather than returning a flag. The message is the
            // fixed prefix followed by the reason.
            ScadaException ex = Assert.Throws<ScadaException>(() => Load(xml));
            Assert.Equal("Error loading the report configuration: " + reason, ex.Message);
        }
    }
}
