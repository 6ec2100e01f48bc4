// Stand-in for the SCADA web station's application data: its directories, log and SCADA-Server
// client objects. The web root is the hosting application's folder, else the folder named by
// the environment variable SCADA_WEB_DIR, else the running program's folder.
using System;
using System.IO;
using System.Web.Hosting;
using Scada.Client;
using Utils;

namespace Scada.Web
{
    public class AppDirs
    {
        public string WebAppDir { get; private set; }

        public string ConfigDir { get; private set; }

        public string LogDir { get; private set; }

        public string PluginsDir { get; private set; }

        public void Init(string webAppDir)
        {
            char sep = Path.DirectorySeparatorChar;
            WebAppDir = webAppDir.TrimEnd(sep) + sep;
            ConfigDir = WebAppDir + "config" + sep;
            LogDir = WebAppDir + "log" + sep;
            PluginsDir = WebAppDir + "plugins" + sep;
        }
    }

    public class AppData
    {
        private static readonly AppData appData = new AppData();

        private AppData()
        {
            string webDir = HostingEnvironment.ApplicationPhysicalPath;
            if (string.IsNullOrEmpty(webDir))
                webDir = Environment.GetEnvironmentVariable("SCADA_WEB_DIR");
            if (string.IsNullOrEmpty(webDir))
                webDir = AppDomain.CurrentDomain.BaseDirectory;

            AppDirs = new AppDirs();
            AppDirs.Init(webDir);
            Directory.CreateDirectory(AppDirs.LogDir);
            Log = new Log(Log.Formats.Full) { FileName = AppDirs.LogDir + "ScadaWeb.log" };
            ServerComm = new ServerComm(new CommSettings(), Log);
            DataAccess = new DataAccess(new DataCache(ServerComm, Log), Log);
        }

        public AppDirs AppDirs { get; private set; }

        public Log Log { get; private set; }

        public ServerComm ServerComm { get; private set; }

        public DataAccess DataAccess { get; private set; }

        public static AppData GetAppData()
        {
            return appData;
        }
    }
}
