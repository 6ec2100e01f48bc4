using Scada.AutoReport.Config;
using Utils.KeyGen;

namespace Scada.AutoReport.Engine.KeyGen
{
    /// <summary>
    /// Represents the registration key of the application.
    /// <para>Представляет регистрационный ключ приложения.</para>
    /// </summary>
    internal sealed class AppReg : IAppReg
    {
        /// <summary>
        /// Gets the product code.
        /// </summary>
        public string ProdCode
        {
            get
            {
                // The product code also forms KeyFileName, so changing it changes the file name:
                // "ScadaAutoReport_Reg.xml".
                return "ScadaAutoReport";
            }
        }

        /// <summary>
        /// Gets the product name.
        /// </summary>
        public string ProdName
        {
            get
            {
                // Evaluated on every read, so the name follows the current language.
                return Localization.UseRussian ? "Автоотчёт" : "Auto Report";
            }
        }

        /// <summary>
        /// Gets the registration file name.
        /// </summary>
        public string KeyFileName
        {
            get
            {
                return ProdCode + "_Reg.xml";
            }
        }
    }
}
