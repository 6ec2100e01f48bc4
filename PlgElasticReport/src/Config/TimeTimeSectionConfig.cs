using System.Xml;

namespace Scada.Web.Plugins.ElasticReport.Config
{
    /// <summary>
    /// The class describes configuration of a time by time section.
    /// <para>Класс, описывающий конфигурацию раздела с временем по времени.</para>
    /// </summary>
    public class TimeTimeSectionConfig : SectionConfig
    {
        /// <summary>
        /// Constructor
        /// <para>Конструктор</para>
        /// </summary>
        public TimeTimeSectionConfig()
        {
            SectionOpt = new SectionOptions();
            // The data item is created up front so it is never null, even when the Table node is
            // missing.
            DataItem = new DataItem();
        }

        /// <summary>
        /// Get the section options
        /// </summary>
        public SectionOptions TimeTimeSectionOpt { get; protected set; }
        /// <summary>
        /// Get the section options
        /// </summary>
        public override SectionConfig.SectionOptions SectionOpt
        {
            get
            {
                return TimeTimeSectionOpt;
            }
            protected set
            {
                TimeTimeSectionOpt = value as SectionOptions;
            }
        }
        /// <summary>
        /// Get the measuring data
        /// </summary>
        public DataItem DataItem { get; protected set; }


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
                // If Table has no DataItem child this is null and the load call then fails, so a
                // Table node needs a DataItem.
                XmlElement dataItemElem = tableNode.SelectSingleNode("DataItem") as XmlElement;
                DataItem.LoadFromXml(dataItemElem);
            }
        }


        /// <summary>
        /// The class describes configuration of a time by time section options.
        /// <para>Класс, описывающий параметры раздела с временем по времени.</para>
        /// </summary>
        public new class SectionOptions : SectionConfig.SectionOptions
        {
            /// <summary>
            /// Constructor
            /// <para>Конструктор</para>
            /// </summary>
            public SectionOptions()
            {
                SkipFirstHour = false;
            }

            /// <summary>
            /// Gets or sets a value indicating whether to skip the first hour.
            /// </summary>
            public bool SkipFirstHour { get; set; }
            

            /// <summary>
            /// Load the section options from the XML node
            /// </summary>
            public override void LoadFromXml(XmlNode sectionOptionsNode)
            {
                base.LoadFromXml(sectionOptionsNode);
                SkipFirstHour = sectionOptionsNode.GetChildAsBool("SkipFirstHour", false);
            }
        }
    }
}
