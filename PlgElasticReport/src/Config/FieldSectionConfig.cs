using System.Collections.Generic;
using System.Xml;

namespace Scada.Web.Plugins.ElasticReport.Config
{
    /// <summary>
    /// The class describes configuration of field section.
    /// <para>Класс, описывающий конфигурацию раздела с полями.</para>
    /// </summary>
    public class FieldSectionConfig : SectionConfig
    {
        /// <summary>
        /// Constructor
        /// <para>Конструктор</para>
        /// </summary>
        public FieldSectionConfig()
        {
            SectionOpt = new SectionOptions();
            FieldColumns = new List<FieldColumn>();
            Stats = new FieldSectionStats();
        }

        /// <summary>
        /// Get the section options
        /// </summary>
        public override SectionOptions SectionOpt { get; protected set; }
        /// <summary>
        /// Get the data columns
        /// </summary>
        public List<FieldColumn> FieldColumns { get; protected set; }
        /// <summary>
        /// Get the section statistics
        /// </summary>
        public FieldSectionStats Stats { get; protected set; }


        /// <summary>
        /// Load the section options from the XML node
        /// </summary>
        public override void LoadFromXml(XmlNode sectionNode)
        {
            XmlNode optionsNode = sectionNode.SelectSingleNode("SectionOptions");

            if (optionsNode != null)
            {
                SectionOpt.LoadFromXml(optionsNode);
            }

            // Clearing keeps a repeated load from duplicating columns. MaxFieldCount is not reset,
            // so it keeps the largest count from earlier loads.
            FieldColumns.Clear();
            XmlNode tableNode = sectionNode.SelectSingleNode("Table");

            if (tableNode != null)
            {
                foreach (XmlElement fieldColumnElem in tableNode.SelectNodes("FieldColumn"))
                {
                    FieldColumn fieldColumn = new FieldColumn();
                    fieldColumn.LoadFromXml(fieldColumnElem, Stats);
                    FieldColumns.Add(fieldColumn);
                }
            }
        }


        /// <summary>
        /// The class describes field section statistics.
        /// <para>Класс, описывающий статистику раздела с полями.</para>
        /// </summary>
        public class FieldSectionStats
        {
            /// <summary>
            /// Constructor
            /// <para>Конструктор</para>
            /// </summary>
            public FieldSectionStats()
            {
                MaxFieldCount = 0;
            }

            /// <summary>
            /// Gets or sets the max field count within any group
            /// </summary>
            public int MaxFieldCount { get; set; }
        }


        /// <summary>
        /// The class describes field column configuration.
        /// <para>Класс, описывающий конфигурацию столбца с полями.</para>
        /// </summary>
        public class FieldColumn : Element
        {
            /// <summary>
            /// Constructor
            /// <para>Конструктор</para>
            /// </summary>
            public FieldColumn()
            {
                Index = -1;
                Fields = new List<Field>();
            }
            
            /// <summary>
            /// Gets or sets the column index, starting from zero
            /// </summary>
            public int Index { get; set; }
            /// <summary>
            /// Get the fields of the group
            /// </summary>
            public List<Field> Fields { get; protected set; }


            /// <summary>
            /// Load the field column from the XML node
            /// </summary>
            public void LoadFromXml(XmlElement fieldColumnElem, FieldSectionStats stats)
            {
                base.LoadFromXml(fieldColumnElem);
                // An absent or empty index attribute leaves the index at -1, meaning no explicit
                // position.
                if (fieldColumnElem.GetAttribute("index") != "")
                    Index = fieldColumnElem.GetAttrAsInt("index", 0);

                XmlNodeList fieldElems = fieldColumnElem.SelectNodes("Field");
                Fields.Clear();

                foreach (XmlElement fieldElem in fieldElems)
                {
                    Field field = new Field();
                    field.LoadFromXml(fieldElem);
                    Fields.Add(field);
                }

                // This tracks the largest field list across all columns, so the table can reserve
                // that many rows.
                if (stats.MaxFieldCount < Fields.Count)
                    stats.MaxFieldCount = Fields.Count;
            }
        }


        /// <summary>
        /// The class describes column field configuration
        /// </summary>
        public class Field : DataItem
        {
            /// <summary>
            /// Constructor
            /// <para>Конструктор</para>
            /// </summary>
            public Field()
            {
                Name = "";
            }
            
            /// <summary>
            /// Gets or sets the field name 
            /// </summary>
            public string Name { get; set; }


            /// <summary>
            /// Load the data item from the XML node
            /// </summary>
            public override void LoadFromXml(XmlElement fieldElem)
            {
                base.LoadFromXml(fieldElem);

                // A field without a calcType defaults to an empty constant, so a name-only field
                // renders as a label with an empty value.
                if (fieldElem.GetAttribute("calcType") == "")
                {
                    CalcType = CalcType.Const;
                    Value = "";
                }

                Name = fieldElem.GetAttribute("name");
            }
        }
    }
}
