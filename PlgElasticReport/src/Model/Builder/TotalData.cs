using Scada.Data.Tables;

namespace Scada.Web.Plugins.ElasticReport.Model.Builder
{
    /// <summary>
    /// Represents data for calculating totals.
    /// </summary>
    internal class TotalData
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TotalData()
        {
            ResetTotals();
        }

        /// <summary>
        /// Gets or sets the sum value.
        /// </summary>
        public double SumVal { get; set; }
        /// <summary>
        /// Gets or sets the count of defined values.
        /// </summary>
        public int DefinedValCnt { get; set; }
        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        public double MinVal { get; set; }
        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        public double MaxVal { get; set; }


        /// <summary>
        /// Resets the totals.
        /// </summary>
        public void ResetTotals()
        {
            SumVal = 0.0;
            DefinedValCnt = 0;
            // The extreme starting values make the first defined value become both minimum and
            // maximum.
            MinVal = double.MaxValue;
            MaxVal = double.MinValue;
        }

        /// <summary>
        /// Increments totals.
        /// </summary>
        public void IncTotals(double val, int stat)
        {
            // Undefined values, with a status of zero or less, are ignored, so DefinedValCnt
            // counts only values that actually contributed.
            if (stat > 0)
            {
                SumVal += val;
                DefinedValCnt++;

                if (val < MinVal)
                    MinVal = val;
                if (val > MaxVal)
                    MaxVal = val;
            }
        }

        /// <summary>
        /// Increments totals.
        /// </summary>
        public void IncTotals(SrezTableLight.CnlData cnlData)
        {
            IncTotals(cnlData.Val, cnlData.Stat);
        }
    }
}
