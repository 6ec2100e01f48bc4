// Stand-in for the SCADA host library's Localization: the culture in use and the phrase
// dictionaries, loaded for real from XML files named <prefix>.<culture>.xml:
// <Dictionaries><Dictionary key="..."><Phrase key="...">text</Phrase></Dictionary></Dictionaries>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Scada
{
    public static class Localization
    {
        /// <summary>
        /// A dictionary of phrases.
        /// </summary>
        public class Dict
        {
            public Dict()
            {
                Phrases = new Dictionary<string, string>();
            }

            public Dictionary<string, string> Phrases { get; private set; }

            public string GetPhrase(string key, string defaultValue)
            {
                return Phrases.TryGetValue(key, out string phrase) ? phrase : defaultValue;
            }

            public static string GetEmptyPhrase(string key)
            {
                return "[" + key + "]";
            }
        }


        static Localization()
        {
            Culture = CultureInfo.GetCultureInfo("en-GB");
            Dictionaries = new Dictionary<string, Dict>();
        }

        public static CultureInfo Culture { get; private set; }

        public static bool UseRussian
        {
            get
            {
                return Culture.Name.StartsWith("ru", StringComparison.OrdinalIgnoreCase);
            }
        }

        public static Dictionary<string, Dict> Dictionaries { get; private set; }


        public static string GetDictionaryFileName(string directory, string fileNamePrefix)
        {
            return Path.Combine(directory, fileNamePrefix + "." + Culture.Name + ".xml");
        }

        public static Dict GetDictionary(string key)
        {
            lock (Dictionaries)
            {
                return Dictionaries.TryGetValue(key, out Dict dict) ? dict : new Dict();
            }
        }

        public static bool LoadDictionaries(string directory, string fileNamePrefix, out string errMsg)
        {
            string fileName = GetDictionaryFileName(directory, fileNamePrefix);

            if (!File.Exists(fileName))
            {
                errMsg = string.Format(CommonPhrases.NamedFileNotFound, fileName);
                return false;
            }

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(fileName);

                lock (Dictionaries)
                {
                    foreach (XmlElement dictElem in xmlDoc.DocumentElement.SelectNodes("Dictionary"))
                    {
                        string key = dictElem.GetAttribute("key");
                        if (!Dictionaries.TryGetValue(key, out Dict dict))
                            Dictionaries[key] = dict = new Dict();

                        foreach (XmlElement phraseElem in dictElem.SelectNodes("Phrase"))
                            dict.Phrases[phraseElem.GetAttribute("key")] = phraseElem.InnerText;
                    }
                }

                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = string.Format(CommonPhrases.LoadDictError, fileName) + ": " + ex.Message;
                return false;
            }
        }

        public static string ToLocalizedString(this DateTime dateTime)
        {
            return dateTime.ToString("d", Culture) + " " + dateTime.ToString("T", Culture);
        }

        public static string ToLocalizedDateString(this DateTime dateTime)
        {
            return dateTime.ToString("d", Culture);
        }

        public static string ToLocalizedTimeString(this DateTime dateTime)
        {
            return dateTime.ToString("T", Culture);
        }
    }
}
