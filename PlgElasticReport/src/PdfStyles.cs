/*
 * Loads MigraDoc paragraph styles, column widths and row heights from XML style files, and applies
 * them by style name to paragraphs, table columns, rows and cells. AppendFromFile can be called
 * for several files in turn. Widths and heights for a repeated style name are overwritten. A style
 * already in the dictionary is updated in place by LoadStyle, so a later file may change only some
 * of its properties. The SetStyle overloads look names up in the three dictionaries and ignore
 * names that are not there, leaving the target element as it was. Clear empties all three before a
 * fresh set of files is loaded.
 */
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Table = MigraDocCore.DocumentObjectModel.Tables.Table;

namespace Scada.Web.Plugins.ElasticReport
{
    /// <summary>
    /// Represents PDf styles.
    /// <para>Представляет стили PDF.</para>
    /// </summary>
    internal class PdfStyles
    {
        /// <summary>
        /// All three dictionaries use the default string comparer, so names match case-sensitively.
        /// They are independent of each other, so a width can exist for a name that has no Style.
        /// </summary>
        protected Dictionary<string, Unit> columnWidths; // the column widths indexed by style names
        protected Dictionary<string, Unit> rowHeights;   // the row heights indexed by style names
        protected Dictionary<string, Style> styleDict;   // the styles indexed by names


        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public PdfStyles()
        {
            columnWidths = new Dictionary<string, Unit>();
            rowHeights = new Dictionary<string, Unit>();
            styleDict = new Dictionary<string, Style>();
        }


        /// <summary>
        /// Gets the loaded styles.
        /// </summary>
        public ICollection<Style> Styles
        {
            // Returns a live view of the dictionary values, so later AppendFromFile or Clear calls
            // show through it.
            get
            {
                return styleDict.Values;
            }
        }


        /// <summary>
        /// Loads the style.
        /// </summary>
        protected void LoadStyle(XmlNode xmlNode, ref Style style)
        {
            // Declared before the try so the catch can name the style in its message; if reading
            // Name itself fails, the message carries an empty name.
            string styleName = "";

            try
            {
                styleName = xmlNode.GetChildAsString("Name");
                string baseStyleName = xmlNode.GetChildAsString("BaseStyle");

                // There are three cases. A null style is created with the given base, or with
                // Normal when BaseStyle is empty. An existing style of the same name keeps its
                // base unless a non-empty BaseStyle is given. A style with another name is
                // rejected. For example, reloading cell-data with no BaseStyle leaves its earlier
                // base in place.
                if (style == null)
                {
                    style = new Style(styleName, string.IsNullOrEmpty(baseStyleName) ? StyleNames.Normal : baseStyleName);
                }
                else if (style.Name == styleName)
                {
                    if (baseStyleName != "")
                        style.BaseStyle = baseStyleName;
                }
                else
                {
                    throw new InvalidOperationException("Style names mismatch.");
                }

                // load Font and ParagraphFormat
                XmlNode xmlNodeChild;

                // Both child nodes are optional; when one is absent the style keeps the values it
                // already has or inherits.
                if ((xmlNodeChild = xmlNode.SelectSingleNode("Font")) != null)
                    LoadFont(xmlNodeChild, style.Font);

                if ((xmlNodeChild = xmlNode.SelectSingleNode("ParagraphFormat")) != null)
                    LoadParagraphFormat(xmlNodeChild, style.ParagraphFormat);
            }
            catch (Exception ex)
            {
                // Every failure here, including the name mismatch and any parse error from
                // LoadFont or LoadParagraphFormat, is rethrown as a ScadaException whose message
                // holds the style name and the inner message.
                throw new ScadaException(string.Format(PlgPhrases.LoadPdfStyleError, styleName) + ": " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Loads the font from the xml node.
        /// </summary>
        protected void LoadFont(XmlNode xmlNode, MigraDocCore.DocumentObjectModel.Font font)
        {
            string s;

            // Each setting is applied only when its text is non-empty, so unspecified values stay
            // inherited. Size goes through Unit.Parse and takes a value such as 10pt. Bold and
            // Italic accept true or false in any case. Underline must match an Underline member
            // name exactly. Malformed text throws, and the exception reaches the catch in
            // LoadStyle.
            if ((s = xmlNode.GetChildAsString("Name")) != "")
                font.Name = s;
            if ((s = xmlNode.GetChildAsString("Size")) != "")
                font.Size = Unit.Parse(s);
            if ((s = xmlNode.GetChildAsString("Color")) != "")
                font.Color = Color.Parse(s);
            if ((s = xmlNode.GetChildAsString("Bold")) != "")
                font.Bold = bool.Parse(s);
            if ((s = xmlNode.GetChildAsString("Italic")) != "")
                font.Italic = bool.Parse(s);
            if ((s = xmlNode.GetChildAsString("Underline")) != "")
                font.Underline = (Underline)Enum.Parse(typeof(Underline), s);

        }

        /// <summary>
        /// Loads the paragraph format style from the xml node.
        /// </summary>
        protected void LoadParagraphFormat(XmlNode xmlNode, ParagraphFormat paragraphFormat)
        {
            string s;

            // Alignment must be a ParagraphAlignment member name such as Center, and the spacing
            // values are units for Unit.Parse. Shading sets only the color, which AppendFromFile
            // and the row and cell SetStyle overloads read back.
            if ((s = xmlNode.GetChildAsString("Alignment")) != "")
                paragraphFormat.Alignment = (ParagraphAlignment)Enum.Parse(typeof(ParagraphAlignment), s);
            if ((s = xmlNode.GetChildAsString("SpaceBefore")) != "")
                paragraphFormat.SpaceBefore = Unit.Parse(s);
            if ((s = xmlNode.GetChildAsString("SpaceAfter")) != "")
                paragraphFormat.SpaceAfter = Unit.Parse(s);
            if ((s = xmlNode.GetChildAsString("LineSpacing")) != "")
                paragraphFormat.LineSpacing = Unit.Parse(s);
            if ((s = xmlNode.GetChildAsString("Shading")) != "")
                paragraphFormat.Shading.Color = Color.Parse(s);
        }


        /// <summary>
        /// Clears the loaded styles.
        /// </summary>
        public void Clear()
        {
            columnWidths.Clear();
            rowHeights.Clear();
            styleDict.Clear();
        }

        /// <summary>
        /// Appends the styles from the file.
        /// </summary>
        public void AppendFromFile(string fileName)
        {
            try
            {
                // Checked up front so a missing file gives a message with its name; it is then
                // wrapped like every other error in this method.
                if (!File.Exists(fileName))
                    throw new FileNotFoundException(string.Format(CommonPhrases.NamedFileNotFound, fileName));

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(fileName);
                XmlElement rootElem = xmlDoc.DocumentElement;

                // load column widths
                XmlNode xmlNode = rootElem.SelectSingleNode("ColumnWidths");
                if (xmlNode != null)
                {
                    // A missing style attribute yields an empty key, and an empty value skips the
                    // entry. For a repeated style, the last entry read wins, whether it is in this
                    // file or a later one.
                    foreach (XmlElement xmlElem in xmlNode.SelectNodes("ColumnWidth"))
                    {
                        string styleName = xmlElem.GetAttribute("style");
                        string val = xmlElem.GetAttribute("value");
                        if (val != "")
                            columnWidths[styleName] = Unit.Parse(val);
                    }
                }

                // load row heights
                xmlNode = rootElem.SelectSingleNode("RowHeights");
                if (xmlNode != null)
                {
                    foreach (XmlElement xmlElem in xmlNode.SelectNodes("RowHeight"))
                    {
                        string styleName = xmlElem.GetAttribute("style");
                        string val = xmlElem.GetAttribute("value");
                        if (val != "")
                            rowHeights[styleName] = Unit.Parse(val);
                    }
                }

                // load styles
                xmlNode = rootElem.SelectSingleNode("Styles");
                if (xmlNode != null)
                {
                    foreach (XmlNode xmlNodeStyle in xmlNode.SelectNodes("Style"))
                    {
                        // read style
                        string styleName = xmlNodeStyle.GetChildAsString("Name");

                        if (styleName != "")
                        {
                            Style curStyle;
                            // TryGetValue leaves curStyle null for a new name, which makes
                            // LoadStyle create the style; otherwise the existing object is
                            // modified in place. Storing it back is needed for the new case.
                            styleDict.TryGetValue(styleName, out curStyle);
                            LoadStyle(xmlNodeStyle, ref curStyle);
                            styleDict[styleName] = curStyle;

                            // accept base style shading
                            Style baseStyle;
                            // SetStyle copies shading explicitly, so it is resolved here. When this
                            // style has no shading of its own and the base style is already loaded
                            // with a color, that color is taken. A base style defined later has no
                            // effect.
                            if (curStyle.ParagraphFormat.Shading.Color == Color.Empty &&
                                styleDict.TryGetValue(curStyle.BaseStyle, out baseStyle) &&
                                baseStyle.ParagraphFormat.Shading.Color != Color.Empty)
                            {
                                curStyle.ParagraphFormat.Shading.Color = baseStyle.ParagraphFormat.Shading.Color;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ScadaException(PlgPhrases.LoadPdfStylesError + ": " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Sets the specified paragraph style.
        /// </summary>
        public void SetStyle(Paragraph paragraph, string styleName)
        {
            if (paragraph == null)
                throw new ArgumentNullException("paragraph");

            // A name not loaded from any file is ignored and the paragraph keeps its style; a null
            // name makes the dictionary lookup throw ArgumentNullException.
            if (styleDict.ContainsKey(styleName))
                paragraph.Style = styleName;
        }

        /// <summary>
        /// Sets the specified column style.
        /// </summary>
        public void SetStyle(Column column, string styleName)
        {
            if (column == null)
                throw new ArgumentNullException("column");

            // Style and width are looked up independently: a ColumnWidth entry applies even if no
            // Style of that name exists, and vice versa.
            if (styleDict.ContainsKey(styleName))
                column.Style = styleName;

            Unit width;
            if (columnWidths.TryGetValue(styleName, out width))
                column.Width = width;
        }

        /// <summary>
        /// Sets the specified row style.
        /// </summary>
        public void SetStyle(Row row, string styleName)
        {
            if (row == null)
                throw new ArgumentNullException("row");

            Style style;
            // Row shading is copied from the style's paragraph shading color, which may already
            // hold a base style's color resolved while loading.
            if (styleDict.TryGetValue(styleName, out style))
            {
                row.Style = styleName;
                row.Shading.Color = style.ParagraphFormat.Shading.Color;
            }

            Unit height;
            // Height comes from RowHeights and, like column width, does not depend on a Style of
            // the same name.
            if (rowHeights.TryGetValue(styleName, out height))
                row.Height = height;
        }

        /// <summary>
        /// Sets the specified cell style.
        /// </summary>
        public void SetStyle(Cell cell, string styleName)
        {
            if (cell == null)
                throw new ArgumentNullException("cell");

            Style style;
            // Only a known style sets the cell style and shading; an unknown name leaves the cell
            // untouched.
            if (styleDict.TryGetValue(styleName, out style))
            {
                cell.Style = styleName;
                cell.Shading.Color = style.ParagraphFormat.Shading.Color;
            }
        }
    }
}
