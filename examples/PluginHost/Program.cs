/*
 * Runs the Elastic Report plugin specification outside the web station, in the order the web
 * station uses. The shared application data supplies the directories and log, which are assigned
 * before Init. The plugin's name, description and version are then printed, followed by each
 * report type with its URL for report ID 1. Two logged-on users that differ only in ConfigRight
 * each go through OnUserLogin and then GetMenuItems, so the printed menus show what that right
 * changes.
 */
using System;
using System.Collections.Generic;
using Scada.Web;
using Scada.Web.Plugins;
using Scada.Web.Shell;

namespace PluginHost
{
    /// <summary>
    /// Starts the Elastic Report plugin as the web station does and prints what it offers.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            // the web root is SCADA_WEB_DIR or this program's folder, where the build copies plugins/
            AppData appData = AppData.GetAppData();
            PlgElasticReportSpec spec = new PlgElasticReportSpec { AppDirs = appData.AppDirs, Log = appData.Log };
            spec.Init();
            Console.WriteLine("{0}: {1} ({2})", spec.Name, spec.Descr, spec.Version);

            foreach (ReportSpec reportSpec in spec.ReportSpecs)
                Console.WriteLine("Report {0}: {1}, {2}", reportSpec.TypeCode, reportSpec.Name, reportSpec.GetUrl(1));

            foreach (bool configRight in new[] { true, false })
            {
                UserData userData = new UserData
                {
                    LoggedOn = true,
                    UserLogin = configRight ? "admin" : "guest",
                    UserRights = new UserRights { ViewRight = true, ConfigRight = configRight }
                };
                spec.OnUserLogin(userData);
                List<MenuItem> menuItems = spec.GetMenuItems(userData);
                Console.WriteLine("Menu of {0}:{1}", userData.UserLogin, menuItems == null ? " none (null)" : "");

                // GetMenuItems may return null, as the base specification does, so an empty list
                // makes the loop print nothing.
                foreach (MenuItem menuItem in menuItems ?? new List<MenuItem>())
                {
                    Console.WriteLine("  {0} '{1}'", menuItem.Text, menuItem.Url);
                    foreach (MenuItem subitem in menuItem.Subitems)
                        Console.WriteLine("    {0} '{1}'", subitem.Text, subitem.Url);
                }
            }
        }
    }
}
