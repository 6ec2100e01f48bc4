using Scada.Web;

namespace Scada.Web.Plugins.ElasticReport.KeyGen
{
    /// <summary>
    /// Provides plugin registration functions.
    /// <para>Предоставляет функции регистрации плагина.</para>
    /// </summary>
    internal sealed class PlgReg : Utils.KeyGen.IAppReg
    {
        /// <summary>
        /// Gets the product code.
        /// </summary>
        public string ProdCode
        {
            get
            {
                return "PlgElasticReport";
            }
        }

        /// <summary>
        /// Gets the product name.
        /// </summary>
        public string ProdName
        {
            get
            {
                return PlgElasticReportSpec.PlgName;
            }
        }

        /// <summary>
        /// Gets the key file name.
        /// </summary>
        public string KeyFileName
        {
            get
            {
                // For example, this gives "PlgElasticReport_Reg.xml", which is looked up in the
                // configuration directory passed to the check.
                return ProdCode + "_Reg.xml";
            }
        }

        /// <summary>
        /// Checks if the plugin is registered.
        /// </summary>
        public static bool Check(bool throwOnFail = true, 
            bool redirectOnFail = true)
        {
            // By default a failed check both throws and redirects to the registration page for
            // this product code; callers can turn either off.
            AppData appData = AppData.GetAppData();

            return Utils.KeyGen.WebReg.Check(new PlgReg(), appData.AppDirs.ConfigDir, appData.Log, 
                throwOnFail, redirectOnFail, "~/plugins/Registration/Registration.aspx?prodCode=PlgElasticReport");
        }
    }
}
