// Stand-in for the SCADA host library's ScadaUtils: the XML reading helpers and the thread delay.
// A missing node or attribute gives the default value; a present one that does not parse throws.
using System;
using System.Globalization;
using System.Xml;

namespace Scada
{
    public static class ScadaUtils
    {
        /// <summary>
        /// The delay of a working thread loop, ms.
        /// </summary>
        public const int ThreadDelay = 100;

        public static string GetChildAsString(this XmlNode parentNode, string childNodeName, string defaultVal = "")
        {
            XmlNode node = parentNode.SelectSingleNode(childNodeName);
            return node == null ? defaultVal : node.InnerText;
        }

        public static int GetChildAsInt(this XmlNode parentNode, string childNodeName, int defaultVal = 0)
        {
            XmlNode node = parentNode.SelectSingleNode(childNodeName);
            return node == null ? defaultVal : int.Parse(node.InnerText.Trim(), CultureInfo.InvariantCulture);
        }

        public static bool GetChildAsBool(this XmlNode parentNode, string childNodeName, bool defaultVal = false)
        {
            XmlNode node = parentNode.SelectSingleNode(childNodeName);
            return node == null ? defaultVal : bool.Parse(node.InnerText.Trim());
        }

        public static T GetChildAsEnum<T>(this XmlNode parentNode, string childNodeName, T defaultVal = default(T))
            where T : struct
        {
            XmlNode node = parentNode.SelectSingleNode(childNodeName);
            return node == null ? defaultVal : (T)Enum.Parse(typeof(T), node.InnerText.Trim(), true);
        }

        public static int GetAttrAsInt(this XmlElement xmlElem, string attrName, int defaultVal = 0)
        {
            string val = xmlElem.GetAttribute(attrName);
            return val == "" ? defaultVal : int.Parse(val, CultureInfo.InvariantCulture);
        }

        public static bool GetAttrAsBool(this XmlElement xmlElem, string attrName, bool defaultVal = false)
        {
            string val = xmlElem.GetAttribute(attrName);
            return val == "" ? defaultVal : bool.Parse(val);
        }

        public static T GetAttrAsEnum<T>(this XmlElement xmlElem, string attrName, T defaultVal = default(T))
            where T : struct
        {
            string val = xmlElem.GetAttribute(attrName);
            return val == "" ? defaultVal : (T)Enum.Parse(typeof(T), val, true);
        }
    }
}
