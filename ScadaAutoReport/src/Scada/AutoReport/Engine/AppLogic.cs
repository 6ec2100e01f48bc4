/*
 * Runs report tasks on a background thread. StartProcessing builds one task item per configured
 * task, then the loop in Execute does several jobs: it deletes expired report folders once per UTC
 * day, polls the Server for commands that queue task IDs, runs at most one queued task per pass,
 * trims caches and rewrites a status text file. A task writes each of its reports into a per-task,
 * per-date folder, may zip them, and may ask the Server by command to mail the resulting files.
 * The task items, the queue and the work state are shared between the logic thread and the callers
 * of StartProcessing and StopProcessing. StopProcessing clears the thread reference so processing
 * can be started again.
 */
using Scada.AutoReport.Config;
using Scada.AutoReport.Config.Arguments;
using Scada.Data.Configuration;
using Scada.Data.Models;
using Scada.Table;
using Scada.Web.Plugins.Chart;
using Scada.Web.Plugins.ElasticReport;
using Scada.Web.Plugins.ElasticReport.Config;
using Scada.Web.Plugins.Table;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using Utils;
using Utils.Report;

namespace Scada.AutoReport.Engine
{
    /// <summary>
    /// Represents the application working logic.
    /// <para>Представляет логику работы приложения.</para>
    /// </summary>
    public class AppLogic
    {
        /// <summary>
        /// Represents a task state.
        /// <para>Представляет состояние задачи.</para>
        /// </summary>
        private struct TaskState
        {
            /// <summary>
            /// Gets or sets the start date and time.
            /// </summary>
            public DateTime StartDT { get; set; }

            /// <summary>
            /// Gets or sets the task result.
            /// </summary>
            public int Result { get; set; }
        }

        /// <summary>
        /// Represents a task item.
        /// <para>Представляет элемент задачи.</para>
        /// </summary>
        private class TaskItem
        {
            /// <summary>
            /// The task state.
            /// </summary>
            public TaskState TaskState;

            /// <summary>
            /// Initializes a new instance of the <see cref="TaskItem"/> class.
            /// </summary>
            public TaskItem(TaskConfig taskConfig)
            {
                TaskConfig = taskConfig;
                // TaskState is a struct held in a public field, not a property, so PerformTask can
                // assign taskItem.TaskState.StartDT and Result in place. Its default StartDT of
                // DateTime.MinValue is what WriteInfo reads as "not run yet".
                TaskState = new TaskState();
            }

            /// <summary>
            /// Gets the task configuration.
            /// </summary>
            public TaskConfig TaskConfig { get; private set; }
        }


        /// <summary>
        /// If the logic thread has not finished within these 10 seconds after terminated is set,
        /// StopProcessing aborts it.
        /// </summary>
        private const int WaitForStop = 10000; // waiting time for the logic thread to complete, ms
        /// <summary>
        /// These periods are compared against UtcNow in Execute. Because each "last" time starts at
        /// DateTime.MinValue, every one of these actions runs on the first loop pass.
        /// </summary>
        private static readonly TimeSpan ReceiveCmdPeriod = TimeSpan.FromSeconds(5); // the period of receiving commands
        private static readonly TimeSpan ClearCachePeriod = TimeSpan.FromSeconds(15); // the period of clearing the caches
        private static readonly TimeSpan WriteInfoPeriod = TimeSpan.FromSeconds(1); // the period of writing information
        /// <summary>
        /// Only standard commands with this command number, addressed to the configured device
        /// number, are taken as requests to run a task, and the command value is used as the task
        /// ID.
        /// </summary>
        private const int CommandNumber = 1; // the processed command number in a Server command
        /// <summary>
        /// These two values index TaskResultsEn and TaskResultsRu, so 0 shows "error" and 1 shows
        /// "successful" in the status file.
        /// </summary>
        private const int ResultError = 0;   // the task result indicating an error
        private const int ResultSuccess = 1; // the task result indicating success

        private readonly AppData appData;    // общие данные приложения
        private readonly ILog log;           // the event log

        /// <summary>
        /// ReceiveCommands fills this queue and Execute drains it one ID per loop pass; WriteInfo
        /// prints its length.
        /// </summary>
        private readonly Queue<int> taskQueue;     // the queue of task IDs for forced execution
        /// <summary>
        /// WriteInfo rewrites this file in full each time, so it holds only the latest status
        /// snapshot.
        /// </summary>
        private readonly string infoFileName;      // the full name of the file to write application information
        private Thread thread;                     // the logic thread
        /// <summary>
        /// Volatile so that the flag set by StopProcessing on the caller's thread is seen by the
        /// loop in Execute, which checks it at the top of each pass.
        /// </summary>
        private volatile bool terminated;          // necessary to stop the thread

        /// <summary>
        /// The UTC value is used to compute the uptime in WriteInfo; the local copy is used only
        /// for display.
        /// </summary>
        private DateTime utcStartDT; // the start date and time in Coordinated Universal Time (UTC)
        private DateTime startDT;    // the start date and time
        private WorkState workState; // the work state
        private List<TaskItem> taskItems; // the task items
        /// <summary>
        /// Built alongside taskItems in PrepareProcessing. The list keeps configuration order for
        /// the status file, and the dictionary resolves queued IDs.
        /// </summary>
        private Dictionary<int, TaskItem> taskItemsDict; // the task items accessed by ID

        /// <summary>
        /// Indexed by (int)workState, so the order must match the WorkState enum: Undefined 0,
        /// Normal 1, Error 2, Terminated 3.
        /// </summary>
        private static readonly string[] WorkStateNamesEn = new[] { "undefined", "normal", "error", "terminated" };
        private static readonly string[] WorkStateNamesRu = new[] { "не определено", "норма", "ошибка", "завершено" };
        private static readonly string[] TaskResultsEn = new[] { "error", "successful" };
        private static readonly string[] TaskResultsRu = new[] { "ошибка", "успешно" };
        /// <summary>
        /// The quoted separators are literals, so dashes and the underscore appear as written
        /// whatever the current culture is.
        /// </summary>
        private const string FileNameDateTimeFormat = "yyyy'-'MM'-'dd'_'HH'-'mm'-'ss";
        /// <summary>
        /// Names the per-day output folder. DeleteOutdatedReports parses this name back with the
        /// invariant culture to decide which folders to delete.
        /// </summary>
        private const string DirectoryDateFormat = "yyyy'-'MM'-'dd";

        private enum WorkState { Undefined, Normal, Error, Terminated }


        /// <summary>
        /// Initializes a new instance of the <see cref="AppLogic" /> class.
        /// </summary>
        public AppLogic(AppData appData)
        {
            if (appData == null)
                throw new ArgumentNullException("appData");

            this.appData = appData;
            log = appData.Log;

            taskQueue = new Queue<int>();
            infoFileName = appData.AppDirs.LogDir + "ScadaAutoReport.txt";
            thread = null;
            terminated = false;

            // These placeholder values stay until PrepareProcessing runs. While taskItems is null,
            // WriteInfo prints the "No tasks" line.
            utcStartDT = DateTime.MinValue;
            startDT = DateTime.MinValue;
            workState = WorkState.Undefined;
            taskItems = null;
            taskItemsDict = null;
        }


        /// <summary>
        /// Performs the task.
        /// </summary>
        private void PerformTask(TaskItem taskItem)
        {
            // Any exception escaping the body, including a failed report, is logged and marks the
            // task result as error; nothing propagates to Execute.
            TaskConfig taskConfig = taskItem.TaskConfig;

            try
            {
                DateTime utcNow = DateTime.UtcNow;
                // One local timestamp drives the start time shown in the status file, the date
                // folder and every file name of this run, so all outputs of one run share the same
                // time suffix.
                DateTime nowDT = utcNow.ToLocalTime();
                log.WriteAction(
                    string.Format(Localization.UseRussian ? "Запуск задачи \"{0}\"" : "Start task \"{0}\"",
                    taskConfig.DisplayName));

                taskItem.TaskState.StartDT = nowDT;
                // Result is set to success up front and switched to error only in the outer catch.
                // A report of an unknown type or a failed email command leaves it as success.
                taskItem.TaskState.Result = ResultSuccess;

                // generate reports
                List<string> reportFileNames = new List<string>(taskConfig.Reports.Count);
                string outputDir = BuildTaskOutputDir(taskConfig, nowDT);
                Directory.CreateDirectory(outputDir);
                // The reporting range is computed once per run from the task's configured start
                // date relative to the current local time, then adjusted for the period unit.
                // Every report of the task uses the same startDate and period.
                DateTime startDate = RepUtils.GetStartDate(taskConfig.StartDate, DateTime.Now);
                int period = taskConfig.Period;
                RepUtils.NormalizeTimeRange(ref startDate, ref period, taskConfig.PeriodUnit);

                foreach (ReportConfig reportConfig in taskConfig.Reports)
                {
                    try
                    {
                        // Hourly and events reports take only the start date; minute and elastic
                        // reports also take the period.
                        string reportFileName = BuildReportFileName(reportConfig, outputDir, nowDT);
                        bool generated = true;

                        switch (reportConfig.ReportType)
                        {
                            case ReportType.HourData:
                                GenerateHourDataRep(reportFileName, startDate,
                                    (HourDataRepArgs)reportConfig.ReportArgs);
                                break;
                            case ReportType.Events:
                                GenerateEventsRep(reportFileName, startDate,
                                    (EventsRepArgs)reportConfig.ReportArgs);
                                break;
                            case ReportType.MinData:
                                GenerateMinDataRep(reportFileName, startDate, period,
                                    (MinDataRepArgs)reportConfig.ReportArgs);
                                break;
                            case ReportType.Elastic:
                                GenerateElasticRep(reportFileName, startDate, period, reportConfig.OutputFormat,
                                    (ElasticRepArgs)reportConfig.ReportArgs);
                                break;
                            // A report type not listed here produces no file. It is left out of
                            // packing and mail without any error.
                            default:
                                generated = false;
                                break;
                        }

                        if (generated)
                        {
                            reportFileNames.Add(reportFileName);
                            log.WriteAction(
                                string.Format(Localization.UseRussian ? "Отчёт сохранён в файл {0}" : "Report saved to file {0}",
                                reportFileName));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Wrapping and rethrowing stops the task at the first failing report, so
                        // later reports, packing and mail are skipped. The outer catch then logs
                        // the exception with the report's display name in the message.
                        throw new ScadaException(
                            string.Format(Localization.UseRussian ? "Ошибка при генерации отчёта \"{0}\"" : "Error generating report \"{0}\"",
                            reportConfig.DisplayName), ex);
                    }
                }

                // pack reports
                if (appData.AppConfig.GeneralOptions.PackReports)
                {
                    // When packing succeeds, the list is replaced by the single archive, so the
                    // mail command attaches the zip instead of the separate reports.
                    string arcFileName = BuildArchiveFileName(taskConfig, outputDir, nowDT);
                    if (PackReports(reportFileNames, arcFileName))
                    {
                        reportFileNames.Clear();
                        reportFileNames.Add(arcFileName);
                    }
                }

                // send email
                if (appData.AppConfig.GeneralOptions.MailEnabled)
                {
                    // The list holds full paths under ReportDir, and these paths are what goes
                    // into the command text.
                    SendEmailCommand(taskConfig, reportFileNames);
                }

                // Elapsed time runs from the UTC time taken at the start and is rounded to whole
                // seconds: 2.6 s logs as 3, and 2.5 s logs as 2 because Math.Round rounds halves
                // to even.
                log.WriteAction(
                    string.Format(Localization.UseRussian ? "Задача выполнена успешно за {0} с" : "Task completed successfully in {0} sec",
                    Math.Round((DateTime.UtcNow - utcNow).TotalSeconds)));
            }
            catch (Exception ex)
            {
                taskItem.TaskState.Result = ResultError;
                log.WriteException(ex, Localization.UseRussian ?
                    "Ошибка при выполнении задачи \"{0}\"" :
                    "Error performing task \"{0}\"", taskConfig.DisplayName);
            }
        }

        /// <summary>
        /// Builds task output directory.
        /// </summary>
        private string BuildTaskOutputDir(TaskConfig taskConfig, DateTime nowDT)
        {
            // The layout is ReportDir, then the task Name, then the local date.
            // DeleteOutdatedReports expects exactly these two folder levels below ReportDir.
            return Path.Combine(appData.AppConfig.GeneralOptions.ReportDir, taskConfig.Name,
                nowDT.ToString(DirectoryDateFormat));
        }

        /// <summary>
        /// Builds report file name.
        /// </summary>
        private string BuildReportFileName(ReportConfig reportConfig, string directory, DateTime nowDT)
        {
            StringBuilder sb = new StringBuilder(reportConfig.FileNamePrefix);
            sb.Append("_");
            sb.Append(nowDT.ToString(FileNameDateTimeFormat));

            // Only Excel2007 (saved with .xml) and PDF get an extension; any other format yields a
            // name with no extension.
            switch (reportConfig.OutputFormat)
            {
                case ReportFormat.Excel2007:
                    sb.Append(".xml");
                    break;
                case ReportFormat.PDF:
                    sb.Append(".pdf");
                    break;
            }

            return Path.Combine(directory, sb.ToString());
        }

        /// <summary>
        /// Builds archive file name.
        /// </summary>
        private string BuildArchiveFileName(TaskConfig taskConfig, string directory, DateTime nowDT)
        {
            // The archive name uses the task Name rather than a report prefix. For example, task
            // "Daily" gives "Daily_" followed by the run time and ".zip", placed in the same
            // folder as the reports.
            StringBuilder sb = new StringBuilder(taskConfig.Name);
            sb.Append("_");
            sb.Append(nowDT.ToString(FileNameDateTimeFormat));
            sb.Append(".zip");
            return Path.Combine(directory, sb.ToString());
        }

        /// <summary>
        /// Generates an hourly data report.
        /// </summary>
        private void GenerateHourDataRep(string fileName, DateTime startDate, HourDataRepArgs args)
        {
            // Both table-based reports load a TableView by ID through the view cache, which
            // ClearCache later trims of outdated views.
            TableView tableView = appData.ViewCache.GetView<TableView>(args.ViewID, true);
            RepBuilder repBuilder = new HourDataRepBuilder(appData.DataAccess);
            repBuilder.SetParams(tableView, startDate, args.StartHour, args.EndHour);
            repBuilder.Make(fileName, appData.AppDirs.TemplateDir);
        }

        /// <summary>
        /// Generates an events report.
        /// </summary>
        private void GenerateEventsRep(string fileName, DateTime startDate, EventsRepArgs args)
        {
            TableView tableView = appData.ViewCache.GetView<TableView>(args.ViewID, true);
            RepBuilder repBuilder = new EventsRepBuilder(appData.DataAccess);
            repBuilder.SetParams(tableView, startDate);
            repBuilder.Make(fileName, appData.AppDirs.TemplateDir);
        }

        /// <summary>
        /// Generates a minute data report.
        /// </summary>
        private void GenerateMinDataRep(string fileName, DateTime startDate, int period, MinDataRepArgs args)
        {
            // The minute report needs no view; it is built from the channel numbers and title in
            // its arguments.
            RepBuilder repBuilder = new MinDataRepBuilder(appData.DataAccess);
            repBuilder.SetParams(args.CnlNums, startDate, period, args.Title);
            repBuilder.Make(fileName, appData.AppDirs.TemplateDir);
        }

        /// <summary>
        /// Generates an elastic report.
        /// </summary>
        private void GenerateElasticRep(string fileName, DateTime startDate, int period, ReportFormat format, 
            ElasticRepArgs args)
        {
            // get report configuration
            UiObjProps uiObjProps = appData.DataAccess.GetUiObjProps(args.ReportID);
            // The report layout is held on the Server as a UI object. Its path comes from the
            // object properties looked up by ReportID, and ReceiveUiObj fills elasticRepConfig.
            ElasticRepConfig elasticRepConfig = new ElasticRepConfig();

            if (appData.ServerComm.ReceiveUiObj(uiObjProps.Path, elasticRepConfig))
            {
                // generate the report
                RepBuilder repBuilder = format == ReportFormat.PDF ?
                    (RepBuilder)new ElasticRepPdfBuilder(appData.DataAccess) :
                    new ElasticRepExcelBuilder(appData.DataAccess);
                // The end date is inclusive, with period counted in days here: a period of 7 gives
                // startDate plus 6 days, and a period of 1 gives the start date itself.
                DateTime endDate = startDate.AddDays(period - 1);
                repBuilder.SetParams(elasticRepConfig, startDate, endDate);
                repBuilder.Make(fileName, appData.AppDirs.TemplateDir);
            }
            else
            {
                // Throwing lets PerformTask treat this as a failure of the current report and stop
                // the task.
                throw new ScadaException(Scada.Web.Plugins.ElasticReport.PlgPhrases.UnableReceiveConfig);
            }
        }

        /// <summary>
        /// Packs the file into an archive.
        /// </summary>
        private bool PackReports(List<string> reportFileNames, string arcFileName)
        {
            FileStream arcStream = null;
            ZipArchive zipArchive = null;

            try
            {
                // FileMode.Create overwrites an existing archive of the same name, and
                // FileShare.Read lets other readers open the file while it is written.
                arcStream = new FileStream(arcFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
                zipArchive = new ZipArchive(arcStream, ZipArchiveMode.Create);

                foreach (string reportFileName in reportFileNames)
                {
                    // Each report is stored under its bare file name and deleted from disk right
                    // after it is added, so after a full success only the archive remains in the
                    // folder.
                    zipArchive.CreateEntryFromFile(reportFileName, 
                        Path.GetFileName(reportFileName), CompressionLevel.Optimal);
                    File.Delete(reportFileName);
                }

                log.WriteAction(string.Format(Localization.UseRussian ?
                    "Отчёты упакованы в архив {0}" :
                    "Reports packed in archive {0}", arcFileName));

                return true;
            }
            catch (Exception ex)
            {
                log.WriteException(ex, Localization.UseRussian ?
                    "Ошибка при упаковке отчётов" : "Error packing reports");
                arcFileName = "";
                return false;
            }
            finally
            {
                // The archive is disposed before its stream, because ZipArchive writes the zip
                // central directory on dispose and the stream must still be open for that.
                zipArchive?.Dispose();
                arcStream?.Dispose();
            }
        }

        /// <summary>
        /// Sends an email command.
        /// </summary>
        private void SendEmailCommand(TaskConfig taskConfig, List<string> attachments)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // The command text is recipients;subject;message; then a newline, then the
                // attachment paths joined by comma-newline. For example, two files A and B give
                // "to;subject;message;\nA,\nB". With no attachments the text ends after ";\n".
                sb.Append(taskConfig.MailTo).Append(";")
                  .Append(taskConfig.MailSubject).Append(";")
                  .Append(taskConfig.MailMessage).Append(";\n")
                  .Append(string.Join(",\n", attachments));

                // Sent to output channel MailOutCnlNum. The out result is discarded and any
                // exception is only logged, so a mail problem never marks the task as failed.
                appData.ServerComm.SendBinaryCommand(0,
                    appData.AppConfig.GeneralOptions.MailOutCnlNum, Command.StrToCmdData(sb.ToString()), out bool result);
            }
            catch (Exception ex)
            {
                log.WriteException(ex, Localization.UseRussian ?
                    "Ошибка при отправке команды на отправку электронной почты" :
                    "Error sending an email command");
            }
        }

        /// <summary>
        /// Prepares for processing logic.
        /// </summary>
        private void PrepareProcessing()
        {
            // Resetting terminated lets a restart after StopProcessing run the loop again.
            terminated = false;
            utcStartDT = DateTime.UtcNow;
            startDT = utcStartDT.ToLocalTime();
            workState = WorkState.Normal;
            taskItems = new List<TaskItem>();
            taskItemsDict = new Dictionary<int, TaskItem>();

            // Task items are rebuilt from the current configuration on each start, so earlier
            // results are cleared. If two tasks share an ID, both are listed, but the dictionary
            // keeps the later one, so queued runs of that ID use it.
            foreach (TaskConfig taskConfig in appData.AppConfig.Tasks)
            {
                TaskItem taskItem = new TaskItem(taskConfig);
                taskItems.Add(taskItem);
                taskItemsDict[taskConfig.ID] = taskItem;
            }

            // Writes the status file once before the thread starts, showing state normal and each
            // task with no information yet.
            WriteInfo();
        }

        /// <summary>
        /// Deletes outdated reports.
        /// </summary>
        private void DeleteOutdatedReports(DateTime utcNow)
        {
            try
            {
                // The cut-off is a whole UTC date. With StoragePeriod 30, a run at any time of day
                // gives a limit of midnight 30 days earlier: a folder named with that very date is
                // kept, and older ones are deleted.
                DateTime limitDate = utcNow.AddDays(-appData.AppConfig.GeneralOptions.StoragePeriod).Date;

                log.WriteAction(string.Format(Localization.UseRussian ?
                    "Удаление отчётов старше, чем {0}" : "Delete reports older than {0}",
                    Localization.ToLocalizedDateString(limitDate)));

                DirectoryInfo reportDir = new DirectoryInfo(appData.AppConfig.GeneralOptions.ReportDir);

                // Only folders exactly two levels below ReportDir are tested; deleting a date
                // folder removes everything inside it.
                foreach (DirectoryInfo taskDir in reportDir.EnumerateDirectories("*", SearchOption.TopDirectoryOnly))
                {
                    foreach (DirectoryInfo dateDir in taskDir.EnumerateDirectories("*", SearchOption.TopDirectoryOnly))
                    {
                        // Folders whose names do not parse as a date are left alone.
                        if (DateTime.TryParse(dateDir.Name, CultureInfo.InvariantCulture,
                            DateTimeStyles.None, out DateTime dirDT) && dirDT < limitDate)
                        {
                            dateDir.Delete(true);
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                log.WriteException(ex, Localization.UseRussian ? 
                    "Ошибка при удалении устаревших отчётов" : 
                    "Error deleting outdated reports");
            }
        }

        /// <summary>
        /// Receives commands.
        /// </summary>
        private void ReceiveCommands()
        {
            Command cmd = default(Command);

            try
            {
                // Drains every pending command in one call. Commands for another device, of
                // another type or with another command number are read and dropped.
                while (appData.ServerComm.ReceiveCommand(ref cmd))
                {
                    if (cmd.KPNum == appData.AppConfig.GeneralOptions.DeviceNum &&
                        cmd.CmdTypeID == BaseValues.CmdTypes.Standard &&
                        cmd.CmdNum == CommandNumber)
                    {
                        // The command value is converted to int and queued as a task ID. The ID is
                        // checked against the task list only when Execute dequeues it.
                        taskQueue.Enqueue((int)cmd.CmdVal);
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                log.WriteException(ex, Localization.UseRussian ? 
                    "Ошибка при приёме команд от Сервера" : 
                    "Error receiving commands from Server");
            }
        }

        /// <summary>
        /// Clears the caches.
        /// </summary>
        private void ClearCache(DateTime utcNow)
        {
            try
            {
                // Each cache decides for itself which entries count as outdated relative to
                // utcNow.
                appData.DataAccess.DataCache.HourTableCache.RemoveOutdatedItems(utcNow);
                appData.DataAccess.DataCache.EventTableCache.RemoveOutdatedItems(utcNow);
                appData.ViewCache.Cache.RemoveOutdatedItems(utcNow);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                log.WriteException(ex, Localization.UseRussian ? 
                    "Ошибка при очистке кэша" : 
                    "Error clearing cache");
            }
        }

        /// <summary>
        /// Executes the application logic.
        /// </summary>
        private void Execute()
        {
            try
            {
                // Starting at MinValue makes every timed action fire on the first pass.
                DateTime lastReceiveCmdDT = DateTime.MinValue;
                DateTime lastDeleteReportsDT = DateTime.MinValue;
                DateTime lastClearCacheDT = DateTime.MinValue;
                DateTime lastWriteInfoDT = DateTime.MinValue;

                while (!terminated)
                {
                    try
                    {
                        DateTime nowDT = DateTime.UtcNow;

                        // delete outdated reports
                        if (lastDeleteReportsDT != nowDT.Date)
                        {
                            lastDeleteReportsDT = nowDT.Date;
                            DeleteOutdatedReports(nowDT);
                        }

                        // receive commands
                        if (nowDT - lastReceiveCmdDT >= ReceiveCmdPeriod)
                        {
                            lastReceiveCmdDT = nowDT;
                            ReceiveCommands();
                        }

                        // perform a task from the queue
                        if (taskQueue.Count > 0)
                        {
                            int taskID = taskQueue.Dequeue();

                            if (taskItemsDict.TryGetValue(taskID, out TaskItem taskItem))
                            {
                                PerformTask(taskItem);
                            }
                            else
                            {
                                // An unknown ID is logged and dropped; it is not requeued.
                                log.WriteError(string.Format(Localization.UseRussian ? 
                                    "Задача с идентификатором {0} не найдена" : 
                                    "Task with ID {0} not found",
                                    taskID));
                            }
                        }

                        // clear the caches
                        if (nowDT - lastClearCacheDT >= ClearCachePeriod)
                        {
                            lastClearCacheDT = nowDT;
                            ClearCache(nowDT);
                        }

                        // write information
                        if (nowDT - lastWriteInfoDT >= WriteInfoPeriod)
                        {
                            lastWriteInfoDT = nowDT;
                            WriteInfo();
                        }

                        // This pause between passes sets how finely the timed actions are checked.
                        Thread.Sleep(ScadaUtils.ThreadDelay);
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception ex)
                    {
                        // An exception in one pass is logged and the loop continues after a pause,
                        // so only the terminated flag ends the loop normally.
                        log.WriteException(ex, Localization.UseRussian ?
                            "Ошибка в цикле работы приложения" : "Error in the application work cycle");
                        Thread.Sleep(ScadaUtils.ThreadDelay);
                    }
                }
            }
            finally
            {
                // Runs whether the loop ends normally or the thread is aborted, so the status file
                // ends with state terminated.
                workState = WorkState.Terminated;
                WriteInfo();
            }
        }

        /// <summary>
        /// Writes the application information to the file.
        /// </summary>
        private void WriteInfo()
        {
            try
            {
                StringBuilder sbInfo = new StringBuilder();
                TimeSpan workSpan = DateTime.UtcNow - utcStartDT;
                // Days appear only when non-zero: 1 day, 2 h, 3 min, 4 s prints as 1.02:03:04,
                // while 2 h, 3 min, 4 s prints as 02:03:04.
                string spanStr = workSpan.Days > 0 ?
                    workSpan.ToString(@"d\.hh\:mm\:ss") :
                    workSpan.ToString(@"hh\:mm\:ss");

                if (Localization.UseRussian)
                {
                    sbInfo.AppendLine("Автоотчёт")
                        .AppendLine("---------")
                        .Append("Запуск          : ").AppendLine(Localization.ToLocalizedString(startDT))
                        .Append("Время работы    : ").AppendLine(spanStr)
                        .Append("Состояние       : ").AppendLine(WorkStateNamesRu[(int)workState])
                        .Append("Версия          : ").AppendLine("5.0.0.0")
                        .Append("SCADA-Сервер    : ").AppendLine(appData.ServerComm.CommStateDescr)
                        .Append("Задач в очереди : ").AppendLine(taskQueue.Count.ToString())
                        .AppendLine()
                        .AppendLine("Состояния задач")
                        .AppendLine("---------------");
                }
                else
                {
                    sbInfo.AppendLine("Auto Report")
                        .AppendLine("-----------")
                        .Append("Started        : ").AppendLine(Localization.ToLocalizedString(startDT))
                        .Append("Execution time : ").AppendLine(spanStr)
                        .Append("State          : ").AppendLine(WorkStateNamesEn[(int)workState])
                        .Append("Version        : ").AppendLine("5.0.0.0")
                        .Append("SCADA-Server   : ").AppendLine(appData.ServerComm.CommStateDescr)
                        .Append("Tasks in queue : ").AppendLine(taskQueue.Count.ToString())
                        .AppendLine()
                        .AppendLine("Task States")
                        .AppendLine("-----------");
                }

                if (taskItems != null && taskItems.Count > 0)
                {
                    string[] taskResults = Localization.UseRussian ? TaskResultsRu : TaskResultsEn;

                    foreach (TaskItem taskItem in taskItems)
                    {
                        sbInfo.Append(taskItem.TaskConfig.DisplayName).Append(": ");

                        // A StartDT above MinValue means the task has run at least once since
                        // start; its Result then indexes the result names.
                        if (taskItem.TaskState.StartDT > DateTime.MinValue)
                        {
                            sbInfo
                                .Append(Localization.ToLocalizedString(taskItem.TaskState.StartDT)).Append(", ")
                                .AppendLine(taskResults[taskItem.TaskState.Result]);
                        }
                        else
                        {
                            sbInfo.AppendLine(Localization.UseRussian ? "информация отсутствует" : "no information");
                        }
                    }
                }
                else
                {
                    sbInfo.AppendLine(Localization.UseRussian ? "Задачи отсутствуют" : "No tasks");
                }

                // write info to file directory
                using (StreamWriter writer = new StreamWriter(infoFileName, false, Encoding.UTF8))
                {
                    writer.Write(sbInfo.ToString());
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                log.WriteException(ex, Localization.UseRussian ? 
                    "Ошибка при записи в файл информации о работе приложения" :
                    "Error writing application information to the file");
            }
        }

        /// <summary>
        /// Starts the logic processing.
        /// </summary>
        public bool StartProcessing()
        {
            try
            {
                // A second call while the thread exists only logs and still returns true.
                if (thread == null)
                {
                    log.WriteAction(Localization.UseRussian ? 
                        "Запуск обработки логики" : 
                        "Start logic processing");
                    PrepareProcessing();
                    thread = new Thread(Execute);
                    thread.Start();
                }
                else
                {
                    log.WriteAction(Localization.UseRussian ? 
                        "Обработка логики уже запущена" :
                        "Logic processing is already started");
                }

                return true;
            }
            catch (Exception ex)
            {
                log.WriteException(ex, Localization.UseRussian ? 
                    "Ошибка при запуске обработки логики" : 
                    "Error starting logic processing");
                return false;
            }
            finally
            {
                // thread is still null here only if preparing the items or creating or starting
                // the thread threw, and then the error state is recorded in the status file.
                if (thread == null)
                {
                    workState = WorkState.Error;
                    WriteInfo();
                }
            }
        }

        /// <summary>
        /// Stops the logic processing.
        /// </summary>
        public void StopProcessing()
        {
            try
            {
                if (thread != null)
                {
                    // The loop sees the flag at its next pass. A running task is not interrupted
                    // and must finish within WaitForStop.
                    terminated = true;

                    if (thread.Join(WaitForStop))
                    {
                        log.WriteAction(Localization.UseRussian ? 
                            "Обработка логики остановлена" : 
                            "Logic processing is stopped");
                    }
                    else
                    {
                        // Abort raises ThreadAbortException in the logic thread; the finally block
                        // in Execute still writes the terminated state.
                        thread.Abort();
                        log.WriteAction(Localization.UseRussian ? 
                            "Обработка логики прервана" : 
                            "Logic processing is aborted");
                    }

                    // Clearing the reference lets a later StartProcessing create a new thread.
                    thread = null;
                }
            }
            catch (Exception ex)
            {
                // A failure while stopping is recorded as the error state in the status file
                // before it is logged.
                workState = WorkState.Error;
                WriteInfo();
                log.WriteException(ex, Localization.UseRussian ? 
                    "Ошибка при остановке обработки логики" : 
                    "Error stopping logic processing");
            }
        }
    }
}
