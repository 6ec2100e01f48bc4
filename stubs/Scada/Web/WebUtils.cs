// Stand-in for the SCADA web station's utilities: HTML encoding, the error panel, query string
// parameters (dates as yyyy-MM-dd) and the dictionary updater of a plugin.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using Utils;

namespace Scada.Web
{
    public static class WebUtils
    {
        public const string QueryDateFormat = "yyyy'-'MM'-'dd";

        public static readonly TimeSpan CacheExpiration = TimeSpan.FromMinutes(1);

        public static string HtmlEncodeWithBreak(string s)
        {
            return HttpUtility.HtmlEncode(s ?? "").Replace("\r\n", "\n").Replace("\n", "<br />");
        }

        public static void ShowAlert(Panel panel, string text)
        {
            panel.Visible = true;
            Label label = panel.Controls.OfType<Label>().FirstOrDefault();
            if (label != null)
                label.Text = text;
        }

        public static void HideAlert(Panel panel)
        {
            panel.Visible = false;
        }

        public static string DateToQueryParam(DateTime date)
        {
            return date.ToString(QueryDateFormat, CultureInfo.InvariantCulture);
        }

        public static int GetParamAsInt(this NameValueCollection queryString, string name, int defaultVal = 0)
        {
            return int.TryParse(queryString[name], NumberStyles.Integer, CultureInfo.InvariantCulture, out int val) ? val : defaultVal;
        }

        /// <summary>
        /// Gets the date written by DateToQueryParam; a missing or wrong one gives DateTime.MinValue.
        /// </summary>
        public static DateTime GetParamAsDate(this NameValueCollection queryString, string name)
        {
            return DateTime.TryParseExact(queryString[name], QueryDateFormat, CultureInfo.InvariantCulture,
                DateTimeStyles.None, out DateTime date) ? date : DateTime.MinValue;
        }
    }

    public static class WebPhrases
    {
        public static string IncorrectRepTemplate = "Incorrect report template";
        public static string IncorrectStartDate = "Incorrect start date";
        public static string IncorrectEndDate = "Incorrect end date";
        public static string IncorrectPeriod = "The end of the period must not precede its start";
    }

    public class DictUpdater
    {
        private readonly string fileName;
        private readonly string directory;
        private readonly string fileNamePrefix;
        private readonly Action phrasesInitMethod;
        private readonly ILog log;
        private DateTime fileAge = DateTime.MinValue;

        public DictUpdater(string directory, string fileNamePrefix, Action phrasesInitMethod, ILog log)
        {
            this.directory = directory;
            this.fileNamePrefix = fileNamePrefix;
            this.phrasesInitMethod = phrasesInitMethod;
            this.log = log;
            fileName = Localization.GetDictionaryFileName(directory, fileNamePrefix);
            Update();
        }

        /// <summary>
        /// Loads the dictionaries again if their file changed, then initializes the phrases.
        /// </summary>
        public void Update()
        {
            DateTime newAge = File.Exists(fileName) ? File.GetLastWriteTimeUtc(fileName) : DateTime.MinValue;

            if (newAge != fileAge)
            {
                if (Localization.LoadDictionaries(directory, fileNamePrefix, out string errMsg))
                    phrasesInitMethod?.Invoke();
                else
                    log?.WriteError(errMsg);

                fileAge = newAge;
            }
        }
    }
}
