// Stand-in for the SCADA host library's data models and base values: channel and interface
// object properties, rights and commands.
using System.Text;

namespace Scada.Data.Models
{
    public class InCnlProps
    {
        public string CnlName { get; set; }

        public int DecDigits { get; set; }

        public string UnitName { get; set; }
    }

    public class UiObjProps
    {
        public string Path { get; set; }

        public string Title { get; set; }
    }

    public class EntityRights
    {
        public EntityRights(bool viewRight)
        {
            ViewRight = viewRight;
        }

        public bool ViewRight { get; private set; }
    }

    public class Command
    {
        public int KPNum { get; set; }

        public int CmdTypeID { get; set; }

        public int CmdNum { get; set; }

        public double CmdVal { get; set; }

        public static byte[] StrToCmdData(string s)
        {
            return Encoding.UTF8.GetBytes(s ?? "");
        }
    }
}

namespace Scada.Data.Configuration
{
    public static class BaseValues
    {
        public static class CmdTypes
        {
            public const int Standard = 0;
        }
    }
}
