namespace Scada.Web.Plugins.ElasticReport
{
    /// <summary>
    /// Represents phrases used by the plugin.
    /// <para>Представляет фразы, используемые плагином.</para>
    /// </summary>
    public static class PlgPhrases
    {
        /// <summary>
        /// Initializes the class.
        /// </summary>
        static PlgPhrases()
        {
            // Defaults are set first so every phrase has a value even if Init is never called or a
            // dictionary is absent.
            SetToDefault();
        }


        /// <summary>
        /// Gets the error message when load report configuration.
        /// </summary>
        public static string LoadConfigError { get; private set; }

        /// <summary>
        /// Gets the error message when unable to receive report configuration from the server.
        /// </summary>
        public static string UnableReceiveConfig { get; private set; }

        /// <summary>
        /// Gets the message indicating that configuration element is missing.
        /// </summary>
        public static string ConfigMissing { get; private set; }

        /// <summary>
        /// Gets the error message indicating that report section ID is missing.
        /// </summary>
        public static string SectionIdMissing { get; private set; }

        /// <summary>
        /// Gets the error message indicating that section ID is duplicated.
        /// </summary>
        public static string SectionIdDuplicated { get; private set; }


        /// <summary>
        /// Gets the text 'Work period' that is used in the report info.
        /// </summary>
        public static string WorkPeriod { get; private set; }

        /// <summary>
        /// Gets the heading 'Generated' that is used in the report info.
        /// </summary>
        public static string Generated { get; private set; }

        /// <summary>
        /// Gets the error message indicating that an error occurred while generating report section.
        /// </summary>
        public static string GenerateSectionError { get; private set; }

        /// <summary>
        /// Gets the text message indicating that cell type are not supported.
        /// </summary>
        public static string CellNotSupported { get; private set; }

        /// <summary>
        /// Gets the text message indicating that column index is incorrect.
        /// </summary>
        public static string IncorrectColumnIndex { get; private set; }

        /// <summary>
        /// Gets the text 'Date' that is used in cell captions.
        /// </summary>
        public static string DateCell { get; private set; }

        /// <summary>
        /// Gets the text 'Time' that is used in cell captions.
        /// </summary>
        public static string TimeCell { get; private set; }

        /// <summary>
        /// Gets the text 'Caption' that is used in cell captions.
        /// </summary>
        public static string CaptionCell { get; private set; }

        /// <summary>
        /// Gets the text 'Total' that is used in cell captions.
        /// </summary>
        public static string TotalCell { get; private set; }

        /// <summary>
        /// Gets the text 'Average value' that is used in cell captions.
        /// </summary>
        public static string AvgCell { get; private set; }

        /// <summary>
        /// Gets the text 'Minimum value' that is used in cell captions.
        /// </summary>
        public static string MinCell { get; private set; }

        /// <summary>
        /// Gets the text 'Maximum value' that is used in cell captions.
        /// </summary>
        public static string MaxCell { get; private set; }


        /// <summary>
        /// Gets the error message indicating that font name is incorrect.
        /// </summary>
        public static string FontNotFoundError { get; private set; }

        /// <summary>
        /// Gets the error message when load PDF styles.
        /// </summary>
        public static string LoadPdfStylesError { get; private set; }

        /// <summary>
        /// Gets the error message when load PDF style.
        /// </summary>
        public static string LoadPdfStyleError { get; private set; }


        /// <summary>
        /// Sets the phrases to default values.
        /// </summary>
        private static void SetToDefault()
        {
            // Each default comes from GetEmptyPhrase under the same key that Init looks up.
            LoadConfigError = Localization.Dict.GetEmptyPhrase("LoadConfigError");
            UnableReceiveConfig = Localization.Dict.GetEmptyPhrase("UnableReceiveConfig");
            ConfigMissing = Localization.Dict.GetEmptyPhrase("ConfigMissing");
            SectionIdMissing = Localization.Dict.GetEmptyPhrase("SectionIdMissing");
            SectionIdDuplicated = Localization.Dict.GetEmptyPhrase("SectionIdDuplicated");
            WorkPeriod = Localization.Dict.GetEmptyPhrase("WorkPeriod");
            Generated = Localization.Dict.GetEmptyPhrase("Generated");
            GenerateSectionError = Localization.Dict.GetEmptyPhrase("GenerateSectionError");
            CellNotSupported = Localization.Dict.GetEmptyPhrase("CellNotSupported");
            IncorrectColumnIndex = Localization.Dict.GetEmptyPhrase("IncorrectColumnIndex");
            DateCell = Localization.Dict.GetEmptyPhrase("DateCell");
            TimeCell = Localization.Dict.GetEmptyPhrase("TimeCell");
            CaptionCell = Localization.Dict.GetEmptyPhrase("CaptionCell");
            TotalCell = Localization.Dict.GetEmptyPhrase("TotalCell");
            AvgCell = Localization.Dict.GetEmptyPhrase("AvgCell");
            MinCell = Localization.Dict.GetEmptyPhrase("MinCell");
            MaxCell = Localization.Dict.GetEmptyPhrase("MaxCell");
            FontNotFoundError = Localization.Dict.GetEmptyPhrase("FontNotFoundError");
            LoadPdfStylesError = Localization.Dict.GetEmptyPhrase("LoadPdfStylesError");
            LoadPdfStyleError = Localization.Dict.GetEmptyPhrase("LoadPdfStyleError");
        }

        /// <summary>
        /// Initializes the phrases using configuration dictionaries.
        /// </summary>
        public static void Init()
        {
            Localization.Dict dict;

            // Phrases are grouped by the dictionary of the class that uses them, and the
            // dictionary name must match exactly. An absent dictionary leaves its whole group at
            // the current values.
            if (Localization.Dictionaries.TryGetValue("Scada.Web.Plugins.ElasticReport.Config.ElasticRepConfig", out dict))
            {
                // The current value is passed as the fallback, so a phrase missing from the
                // dictionary keeps whatever it held before this call. Calling Init again re-reads
                // every group.
                LoadConfigError = dict.GetPhrase("LoadConfigError", LoadConfigError);
                UnableReceiveConfig = dict.GetPhrase("UnableReceiveConfig", UnableReceiveConfig);
                ConfigMissing = dict.GetPhrase("ConfigMissing", ConfigMissing);
                SectionIdMissing = dict.GetPhrase("SectionIdMissing", SectionIdMissing);
                SectionIdDuplicated = dict.GetPhrase("SectionIdDuplicated", SectionIdDuplicated);  
            }

            // Cell captions, report info text and section errors come from the builder dictionary.
            if (Localization.Dictionaries.TryGetValue("Scada.Web.Plugins.ElasticReport.Model.Builder", out dict))
            {
                WorkPeriod = dict.GetPhrase("WorkPeriod", WorkPeriod);
                Generated = dict.GetPhrase("Generated", Generated);
                GenerateSectionError = dict.GetPhrase("GenerateSectionError", GenerateSectionError);
                CellNotSupported = dict.GetPhrase("CellNotSupported", CellNotSupported);
                IncorrectColumnIndex = dict.GetPhrase("IncorrectColumnIndex", IncorrectColumnIndex);
                DateCell = dict.GetPhrase("DateCell", DateCell);
                TimeCell = dict.GetPhrase("TimeCell", TimeCell);
                CaptionCell = dict.GetPhrase("CaptionCell", CaptionCell);
                TotalCell = dict.GetPhrase("TotalCell", TotalCell);
                AvgCell = dict.GetPhrase("AvgCell", AvgCell);
                MinCell = dict.GetPhrase("MinCell", MinCell);
                MaxCell = dict.GetPhrase("MaxCell", MaxCell);
            }

            // Only the font error comes from the PDF builder dictionary.
            if (Localization.Dictionaries.TryGetValue("Scada.Web.Plugins.ElasticReport.ElasticRepPdfBuilder", out dict))
            {
                FontNotFoundError = dict.GetPhrase("FontNotFoundError", FontNotFoundError);
            }

            // PdfStyles uses LoadPdfStyleError as a format string with the style name as {0}. A
            // translation must keep that placeholder and add no others, or string.Format throws
            // while reporting the load error.
            if (Localization.Dictionaries.TryGetValue("Scada.Web.Plugins.ElasticReport.PdfStyles", out dict))
            {
                LoadPdfStylesError = dict.GetPhrase("LoadPdfStylesError", LoadPdfStylesError);
                LoadPdfStyleError = dict.GetPhrase("LoadPdfStyleError", LoadPdfStyleError);
            }
        }
    }
}
