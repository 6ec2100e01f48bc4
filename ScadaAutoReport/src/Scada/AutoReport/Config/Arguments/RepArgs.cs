using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Scada.AutoReport.Config.Arguments
{
    /// <summary>
    /// Represents report arguments parsed from text such as "viewID=1&amp;startHour=1".
    /// <para>Представляет аргументы отчёта, разобранные из текста.</para>
    /// </summary>
    public abstract class RepArgs
    {
        private readonly Dictionary<string, string> args;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        protected RepArgs(string arguments)
        {
            args = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (string pair in (arguments ?? "").Split('&'))
            {
                string[] parts = pair.Split(new[] { '=' }, 2);
                if (parts[0].Trim() != "")
                    args[parts[0].Trim()] = parts.Length > 1 ? parts[1].Trim() : "";
            }
        }

        /// <summary>
        /// Gets the argument text, empty if it is missing.
        /// </summary>
        protected string GetString(string name)
        {
            return args.TryGetValue(name, out string value) ? value : "";
        }

        /// <summary>
        /// Parses the integer of the argument, throws if it is missing or incorrect.
        /// </summary>
        protected static int ParseInt(string text, string name)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ?
                value : throw new FormatException(string.Format(Localization.UseRussian ?
                    "Аргумент {0} отсутствует или некорректен" : "Argument {0} is missing or incorrect", name));
        }

        /// <summary>
        /// Gets the integer argument, throws if it is missing or incorrect.
        /// </summary>
        protected int GetInt(string name)
        {
            return ParseInt(GetString(name), name);
        }
    }

    /// <summary>
    /// Arguments of an hourly data report: viewID, startHour, endHour.
    /// </summary>
    public class HourDataRepArgs : RepArgs
    {
        public HourDataRepArgs(string arguments)
            : base(arguments)
        {
            ViewID = GetInt("viewID");
            StartHour = GetInt("startHour");
            EndHour = GetInt("endHour");
        }

        public int ViewID { get; private set; }

        public int StartHour { get; private set; }

        public int EndHour { get; private set; }
    }

    /// <summary>
    /// Arguments of an events report: viewID.
    /// </summary>
    public class EventsRepArgs : RepArgs
    {
        public EventsRepArgs(string arguments)
            : base(arguments)
        {
            ViewID = GetInt("viewID");
        }

        public int ViewID { get; private set; }
    }

    /// <summary>
    /// Arguments of a minute data report: cnlNums (comma separated), title.
    /// </summary>
    public class MinDataRepArgs : RepArgs
    {
        public MinDataRepArgs(string arguments)
            : base(arguments)
        {
            CnlNums = GetString("cnlNums").Split(',').Select(s => ParseInt(s.Trim(), "cnlNums")).ToArray();
            Title = GetString("title");
        }

        public int[] CnlNums { get; private set; }

        public string Title { get; private set; }
    }

    /// <summary>
    /// Arguments of an elastic report: reportID.
    /// </summary>
    public class ElasticRepArgs : RepArgs
    {
        public ElasticRepArgs(string arguments)
            : base(arguments)
        {
            ReportID = GetInt("reportID");
        }

        public int ReportID { get; private set; }
    }
}
