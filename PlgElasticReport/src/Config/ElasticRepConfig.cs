using Scada.Client;
using System.Collections.Generic;
using System.IO;
using System.Web.Caching;
using System.Xml;

namespace Scada.Web.Plugins.ElasticReport.Config
{
    /// <summary>
    /// Represents a configuration of an ElasticReport plugin.
    /// <para>Представляет конфигурацию плагина ElasticReport.</para>
    /// </summary>
    public class ElasticRepConfig : ISupportLoading
    {
        /// <summary>
        /// Represents a period unit.
        /// </summary>
        public enum PeriodUnit
        {
            /// <summary>
            /// No period.
            /// </summary>
            None,
            /// <summary>
            /// Day.
            /// </summary>
            Day,
            /// <summary>
            /// Month.
            /// </summary>
            Month
        }

        /// <summary>
        /// Represent a section type.
        /// </summary>
        public enum SectionType
        {
            /// <summary>
            /// Undefined.
            /// </summary>
            Undefined,
            /// <summary>
            /// Time-data section.
            /// </summary>
            TimeData,
            /// <summary>
            /// Time-time section.
            /// </summary>
            TimeTime,
            /// <summary>
            /// Data-data section.
            /// </summary>
            DataData,
            /// <summary>
            /// Field section.
            /// </summary>
            Fields
        }

        /// <summary>
        /// Represents sheet options of a report.
        /// </summary>
        public class SheetOptions
        {
            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            public SheetOptions()
            {
                // Gives a new instance usable values before any XML is loaded.
                SetToDefault();
            }

            /// <summary>
            /// Gets or sets a sheet heading. Can be empty.
            /// </summary>
            public string Heading { get; set; }
            /// <summary>
            /// Gets or sets a period unit.
            /// </summary>
            public PeriodUnit PeriodUnit { get; set; }
            /// <summary>
            /// Gets or sets a reading hour for day data.
            /// </summary>
            public int ReadingHour { get; set; }
            /// <summary>
            /// Gets or sets a reading day for month data.
            /// </summary>
            public int ReadingDay { get; set; }
            /// <summary>
            /// Get or sets a value indicates whether the next hour is allowed for 
            /// the reading hour for day data.
            /// </summary>
            public bool AllowNextHour { get; set; }
            /// <summary>
            /// Get or sets a value indicates whether the previous day is allowed
            /// to prepend for hour data on component scale.
            /// </summary>
            public bool PrependDay { get; set; }
            /// <summary>
            /// Get or sets a value indicates whether the next day is allowed
            /// to append hour data on component scale.
            /// </summary>
            public bool AppendDay { get; set; }

            /// <summary>
            /// Sets the sheet options to default.
            /// </summary>
            public void SetToDefault()
            {
                // These values apply only when no SheetOptions node exists. Once the node is
                // present, LoadFromXml replaces every field with its own fallbacks.
                Heading = "";
                PeriodUnit = PeriodUnit.Day;
                ReadingHour = 12;
                ReadingDay = 20;
                AllowNextHour = true;
                PrependDay = true;
                AppendDay = false;
            }

            /// <summary>
            /// Loads the options from the XML node.
            /// </summary>
            public void LoadFromXml(XmlNode sheetOptionsNode)
            {
                // The fallbacks here differ from SetToDefault. A child missing from the node gives
                // None, 0 or false instead of Day, 12, 20 or true, so an empty SheetOptions
                // element does not behave like an absent one.
                Heading = ScadaUtils.GetChildAsString(sheetOptionsNode, "Heading", "");
                PeriodUnit = ScadaUtils.GetChildAsEnum<PeriodUnit>(sheetOptionsNode, "PeriodUnit", PeriodUnit.None);
                ReadingHour = ScadaUtils.GetChildAsInt(sheetOptionsNode, "ReadingHour", 0);
                ReadingDay = ScadaUtils.GetChildAsInt(sheetOptionsNode, "ReadingDay", 0);
                AllowNextHour = ScadaUtils.GetChildAsBool(sheetOptionsNode, "AllowNextHour", false);
                PrependDay = ScadaUtils.GetChildAsBool(sheetOptionsNode, "PrependDay", false);
                AppendDay = ScadaUtils.GetChildAsBool(sheetOptionsNode, "AppendDay", false);
            }
        }


        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ElasticRepConfig()
        {
            SheetOpt = new SheetOptions();
            OutputOptions = new Dictionary<string, string>();
            Sections = new List<SectionConfig>();
        }

        /// <summary>
        /// Gets a sheet options.
        /// </summary>
        public SheetOptions SheetOpt { get; protected set; }
        /// <summary>
        /// Gets the output options.
        /// </summary>
        public Dictionary<string, string> OutputOptions { get; protected set; }
        /// <summary>
        /// Gets a list of sections.
        /// </summary>
        public List<SectionConfig> Sections { get; protected set; }


        /// <summary>
        /// Gets a cache key.
        /// </summary>
        protected static string GetCacheKey(int reportID)
        {
            // Caches each report separately. For example, report 5 gets the key
            // "ElasticRepConfig5".
            return "ElasticRepConfig" + reportID;
        }

        /// <summary>
        /// Loads the configuration from the stream.
        /// </summary>
        public void LoadFromStream(Stream stream)
        {
            // Clearing first stops a reload of the same instance from keeping the sections or
            // options of an earlier load. If loading throws, the instance keeps whatever was read
            // before the failure.
            Clear();

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(stream);

                XmlElement rootElem = xmlDoc.DocumentElement;
                // The root name is compared ignoring case. A wrong root is wrapped by the catch
                // below like any other error.
                if (!rootElem.Name.Equals("ElasticReportConfig", System.StringComparison.OrdinalIgnoreCase))
                    throw new ScadaException(PlgPhrases.ConfigMissing);

                XmlNode sheetNode = rootElem.SelectSingleNode("Sheet");
                if (sheetNode != null)
                {
                    XmlNode sheetOptionsNode = sheetNode.SelectSingleNode("SheetOptions");
                    if (sheetOptionsNode != null)
                        SheetOpt.LoadFromXml(sheetOptionsNode);

                    XmlNode outputOptionsNode = sheetNode.SelectSingleNode("OutputOptions");
                    if (outputOptionsNode != null)
                    {
                        foreach (XmlNode childNode in outputOptionsNode.ChildNodes)
                        {
                            // Only elements are kept, so comments and text nodes are skipped. If
                            // an element name repeats, the last one wins.
                            if (childNode is XmlElement)
                                OutputOptions[childNode.Name] = childNode.InnerText;
                        }
                    }

                    XmlNodeList sectionNodeList = sheetNode.SelectNodes("Section");
                    // Uses the default ordinal comparer, so IDs that differ only in case, such as
                    // "A" and "a", both pass.
                    HashSet<string> sectionIds = new HashSet<string>();

                    foreach (XmlNode sectionNode in sectionNodeList)
                    {
                        XmlNode sectionOptionsNode = sectionNode.SelectSingleNode("SectionOptions");
                        // A section without SectionOptions is skipped silently and takes no part
                        // in the ID check.
                        if (sectionOptionsNode != null)
                        {
                            string id = ScadaUtils.GetChildAsString(sectionOptionsNode, "ID", "");
                            if (string.IsNullOrEmpty(id))
                                throw new ScadaException(PlgPhrases.SectionIdMissing);
                            else if (sectionIds.Contains(id))
                                throw new ScadaException(PlgPhrases.SectionIdDuplicated);
                            else
                                sectionIds.Add(id);

                            // The ID is registered before the type is read, so a section with an
                            // undefined type is dropped but still blocks a later section with the
                            // same ID.
                            SectionType secType = ScadaUtils.GetChildAsEnum<SectionType>(
                                sectionOptionsNode, "SectionType", SectionType.Undefined);

                            SectionConfig secConfig;
                            switch (secType)
                            {
                                case SectionType.TimeData:
                                    secConfig = new TimeDataSectionConfig();
                                    break;
                                case SectionType.TimeTime:
                                    secConfig = new TimeTimeSectionConfig();
                                    break;
                                case SectionType.DataData:
                                    secConfig = new DataDataSectionConfig();
                                    break;
                                case SectionType.Fields:
                                    secConfig = new FieldSectionConfig();
                                    break;
                                default:
                                    secConfig = null;
                                    break;
                            }

                            if (secConfig != null)
                            {
                                // Receives the whole section node, not only its options.
                                secConfig.LoadFromXml(sectionNode);
                                Sections.Add(secConfig);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Every failure is wrapped with the load-error prefix and kept as the inner
                // exception, including the ScadaExceptions thrown above.
                throw new ScadaException(PlgPhrases.LoadConfigError + ": " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Clears the data.
        /// </summary>
        public void Clear()
        {
            SheetOpt.SetToDefault();
            OutputOptions.Clear();
            Sections.Clear();
        }

        /// <summary>
        /// Gets the report configuration from the cache or the server.
        /// </summary>
        public static ElasticRepConfig GetConfig(int reportID, string path, Cache cache, ServerComm serverComm)
        {
            if (cache == null) throw new System.ArgumentNullException("cache");
            if (serverComm == null) throw new System.ArgumentNullException("serverComm");

            string cacheKey = GetCacheKey(reportID);
            // "as" gives null both for a missing entry and for an entry of another type, and
            // either case counts as a miss.
            ElasticRepConfig config = cache.Get(cacheKey) as ElasticRepConfig;

            if (config == null)
            {
                config = new ElasticRepConfig();

                // The config is cached only when it arrives. On failure this throws and leaves no
                // entry, so the next request tries again. The expiration is absolute with no
                // sliding, so an entry expires even while it is in use. Two requests that miss at
                // the same time may each fetch the config.
                if (serverComm.ReceiveUiObj(path, config))
                    cache.Insert(cacheKey, config, null, System.DateTime.UtcNow.Add(WebUtils.CacheExpiration),
                        Cache.NoSlidingExpiration);
                else
                    throw new ScadaException(PlgPhrases.UnableReceiveConfig);
            }
            // All callers share the cached instance until it expires, so changing it affects other
            // requests.
            return config;
        }
    }
}
