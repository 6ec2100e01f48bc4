// Stand-in for the SCADA host library's CommonPhrases: phrases shared by all applications,
// taken from the "Scada.CommonPhrases" dictionary when it is loaded.
namespace Scada
{
    public static class CommonPhrases
    {
        static CommonPhrases()
        {
            NoRights = "Insufficient rights";
            NotLoggedOn = "The user is not logged on";
            NamedFileNotFound = "File {0} not found";
            LoadDictError = "Error loading dictionary from file {0}";
        }

        public static string NoRights { get; private set; }

        public static string NotLoggedOn { get; private set; }

        public static string NamedFileNotFound { get; private set; }

        public static string LoadDictError { get; private set; }

        public static void Init()
        {
            Localization.Dict dict = Localization.GetDictionary("Scada.CommonPhrases");
            NoRights = dict.GetPhrase("NoRights", NoRights);
            NotLoggedOn = dict.GetPhrase("NotLoggedOn", NotLoggedOn);
            NamedFileNotFound = dict.GetPhrase("NamedFileNotFound", NamedFileNotFound);
            LoadDictError = dict.GetPhrase("LoadDictError", LoadDictError);
        }
    }
}
