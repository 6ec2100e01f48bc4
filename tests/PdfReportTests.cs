/*
 * Renders the sample report to PDF and checks it with the pdftotext, pdfinfo and pdffonts
 * command-line tools, which must be installed. The constructor prepares an ElasticRepPdfBuilder
 * with the sample data and a two-day period; xUnit creates a new instance for each test. The other
 * tests load PdfStyles from generated style files to see how a later file and a base style
 * combine, how a bad value is reported with the style's name, and what happens when the font files
 * cannot be found.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using MigraDocCore.DocumentObjectModel;
using Scada;
using Scada.Web.Plugins.ElasticReport;
using Scada.Web.Plugins.ElasticReport.Config;
using Xunit;

namespace Tests
{
    public class PdfReportTests
    {
        private readonly ElasticRepPdfBuilder builder;

        public PdfReportTests()
        {
            TestEnv.Init();
            builder = new ElasticRepPdfBuilder(TestEnv.SampleData(out _, out ElasticRepConfig config));
            builder.SetParams(config, new DateTime(2026, 12, 1), new DateTime(2026, 12, 3));
        }

        /// <summary>
        /// Runs a tool without the shell and returns its standard output; the output is read to the
        /// end before waiting, so a full pipe cannot stall the child.
        /// </summary>
        private static string RunTool(string fileName, string arguments)
        {
            Process process = Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        /// <summary>
        /// Writes a style file with a default column width of 2cm and the given Style elements, and
        /// returns its path.
        /// </summary>
        private static string WriteStyles(string dir, string name, string styles)
        {
            string fileName = Path.Combine(dir, name);
            File.WriteAllText(fileName, "<PdfStyles><ColumnWidths><ColumnWidth style='col-def' value='2cm' /></ColumnWidths>" +
                "<Styles>" + styles + "</Styles></PdfStyles>");
            return fileName;
        }

        [Fact]
        public void SampleReportIsRenderedWithArial()
        {
            string fileName = Path.Combine(TestEnv.NewTempDir(), "rep.pdf");
            using (FileStream stream = File.Create(fileName))
            {
                builder.Make(stream, TestEnv.PluginDir + "templates/");
            }

            // -layout keeps each table row on one line, so the patterns below can match cells
            // separated by runs of spaces.
            string text = RunTool("pdftotext", "-layout " + fileName + " -");
            Assert.Contains("Energy report, 01/12/2026 - 03/12/2026", text);
            Assert.Contains("Work period: 01/12/2026 00:00 - 03/12/2026 00:00", text);
            Assert.Contains("Daily readings", text);
            Assert.Matches(@"02/12/2026 +1240\.0 +240\.0 +240\.0 +0\.25", text);
            Assert.Matches(@"Energy +1000\.0 +1480\.0 +480\.0 +2000\.5", text);
            Assert.Contains("Checked by:", text);
            // 841.89 by 595.276 points is A4 with the width greater than the height, that is,
            // landscape.
            Assert.Contains("841.89 x 595.276 pts (A4)", RunTool("pdfinfo", fileName));
            string fonts = RunTool("pdffonts", fileName);
            Assert.Contains("Liberation Sans,Bold", fonts);
            Assert.Contains("Liberation Sans,Italic", fonts);
        }

        [Fact]
        public void LaterStyleFileOverridesAndBaseShadingIsTakenWhenNoneIsOwn()
        {
            string dir = TestEnv.NewTempDir();
            PdfStyles pdfStyles = new PdfStyles();
            // a.xml defines base with a shading, cell inheriting base with size 7 and bold, and
            // own with a shading of its own; b.xml then redefines cell with size 9 only.
            pdfStyles.AppendFromFile(WriteStyles(dir, "a.xml",
                "<Style><Name>base</Name><ParagraphFormat><Shading>0xFF102030</Shading></ParagraphFormat></Style>" +
                "<Style><Name>cell</Name><BaseStyle>base</BaseStyle><Font><Size>7</Size><Bold>true</Bold></Font></Style>" +
                "<Style><Name>own</Name><BaseStyle>base</BaseStyle><ParagraphFormat><Shading>0xFF405060</Shading></ParagraphFormat></Style>"));
            pdfStyles.AppendFromFile(WriteStyles(dir, "b.xml",
                "<Style><Name>cell</Name><Font><Size>9</Size></Font></Style>"));

            Style cell = pdfStyles.Styles.Single(s => s.Name == "cell");
            Assert.Equal(9, cell.Font.Size.Point);
            Assert.True(cell.Font.Bold);
            // Cell keeps bold from the earlier file and takes base's shading because it sets none
            // itself, while b.xml's size 9 replaces 7.
            Assert.Equal(new Color(0xFF102030).Argb, cell.ParagraphFormat.Shading.Color.Argb);
            Assert.Equal(new Color(0xFF405060).Argb, pdfStyles.Styles.Single(s => s.Name == "own").ParagraphFormat.Shading.Color.Argb);
        }

        [Fact]
        public void WrongStyleIsReportedWithItsName()
        {
            // "maybe" is not a boolean, so loading fails inside the style named cell-x.
            string fileName = WriteStyles(TestEnv.NewTempDir(), "a.xml", "<Style><Name>cell-x</Name><Font><Bold>maybe</Bold></Font></Style>");

            ScadaException ex = Assert.Throws<ScadaException>(() => new PdfStyles().AppendFromFile(fileName));
            Assert.StartsWith("Error loading the PDF styles: Error loading the PDF style \"cell-x\": ", ex.Message);
        }

        [Fact]
        public void MissingFontIsReported()
        {
            // Sets the private FontName field by reflection; the message then names the expected
            // file path, built lower-case with a "bd" suffix for the bold face.
            typeof(ElasticRepPdfBuilder).GetField("FontName", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(builder, "NoSuchFont");

            ScadaException ex = Assert.Throws<ScadaException>(() => builder.Make(new MemoryStream(), TestEnv.PluginDir + "templates/"));
            Assert.StartsWith("The font files for PDF output are not found:", ex.Message);
            Assert.Contains("/usr/share/fonts/truetype/nosuchfontbd.ttf", ex.Message);
        }
    }
}
