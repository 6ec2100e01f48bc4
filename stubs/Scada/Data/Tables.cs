// Stand-in for the SCADA host library's data tables: hourly or minute slices of input channel
// data and the events of a day, as the SCADA-Server stand-in reads them (see ServerData).
using System;
using System.Collections.Generic;

namespace Scada.Data.Tables
{
    public class SrezTableLight
    {
        /// <summary>
        /// Channel data: a value and its status; status 0 means undefined.
        /// </summary>
        public struct CnlData
        {
            public static readonly CnlData Empty = new CnlData(0.0, 0);

            public CnlData(double val, int stat)
            {
                Val = val;
                Stat = stat;
            }

            public double Val { get; set; }

            public int Stat { get; set; }
        }

        /// <summary>
        /// A slice of channel data at one moment.
        /// </summary>
        public class Srez
        {
            public Srez(DateTime dateTime)
            {
                DateTime = dateTime;
                CnlData = new Dictionary<int, CnlData>();
            }

            public DateTime DateTime { get; private set; }

            public Dictionary<int, CnlData> CnlData { get; private set; }

            public CnlData GetCnlData(int cnlNum)
            {
                return CnlData.TryGetValue(cnlNum, out CnlData cnlData) ? cnlData : Tables.SrezTableLight.CnlData.Empty;
            }
        }

        public SrezTableLight()
        {
            SrezList = new SortedList<DateTime, Srez>();
        }

        public SortedList<DateTime, Srez> SrezList { get; private set; }

        public Srez GetSrez(DateTime dateTime)
        {
            return SrezList.TryGetValue(dateTime, out Srez srez) ? srez : null;
        }
    }

    public class EventTableLight
    {
        public class Event
        {
            public DateTime DateTime { get; set; }

            public int CnlNum { get; set; }

            public SrezTableLight.CnlData CnlData { get; set; }

            public string Descr { get; set; }
        }

        public EventTableLight()
        {
            AllEvents = new List<Event>();
        }

        public List<Event> AllEvents { get; private set; }
    }
}
