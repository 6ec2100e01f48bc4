using System.Globalization;
using System.Xml;

namespace Scada.Web.Plugins.ElasticReport.Config
{
    /// <summary>
    /// The class describes base configuration of report document section.
    /// <para>Класс, описывающий основную конфигурацию раздела документа отчёта.</para>
    /// </summary>
    public abstract class SectionConfig
    {
        /// <summary>
        /// Get the section options
        /// </summary>
        public abstract SectionOptions SectionOpt { get; protected set; }


        /// <summary>
        /// Load the section options from the XML node
        /// </summary>
        public abstract void LoadFromXml(XmlNode sectionNode);


        /// <summary>
        /// The class describes section options
        /// </summary>
        public class SectionOptions
        {
            /// <summary>
            /// Constructor
            /// <para>Конструктор</para>
            /// </summary>
            public SectionOptions()
            {
                ID = "";
                SectionType = "";
                Subheading = "";
                SubheadingVisible = true;
            }

            /// <summary>
            /// Gets or sets the section ID.
            /// </summary>
            public string ID { get; set; }
            /// <summary>
            /// Gets or sets the section type.
            /// </summary>
            public string SectionType { get; set; }
            /// <summary>
            /// Gets or sets the subheading.
            /// </summary>
            public string Subheading { get; set; }
            /// <summary>
            /// Gets or sets a value indicating whether the subheading is visible.
            /// </summary>
            public bool SubheadingVisible { get; set; }


            /// <summary>
            /// Load the section options from the XML node
            /// </summary>
            public virtual void LoadFromXml(XmlNode sectionOptionsNode)
            {
                ID = sectionOptionsNode.GetChildAsString("ID", "");
                SectionType = sectionOptionsNode.GetChildAsString("SectionType", "");
                Subheading = sectionOptionsNode.GetChildAsString("Subheading", "");
                // When the node is given, a missing SubheadingVisible child reads as false, while
                // the constructor default without options is true.
                SubheadingVisible = sectionOptionsNode.GetChildAsBool("SubheadingVisible", false);
            }
        }


        /// <summary>
        /// The class describes a styled table element
        /// <para>Класс, описывающий элемент таблицы со стилями</para>
        /// </summary>
        public abstract class Element
        {
            /// <summary>
            /// Constructor
            /// <para>Конструктор</para>
            /// </summary>
            public Element()
            {
                ColumnStyle = "";
                RowStyle = "";
                CellStyle = "";
            }

            /// <summary>
            /// Gets or sets the column style name 
            /// </summary>
            public string ColumnStyle { get; set; }
            /// <summary>
            /// Gets or sets the row style name
            /// </summary>
            public string RowStyle { get; set; }
            /// <summary>
            /// Gets or sets the cell style name
            /// </summary>
            public string CellStyle { get; set; }


            /// <summary>
            /// Load the data item from the XML node
            /// </summary>
            public virtual void LoadFromXml(XmlElement xmlElem)
            {
                ColumnStyle = xmlElem.GetAttribute("colStyle");
                RowStyle = xmlElem.GetAttribute("rowStyle");
                CellStyle = xmlElem.GetAttribute("cellStyle");
            }
        }


        /// <summary>
        /// The class describes data configuration
        /// </summary>
        public class DataItem : Element
        {
            /// <summary>
            /// Constructor
            /// <para>Конструктор</para>
            /// </summary>
            public DataItem()
            {
                CnlNum = 0;
                CalcType = CalcType.Undefined;
                AggrOptions = new AggregateOptions();
                Value = "";
                Tag = null;
            }

            /// <summary>
            /// Gets or sets the channel number.
            /// </summary>
            public int CnlNum { get; set; }
            /// <summary>
            /// Gets or sets the value calculation type.
            /// </summary>
            public CalcType CalcType { get; set; }
            /// <summary>
            /// Get the aggregate options
            /// </summary>
            public AggregateOptions AggrOptions { get; protected set; }
            /// <summary>
            /// Gets or sets the constant or formula value.
            /// </summary>
            public string Value { get; set; }
            /// <summary>
            /// Gets a value indicating whether the constant value is number.
            /// </summary>
            public bool ConstIsNumber
            {
                get
                {
                    // Parsing uses invariant culture with any number style, so "1.5" is numeric
                    // but "1,5" depends on grouping rules rather than a decimal comma.
                    return CalcType == CalcType.Const &&
                        double.TryParse(Value, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out _);
                }
            }
            /// <summary>
            /// Gets or sets a generic tag, which is used for building the section.
            /// </summary>
            public object Tag { get; set; }


            /// <summary>
            /// Load the data item from the XML node
            /// </summary>
            public override void LoadFromXml(XmlElement dataItemElem)
            {
                base.LoadFromXml(dataItemElem);
                CnlNum = dataItemElem.GetAttrAsInt("cnlNum", 0);
                CalcType = dataItemElem.GetAttrAsEnum<CalcType>("calcType", CalcType.Undefined);
                AggrOptions.LoadFromXml(dataItemElem);
                Value = dataItemElem.GetAttribute("value");
            }

            /// <summary>
            /// Gets the tag converted to the specified type.
            /// </summary>
            public T GetTag<T>()
            {
                // The tag is cast directly, so a wrong type or a null tag for a value type throws;
                // builders must set it before reading.
                return (T)Tag;
            }
        }


        /// <summary>
        /// Specifies the value calculation types.
        /// </summary>
        public enum CalcType
        {
            /// <summary>
            /// Неопределённый тип
            /// </summary>
            Undefined,

            /// <summary>
            /// Текущий срез input-канала
            /// </summary>
            Val,

            /// <summary>
            /// Первый срез input-канала
            /// </summary>
            FirstVal,

            /// <summary>
            /// Последний срез input-канала
            /// </summary>
            LastVal,

            /// <summary>
            /// Приращение input-канала за интервал (текущий срез минус предыдущий)
            /// </summary>
            Diff,

            /// <summary>
            /// Приращение input-канала в следующем интервале (следующий срез минус текущий)
            /// </summary>
            DiffNext,

            /// <summary>
            /// Константа
            /// </summary>
            Const,

            /// <summary>
            /// Формула
            /// </summary>
            Formula,

            /// <summary>
            /// Формула с текущим массивом каналов
            /// </summary>
            Now
        }

        /// <summary>
        /// Specifies the time detailing.
        /// </summary>
        public enum TimeDetailing
        {
            /// <summary>
            /// Часами
            /// </summary>
            Hour,

            /// <summary>
            /// Днями
            /// </summary>
            Day,

            /// <summary>
            /// Месяцями
            /// </summary>
            Month,

            /// <summary>
            /// Началом и концом
            /// </summary>
            BeginEnd
        }
    }
}
