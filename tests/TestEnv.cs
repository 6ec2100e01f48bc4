using System;
using System.IO;
using Scada;
using Scada.Client;
using Scada.Web.Plugins.ElasticReport;
using Scada.Web.Plugins.ElasticReport.Config;
using Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The folders the tests run on: the sample SCADA-Server data and the plugin folder beside
    /// the test assembly, or a fresh copy of the server data that a test may change.
    /// </summary>
    internal static class TestEnv
    {
        public static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string ServerDataDir = Path.Combine(BaseDir, "ServerData");
        public static readonly string PluginDir = Path.Combine(BaseDir, "plugins", "ElasticReport") + Path.DirectorySeparatorChar;

        static TestEnv()
        {
            Localization.LoadDictionaries(PluginDir + "lang", "PlgElasticReport", out _);
            PlgPhrases.Init();
        }

        /// <summary>
        /// Makes sure that the plugin dictionaries are loaded.
        /// </summary>
        public static void Init()
        {
        }

        public static void UseSampleData()
        {
            Environment.SetEnvironmentVariable("SCADA_SERVER_DIR", ServerDataDir);
        }

        /// <summary>
        /// Gets the data access to the sample server data, and the sample report configuration.
        /// </summary>
        public static DataAccess SampleData(out ServerComm serverComm, out ElasticRepConfig config)
        {
            UseSampleData();
            serverComm = new ServerComm(new CommSettings(), new LogStub());
            config = new ElasticRepConfig();
            Assert.True(serverComm.ReceiveUiObj("Reports/ElasticRep1.xml", config));
            return new DataAccess(new DataCache(serverComm, new LogStub()), new LogStub());
        }

        public static string CopyDir(string srcDir, string destDir)
        {
            foreach (string fileName in Directory.GetFiles(srcDir, "*", SearchOption.AllDirectories))
            {
                string destFileName = Path.Combine(destDir, fileName.Substring(srcDir.Length).TrimStart('/'));
                Directory.CreateDirectory(Path.GetDirectoryName(destFileName));
                File.Copy(fileName, destFileName, true);
            }

            return destDir;
        }

        public static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "scada-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
