// SCADA-Server stand-in: the client's connection settings and the communication object. Nothing
// goes over the network: interface files, commands in and commands out are files of the server
// data folder (see ServerData and README).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Scada.Data.Models;
using Utils;

namespace Scada.Client
{
    /// <summary>
    /// CommSettings only holds the connection values; this stub's ServerComm uses ServerHost just
    /// for CommStateDescr and never connects, unlike the library's ServerComm, which connects to
    /// the server at ServerHost and ServerPort.
    /// </summary>
    public class CommSettings
    {
        public CommSettings()
        {
            ServerHost = "localhost";
            ServerPort = 10000;
            ServerUser = "";
            ServerPwd = "";
            ServerTimeout = 10000;
        }

        public string ServerHost { get; set; }

        public int ServerPort { get; set; }

        public string ServerUser { get; set; }

        public string ServerPwd { get; set; }

        public int ServerTimeout { get; set; }
    }

    public class ServerComm
    {
        private readonly ILog log;

        public ServerComm(CommSettings commSettings, ILog log)
        {
            CommSettings = commSettings ?? throw new ArgumentNullException("commSettings");
            this.log = log;
        }

        public CommSettings CommSettings { get; private set; }

        public string CommStateDescr
        {
            get
            {
                return Directory.Exists(ServerData.Dir) ?
                    "Normal (" + CommSettings.ServerHost + ": " + ServerData.Dir + ")" :
                    "Error (no data folder " + ServerData.Dir + ")";
            }
        }

        /// <summary>
        /// Loads the interface file of the specified path into the object.
        /// </summary>
        public bool ReceiveUiObj(string path, ISupportLoading obj)
        {
            string fileName = ServerData.GetPath("interface", path.Replace('\\', '/'));

            try
            {
                if (!File.Exists(fileName))
                {
                    log.WriteError(string.Format(CommonPhrases.NamedFileNotFound, fileName));
                    return false;
                }

                using (FileStream stream = File.OpenRead(fileName))
                {
                    obj.LoadFromStream(stream);
                }

                return true;
            }
            catch (Exception ex)
            {
                log.WriteException(ex, "Error receiving the interface object {0}", path);
                return false;
            }
        }

        /// <summary>
        /// Hands over the oldest command file of cmd/in, "kpNum;cmdTypeID;cmdNum;cmdVal", and
        /// deletes it.
        /// </summary>
        public bool ReceiveCommand(ref Command cmd)
        {
            string dir = ServerData.GetPath("cmd", "in");
            string fileName = Directory.Exists(dir) ?
                Directory.GetFiles(dir).OrderBy(name => name, StringComparer.Ordinal).FirstOrDefault() : null;

            if (fileName == null)
                return false;

            string[] rec = ServerData.ReadRecords(fileName).FirstOrDefault();
            File.Delete(fileName);

            if (rec == null || rec.Length < 4)
                throw new ScadaException("Incorrect command file " + fileName);

            cmd = new Command
            {
                KPNum = int.Parse(rec[0]),
                CmdTypeID = int.Parse(rec[1]),
                CmdNum = int.Parse(rec[2]),
                CmdVal = ServerData.ParseDouble(rec[3])
            };
            return true;
        }

        /// <summary>
        /// Writes the command data into cmd/out, one file per command.
        /// </summary>
        public bool SendBinaryCommand(int userID, int ctrlCnlNum, byte[] cmdData, out bool result)
        {
            string dir = ServerData.GetPath("cmd", "out");
            Directory.CreateDirectory(dir);
            string fileName = Path.Combine(dir, string.Format(CultureInfo.InvariantCulture,
                "{0:yyyyMMdd'_'HHmmss'_'fffffff}_user{1}_ctrl{2}.txt", DateTime.Now, userID, ctrlCnlNum));
            File.WriteAllBytes(fileName, cmdData);
            // result is always true here, whereas the library's call reports whether the server
            // accepted the command.
            result = true;
            return true;
        }
    }
}
