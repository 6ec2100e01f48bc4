/*
 * Loads localized message texts from two UI dictionaries into static properties. Each lookup
 * passes the property's current value as the fallback, and each property is null before Init runs.
 */
using Scada;
using System.IO;
using System.Text;

namespace Scada.AutoReport.Config.Code
{

	internal static class AppPhrases
	{
		
		public static string InvalidFileNameChars{get; private set;}
		public static string TaskNameNotUnique {get; private set;}
		public static string ReportNameNotUnique {get; private set;}
		public static string NameEmpty {get; private set;}

		public static void Init()
		{
			Localization.Dict uiDict = Localization.GetDictionary("Scada.AutoReport.Config.UI");
			InvalidFileNameChars = uiDict.GetPhrase("InvalidFileNameChars", InvalidFileNameChars);
			if (!string.IsNullOrEmpty(InvalidFileNameChars))
			{
				StringBuilder stringBuilder = new StringBuilder();
				char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
				for (int i = 0; i < invalidFileNameChars.Length; i++)
				{
					char c = invalidFileNameChars[i];
					// Characters below space are control characters and are skipped, so only
					// printable invalid characters are listed, each preceded by a space.
					if (c >= ' ')
					{
						stringBuilder.Append(" ").Append(c);
					}
				}
				// The loaded phrase acts as a format string whose {0} receives the list, for
				// example "<" and ">" produce " < >".
				InvalidFileNameChars = string.Format(InvalidFileNameChars, stringBuilder);
			}
			Localization.Dict frmMainDict = Localization.GetDictionary("Scada.AutoReport.Config.UI.FrmMain");
			TaskNameNotUnique = frmMainDict.GetPhrase("TaskNameNotUnique", TaskNameNotUnique);
			ReportNameNotUnique = frmMainDict.GetPhrase("ReportNameNotUnique", ReportNameNotUnique);
			NameEmpty = frmMainDict.GetPhrase("InvalidFileNameEmpty", NameEmpty);
		}
	}
}
