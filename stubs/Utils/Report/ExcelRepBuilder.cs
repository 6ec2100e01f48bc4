// Stand-in for the SCADA web station's SpreadsheetML 2003 report builder: it loads the template,
// passes every cell to FindDirectives (a directive is written {name=value} in a cell's text),
// lets the derived builder finish the document and writes it out. The nested classes wrap the
// SpreadsheetML elements.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Utils.Report
{
    /// <summary>
    /// Make loads TemplateFileName from templateDir, wraps the root in a Workbook and calls
    /// StartXmlDocProc. It then calls FindDirectives for every cell of each worksheet that has a
    /// Table, calls FinalXmlDocProc and saves the document to the stream. Workbook, Worksheet,
    /// Table, Row and Cell are built from the spreadsheet-namespace children of the node each one
    /// wraps, and the Append and Remove methods change the XML and these lists together. The
    /// attribute helpers read and write ss attributes: a missing or unparsable number reads as 0,
    /// and setting an empty string, zero or a negative number removes the attribute. FindColumn and
    /// CalcIndex count one-based positions, letting an explicit Index reset the count and Span or
    /// MergeAcross move it forward. The hooks here have empty bodies, so a builder that does not
    /// override them saves the template unchanged.
    /// </summary>
    public abstract class ExcelRepBuilder : RepBuilder
    {
        public const string SpreadsheetNs = "urn:schemas-microsoft-com:office:spreadsheet";

        protected XmlDocument xmlDoc;
        protected Workbook workbook;

        public override string RepFormat
        {
            get
            {
                return "Excel";
            }
        }

        private static XmlNode FindChild(XmlNode node, string name)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.LocalName == name && child.NamespaceURI == SpreadsheetNs)
                    return child;
            }

            return null;
        }

        private static string GetAttr(XmlNode node, string name)
        {
            return ((XmlElement)node).GetAttribute(name, SpreadsheetNs);
        }

        private static void SetAttr(XmlNode node, string name, string value)
        {
            XmlElement elem = (XmlElement)node;

            if (string.IsNullOrEmpty(value))
            {
                elem.RemoveAttribute(name, SpreadsheetNs);
            }
            else
            {
                XmlAttribute attr = elem.OwnerDocument.CreateAttribute("ss", name, SpreadsheetNs);
                attr.Value = value;
                elem.Attributes.SetNamedItem(attr);
            }
        }

        private static int GetIntAttr(XmlNode node, string name)
        {
            return int.TryParse(GetAttr(node, name), out int val) ? val : 0;
        }

        private static double GetDoubleAttr(XmlNode node, string name)
        {
            return double.TryParse(GetAttr(node, name), NumberStyles.Float, CultureInfo.InvariantCulture, out double val) ? val : 0;
        }

        private static void SetIntAttr(XmlNode node, string name, int value)
        {
            SetAttr(node, name, value > 0 ? value.ToString(CultureInfo.InvariantCulture) : "");
        }

        private static void SetDoubleAttr(XmlNode node, string name, double value)
        {
            SetAttr(node, name, value > 0 ? value.ToString(CultureInfo.InvariantCulture) : "");
        }

        /// <summary>
        /// Sets the text of the node, keeping its line breaks.
        /// </summary>
        protected void SetNodeTextWithBreak(XmlNode node, string text)
        {
            node.InnerText = (text ?? "").Replace("\r\n", "\n");
        }

        /// <summary>
        /// Finds the directive {name=value} in the text; rest is the text after it.
        /// </summary>
        protected bool FindDirective(string text, string directive, out string value, out string rest)
        {
            string start = "{" + directive + "=";
            int startIdx = text == null ? -1 : text.IndexOf(start, StringComparison.Ordinal);
            int endIdx = startIdx < 0 ? -1 : text.IndexOf('}', startIdx);

            if (endIdx < 0)
            {
                value = "";
                rest = text;
                return false;
            }

            value = text.Substring(startIdx + start.Length, endIdx - startIdx - start.Length).Trim();
            rest = text.Substring(endIdx + 1);
            return true;
        }

        protected virtual void StartXmlDocProc()
        {
        }

        protected virtual void FindDirectives(Cell cell)
        {
        }

        protected virtual void ProcVal(Cell cell, string valName)
        {
        }

        protected virtual void FinalXmlDocProc()
        {
        }

        public override void Make(Stream outStream, string templateDir)
        {
            xmlDoc = new XmlDocument();
            xmlDoc.Load(Path.Combine(templateDir, TemplateFileName));
            workbook = new Workbook(xmlDoc.DocumentElement);
            StartXmlDocProc();

            foreach (Worksheet worksheet in workbook.Worksheets)
            {
                if (worksheet.Table == null)
                    continue;

                foreach (Row row in worksheet.Table.Rows)
                {
                    foreach (Cell cell in row.Cells)
                        FindDirectives(cell);
                }
            }

            FinalXmlDocProc();
            xmlDoc.Save(outStream);
        }


        public class Workbook
        {
            public Workbook(XmlNode node)
            {
                Node = node;
                Worksheets = new List<Worksheet>();

                foreach (XmlNode child in node.ChildNodes)
                {
                    if (child.LocalName == "Worksheet" && child.NamespaceURI == SpreadsheetNs)
                        Worksheets.Add(new Worksheet(child));
                }
            }

            public XmlNode Node { get; private set; }

            public List<Worksheet> Worksheets { get; private set; }

            public void RemoveWorksheet(int index)
            {
                Node.RemoveChild(Worksheets[index].Node);
                Worksheets.RemoveAt(index);
            }
        }

        public class Worksheet
        {
            public Worksheet(XmlNode node)
            {
                Node = node;
                XmlNode tableNode = FindChild(node, "Table");
                Table = tableNode == null ? null : new Table(tableNode);
            }

            public XmlNode Node { get; private set; }

            public Table Table { get; private set; }
        }

        public class Table
        {
            public Table(XmlNode node)
            {
                Node = node;
                Columns = new List<Column>();
                Rows = new List<Row>();

                foreach (XmlNode child in node.ChildNodes)
                {
                    if (child.NamespaceURI != SpreadsheetNs)
                        continue;
                    if (child.LocalName == "Column")
                        Columns.Add(new Column(child) { ParentTable = this });
                    else if (child.LocalName == "Row")
                        Rows.Add(new Row(child) { ParentTable = this });
                }
            }

            public XmlNode Node { get; private set; }

            public List<Column> Columns { get; private set; }

            public List<Row> Rows { get; private set; }

            public void RemoveTableNodeAttrs()
            {
                Node.Attributes.RemoveAll();
            }

            public void RemoveAllColumns()
            {
                Columns.ForEach(column => Node.RemoveChild(column.Node));
                Columns.Clear();
            }

            public void RemoveAllRows()
            {
                Rows.ForEach(row => Node.RemoveChild(row.Node));
                Rows.Clear();
            }

            public void AppendColumn(Column column)
            {
                // columns go before the rows
                Node.InsertBefore(column.Node, Rows.Count > 0 ? Rows[0].Node : null);
                column.ParentTable = this;
                Columns.Add(column);
            }

            public void AppendRow(Row row)
            {
                Node.AppendChild(row.Node);
                row.ParentTable = this;
                Rows.Add(row);
            }

            /// <summary>
            /// Finds the column of the one-based index, taking ss:Index and ss:Span into account.
            /// </summary>
            public Column FindColumn(int index)
            {
                int curIndex = 0;

                foreach (Column column in Columns)
                {
                    curIndex = column.Index > 0 ? column.Index : curIndex + 1;
                    int lastIndex = curIndex + GetIntAttr(column.Node, "Span");

                    if (curIndex <= index && index <= lastIndex)
                        return column;

                    curIndex = lastIndex;
                }

                return null;
            }
        }

        public class Column
        {
            public Column(XmlNode node)
            {
                Node = node;
            }

            public XmlNode Node { get; private set; }

            public Table ParentTable { get; set; }

            public int Index
            {
                get
                {
                    return GetIntAttr(Node, "Index");
                }
            }

            public double Width
            {
                get
                {
                    return GetDoubleAttr(Node, "Width");
                }
                set
                {
                    SetDoubleAttr(Node, "Width", value);
                }
            }
        }

        public class Row
        {
            public Row(XmlNode node)
            {
                Node = node;
                Cells = new List<Cell>();

                foreach (XmlNode child in node.ChildNodes)
                {
                    if (child.LocalName == "Cell" && child.NamespaceURI == SpreadsheetNs)
                        Cells.Add(new Cell(child) { ParentRow = this });
                }
            }

            public XmlNode Node { get; private set; }

            public Table ParentTable { get; set; }

            public List<Cell> Cells { get; private set; }

            public double Height
            {
                get
                {
                    return GetDoubleAttr(Node, "Height");
                }
                set
                {
                    SetDoubleAttr(Node, "Height", value);
                }
            }

            public void AppendCell(Cell cell)
            {
                Node.AppendChild(cell.Node);
                cell.ParentRow = this;
                Cells.Add(cell);
            }
        }

        public class Cell
        {
            public Cell(XmlNode node)
            {
                Node = node;
                DataNode = FindChild(node, "Data");
            }

            public XmlNode Node { get; private set; }

            public Row ParentRow { get; set; }

            public XmlNode DataNode { get; set; }

            public string DataType
            {
                get
                {
                    return DataNode == null ? "" : GetAttr(DataNode, "Type");
                }
                set
                {
                    SetAttr(DataNode, "Type", value);
                }
            }

            public string Text
            {
                get
                {
                    return DataNode == null ? "" : DataNode.InnerText;
                }
                set
                {
                    DataNode.InnerText = value;
                }
            }

            public string StyleID
            {
                get
                {
                    return GetAttr(Node, "StyleID");
                }
                set
                {
                    SetAttr(Node, "StyleID", value);
                }
            }

            public string Formula
            {
                get
                {
                    return GetAttr(Node, "Formula");
                }
                set
                {
                    SetAttr(Node, "Formula", value);
                }
            }

            public int MergeAcross
            {
                get
                {
                    return GetIntAttr(Node, "MergeAcross");
                }
                set
                {
                    SetIntAttr(Node, "MergeAcross", value);
                }
            }

            public int MergeDown
            {
                get
                {
                    return GetIntAttr(Node, "MergeDown");
                }
                set
                {
                    SetIntAttr(Node, "MergeDown", value);
                }
            }

            public int Index
            {
                get
                {
                    return GetIntAttr(Node, "Index");
                }
                set
                {
                    SetIntAttr(Node, "Index", value);
                }
            }

            /// <summary>
            /// Calculates the one-based column index of the cell from the cells before it.
            /// </summary>
            public int CalcIndex()
            {
                int index = 0;

                foreach (Cell cell in ParentRow.Cells)
                {
                    index = cell.Index > 0 ? cell.Index : index + 1;

                    if (cell == this)
                        break;

                    index += cell.MergeAcross;
                }

                return index;
            }
        }
    }
}
