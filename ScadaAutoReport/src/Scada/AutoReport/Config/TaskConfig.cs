using System.Collections.Generic;
using Utils.Report;

namespace Scada.AutoReport.Config
{
    /// <summary>
    /// Represents a task configuration: the reports made on one command and how they are mailed.
    /// <para>Представляет конфигурацию задачи.</para>
    /// </summary>
    public class TaskConfig
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TaskConfig()
        {
            ID = 0;
            Name = "";
            MailTo = "";
            MailSubject = "";
            MailMessage = "";
            StartDate = RepStartDate.Today;
            Period = 1;
            PeriodUnit = RepPeriodUnit.Day;
            Reports = new List<ReportConfig>();
        }

        /// <summary>
        /// Gets or sets the task ID, which a command carries.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the task name, which is also the folder name of its reports.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the name to display.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return "[" + ID + "] " + Name;
            }
        }

        /// <summary>
        /// Gets or sets the mail recipients.
        /// </summary>
        public string MailTo { get; set; }

        /// <summary>
        /// Gets or sets the mail subject.
        /// </summary>
        public string MailSubject { get; set; }

        /// <summary>
        /// Gets or sets the mail message.
        /// </summary>
        public string MailMessage { get; set; }

        /// <summary>
        /// Gets or sets the start date of the reports.
        /// </summary>
        public RepStartDate StartDate { get; set; }

        /// <summary>
        /// Gets or sets the report period.
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// Gets or sets the unit of the report period.
        /// </summary>
        public RepPeriodUnit PeriodUnit { get; set; }

        /// <summary>
        /// Gets the reports of the task.
        /// </summary>
        public List<ReportConfig> Reports { get; private set; }
    }
}
