/*
 * Supplies IAppReg product data: a fixed code, a language-dependent name, and the key file name
 * ScadaAutoReport_Reg.xml built from that code.
 */
using Utils.KeyGen;

namespace Scada.AutoReport.Engine.KeyGen
{

	internal sealed class AppReg : IAppReg
	{
		public string ProdCode
		{
			get
			{
				return "ScadaAutoReport";
			}
		}
		public string ProdName
		{
			get
			{
				return Localization.UseRussian ? "Автоотчёт" : "Auto Report";
			}
		}
		public string KeyFileName
		{
			get
			{
				return ProdCode + "_Reg.xml";
			}
		}
	}
}
