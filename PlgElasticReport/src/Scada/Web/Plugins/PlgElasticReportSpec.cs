using Scada.Web.Plugins.ElasticReport.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;

namespace Scada.Web.Plugins
{
    /// <summary>
    /// Plugin interface implementation
    /// <para>Плуагин-специфическая реализация интерфейса</para>
    /// </summary>
    public class PlgElasticReportSpec : PluginSpec
    {
        /// <summary>
        /// The plugin version.
        /// </summary>
        internal const string PlgVersion = "5.0.5.2";
        /// <summary>
        /// The site relative URL to the registration page.
        /// </summary>
        internal const string RegistrationUrl = "~/plugins/Registration/Registration.aspx?prodCode=PlgElasticReport";

        /// <summary>
        /// Dictionary updater.
        /// </summary>
        private Web.DictUpdater dictUpdater;


        /// <summary>
        /// Constructor.
        /// </summary>
        public PlgElasticReportSpec()
            : base()
        {
            // Stays null until Init runs. OnUserLogin calls Update on it, so Init must come before
            // any user login.
            dictUpdater = null;
        }

        /// <summary>
        /// Gets the plugin name.
        /// </summary>
        public override string Name
        {
            get
            {
                return PlgName;
            }
        }

        /// <summary>
        /// Gets the plugin description.
        /// </summary>
        public override string Descr
        {
            get
            {
                return Localization.UseRussian ?
                    "Плагин позволяет генерировать отчёты в соответствии с пользовательской конфигурацией." :
                    "The plugin allows to generate reports according to a custom configuration.";
            }
        }

        /// <summary>
        /// Gets the plugin version.
        /// </summary>
        public override string Version
        {
            get
            {
                return PlgVersion;
            }
        }

        /// <summary>
        /// Gets the report specifications.
        /// </summary>
        public override List<ReportSpec> ReportSpecs
        {
            get
            {
                return new List<ReportSpec>
                {
                    new ElasticReport.ElasticRepSpec()
                };
            }
        }


        /// <summary>
        /// Gets the plugin name.
        /// </summary>
        public static string PlgName
        {
            get
            {
                return Localization.UseRussian ? "Гибкий отчёт" : "Elastic Report";
            }
        }


        /// <summary>
        /// Initializes instance.
        /// </summary>
        public override void Init()
        {
            // Dictionaries are read from the "ElasticReport/lang/" folder under the plugins
            // directory. PlgPhrases.Init is passed in so the plugin phrases are refilled when the
            // dictionaries load.
            dictUpdater = new Web.DictUpdater(AppDirs.PluginsDir + "ElasticReport" + 
                Path.DirectorySeparatorChar + "lang" + Path.DirectorySeparatorChar,
                "PlgElasticReport", new Action(ElasticReport.PlgPhrases.Init), Log);
        }

        /// <summary>
        /// Updates dictionaries after login.
        /// </summary>
        public override void OnUserLogin(UserData userData)
        {
            // Runs before the KeyGen lookup below, which reads the dictionaries that are loaded at
            // that point.
            dictUpdater.Update();

            // init the plugin dictionary for key generator
            if (Localization.Dictionaries.TryGetValue("KeyGen", out Localization.Dict dict))
                Utils.KeyGen.KeyGenPhrases.Init(dict.Phrases);

            // Registration data is added to the session on every login, using the configuration
            // directory.
            Utils.KeyGen.WebRegPublic.AddToSession(
                new Scada.Web.Plugins.ElasticReport.KeyGen.PlgReg(),
                AppData.GetAppData().AppDirs.ConfigDir);
        }

        /// <summary>
        /// Gets the menu items.
        /// </summary>
        public override List<Shell.MenuItem> GetMenuItems(UserData userData)
        {
            // Only users with the configuration right get the registration entry. Other users get
            // null, not an empty list.
            if (userData.UserRights.ConfigRight)
            {
                List<Shell.MenuItem> menuItems = new List<Shell.MenuItem>();
                Shell.MenuItem menuItem = Shell.MenuItem.FromStandardMenuItem(
                    Shell.StandardMenuItems.Plugins);

                // The registration page is added as a subitem of the standard Plugins menu, named
                // after the localized plugin name.
                menuItem.Subitems.Add(new Shell.MenuItem(Name, RegistrationUrl));

                menuItems.Add(menuItem);
                return menuItems;
            }

            return null;
        }
    }
}
