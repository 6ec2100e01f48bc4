// Stand-in for the table plugin's view and phrases (Scada.Table): a view is an interface file
// of lines "channel number;caption".
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Scada.Table
{
    /// <summary>
    /// Parses plain lines, not the XML of the plugin's own view files; blank and #-lines are
    /// skipped, and a non-numeric channel number throws from int.Parse.
    /// </summary>
    public class TableView : ISupportLoading
    {
        public class Item
        {
            public int CnlNum { get; set; }

            public string Text { get; set; }
        }

        public TableView()
        {
            Items = new List<Item>();
        }

        public List<Item> Items { get; private set; }

        public void LoadFromStream(Stream stream)
        {
            Items.Clear();

            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] parts = line.Split(new[] { ';' }, 2);
                    if (line.Trim() != "" && !line.StartsWith("#"))
                        Items.Add(new Item { CnlNum = int.Parse(parts[0]), Text = parts.Length > 1 ? parts[1].Trim() : "" });
                }
            }
        }
    }

    public static class TablePhrases
    {
        public static string HourDataRepName { get; private set; } = "Hourly data";

        public static string EventsRepName { get; private set; } = "Events";

        public static void Init()
        {
            Localization.Dict dict = Localization.GetDictionary("Scada.Table.TablePhrases");
            HourDataRepName = dict.GetPhrase("HourDataRepName", HourDataRepName);
            EventsRepName = dict.GetPhrase("EventsRepName", EventsRepName);
        }
    }
}
