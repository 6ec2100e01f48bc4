// Stand-in for the SCADA host library's user interface helpers (Scada.UI): the change event of
// the configuration controls, control value setting and page translation by dictionary.
using System;
using System.Reflection;
using System.Web.UI;
using System.Windows.Forms;

namespace Scada.UI
{
    public delegate void ObjectChangedEventHandler(object sender, ObjectChangedEventArgs e);

    public class ObjectChangedEventArgs : EventArgs
    {
        public ObjectChangedEventArgs(object changedObject)
        {
            ChangedObject = changedObject;
        }

        public object ChangedObject { get; private set; }
    }

    public static class ScadaUiUtils
    {
        /// <summary>
        /// Sets the value of the control, kept within its minimum and maximum.
        /// </summary>
        public static void SetValue(NumericUpDown num, decimal val)
        {
            num.Value = Math.Max(num.Minimum, Math.Min(num.Maximum, val));
        }
    }

    public static class Translator
    {
        /// <summary>
        /// Sets the texts of the page controls whose IDs are phrase keys of the dictionary;
        /// the key "Title" sets the page title.
        /// </summary>
        public static void TranslatePage(Page page, string dictKey)
        {
            foreach (var phrase in Localization.GetDictionary(dictKey).Phrases)
            {
                if (phrase.Key == "Title")
                {
                    page.Title = phrase.Value;
                    continue;
                }

                System.Web.UI.Control control = page.FindControl(phrase.Key);
                PropertyInfo textProp = control?.GetType().GetProperty("Text", typeof(string));
                textProp?.SetValue(control, phrase.Value);
            }
        }
    }
}
