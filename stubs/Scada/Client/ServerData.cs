// SCADA-Server stand-in: the server's data is a folder of plain text files (formats in README).
// The folder is named by the environment variable SCADA_SERVER_DIR, else it is the ServerData
// folder beside the running program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Scada.Data.Tables;

namespace Scada.Client
{
    internal static class ServerData
    {
        public const string DirVariable = "SCADA_SERVER_DIR";

        public static string Dir
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable(DirVariable);
                return string.IsNullOrEmpty(dir) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerData") : dir;
            }
        }

        public static string GetPath(params string[] parts)
        {
            return Path.Combine(new[] { Dir }.Concat(parts).ToArray());
        }

        /// <summary>
        /// Reads the ';' separated records of a file, skipping empty lines and '#' comments.
        /// </summary>
        public static List<string[]> ReadRecords(string fileName)
        {
            List<string[]> records = new List<string[]>();

            if (File.Exists(fileName))
            {
                foreach (string line in File.ReadAllLines(fileName))
                {
                    if (line.Trim() != "" && !line.StartsWith("#"))
                        records.Add(line.Split(';').Select(s => s.Trim()).ToArray());
                }
            }

            return records;
        }

        public static double ParseDouble(string s)
        {
            return double.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a day of slices from "hour" or "min": a header "time;cnl;cnl..." and then
        /// "HH:mm;val;val..." lines, where an empty value is undefined.
        /// </summary>
        public static SrezTableLight ReadSrezTable(string archive, DateTime date)
        {
            SrezTableLight table = new SrezTableLight();
            List<string[]> records = ReadRecords(GetPath(archive, date.ToString("yyyy'-'MM'-'dd") + ".txt"));

            if (records.Count > 0)
            {
                int[] cnlNums = records[0].Skip(1).Select(int.Parse).ToArray();

                foreach (string[] rec in records.Skip(1))
                {
                    SrezTableLight.Srez srez = new SrezTableLight.Srez(date.Date + TimeSpan.Parse(rec[0], CultureInfo.InvariantCulture));

                    for (int i = 0; i < cnlNums.Length && i + 1 < rec.Length; i++)
                    {
                        if (rec[i + 1] != "")
                            srez.CnlData[cnlNums[i]] = new SrezTableLight.CnlData(ParseDouble(rec[i + 1]), 1);
                    }

                    table.SrezList[srez.DateTime] = srez;
                }
            }

            return table;
        }
    }
}
