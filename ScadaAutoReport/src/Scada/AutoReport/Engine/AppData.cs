using Scada.Client;
using Scada.Data.Tables;
using System.IO;
using System.Text;
using Utils;

namespace Scada.AutoReport.Engine
{
    /// <summary>
    /// Provides access to application data.
    /// <para>Предоставляет доступ к данным приложения.</para>
    /// </summary>
    public class AppData
    {
        private static readonly AppData appDataInstance; // the singleton instance

        /// <summary>
        /// The static constructor runs once, before the first access to the class, so GetInstance
        /// always returns this one instance.
        /// </summary>
        static AppData()
        {
            appDataInstance = new AppData();
        }

        private AppData()
        {
            AppDirs = new AppDirs();
            AppConfig = new Config.AppConfig();
            Log = new Log(Log.Formats.Full) { Encoding = Encoding.UTF8 };
            // ServerComm starts with default settings. ApplyConnOptions later overwrites the
            // fields of this same CommSettings object once the configuration is loaded.
            ServerComm = new ServerComm(new CommSettings(), Log);
            // Construction follows the dependencies: the data cache and DataAccess need
            // ServerComm, and ViewCache needs DataAccess.
            DataCache dataCache = new DataCache(ServerComm, Log);
            DataAccess = new DataAccess(dataCache, Log);
            ViewCache = new ViewCache(ServerComm, DataAccess, Log);
        }


        /// <summary>
        /// Gets the application directories.
        /// </summary>
        public AppDirs AppDirs { get; private set; }

        /// <summary>
        /// Gets the application configuration.
        /// </summary>
        public Config.AppConfig AppConfig { get; private set; }

        /// <summary>
        /// Gets the event log.
        /// </summary>
        public Log Log { get; private set; }

        /// <summary>
        /// Gets the communication object.
        /// </summary>
        public ServerComm ServerComm { get; private set; }

        /// <summary>
        /// Gets the object for accessing data of the SCADA-Server service.
        /// </summary>
        public DataAccess DataAccess { get; private set; }

        /// <summary>
        /// Gets the view cache.
        /// </summary>
        public ViewCache ViewCache { get; private set; }


        /// <summary>
        /// Initializes the application directories and the log file name.
        /// </summary>
        public void Init(string exeDir)
        {
            AppDirs.Init(exeDir);
            // The log file name can only be set after AppDirs.Init, because LogDir depends on the
            // executable directory.
            Log.FileName = Path.Combine(AppDirs.LogDir, "ScadaAutoReport.log");
        }

        /// <summary>
        /// Applies the connection options to the communication settings.
        /// </summary>
        public void ApplyConnOptions()
        {
            // Call this only after AppConfig has been loaded; before that it copies default
            // options into the connection settings.
            CommSettings commSettings = ServerComm.CommSettings;
            Config.ConnectionOptions connOptions = AppConfig.ConnectionOptions;
            commSettings.ServerHost = connOptions.Host;
            commSettings.ServerPort = connOptions.Port;
            commSettings.ServerUser = connOptions.User;
            commSettings.ServerPwd = connOptions.Password;
            commSettings.ServerTimeout = connOptions.Timeout;
        }

        /// <summary>
        /// Gets the single instance of the AppData class.
        /// </summary>
        public static AppData GetInstance()
        {
            return appDataInstance;
        }
    }
}
