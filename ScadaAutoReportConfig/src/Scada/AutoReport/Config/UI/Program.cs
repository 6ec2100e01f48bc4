/*
 * Starts the Windows Forms application on an STA thread, running FrmMain as the main window until
 * it closes.
 */
using System;
using System.Windows.Forms;

namespace Scada.AutoReport.Config.UI
{
	internal static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new FrmMain());
		}
	}
}
