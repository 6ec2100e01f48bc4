using System.Collections.Generic;
using System.Xml;

namespace Scada.Web.Plugins.ElasticReport.Config
{
    /// <summary>
    /// The class describes configuration of a data by data section.
    /// <para>Класс, описывающий конфигурацию раздела с данными по данным.</para>
    /// </summary>
    public class DataDataSectionConfig : TimeDataSectionConfig
    {
        /// <summary>
        /// Constructor
        /// <para>Конструктор</para>
        /// </summary>
        public DataDataSectionConfig()
        {
            RowGroups = new List<RowGroup>();
            // The derived statistics object is also stored in the base property, so base loading
            // fills the same instance that this class reads.
            Stats = new DataDataSectionStats();
            base.Stats = Stats;
        }

        /// <summary>
        /// Get the row groups
        /// </summary>
        public List<RowGroup> RowGroups { get; protected set; }
        /// <summary>
        /// Get the section statistics
        /// </summary>
        public new DataDataSectionStats Stats { get; protected set; }


        /// <summary>
        /// Load the section options from the XML node
        /// </summary>
        public override void LoadFromXml(XmlNode sectionNode)
        {
            base.LoadFromXml(sectionNode);
            // This must follow base loading, which merges column aggregate options; names are
            // needed for total rows whenever any aggregate is requested.
            Stats.RowNamesPresent = Stats.AggrOptions.AtLeastOne;

            XmlNode tableNode = sectionNode.SelectSingleNode("Table");

            if (tableNode != null) 
            {
                foreach (XmlElement rowGroupElem in tableNode.SelectNodes("RowGroup"))
                {
                    RowGroup rowGroup = new RowGroup();
                    rowGroup.LoadFromXml(rowGroupElem, Stats);
                    RowGroups.Add(rowGroup);
                }
            }
        }


        /// <summary>
        /// The class describes data by data section statistics.
        /// <para>Класс, описывающий статистику раздела с данными по данным.</para>
        /// </summary>
        public class DataDataSectionStats : TimeDataSectionConfig.TimeDataSectionStats
        {
            /// <summary>
            /// Constructor
            /// <para>Конструктор</para>
            /// </summary>
            public DataDataSectionStats()
                : base()
            {
                RowNamesPresent = false;
            }

            /// <summary>
            /// Gets or sets a value indicating whether names of statistics rows are present
            /// </summary>
            public bool RowNamesPresent { get; set; }
        }


        /// <summary>
        /// The class describes row group configuration
        /// </summary>
        public class RowGroup : SectionConfig.Element
        {
            /// <summary>
            /// Constructor
            /// <para>Конструктор</para>
            /// </summary>
            public RowGroup()
            {
                Name = "";
                AggrOptions = new AggregateOptions();
                Rows = new List<Row>();
            }
            
            /// <summary>
            /// Gets or sets the group name 
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// Get the aggregate options
            /// </summary>
            public AggregateOptions AggrOptions { get; protected set; }
            /// <summary>
            /// GEt the rows list
            /// </summary>
            public List<Row> Rows { get; protected set; }


            /// <summary>
            /// Load the row from the XML node
            /// </summary>
            public void LoadFromXml(XmlElement rowGroupElem, DataDataSectionStats stats)
            {
                base.LoadFromXml(rowGroupElem);
                Name = rowGroupElem.GetAttribute("name");
                AggrOptions.LoadFromXml(rowGroupElem);

                XmlNodeList rowElems = rowGroupElem.SelectNodes("Row");
                // The list is cleared so that loading the same object twice replaces the rows
                // instead of appending to them.
                Rows.Clear();

                foreach (XmlElement rowElem in rowElems)
                {
                    Row row = new Row();
                    row.LoadFromXml(rowElem, stats);
                    Rows.Add(row);
                }
            }
        }


        /// <summary>
        /// The class describes row configuration
        /// </summary>
        public class Row : DataItem
        {
            /// <summary>
            /// Constructor
            /// <para>Конструктор</para>
            /// </summary>
            public Row()
            {
                Name = "";
                Cells = new List<Cell>();
            }

            /// <summary>
            /// Gets or sets the row name 
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// Get the collection of cell
            /// </summary>
            public List<Cell> Cells { get; protected set; }


            /// <summary>
            /// Load the row from the XML node
            /// </summary>
            public void LoadFromXml(XmlElement rowElem, DataDataSectionStats stats)
            {
                base.LoadFromXml(rowElem);
                Name = rowElem.GetAttribute("name");
                // Any named row makes row names present for the whole section, even if the other
                // rows have no names.
                if (Name != "") stats.RowNamesPresent = true;
                XmlNodeList cellElems = rowElem.SelectNodes("Cell");
                Cells.Clear();

                foreach (XmlElement cellElem in cellElems)
                {
                    Cell cell = new Cell();
                    cell.LoadFromXml(cellElem);
                    Cells.Add(cell);
                }
            }
        }


        /// <summary>
        /// The class describes cell configuration
        /// </summary>
        public class Cell : DataItem
        {
        }
    }
}
