/*
 * Turns a report configuration and a requested date range into a Sheet. It creates one DocContext
 * that holds the work period and a per-day cache of hour tables, sets the sheet heading and info
 * text, then generates each configured section in order with the builder matched to the config's
 * exact type. All builders share the same data access object and document context, so hour tables
 * loaded for one section are reused by later ones. A section whose config type matches no builder
 * is left out, and an exception from any section ends generation as a ScadaException naming that
 * section's ID.
 */
using Scada.Web.Plugins.ElasticReport.Config;
using Scada.Web.Plugins.ElasticReport.Model.Document;
using System;

namespace Scada.Web.Plugins.ElasticReport.Model.Builder
{
    /// <summary>
    /// Builds the report document.
    /// <para>Строит документ отчёта.</para>
    /// </summary>
    internal class DocBuilder
    {
        /// <summary>
        /// The client to access data of Server SCADA-System.
        /// </summary>
        protected readonly Scada.Client.DataAccess dataAccess;


        /// <summary>
        /// Initializes a new instance of the class used for inheriting.
        /// </summary>
        protected DocBuilder()
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public DocBuilder(Scada.Client.DataAccess dataAccess)
        {
            // Passed unchanged to every section builder; the protected constructor leaves it
            // unassigned.
            this.dataAccess = dataAccess;
        }


        /// <summary>
        /// Gets the report heading.
        /// </summary>
        protected string GetReportHeading(DocContext docContext, DateTime startDate, DateTime endDate)
        {
            // A null heading becomes empty so the check for "" below can decide whether a
            // separator is needed.
            string result = docContext.SheetOptions.Heading ?? "";

            // Without a period unit the heading carries no period text.
            if (docContext.SheetOptions.PeriodUnit == ElasticRepConfig.PeriodUnit.None)
            {
                return result;
            }
            else
            {
                string startDateStr;
                string endDateStr;

                if (docContext.SheetOptions.PeriodUnit == ElasticRepConfig.PeriodUnit.Month)
                {
                    // For monthly reports the "Y" pattern gives a year-and-month string in the
                    // localization culture instead of a full date.
                    startDateStr = startDate.ToString("Y", Localization.Culture);
                    endDateStr = endDate.ToString("Y", Localization.Culture);
                }
                else
                {
                    startDateStr = startDate.ToLocalizedDateString();
                    endDateStr = endDate.ToLocalizedDateString();
                }

                // The formatted strings are compared, so a monthly report whose start and end fall
                // in the same month shows that month once instead of a range.
                string periodStr = startDateStr == endDateStr ? startDateStr : startDateStr + " - " + endDateStr;
                // A heading such as "Report" becomes "Report, " followed by the period, and an
                // empty heading leaves only the period.
                return result == "" ? periodStr : result + ", " + periodStr;
            }
        }

        /// <summary>
        /// Gets the report information including the work period and generation date and time.
        /// </summary>
        protected string GetReportInfo(DocContext docContext)
        {
            // The generation time is always included, with or without a period.
            string genDTStr = PlgPhrases.Generated + docContext.GenDT.ToLocalizedString();

            if (docContext.SheetOptions.PeriodUnit == ElasticRepConfig.PeriodUnit.None)
            {
                return genDTStr;
            }
            else
            {
                // The info shows the work period computed by DocContext, which may be shifted by
                // the reading day and hour and by the prepended or appended day, rather than the
                // requested dates.
                string workPeriodStr = PlgPhrases.WorkPeriod +
                    docContext.WorkStartDT.ToString("g", Localization.Culture) + " - " +
                    docContext.WorkEndDT.ToString("g", Localization.Culture) + ". " + genDTStr;
                return workPeriodStr;
            }
        }


        /// <summary>
        /// Generates a complete document.
        /// </summary>
        public Sheet GenerateDocument(ElasticRepConfig config, DateTime startDate, DateTime endDate,
            BuildOptions buildOptions)
        {
            // A null config is rejected here; null build options are rejected by the DocContext
            // constructor.
            if (config == null)
                throw new ArgumentNullException("config");

            // creating the context
            DocContext docContext = new DocContext(buildOptions, config.SheetOpt);
            // The work period must be set before the cache is created, because InitHourTableCache
            // sizes the cache from the work period's day span.
            docContext.InitWorkPeriod(startDate, endDate, config.SheetOpt.PrependDay, config.SheetOpt.AppendDay);
            docContext.InitHourTableCache();

            // create the report sheet
            Sheet sheet = new Sheet();
            // The heading uses the requested dates, while the info line below uses the work
            // period.
            sheet.Heading = GetReportHeading(docContext, startDate, endDate);
            sheet.Info = GetReportInfo(docContext);

            // create builders necessary to build the report
            TimeDataSectionBuilder timeDataSectionBld = new TimeDataSectionBuilder(dataAccess);
            // One builder of each kind is created per document and reused for every section of
            // that kind.
            TimeTimeSectionBuilder timeTimeSectionBld = new TimeTimeSectionBuilder(dataAccess);
            DataDataSectionBuilder dataDataSectionBld = new DataDataSectionBuilder(dataAccess);
            FieldSectionBuilder fieldSectionBld = new FieldSectionBuilder(dataAccess);

            // build sections of the report
            foreach (SectionConfig sectionConfig in config.Sections)
            {
                try
                {
                    Section section;
                    // The exact runtime type is compared, so a config of a derived type matches
                    // none of the branches and its section is not added.
                    Type sectionConfigType = sectionConfig.GetType();

                    if (sectionConfigType == typeof(TimeDataSectionConfig) && timeDataSectionBld != null)
                    {
                        TimeDataSectionConfig concSectConfig = (TimeDataSectionConfig)sectionConfig;
                        section = timeDataSectionBld.GenerateSection(concSectConfig, docContext);
                    }
                    else if (sectionConfigType == typeof(TimeTimeSectionConfig) && timeTimeSectionBld != null)
                    {
                        TimeTimeSectionConfig concSectConfig = (TimeTimeSectionConfig)sectionConfig;
                        section = timeTimeSectionBld.GenerateSection(concSectConfig, docContext);
                    }
                    else if (sectionConfigType == typeof(DataDataSectionConfig) && dataDataSectionBld != null)
                    {
                        DataDataSectionConfig concSectConfig = (DataDataSectionConfig)sectionConfig;
                        section = dataDataSectionBld.GenerateSection(concSectConfig, docContext);
                    }
                    else if (sectionConfigType == typeof(FieldSectionConfig) && fieldSectionBld != null)
                    {
                        FieldSectionConfig concSectConfig = (FieldSectionConfig)sectionConfig;
                        section = fieldSectionBld.GenerateSection(concSectConfig, docContext);
                    }
                    else
                    {
                        // A null section is not added to the sheet and does not raise an error.
                        section = null;
                    }

                    if (section != null)
                    {
                        // Identity and subheading settings are copied after generation, so the
                        // builders do not need to handle them.
                        SectionConfig.SectionOptions sectionOpt = sectionConfig.SectionOpt;
                        section.ID = sectionOpt.ID;
                        section.Type = sectionOpt.SectionType.ToString();
                        section.Subheading = sectionOpt.Subheading;
                        section.SubheadingVisible = sectionOpt.SubheadingVisible;
                        sheet.Sections.Add(section);
                    }
                }
                catch (Exception ex)
                {
                    // Every failure, including a ScadaException raised by a builder, is wrapped
                    // with the section ID and the inner message, and the original exception is
                    // kept as the inner exception.
                    throw new ScadaException(
                        string.Format(PlgPhrases.GenerateSectionError, sectionConfig.SectionOpt.ID) + ": " + ex.Message, ex);
                }
            }

            // Sections appear in the same order as config.Sections, minus any that were not
            // matched.
            return sheet;
        }
    }
}
