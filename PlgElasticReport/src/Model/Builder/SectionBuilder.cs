using Scada.Client;
using Scada.Data.Models;
using Scada.Data.Tables;
using Scada.Web.Plugins.ElasticReport.Config;
using Scada.Web.Plugins.ElasticReport.Model.Document;
using System;

namespace Scada.Web.Plugins.ElasticReport.Model.Builder
{
    /// <summary>
    /// Base generator for report sections.
    /// </summary>
    internal abstract class SectionBuilder
    {
        /// <summary>
        /// The data access object.
        /// </summary>
        protected readonly DataAccess dataAccess;
        /// <summary>
        /// The data formatter.
        /// </summary>
        protected readonly DataFormatter dataFormatter;


        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        protected SectionBuilder()
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public SectionBuilder(DataAccess dataAccess)
        {
            this.dataAccess = dataAccess ?? throw new ArgumentNullException("dataAccess");
            dataFormatter = new DataFormatter();
        }


        /// <summary>
        /// Tries to get the defined channel data from the hour table.
        /// </summary>
        private bool TryGetCnlData(SrezTableLight hourTable, DateTime dateTime, int cnlNum, 
            out SrezTableLight.CnlData cnlData)
        {
            // Channel numbers of zero or less mean no channel is configured, so the lookup is
            // skipped and the method reports failure.
            if (cnlNum > 0)
            {
                SrezTableLight.Srez srez = hourTable?.GetSrez(dateTime);

                if (srez != null)
                {
                    cnlData = srez.GetCnlData(cnlNum);

                    // A status of zero marks an undefined value; returning false here lets the
                    // caller fall through to the neighbouring tables.
                    if (cnlData.Stat > 0)
                        return true;
                }
            }

            // The out parameter must be assigned on every failing path, so callers always receive
            // the empty data rather than a partial record.
            cnlData = SrezTableLight.CnlData.Empty;
            return false;
        }

        /// <summary>
        /// Gets the channel data from the hour table.
        /// </summary>
        protected SrezTableLight.CnlData GetCnlData(SrezTableLight hourTable, DateTime dateTime, int cnlNum)
        {
            // Unlike TryGetCnlData, this returns whatever the slice holds even when its status is
            // zero, so the caller decides how to treat undefined values.
            if (cnlNum > 0 && hourTable != null)
            {
                SrezTableLight.Srez srez = hourTable.GetSrez(dateTime);
                return srez == null ? SrezTableLight.CnlData.Empty : srez.GetCnlData(cnlNum);
            }
            else
            {
                return SrezTableLight.CnlData.Empty;
            }
        }

        /// <summary>
        /// Gets the channel data from the hour table or, if undefined, from the neighbouring hour tables.
        /// </summary>
        protected SrezTableLight.CnlData GetCnlData(SrezTableLight hourTable, SrezTableLight prevHourTable, 
            SrezTableLight nextHourTable, DateTime dateTime, int cnlNum)
        {
            // The order matters: the own table wins, then the previous hour's table at one hour
            // earlier, then the next hour's table at one hour later. A neighbour may be null,
            // which TryGetCnlData treats as not found.
            if (TryGetCnlData(hourTable, dateTime, cnlNum, out SrezTableLight.CnlData cnlData) ||
                TryGetCnlData(prevHourTable, dateTime.AddHours(-1.0), cnlNum, out cnlData) ||
                TryGetCnlData(nextHourTable, dateTime.AddHours(1.0), cnlNum, out cnlData))
            {
                return cnlData;
            }
            else
            {
                return SrezTableLight.CnlData.Empty;
            }
        }

        /// <summary>
        /// Gets the channel data from the neighbouring tables.
        /// </summary>
        protected SrezTableLight.CnlData GetCnlData(NeighbourTables tables, DateTime dateTime, int cnlNum)
        {
            // A null tables object yields empty data instead of throwing, so callers may pass
            // sections with no loaded tables.
            return tables == null ?
                SrezTableLight.CnlData.Empty :
                GetCnlData(tables.HourTable, tables.PrevHourTable, tables.NextHourTable, dateTime, cnlNum);
        }

        /// <summary>
        /// Gets the channel data at the start of the working period.
        /// </summary>
        protected SrezTableLight.CnlData GetFirstCnlData(EdgeTables edgeHourTables, DateTime workStartDT, int cnlNum)
        {
            // No previous table is passed at the period start, so a missing first value can only
            // be filled from the second edge table, one hour later.
            return GetCnlData(edgeHourTables.FirstHourTable, null, edgeHourTables.FirstHourTable2, 
                workStartDT, cnlNum);
        }

        /// <summary>
        /// Gets the channel data at the end of the working period.
        /// </summary>
        protected SrezTableLight.CnlData GetLastCnlData(EdgeTables edgeHourTables, DateTime workEndDT, int cnlNum)
        {
            // Mirror of the start case: at the period end only the earlier table may fill a gap,
            // since no later table is supplied.
            return GetCnlData(edgeHourTables.LastHourTable, edgeHourTables.LastHourTable2, null, 
                workEndDT, cnlNum);
        }

        /// <summary>
        /// Formats the channel value.
        /// </summary>
        protected string FormatCnlVal(double val, int stat, InCnlProps cnlProps, bool invarNum, out bool isNumber)
        {
            string text;
            string textWithUnit;

            // Invariant mode forces "." as the decimal separator and no group separator, so
            // spreadsheet formulas can parse the text regardless of culture.
            if (invarNum)
            {
                dataFormatter.FormatCnlVal(val, stat, cnlProps, ".", "", 
                    out text, out textWithUnit, out isNumber, false);
            }
            else
            {
                dataFormatter.FormatCnlVal(val, stat, cnlProps, null, null, 
                    out text, out textWithUnit, out isNumber, false);
            }

            return text;
        }

        /// <summary>
        /// Sets the cell text and number flag.
        /// </summary>
        protected void SetCellData(Cell cell, double val, int stat, InCnlProps cnlProps, bool invarNum)
        {
            cell.Text = FormatCnlVal(val, stat, cnlProps, invarNum, out bool isNumber);
            cell.IsNumber = isNumber;
        }

        /// <summary>
        /// Sets the cell text and number flag.
        /// </summary>
        protected void SetCellData(Cell cell, SrezTableLight.CnlData cnlData, InCnlProps cnlProps, bool invarNum)
        {
            SetCellData(cell, cnlData.Val, cnlData.Stat, cnlProps, invarNum);
        }

        /// <summary>
        /// Sets the cell data to the sum.
        /// </summary>
        protected void SetSumCellData(Cell cell, TotalData totalData, InCnlProps cnlProps, bool invarNum)
        {
            // Status 1 is passed so the aggregate always formats as a defined number; a sum of no
            // values shows as zero rather than a dash.
            SetCellData(cell, totalData.SumVal, 1, cnlProps, invarNum);
        }

        /// <summary>
        /// Sets the cell data to the average.
        /// </summary>
        protected void SetAvgCellData(Cell cell, TotalData totalData, InCnlProps cnlProps, bool invarNum)
        {
            // With no defined values the sum divided by the count would be 0/0, so a dash is shown
            // instead of NaN.
            if (totalData.DefinedValCnt > 0)
                SetCellData(cell, totalData.SumVal / totalData.DefinedValCnt, 1, cnlProps, invarNum);
            else
                cell.Text = "---";
        }

        /// <summary>
        /// Sets the cell data to the minimum.
        /// </summary>
        protected void SetMinCellData(Cell cell, TotalData totalData, InCnlProps cnlProps, bool invarNum)
        {
            // Without defined values MinVal still holds double.MaxValue from the reset, which must
            // not be printed.
            if (totalData.DefinedValCnt > 0)
                SetCellData(cell, totalData.MinVal, 1, cnlProps, invarNum);
            else
                cell.Text = "---";
        }

        /// <summary>
        /// Sets the cell data to the maximum.
        /// </summary>
        protected void SetMaxCellData(Cell cell, TotalData totalData, InCnlProps cnlProps, bool invarNum)
        {
            // Without defined values MaxVal still holds double.MinValue from the reset, which must
            // not be printed.
            if (totalData.DefinedValCnt > 0)
                SetCellData(cell, totalData.MaxVal, 1, cnlProps, invarNum);
            else
                cell.Text = "---";
        }

        /// <summary>
        /// Gets the header text of the total.
        /// </summary>
        protected string GetTotalHeaderText(AggregateFunc aggregateFunc)
        {
            switch (aggregateFunc)
            {
                case AggregateFunc.Avg:
                    return PlgPhrases.AvgCell;
                case AggregateFunc.Min:
                    return PlgPhrases.MinCell;
                case AggregateFunc.Max:
                    return PlgPhrases.MaxCell;
                default:
                    return PlgPhrases.TotalCell;
            }
        }

        /// <summary>
        /// Gets the formula that calculates the total of a column.
        /// </summary>
        protected string GetColumnTotalFormula(AggregateFunc aggregateFunc, int startRowShift, int endRowShift)
        {
            // An inverted range means no rows lie between, so no formula is written rather than a
            // reversed reference.
            if (startRowShift > endRowShift)
                return "";

            switch (aggregateFunc)
            {
                case AggregateFunc.Avg:
                    // Formulas use R1C1 notation relative to the total cell; for example shifts -5
                    // and -2 span from five rows above to two rows above. COUNT skips empty or
                    // dash cells, so the average matches SetAvgCellData.
                    return string.Format("=SUM(R[{0}]C:R[{1}]C)/COUNT(R[{0}]C:R[{1}]C)", startRowShift, endRowShift);
                case AggregateFunc.Min:
                    return string.Format("=MIN(R[{0}]C:R[{1}]C)", startRowShift, endRowShift);
                case AggregateFunc.Max:
                    return string.Format("=MAX(R[{0}]C:R[{1}]C)", startRowShift, endRowShift);
                default:
                    return string.Format("=SUM(R[{0}]C:R[{1}]C)", startRowShift, endRowShift);
            }
        }

        /// <summary>
        /// Gets the formula that calculates the total of a row.
        /// </summary>
        protected string GetRowTotalFormula(AggregateFunc aggregateFunc, int startColShift, int endColShift)
        {
            // An inverted range means no columns lie between, so no formula is written.
            if (startColShift > endColShift)
                return "";

            switch (aggregateFunc)
            {
                case AggregateFunc.Avg:
                    // Column shifts are relative to the total cell; -24 to -1 covers the 24 hour
                    // cells to its left.
                    return string.Format("=SUM(RC[{0}]:RC[{1}])/COUNT(RC[{0}]:RC[{1}])", startColShift, endColShift);
                case AggregateFunc.Min:
                    return string.Format("=MIN(RC[{0}]:RC[{1}])", startColShift, endColShift);
                case AggregateFunc.Max:
                    return string.Format("=MAX(RC[{0}]:RC[{1}])", startColShift, endColShift);
                default:
                    return string.Format("=SUM(RC[{0}]:RC[{1}])", startColShift, endColShift);
            }
        }
    }
}
