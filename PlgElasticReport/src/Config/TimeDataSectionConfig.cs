using System.Collections.Generic;
using System.Xml;

namespace Scada.Web.Plugins.ElasticReport.Config
{
    /// <summary>
    /// The class describes configuration of a data by time section.
    /// <para>Класс, описывающий конфигурацию раздела с данными по времени.</para>
    /// </summary>
    public class TimeDataSectionConfig : SectionConfig
    {
        /// <summary>
        /// Constructor
        /// <para>Конструктор</para>
        /// </summary>
        public TimeDataSectionConfig()
        {
            SectionOpt = new SectionOptions();
            ColumnGroups = new List<ColumnGroup>();
            Stats = new TimeDataSectionStats();
        }

        /// <summary>
        /// Get the section options
        /// </summary>
        public SectionOptions TimeDataSectionOpt { get; protected set; }
        /// <summary>
        /// Get the section options
        /// </summary>
        public override SectionConfig.SectionOptions SectionOpt
        {
            get
            {
                return TimeDataSectionOpt;
            }
            protected set
            {
                // The cast leaves the property null if the value is a base SectionOptions rather
                // than the time-data variant.
                TimeDataSectionOpt = value as SectionOptions;
            }
        }
        /// <summary>
        /// Get the column groups
        /// </summary>
        public List<ColumnGroup> ColumnGroups { get; protected set; }
        /// <summary>
        /// Get the section statistics
        /// </summary>
        public TimeDataSectionStats Stats { get; protected set; }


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

            XmlNode tableNode = sectionNode.SelectSingleNode("Table");

            if (tableNode != null)
            {
                foreach (XmlElement columnGroupElem in tableNode.SelectNodes("ColumnGroup"))
                {
                    ColumnGroup columnGroup = new ColumnGroup();
                    columnGroup.LoadFromXml(columnGroupElem, Stats);
                    ColumnGroups.Add(columnGroup);
                }
            }

            // Groups count as present when there are several, or one with a name. An empty or
            // missing Table gives none. The list is not cleared first, so loading twice appends
            // groups.
            Stats.ColumnGroupsPresent = ColumnGroups.Count > 1 ||
                ColumnGroups.Count == 1 && !string.IsNullOrEmpty(ColumnGroups[0].Name);
        }


        /// <summary>
        /// The class describes configuration of a data by time section options.
        /// <para>Класс, описывающий параметры раздела с данными по времени.</para>
        /// </summary>
        public new class SectionOptions : SectionConfig.SectionOptions
        {
            /// <summary>
            /// Constructor
            /// <para>Конструктор</para>
            /// </summary>
            public SectionOptions()
            {
                // The constructor default is Day, but a SectionOptions node without a
                // TimeDetailing child gives Hour.
                TimeDetailing = TimeDetailing.Day;
                SkipFirstRow = false;
            }

            /// <summary>
            /// Gets or sets the time detailing.
            /// </summary>
            public TimeDetailing TimeDetailing { get; set; }
            /// <summary>
            /// Gets or sets the value indicating whether to skip the first row.
            /// </summary>
            public bool SkipFirstRow { get; set; }


            /// <summary>
            /// Load the section options from the XML node
            /// </summary>
            public override void LoadFromXml(XmlNode sectionOptionsNode)
            {
                base.LoadFromXml(sectionOptionsNode);
                TimeDetailing = sectionOptionsNode.GetChildAsEnum<TimeDetailing>("TimeDetailing", TimeDetailing.Hour);
                SkipFirstRow = sectionOptionsNode.GetChildAsBool("SkipFirstRow", false);
            }
        }


        /// <summary>
        /// The class describes data by time section statistics.
        /// <para>Класс, описывающий статистику раздела с данными по времени.</para>
        /// </summary>
        public class TimeDataSectionStats
        {
            /// <summary>
            /// Constructor
            /// <para>Конструктор</para>
            /// </summary>
            public TimeDataSectionStats()
            {
                ColumnGroupsPresent = false;
                AggrOptions = new AggregateOptions();
            }

            /// <summary>
            /// Gets or sets a value indicating whether the column group is specified.
            /// </summary>
            public bool ColumnGroupsPresent { get; set; }
            /// <summary>
            /// Get the aggregate options
            /// </summary>
            public AggregateOptions AggrOptions { get; protected set; }
        }


        /// <summary>
        /// The class describes column group configuration
        /// </summary>
        public class ColumnGroup : Element
        {
            /// <summary>
            /// Constructor
            /// <para>Конструктор</para>
            /// </summary>
            public ColumnGroup()
                : base()
            {
                Name = "";
                Columns = new List<Column>();
            }

            /// <summary>
            /// Gets or sets the group name 
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// Get the columns of the group
            /// </summary>
            public List<Column> Columns { get; protected set; }


            /// <summary>
            /// Load the data item from the XML node
            /// </summary>
            public void LoadFromXml(XmlElement columnGroupElem, TimeDataSectionStats stats)
            {
                base.LoadFromXml(columnGroupElem);
                Name = columnGroupElem.GetAttribute("name");

                XmlNodeList columnElems = columnGroupElem.SelectNodes("Column");
                Columns.Clear();

                foreach (XmlElement columnElem in columnElems)
                {
                    Column column = new Column();
                    column.LoadFromXml(columnElem, stats);
                    Columns.Add(column);
                }
            }
        }


        /// <summary>
        /// The class describes data column configuration
        /// </summary>
        public class Column : DataItem
        {
            /// <summary>
            /// Constructor
            /// <para>Конструктор</para>
            /// </summary>
            public Column()
            {
                Name = "";
            }

            /// <summary>
            /// Gets or sets the column name 
            /// </summary>
            public string Name { get; set; }


            /// <summary>
            /// Load the column from the XML node
            /// </summary>
            public void LoadFromXml(XmlElement columnElem, TimeDataSectionStats stats)
            {
                base.LoadFromXml(columnElem);
                Name = columnElem.GetAttribute("name");
                // Each column's aggregate flags are merged into the section statistics, so a total
                // row appears if any column asks for it.
                stats.AggrOptions.Merge(AggrOptions);
            }
        }
    }
}
