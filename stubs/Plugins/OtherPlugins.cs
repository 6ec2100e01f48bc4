// Stand-ins for the report builders of the web station's table and chart plugins: each writes
// a plain SpreadsheetML table of the server stand-in's hourly, event or minute data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Scada.Client;
using Scada.Data.Tables;
using Scada.Table;
using Utils.Report;

namespace Scada.Web.Plugins.Table
{
    /// <summary>
    /// Each builder keeps the values that SetParams casts from its array by position, and in Make
    /// reads the day's tables from DataAccess.DataCache and hands plain rows to SpreadsheetWriter;
    /// templateDir is ignored in these stubs, unlike the plugins' own builders, which build the
    /// report from a template in that folder.
    /// </summary>
    public class HourDataRepBuilder : RepBuilder
    {
        private readonly DataAccess dataAccess;
        private TableView tableView;
        private DateTime date;
        private int startHour;
        private int endHour;

        public HourDataRepBuilder(DataAccess dataAccess)
        {
            this.dataAccess = dataAccess;
        }

        public override string RepName
        {
            get
            {
                return TablePhrases.HourDataRepName;
            }
        }

        public override void SetParams(params object[] repParams)
        {
            tableView = (TableView)repParams[0];
            date = ((DateTime)repParams[1]).Date;
            startHour = (int)repParams[2];
            endHour = (int)repParams[3];
        }

        /// <summary>
        /// A row per view item, a column per hour of the day.
        /// </summary>
        public override void Make(Stream outStream, string templateDir)
        {
            SrezTableLight table = dataAccess.DataCache.GetHourTable(date);
            int[] hours = Enumerable.Range(startHour, Math.Max(endHour - startHour + 1, 0)).ToArray();
            List<object[]> rows = new List<object[]>
            {
                new object[] { RepName + " " + date.ToLocalizedDateString() },
                new object[] { "" }.Concat(hours.Select(h => (object)date.AddHours(h).ToLocalizedTimeString())).ToArray()
            };

            foreach (TableView.Item item in tableView.Items)
            {
                rows.Add(new object[] { item.Text }.Concat(hours.Select(h =>
                {
                    SrezTableLight.CnlData cnlData = table.GetSrez(date.AddHours(h))?.GetCnlData(item.CnlNum) ?? SrezTableLight.CnlData.Empty;
                    return cnlData.Stat > 0 ? (object)cnlData.Val : null;
                })).ToArray());
            }

            SpreadsheetWriter.Write(outStream, RepName, rows);
        }
    }

    public class EventsRepBuilder : RepBuilder
    {
        private readonly DataAccess dataAccess;
        private TableView tableView;
        private DateTime date;

        public EventsRepBuilder(DataAccess dataAccess)
        {
            this.dataAccess = dataAccess;
        }

        public override string RepName
        {
            get
            {
                return TablePhrases.EventsRepName;
            }
        }

        public override void SetParams(params object[] repParams)
        {
            tableView = (TableView)repParams[0];
            date = ((DateTime)repParams[1]).Date;
        }

        /// <summary>
        /// A row per event of the day on a channel of the view.
        /// </summary>
        public override void Make(Stream outStream, string templateDir)
        {
            List<object[]> rows = new List<object[]> { new object[] { RepName + " " + date.ToLocalizedDateString() } };

            foreach (EventTableLight.Event ev in dataAccess.DataCache.GetEventTable(date).AllEvents)
            {
                TableView.Item item = tableView.Items.FirstOrDefault(i => i.CnlNum == ev.CnlNum);
                if (item != null)
                    rows.Add(new object[] { ev.DateTime.ToLocalizedString(), item.Text, ev.CnlData.Val, ev.Descr });
            }

            SpreadsheetWriter.Write(outStream, RepName, rows);
        }
    }
}

namespace Scada.Web.Plugins.Chart
{
    public static class MinDataRepPhrases
    {
        public static string RepName { get; private set; } = "Minute data";

        public static void Init()
        {
            RepName = Localization.GetDictionary("Scada.Web.Plugins.Chart.MinDataRepPhrases").GetPhrase("RepName", RepName);
        }
    }

    public class MinDataRepBuilder : RepBuilder
    {
        private readonly DataAccess dataAccess;
        private int[] cnlNums;
        private DateTime startDate;
        private int period;
        private string title;

        public MinDataRepBuilder(DataAccess dataAccess)
        {
            this.dataAccess = dataAccess;
        }

        public override string RepName
        {
            get
            {
                return MinDataRepPhrases.RepName;
            }
        }

        public override void SetParams(params object[] repParams)
        {
            cnlNums = (int[])repParams[0];
            startDate = ((DateTime)repParams[1]).Date;
            period = (int)repParams[2];
            title = (string)repParams[3];
        }

        /// <summary>
        /// A row per minute slice of the period, a column per channel.
        /// </summary>
        public override void Make(Stream outStream, string templateDir)
        {
            List<object[]> rows = new List<object[]>
            {
                new object[] { title },
                new object[] { "" }.Concat(cnlNums.Select(n => (object)(dataAccess.GetCnlProps(n)?.CnlName ?? n.ToString()))).ToArray()
            };

            for (int day = 0; day < period; day++)
            {
                foreach (SrezTableLight.Srez srez in dataAccess.DataCache.GetMinTable(startDate.AddDays(day)).SrezList.Values)
                {
                    rows.Add(new object[] { srez.DateTime.ToLocalizedString() }.Concat(cnlNums.Select(n =>
                        srez.GetCnlData(n).Stat > 0 ? (object)srez.GetCnlData(n).Val : null)).ToArray());
                }
            }

            SpreadsheetWriter.Write(outStream, RepName, rows);
        }
    }
}
