// SCADA-Server stand-in: the client's data cache and data access, reading the server data folder
// (channels cnl.txt, current data cur.txt, interface objects uiobj.txt, archives hour/, min/,
// events/; see README).
using System;
using System.Globalization;
using System.Linq;
using Scada.Data.Models;
using Scada.Data.Tables;
using Utils;

namespace Scada.Client
{
    /// <summary>
    /// Reads every table, property and view from files of the server data folder through
    /// ServerData: DataCache keeps one table per date until RemoveOutdatedItems finds it older than
    /// a minute, DataAccess rereads cnl.txt, cur.txt or uiobj.txt on each call, and ViewCache loads
    /// a view only after GetUiObjProps finds its path.
    /// </summary>
    public class DataCache
    {
        private static readonly TimeSpan StorePeriod = TimeSpan.FromMinutes(1);

        /// <summary>
        /// serverComm and log are not used in this stub, whereas the library's DataCache receives
        /// its tables from the server through serverComm.
        /// </summary>
        public DataCache(ServerComm serverComm, ILog log)
        {
            HourTableCache = new Cache<DateTime, SrezTableLight>(StorePeriod);
            MinTableCache = new Cache<DateTime, SrezTableLight>(StorePeriod);
            EventTableCache = new Cache<DateTime, EventTableLight>(StorePeriod);
        }

        public Cache<DateTime, SrezTableLight> HourTableCache { get; private set; }

        public Cache<DateTime, SrezTableLight> MinTableCache { get; private set; }

        public Cache<DateTime, EventTableLight> EventTableCache { get; private set; }

        public SrezTableLight GetHourTable(DateTime date)
        {
            return HourTableCache.GetOrAdd(date.Date, day => ServerData.ReadSrezTable("hour", day));
        }

        public SrezTableLight GetMinTable(DateTime date)
        {
            return MinTableCache.GetOrAdd(date.Date, day => ServerData.ReadSrezTable("min", day));
        }

        /// <summary>
        /// Gets the events of a day from events/yyyy-MM-dd.txt: "HH:mm:ss;cnlNum;val;stat;descr".
        /// </summary>
        public EventTableLight GetEventTable(DateTime date)
        {
            return EventTableCache.GetOrAdd(date.Date, day =>
            {
                EventTableLight table = new EventTableLight();

                foreach (string[] rec in ServerData.ReadRecords(ServerData.GetPath("events", day.ToString("yyyy'-'MM'-'dd") + ".txt")))
                {
                    table.AllEvents.Add(new EventTableLight.Event
                    {
                        DateTime = day + TimeSpan.Parse(rec[0], CultureInfo.InvariantCulture),
                        CnlNum = int.Parse(rec[1]),
                        CnlData = new SrezTableLight.CnlData(ServerData.ParseDouble(rec[2]), int.Parse(rec[3])),
                        Descr = rec.Length > 4 ? rec[4] : ""
                    });
                }

                return table;
            });
        }
    }

    public class DataAccess
    {
        public DataAccess(DataCache dataCache, ILog log)
        {
            DataCache = dataCache ?? throw new ArgumentNullException("dataCache");
        }

        public DataCache DataCache { get; private set; }

        /// <summary>
        /// Gets the input channel properties from cnl.txt: "cnlNum;name;decDigits;unit".
        /// </summary>
        public InCnlProps GetCnlProps(int cnlNum)
        {
            string[] rec = ServerData.ReadRecords(ServerData.GetPath("cnl.txt"))
                .FirstOrDefault(r => r[0] == cnlNum.ToString(CultureInfo.InvariantCulture));
            return rec == null ? null : new InCnlProps
            {
                CnlName = rec.Length > 1 ? rec[1] : "",
                DecDigits = rec.Length > 2 && rec[2] != "" ? int.Parse(rec[2]) : 3,
                UnitName = rec.Length > 3 ? rec[3] : ""
            };
        }

        /// <summary>
        /// Gets the current data of the input channel from cur.txt: "cnlNum;val;stat".
        /// </summary>
        public SrezTableLight.CnlData GetCurCnlData(int cnlNum)
        {
            string[] rec = ServerData.ReadRecords(ServerData.GetPath("cur.txt"))
                .FirstOrDefault(r => r[0] == cnlNum.ToString(CultureInfo.InvariantCulture));
            return rec == null ? SrezTableLight.CnlData.Empty :
                new SrezTableLight.CnlData(ServerData.ParseDouble(rec[1]), rec.Length > 2 ? int.Parse(rec[2]) : 1);
        }

        /// <summary>
        /// Gets the interface object properties from uiobj.txt: "id;path;title".
        /// </summary>
        public UiObjProps GetUiObjProps(int uiObjID)
        {
            string[] rec = ServerData.ReadRecords(ServerData.GetPath("uiobj.txt"))
                .FirstOrDefault(r => r[0] == uiObjID.ToString(CultureInfo.InvariantCulture));
            return rec == null ? null : new UiObjProps
            {
                Path = rec[1],
                Title = rec.Length > 2 ? rec[2] : ""
            };
        }
    }

    public class ViewCache
    {
        private readonly ServerComm serverComm;
        private readonly DataAccess dataAccess;

        public ViewCache(ServerComm serverComm, DataAccess dataAccess, ILog log)
        {
            this.serverComm = serverComm;
            this.dataAccess = dataAccess;
            Cache = new Cache<int, object>(TimeSpan.FromMinutes(1));
        }

        public Cache<int, object> Cache { get; private set; }

        /// <summary>
        /// Gets the view loaded from the interface file of the interface object.
        /// </summary>
        public T GetView<T>(int viewID, bool throwOnError = false) where T : class, ISupportLoading, new()
        {
            T view = Cache.GetOrAdd(viewID, id =>
            {
                UiObjProps props = dataAccess.GetUiObjProps(id);
                T newView = new T();
                return props != null && serverComm.ReceiveUiObj(props.Path, newView) ? newView : null;
            }) as T;

            if (view == null && throwOnError)
                throw new ScadaException("Unable to receive view " + viewID);

            return view;
        }
    }

    public class DataFormatter
    {
        /// <summary>
        /// Formats the channel value with the channel's decimal digits. A null separator takes
        /// the one of the culture. An undefined value (status 0) is a dash and not a number.
        /// </summary>
        public void FormatCnlVal(double val, int stat, InCnlProps cnlProps, string decSep, string grSep,
            out string text, out string textWithUnit, out bool isNumber, bool throwOnError = false)
        {
            if (stat <= 0)
            {
                text = textWithUnit = "---";
                isNumber = false;
                return;
            }

            NumberFormatInfo nfi = (NumberFormatInfo)Localization.Culture.NumberFormat.Clone();
            nfi.NumberDecimalSeparator = decSep ?? nfi.NumberDecimalSeparator;
            nfi.NumberGroupSeparator = grSep ?? nfi.NumberGroupSeparator;
            text = val.ToString("N" + (cnlProps == null ? 3 : cnlProps.DecDigits), nfi);
            textWithUnit = cnlProps == null || string.IsNullOrEmpty(cnlProps.UnitName) ? text : text + " " + cnlProps.UnitName;
            isNumber = true;
        }
    }
}
