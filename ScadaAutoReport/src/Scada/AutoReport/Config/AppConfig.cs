using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Utils.Report;

namespace Scada.AutoReport.Config
{
    /// <summary>
    /// Represents the general options.
    /// <para>Представляет общие параметры.</para>
    /// </summary>
    public class GeneralOptions
    {
        /// <summary>
        /// Gets or sets the report directory; a relative one lies in the application directory.
        /// </summary>
        public string ReportDir { get; set; } = "Reports";

        /// <summary>
        /// Gets or sets a value indicating whether the reports of a task are packed into a zip.
        /// </summary>
        public bool PackReports { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the reports are mailed.
        /// </summary>
        public bool MailEnabled { get; set; }

        /// <summary>
        /// Gets or sets the number of days the reports are kept.
        /// </summary>
        public int StoragePeriod { get; set; } = 30;

        /// <summary>
        /// Gets or sets the device number that the task commands are addressed to.
        /// </summary>
        public int DeviceNum { get; set; }

        /// <summary>
        /// Gets or sets the output channel of the mail command.
        /// </summary>
        public int MailOutCnlNum { get; set; }
    }

    /// <summary>
    /// Represents the options of the connection to SCADA-Server.
    /// <para>Представляет параметры соединения со SCADA-Сервером.</para>
    /// </summary>
    public class ConnectionOptions
    {
        public string Host { get; set; } = "localhost";

        public int Port { get; set; } = 10000;

        public string User { get; set; } = "";

        public string Password { get; set; } = "";

        public int Timeout { get; set; } = 10000;
    }

    /// <summary>
    /// Represents the application configuration, shared by the engine and the configurator.
    /// <para>Представляет конфигурацию приложения.</para>
    /// </summary>
    public class AppConfig
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public AppConfig()
        {
            SetToDefault();
        }

        /// <summary>
        /// Gets the general options.
        /// </summary>
        public GeneralOptions GeneralOptions { get; private set; }

        /// <summary>
        /// Gets the connection options.
        /// </summary>
        public ConnectionOptions ConnectionOptions { get; private set; }

        /// <summary>
        /// Gets the tasks.
        /// </summary>
        public List<TaskConfig> Tasks { get; private set; }

        /// <summary>
        /// Sets the configuration to default.
        /// </summary>
        private void SetToDefault()
        {
            GeneralOptions = new GeneralOptions();
            ConnectionOptions = new ConnectionOptions();
            Tasks = new List<TaskConfig>();
        }

        /// <summary>
        /// Loads the configuration from the file.
        /// </summary>
        public bool Load(string fileName, out string errMsg)
        {
            SetToDefault();

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(fileName);
                XmlElement rootElem = xmlDoc.DocumentElement;

                XmlNode node = rootElem.SelectSingleNode("GeneralOptions");
                if (node != null)
                {
                    // a relative report directory lies beside the Config directory
                    string reportDir = node.GetChildAsString("ReportDir", GeneralOptions.ReportDir);
                    GeneralOptions.ReportDir = Path.GetFullPath(Path.Combine(
                        Path.GetDirectoryName(Path.GetFullPath(fileName)), "..", reportDir));
                    GeneralOptions.PackReports = node.GetChildAsBool("PackReports");
                    GeneralOptions.MailEnabled = node.GetChildAsBool("MailEnabled");
                    GeneralOptions.StoragePeriod = node.GetChildAsInt("StoragePeriod", GeneralOptions.StoragePeriod);
                    GeneralOptions.DeviceNum = node.GetChildAsInt("DeviceNum");
                    GeneralOptions.MailOutCnlNum = node.GetChildAsInt("MailOutCnlNum");
                }

                if ((node = rootElem.SelectSingleNode("ConnectionOptions")) != null)
                {
                    ConnectionOptions.Host = node.GetChildAsString("Host", ConnectionOptions.Host);
                    ConnectionOptions.Port = node.GetChildAsInt("Port", ConnectionOptions.Port);
                    ConnectionOptions.User = node.GetChildAsString("User");
                    ConnectionOptions.Password = node.GetChildAsString("Password");
                    ConnectionOptions.Timeout = node.GetChildAsInt("Timeout", ConnectionOptions.Timeout);
                }

                foreach (XmlNode taskNode in rootElem.SelectNodes("Tasks/Task"))
                {
                    TaskConfig taskConfig = new TaskConfig
                    {
                        ID = taskNode.GetChildAsInt("ID"),
                        Name = taskNode.GetChildAsString("Name"),
                        MailTo = taskNode.GetChildAsString("MailTo"),
                        MailSubject = taskNode.GetChildAsString("MailSubject"),
                        MailMessage = taskNode.GetChildAsString("MailMessage"),
                        StartDate = taskNode.GetChildAsEnum("StartDate", RepStartDate.Today),
                        Period = taskNode.GetChildAsInt("Period", 1),
                        PeriodUnit = taskNode.GetChildAsEnum("PeriodUnit", RepPeriodUnit.Day)
                    };

                    foreach (XmlNode reportNode in taskNode.SelectNodes("Reports/Report"))
                    {
                        taskConfig.Reports.Add(new ReportConfig
                        {
                            ReportType = reportNode.GetChildAsEnum("ReportType", ReportType.Elastic),
                            FileNamePrefix = reportNode.GetChildAsString("FileNamePrefix"),
                            Arguments = reportNode.GetChildAsString("Arguments"),
                            OutputFormat = reportNode.GetChildAsEnum("OutputFormat", ReportFormat.Excel2007)
                        });
                    }

                    Tasks.Add(taskConfig);
                }

                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = (Localization.UseRussian ?
                    "Ошибка при загрузке конфигурации приложения: " :
                    "Error loading application configuration: ") + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Saves the configuration to the file.
        /// </summary>
        public bool Save(string fileName, out string errMsg)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null));
                XmlElement rootElem = xmlDoc.CreateElement("ScadaAutoReportConfig");
                xmlDoc.AppendChild(rootElem);

                XmlElement elem = AppendElem(rootElem, "GeneralOptions", null);
                AppendElem(elem, "ReportDir", GeneralOptions.ReportDir);
                AppendElem(elem, "PackReports", GeneralOptions.PackReports);
                AppendElem(elem, "MailEnabled", GeneralOptions.MailEnabled);
                AppendElem(elem, "StoragePeriod", GeneralOptions.StoragePeriod);
                AppendElem(elem, "DeviceNum", GeneralOptions.DeviceNum);
                AppendElem(elem, "MailOutCnlNum", GeneralOptions.MailOutCnlNum);

                elem = AppendElem(rootElem, "ConnectionOptions", null);
                AppendElem(elem, "Host", ConnectionOptions.Host);
                AppendElem(elem, "Port", ConnectionOptions.Port);
                AppendElem(elem, "User", ConnectionOptions.User);
                AppendElem(elem, "Password", ConnectionOptions.Password);
                AppendElem(elem, "Timeout", ConnectionOptions.Timeout);

                XmlElement tasksElem = AppendElem(rootElem, "Tasks", null);
                foreach (TaskConfig taskConfig in Tasks)
                {
                    XmlElement taskElem = AppendElem(tasksElem, "Task", null);
                    AppendElem(taskElem, "ID", taskConfig.ID);
                    AppendElem(taskElem, "Name", taskConfig.Name);
                    AppendElem(taskElem, "MailTo", taskConfig.MailTo);
                    AppendElem(taskElem, "MailSubject", taskConfig.MailSubject);
                    AppendElem(taskElem, "MailMessage", taskConfig.MailMessage);
                    AppendElem(taskElem, "StartDate", taskConfig.StartDate);
                    AppendElem(taskElem, "Period", taskConfig.Period);
                    AppendElem(taskElem, "PeriodUnit", taskConfig.PeriodUnit);

                    XmlElement reportsElem = AppendElem(taskElem, "Reports", null);
                    foreach (ReportConfig reportConfig in taskConfig.Reports)
                    {
                        XmlElement reportElem = AppendElem(reportsElem, "Report", null);
                        AppendElem(reportElem, "ReportType", reportConfig.ReportType);
                        AppendElem(reportElem, "FileNamePrefix", reportConfig.FileNamePrefix);
                        AppendElem(reportElem, "Arguments", reportConfig.Arguments);
                        AppendElem(reportElem, "OutputFormat", reportConfig.OutputFormat);
                    }
                }

                xmlDoc.Save(fileName);
                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = (Localization.UseRussian ?
                    "Ошибка при сохранении конфигурации приложения: " :
                    "Error saving application configuration: ") + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Appends a child element with the value, if any.
        /// </summary>
        private static XmlElement AppendElem(XmlElement parentElem, string name, object value)
        {
            XmlElement elem = parentElem.OwnerDocument.CreateElement(name);
            if (value != null)
                elem.InnerText = value is bool ? value.ToString().ToLowerInvariant() : value.ToString();
            parentElem.AppendChild(elem);
            return elem;
        }
    }
}
