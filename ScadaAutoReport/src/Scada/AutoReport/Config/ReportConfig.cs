using Scada.AutoReport.Config.Arguments;

namespace Scada.AutoReport.Config
{
    /// <summary>
    /// Specifies the report types.
    /// <para>Задаёт типы отчётов.</para>
    /// </summary>
    public enum ReportType
    {
        /// <summary>
        /// Hourly data of a table view.
        /// </summary>
        HourData = 1,

        /// <summary>
        /// Events of a table view.
        /// </summary>
        Events = 2,

        /// <summary>
        /// Minute data of channels.
        /// </summary>
        MinData = 3,

        /// <summary>
        /// Elastic report.
        /// </summary>
        Elastic = 4
    }

    /// <summary>
    /// Specifies the report output formats.
    /// <para>Задаёт форматы вывода отчётов.</para>
    /// </summary>
    public enum ReportFormat
    {
        /// <summary>
        /// Excel workbook in XML.
        /// </summary>
        Excel2007 = 1,

        /// <summary>
        /// PDF document.
        /// </summary>
        PDF = 2
    }

    /// <summary>
    /// Represents a report configuration of a task.
    /// <para>Представляет конфигурацию отчёта задачи.</para>
    /// </summary>
    public class ReportConfig
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ReportConfig()
        {
            ReportType = ReportType.Elastic;
            FileNamePrefix = "";
            Arguments = "";
            OutputFormat = ReportFormat.Excel2007;
        }

        /// <summary>
        /// Gets or sets the report type.
        /// </summary>
        public ReportType ReportType { get; set; }

        /// <summary>
        /// Gets or sets the prefix of the report file name.
        /// </summary>
        public string FileNamePrefix { get; set; }

        /// <summary>
        /// Gets or sets the report arguments, such as "reportID=1".
        /// </summary>
        public string Arguments { get; set; }

        /// <summary>
        /// Gets or sets the output format.
        /// </summary>
        public ReportFormat OutputFormat { get; set; }

        /// <summary>
        /// Gets the arguments parsed for the report type; throws if they are incorrect.
        /// </summary>
        public RepArgs ReportArgs
        {
            get
            {
                switch (ReportType)
                {
                    case ReportType.HourData:
                        return new HourDataRepArgs(Arguments);
                    case ReportType.Events:
                        return new EventsRepArgs(Arguments);
                    case ReportType.MinData:
                        return new MinDataRepArgs(Arguments);
                    case ReportType.Elastic:
                        return new ElasticRepArgs(Arguments);
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Gets the name to display.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return (string.IsNullOrEmpty(FileNamePrefix) ? "" : FileNamePrefix + " ") + "(" + ReportType + ")";
            }
        }
    }
}
