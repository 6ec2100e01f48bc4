/*
 * Controls the service lifetime. StartService resolves directories from the executable's location,
 * switches from the stub log to the application log, loads language dictionaries, the
 * configuration and the registration key, and only then applies connection options and starts
 * AppLogic. A missing directory, a failed configuration load, an invalid key or a failed start
 * ends in an error log entry and a false result. StopService stops the logic if it was created. An
 * unhandled-exception handler on the current AppDomain writes to whichever log is current at that
 * moment.
 */
using Scada.AutoReport.Engine.KeyGen;
using Scada.Table;
using Scada.Web.Plugins.Chart;
using System;
using System.IO;
using System.Reflection;
using Utils;
using Utils.KeyGen;

namespace Scada.AutoReport.Engine
{
    /// <summary>
    /// Implements a logic to control the service or daemon work.
    /// <para>Реализует логику работы службы или демона.</para>
    /// </summary>
    public class Manager
    {
        private ILog log;           // the event log
        private AppLogic appLogic;  // the application logic


        /// <summary>
        /// Initializes a new instance of the <see cref="Manager" /> class.
        /// </summary>
        public Manager()
        {
            // Until StartService assigns appData.Log, messages go to this stub, including any from
            // the unhandled-exception handler.
            log = new LogStub();
            appLogic = null;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        }


        /// <summary>
        /// Locale application.
        /// </summary>
        private void LocalizeApp(string langDir)
        {
            // A dictionary that fails to load is only logged. Loading continues with the next one,
            // and the phrase classes are initialized regardless.
            if (!Localization.LoadDictionaries(langDir, "ScadaData", out string errMsg))
                log.WriteError(errMsg);

            if (!Localization.LoadDictionaries(langDir, "ScadaTable", out errMsg))
                log.WriteError(errMsg);

            if (!Localization.LoadDictionaries(langDir, "PlgChart", out errMsg))
                log.WriteError(errMsg);

            if (!Localization.LoadDictionaries(langDir, "PlgElasticReport", out errMsg))
                log.WriteError(errMsg);

            CommonPhrases.Init();
            TablePhrases.Init();
            MinDataRepPhrases.Init();
            Scada.Web.Plugins.ElasticReport.PlgPhrases.Init();
        }

        /// <summary>
        /// Validates the registration key.
        /// </summary>
        private bool CheckReg()
        {
            // The key generator phrases are set only if a dictionary under that name is present;
            // otherwise they are left unchanged.
            if (Localization.Dictionaries.TryGetValue("KeyGen", out Localization.Dict dict))
                KeyGenPhrases.Init(dict.Phrases);

            AppData appData = AppData.GetInstance();
            bool valid = RegKey.ValidateKey(appData.AppDirs.ConfigDir, appData.AppDirs.LogDir, 
                new AppReg(), true, out string errMsg);
            // The validation message is logged as an action whether or not the key is valid.
            log.WriteAction(errMsg);
            return valid;
        }

        /// <summary>
        /// Handles unhandled exceptions.
        /// </summary>
        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            // ExceptionObject may be something other than an Exception, and in that case ex is
            // null.
            Exception ex = args.ExceptionObject as Exception;
            log.WriteException(ex, Localization.UseRussian ?
                "Необработанное исключение" : "Unhandled exception");
        }

        /// <summary>
        /// Starts the service or demon.
        /// </summary>
        public bool StartService()
        {
            // common initializatation
            AppData appData = AppData.GetInstance();
            // Directories are derived from the folder of the running assembly, not from the
            // current working directory.
            string exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            appData.Init(exeDir);
            // From here on, the file log set up by Init replaces the stub.
            log = appData.Log;

            // start
            log.WriteBreak();
            log.WriteAction(string.Format(Localization.UseRussian ?
                "Автоотчёт {0} запущен" : "Auto Report {0} started", "5.0.0.0"));

            if (appData.AppDirs.Exist)
            {
                LocalizeApp(appData.AppDirs.LangDir);
                string configFileName = appData.AppDirs.ConfigDir + "ScadaAutoReportConfig.xml";

                // The registration key is checked only after the configuration loads successfully.
                if (appData.AppConfig.Load(configFileName, out string errMsg) && CheckReg())
                {
                    // Connection options must be applied before AppLogic starts, because the logic
                    // thread talks to the Server through ServerComm.
                    appData.ApplyConnOptions();
                    appLogic = new AppLogic(appData);
                    if (appLogic.StartProcessing())
                        return true;
                }
                else if (!string.IsNullOrEmpty(errMsg))
                {
                    log.WriteError(errMsg);
                }
            }
            else
            {
                log.WriteError(string.Format(Localization.UseRussian ?
                    "Необходимые директории не существуют:{0}{1}" :
                    "The required directories do not exist:{0}{1}",
                    Environment.NewLine, string.Join(Environment.NewLine, appData.AppDirs.GetRequiredDirs())));
            }

            // Reached when directories are missing, the configuration or the key fails, or
            // processing does not start.
            log.WriteError(Localization.UseRussian ? 
                "Нормальная работа программы невозможна" :
                "Normal program execution is impossible");
            return false;
        }

        /// <summary>
        /// Stops the service or demon.
        /// </summary>
        public void StopService()
        {
            // appLogic is null when StartService failed before creating it, and then only the stop
            // message is written.
            appLogic?.StopProcessing();

            log.WriteAction(Localization.UseRussian ? "Автоотчёт остановлен" : "Auto Report is stopped");
            log.WriteBreak();
        }
    }
}
