using Scada.Data.Models;
using Scada.Web.Plugins.ElasticReport.Config;
using Scada.Web.Plugins.ElasticReport.Model.Document;

namespace Scada.Web.Plugins.ElasticReport.Model.Builder
{
    /// <summary>
    /// Represents the tag of the column.
    /// <para>Представляет тег столбца.</para>
    /// </summary>
    internal class ColumnTag : TotalData
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ColumnTag()
        {
            // Starts with no channel, no cached value (NaN) and empty styles, so an uninitialized
            // tag contributes nothing.
            CnlProps = null;
            CachedCnlVal = double.NaN;
            ConstIsNumber = false;
            ColumnStyle = "";
            CellStyle = "";
        }

        /// <summary>
        /// Gets or sets the channel properties.
        /// </summary>
        public InCnlProps CnlProps { get; set; }

        /// <summary>
        /// Gets or sets the cached value of the channel.
        /// </summary>
        public double CachedCnlVal { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the constant value is a number.
        /// </summary>
        public bool ConstIsNumber { get; set; }

        /// <summary>
        /// Gets or sets the column style.
        /// </summary>
        public string ColumnStyle { get; set; }

        /// <summary>
        /// Gets or sets the cell style.
        /// </summary>
        public string CellStyle { get; set; }


        /// <summary>
        /// Initializes the tag.
        /// </summary>
        public void Init(SectionConfig.DataItem dataItemConfig, SectionConfig.Element parentElemConfig,
            Scada.Client.DataAccess dataAccess)
        {
            // A channel number of zero or below means the item has no channel, so no properties
            // are looked up.
            CnlProps = dataItemConfig.CnlNum > 0 ? dataAccess.GetCnlProps(dataItemConfig.CnlNum) : null;
            ConstIsNumber = dataItemConfig.ConstIsNumber;
            // The data item's own style is listed after the parent element's, so SelectStyle can
            // let it override the parent's.
            ColumnStyle = ElemStyles.SelectStyle(new[]
            {
                parentElemConfig.ColumnStyle, dataItemConfig.ColumnStyle
            });
            // Cell style follows the same precedence as column style: the item's setting comes
            // after the parent element's.
            CellStyle = ElemStyles.SelectStyle(new[]
            {
                parentElemConfig.CellStyle, dataItemConfig.CellStyle
            });
        }
    }
}
