using System.Xml;

namespace Scada.Web.Plugins.ElasticReport.Config
{
    /// <summary>
    /// The class describes aggregate options.
    /// <para>Класс, описывающий параметры агрегатных функций.</para>
    /// </summary>
    public class AggregateOptions
    {
        /// <summary>
        /// Constructor
        /// <para>Конструктор</para>
        /// </summary>
        public AggregateOptions()
        {
            CalcSum = false;
            CalcAvg = false;
            CalcMin = false;
            CalcMax = false;
        }

        /// <summary>
        /// Получить или установить признак вычисления суммы
        /// </summary>
        public bool CalcSum { get; set; }
        /// <summary>
        /// Получить или установить признак вычисления среднего
        /// </summary>
        public bool CalcAvg { get; set; }
        /// <summary>
        /// Получить или установить признак вычисления минимума
        /// </summary>
        public bool CalcMin { get; set; }
        /// <summary>
        /// Получить или установить признак вычисления максимума
        /// </summary>
        public bool CalcMax { get; set; }
        /// <summary>
        /// Gets a value indicating whether any aggregate function has been specified.
        /// </summary>
        public bool AtLeastOne
        {
            get
            {
                return CalcSum || CalcAvg || CalcMin || CalcMax;
            }
        }


        /// <summary>
        /// Get the aggregate function option value
        /// </summary>
        public bool GetOption(AggregateFunc aggregateFunc)
        {
            // Any value not matched here, including Sum, falls back to CalcSum.
            switch (aggregateFunc)
            {
                case AggregateFunc.Avg:
                    return CalcAvg;
                case AggregateFunc.Min:
                    return CalcMin;
                case AggregateFunc.Max:
                    return CalcMax;
                default:
                    return CalcSum;
            }
        }

        /// <summary>
        /// Merge aggregate options
        /// </summary>
        public void Merge(AggregateOptions options)
        {
            // Merging only switches options on, so the result asks for every function that any
            // merged column asked for.
            CalcSum = CalcSum || options.CalcSum;
            CalcAvg = CalcAvg || options.CalcAvg;
            CalcMin = CalcMin || options.CalcMin;
            CalcMax = CalcMax || options.CalcMax;
        }

        /// <summary>
        /// Load from XML node
        /// </summary>
        public void LoadFromXml(XmlElement xmlElem)
        {
            // The sum flag is read from the attribute "calcTotal", not "calcSum".
            CalcSum = xmlElem.GetAttrAsBool("calcTotal", false);
            CalcAvg = xmlElem.GetAttrAsBool("calcAvg", false);
            CalcMin = xmlElem.GetAttrAsBool("calcMin", false);
            CalcMax = xmlElem.GetAttrAsBool("calcMax", false);
        }
    }
}
