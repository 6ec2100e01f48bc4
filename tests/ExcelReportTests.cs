/*
 * Builds the sample energy report as SpreadsheetML through ElasticRepExcelBuilder and checks the
 * XML it writes: one worksheet, title and period rows, merged headers, numeric data cells with
 * styles, formulas for computed and total cells, and column widths. Make loads the sample data and
 * configuration, sets a two-day period and writes into a memory stream. Each test parses those
 * bytes with an XmlDocument and queries them through the ss prefix. The second test removes the
 * last child of the template's root element and shows that the report still comes out in a single
 * worksheet.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Scada.Web.Plugins.ElasticReport;
using Scada.Web.Plugins.ElasticReport.Config;
using Xunit;

namespace Tests
{
    public class ExcelReportTests
    {
        /// <summary>
        /// Attributes such as Height, MergeDown, StyleID and Formula are read in this namespace
        /// too, so the builder writes them namespaced rather than unqualified.
        /// </summary>
        private const string Ns = "urn:schemas-microsoft-com:office:spreadsheet";

        /// <summary>
        /// Runs a full build from 1 to 3 December 2026 and returns the written bytes; both callers
        /// pass templateDir with a trailing slash.
        /// </summary>
        private static byte[] Make(string templateDir)
        {
            // Touching TestEnv runs its static constructor, which loads the plugin dictionaries
            // and phrases used in titles before anything is built.
            TestEnv.Init();
            // Only the sample configuration is kept from SampleData; the server connection it also
            // returns is discarded.
            ElasticRepExcelBuilder builder = new ElasticRepExcelBuilder(TestEnv.SampleData(out _, out ElasticRepConfig config));
            builder.SetParams(config, new DateTime(2026, 12, 1), new DateTime(2026, 12, 3));

            using (MemoryStream stream = new MemoryStream())
            {
                builder.Make(stream, templateDir);
                // ToArray returns the whole buffer whatever the stream position, so the stream is
                // not rewound after writing.
                return stream.ToArray();
            }
        }

        [Fact]
        public void SampleReportIsWrittenIntoTheFirstWorksheet()
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(new MemoryStream(Make(TestEnv.PluginDir + "templates/")));
            XmlNamespaceManager nsm = new XmlNamespaceManager(xmlDoc.NameTable);
            nsm.AddNamespace("ss", Ns);

            Assert.Single(xmlDoc.SelectNodes("//ss:Worksheet", nsm));
            XmlNodeList rows = xmlDoc.SelectNodes("//ss:Table/ss:Row", nsm);
            // texts(i) collects the inner text of the Cell elements of row i in document order; a
            // cell placed by an Index attribute still takes the next array slot, so array
            // positions can differ from column numbers.
            Func<int, string[]> texts = i => rows[i].SelectNodes("ss:Cell", nsm).Cast<XmlElement>().Select(c => c.InnerText).ToArray();

            Assert.Equal("Energy report, 01/12/2026 - 03/12/2026", texts(0)[0]);
            Assert.Equal("21", ((XmlElement)rows[0]).GetAttribute("Height", Ns));
            Assert.StartsWith("Work period: 01/12/2026 00:00 - 03/12/2026 00:00. Generated: ", texts(1)[0]);
            Assert.Equal(new[] { "Daily readings" }, texts(2));
            // merged group header over three columns, date header down two rows
            XmlElement dateHdr = (XmlElement)rows[3].SelectSingleNode("ss:Cell", nsm);
            // The group header is the second Cell element, yet its Index of 2 places it in column
            // 2, just right of the date header that spans two rows.
            XmlElement groupHdr = (XmlElement)rows[3].SelectNodes("ss:Cell", nsm)[1];
            Assert.Equal("1", dateHdr.GetAttribute("MergeDown", Ns));
            Assert.Equal("sHdr", dateHdr.GetAttribute("StyleID", Ns));
            Assert.Equal("2", groupHdr.GetAttribute("MergeAcross", Ns));
            Assert.Equal("2", groupHdr.GetAttribute("Index", Ns));
            // values as numbers, invariant
            XmlElement value = (XmlElement)rows[6].SelectNodes("ss:Cell/ss:Data", nsm)[1];
            Assert.Equal("1240.0", value.InnerText);
            Assert.Equal("Number", value.GetAttribute("Type", Ns));
            Assert.Equal("sData", ((XmlElement)value.ParentNode).GetAttribute("StyleID", Ns));
            // the formula cell and the sum row
            Assert.Equal("=RC[-3]*RC[-1]", ((XmlElement)rows[6].SelectNodes("ss:Cell", nsm)[5]).GetAttribute("Formula", Ns));
            XmlElement sum = (XmlElement)rows[8].SelectNodes("ss:Cell", nsm)[2];
            // The cell carries both the formula over the three rows above it and the computed
            // value 480.0 as its text.
            Assert.Equal("=SUM(R[-3]C:R[-1]C)", sum.GetAttribute("Formula", Ns));
            Assert.Equal("480.0", sum.InnerText);
            Assert.Equal("sTot", sum.GetAttribute("StyleID", Ns));
            // columns take the widest style of each position: the hourly table's date column and hours
            XmlNodeList columns = xmlDoc.SelectNodes("//ss:Table/ss:Column", nsm);
            // There are 27 columns because the widest table, the hourly one, has a date column, 24
            // hour columns, a total column and an average column.
            Assert.Equal(27, columns.Count);
            Assert.Equal(new[] { "100", "60", "60" }, columns.Cast<XmlElement>().Take(3).Select(c => c.GetAttribute("Width", Ns)));
            Assert.Equal("36", ((XmlElement)columns[10]).GetAttribute("Width", Ns));
        }

        [Fact]
        public void TemplateWithOneWorksheetIsEnough()
        {
            // A fresh temporary folder with a trailing slash receives a modified copy of the
            // template under the expected file name.
            string templateDir = TestEnv.NewTempDir() + "/";
            XmlDocument template = new XmlDocument();
            template.Load(TestEnv.PluginDir + "templates/ElasticRepExcel.xml");
            // The last child of the root element is removed. The variable name treats it as the
            // styles, and the build must still succeed without it.
            XmlNode styles = template.DocumentElement.LastChild;
            styles.ParentNode.RemoveChild(styles);
            template.Save(templateDir + "ElasticRepExcel.xml");

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(new MemoryStream(Make(templateDir)));
            XmlNamespaceManager nsm = new XmlNamespaceManager(xmlDoc.NameTable);
            nsm.AddNamespace("ss", Ns);
            Assert.Single(xmlDoc.SelectNodes("//ss:Worksheet", nsm));
            Assert.Equal("Energy report, 01/12/2026 - 03/12/2026", xmlDoc.SelectSingleNode("//ss:Table/ss:Row/ss:Cell", nsm).InnerText);
        }
    }
}
