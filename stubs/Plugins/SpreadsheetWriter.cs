// Part of the stand-ins of other plugins' report builders: writes rows into a one-sheet
// SpreadsheetML 2003 workbook (no template).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace Utils.Report
{
    /// <summary>
    /// Each row becomes a Row element and each value a Cell, while the Type and Name attributes go
    /// in the ss namespace declared on Workbook, as SpreadsheetML requires.
    /// </summary>
    internal static class SpreadsheetWriter
    {
        private const string Ns = ExcelRepBuilder.SpreadsheetNs;

        /// <summary>
        /// Writes the rows; a double is a number cell, null an empty cell, else a text cell.
        /// </summary>
        public static void Write(Stream outStream, string sheetName, IEnumerable<object[]> rows)
        {
            using (XmlWriter writer = XmlWriter.Create(outStream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
            {
                writer.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                writer.WriteStartElement("Workbook", Ns);
                writer.WriteAttributeString("xmlns", "ss", null, Ns);
                writer.WriteStartElement("Worksheet", Ns);
                writer.WriteAttributeString("Name", Ns, sheetName);
                writer.WriteStartElement("Table", Ns);

                foreach (object[] row in rows)
                {
                    writer.WriteStartElement("Row", Ns);

                    foreach (object val in row)
                    {
                        writer.WriteStartElement("Cell", Ns);

                        if (val != null)
                        {
                            writer.WriteStartElement("Data", Ns);
                            writer.WriteAttributeString("Type", Ns, val is double ? "Number" : "String");
                            writer.WriteString(val is double d ? d.ToString(CultureInfo.InvariantCulture) : val.ToString());
                            writer.WriteEndElement();
                        }

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndDocument();
            }
        }
    }
}
