// Stand-in for the SCADA web station's plugin interface: the plugin and report specifications
// that the web station loads, and the menu and report items of its shell.
using System.Collections.Generic;
using Utils;

namespace Scada.Web.Plugins
{
    public abstract class PluginSpec
    {
        public abstract string Name { get; }

        public abstract string Descr { get; }

        public abstract string Version { get; }

        public virtual List<ReportSpec> ReportSpecs
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the web station directories; the web station sets them before Init.
        /// </summary>
        public AppDirs AppDirs { get; set; }

        /// <summary>
        /// Gets or sets the web station log; the web station sets it before Init.
        /// </summary>
        public ILog Log { get; set; }

        public virtual void Init()
        {
        }

        public virtual void OnUserLogin(UserData userData)
        {
        }

        public virtual List<Shell.MenuItem> GetMenuItems(UserData userData)
        {
            return null;
        }
    }

    public abstract class ReportSpec
    {
        public abstract string TypeCode { get; }

        public abstract string Name { get; }

        public abstract string GetUrl(int reportID);
    }
}

namespace Scada.Web.Shell
{
    public enum StandardMenuItems
    {
        Plugins
    }

    public class MenuItem
    {
        public MenuItem(string text, string url)
        {
            Text = text;
            Url = url;
            Subitems = new List<MenuItem>();
        }

        public string Text { get; private set; }

        public string Url { get; private set; }

        public List<MenuItem> Subitems { get; private set; }

        public static MenuItem FromStandardMenuItem(StandardMenuItems standardMenuItem)
        {
            return new MenuItem(standardMenuItem.ToString(), "");
        }
    }

    public class ReportItem
    {
        public string Text { get; set; }

        public string Path { get; set; }
    }
}
