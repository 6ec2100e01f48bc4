using System.IO;

namespace Scada.AutoReport.Engine
{
    /// <summary>
    /// The application directories beside the executable, shared with the configurator.
    /// <para>Директории приложения.</para>
    /// </summary>
    public class AppDirs
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public AppDirs()
        {
            Init("");
        }

        public string ExeDir { get; private set; }

        public string ConfigDir { get; private set; }

        public string LangDir { get; private set; }

        public string LogDir { get; private set; }

        public string TemplateDir { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the required directories exist.
        /// </summary>
        public bool Exist
        {
            get
            {
                foreach (string dir in GetRequiredDirs())
                {
                    if (!Directory.Exists(dir))
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Initializes the directories in the executable directory.
        /// </summary>
        public void Init(string exeDir)
        {
            char sep = Path.DirectorySeparatorChar;
            ExeDir = exeDir == "" ? "" : exeDir.TrimEnd(sep) + sep;
            ConfigDir = ExeDir + "Config" + sep;
            LangDir = ExeDir + "Lang" + sep;
            LogDir = ExeDir + "Log" + sep;
            TemplateDir = ExeDir + "Templates" + sep;
        }

        /// <summary>
        /// Gets the directories the application needs.
        /// </summary>
        public string[] GetRequiredDirs()
        {
            return new[] { ConfigDir, LangDir, LogDir, TemplateDir };
        }
    }
}
