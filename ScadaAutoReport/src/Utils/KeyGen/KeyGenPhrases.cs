namespace Utils.KeyGen
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Represents a strings to be displayed by the application.
    /// <para>Представляет строки, отображаемые приложением.</para>
    /// </summary>
    static class KeyGenPhrases
    {
        /// <summary>
        /// The key identifying the location of the phrases in dictionary.
        /// </summary>
        public const string DictKey = "KeyGen";

        /// <summary>
        /// The minimum span of time, after which the phrase dictionary can be reinitialized.
        /// </summary>
        public static readonly TimeSpan PhrasesValidSpan = TimeSpan.FromMinutes(1.0);


        /// <summary>
        /// A static constructor.
        /// </summary>
        static KeyGenPhrases()
        {
            // The static constructor runs once, on first use of the class. The culture is taken
            // from the thread that touches the class first.
            Culture = CultureInfo.CurrentCulture;
            // MinValue lets the very first Init pass the one-minute check.
            LastInitDT = DateTime.MinValue;
            // Defaults must be in place before any Init, because Init keeps the current value for
            // every key the dictionary lacks.
            SetToDefault();
        }

        
        /// <summary>
        /// Gets or sets the culture in which current phrases are obtained.
        /// </summary>
        public static CultureInfo Culture 
        { 
            get;
            set;
        }

        /// <summary>
        /// Gets the last time the phrase dictionary was initialized.
        /// </summary>
        public static DateTime LastInitDT { get;private set; }
        


        /// <summary>
        /// The phrase 'String is not hexadecimal'.
        /// </summary>
        public static string StringIsNotHex { get; private set; }
        /// <summary>
        /// The phrase 'Computer code contains error record'.
        /// </summary>
        public static string CompCodeWithError { get; private set; }
        /// <summary>
        /// The phrase 'Error decoding computer code'.
        /// </summary>
        public static string DecodeCompCodeError { get; private set; }
        /// <summary>
        /// The phrase 'Error retrieving registration key info'.
        /// </summary>
        public static string RetrieveKeyInfoError { get; private set; }
        /// <summary>
        /// The phrase 'Registration key length is incorrect'.
        /// </summary>
        public static string IncorrectKeyLength { get; private set; }
        /// <summary>
        /// The phrase 'Registration key info is incorrect'.
        /// </summary>
        public static string IncorrectKeyInfo { get; private set; }
        /// <summary>
        /// The phrase 'Registration key is valid'.
        /// </summary>
        public static string ValidKeyStatus { get; private set; }
        /// <summary>
        /// The phrase 'Registration key is valid. Expiration date is {0}'.
        /// </summary>
        public static string ValidWithWarnKeyStatus { get; private set; }
        /// <summary>
        /// The phrase 'Registration key is not valid'.
        /// </summary>
        public static string NotValidKeyStatus { get; private set; }
        /// <summary>
        /// The phrase 'Registration key is expired {0}'.
        /// </summary>
        public static string ExpiredKeyStatus { get; private set; }
        /// <summary>
        /// The phrase 'Registration key is empty'.
        /// </summary>
        public static string EmptyKeyStatus { get; private set; }
        /// <summary>
        /// The phrase 'Registration key contains error record'.
        /// </summary>
        public static string KeyWithErrorStatus { get; private set; }
        /// <summary>
        /// The phrase 'Registration key is incorrect'.
        /// </summary>
        public static string IncorrectKeyStatus { get; private set; }
        /// <summary>
        /// The phrase 'Registration key file {0} not found.'.
        /// </summary>
        public static string KeyFileNotFoundError { get; private set; }
        /// <summary>
        /// The phrase 'Error loading computer code'.
        /// </summary>
        public static string LoadCompCodeError { get; private set; }
        /// <summary>
        /// The phrase 'Error saving computer code'.
        /// </summary>
        public static string SaveCompCodeError { get; private set; }
        /// <summary>
        /// The phrase 'Error loading registration key'.
        /// </summary>
        public static string LoadKeyError { get; private set; }
        /// <summary>
        /// The phrase 'Error saving registration key'.
        /// </summary>
        public static string SaveKeyError { get; private set; }
        /// <summary>
        /// The phrase 'Check "{0}" registration:'.
        /// </summary>
        public static string CheckRegistration { get; private set; }
        /// <summary>
        /// The phrase 'Computer code: {0}'.
        /// </summary>
        public static string CompCodeIs { get; private set; }
        /// <summary>
        /// The phrase 'Registration failed.'.
        /// </summary>
        public static string RegistrationFailed { get; private set; }
        /// <summary>
        /// The phrase 'Registration failed for "{0}".'.
        /// </summary>
        public static string RegistrationFailedFor { get; private set; }


        /// <summary>
        /// Sets the phrases to default values.
        /// </summary>
        private static void SetToDefault()
        {
            // The property names here are also the keys Init looks up. Renaming a property without
            // renaming its key string in Init breaks the match with existing dictionaries.
            StringIsNotHex         = "String is not hexadecimal.";
            CompCodeWithError      = "Computer code contains error record.";
            DecodeCompCodeError    = "Error decoding computer code";
            RetrieveKeyInfoError   = "Error retrieving registration key info";
            IncorrectKeyLength     = "Registration key length is incorrect.";
            IncorrectKeyInfo       = "Registration key info is incorrect.";
            ValidKeyStatus         = "Registration key is valid";
            // This phrase and the others containing {0} carry one slot for an inserted value. A
            // translation should keep that slot.
            ValidWithWarnKeyStatus = "Registration key is valid. Expiration date is {0}";
            NotValidKeyStatus      = "Registration key is not valid";
            ExpiredKeyStatus       = "Registration key is expired {0}";
            EmptyKeyStatus         = "Registration key is empty";
            KeyWithErrorStatus     = "Registration key contains error record";
            IncorrectKeyStatus     = "Registration key is incorrect";
            KeyFileNotFoundError   = "Registration key file {0} not found.";
            LoadCompCodeError      = "Error loading computer code";
            SaveCompCodeError      = "Error saving computer code";
            LoadKeyError           = "Error loading registration key";
            SaveKeyError           = "Error saving registration key";
            // The escaped quotes make the text appear as Check "name" registration: once {0} is
            // filled.
            CheckRegistration      = "Check \"{0}\" registration:";
            CompCodeIs             = "Computer code: {0}";
            RegistrationFailed     = "Registration failed.";
            RegistrationFailedFor  = "Registration failed for \"{0}\".";
        }

        /// <summary>
        /// Gets the phrase.
        /// </summary>
        private static string GetPhrase(Dictionary<string, string> phrases, string key, string defaultVal)
        {
            // A key that is present wins even when its value is null or empty. Only an absent key
            // keeps the fallback.
            return phrases.ContainsKey(key) ? phrases[key] : defaultVal;
        }

        /// <summary>
        /// Initializes the phrase dictionary.
        /// </summary>
        public static void Init(Dictionary<string, string> phrases)
        {
            // A null dictionary is ignored. A new load is accepted only once more than one minute
            // has passed since the last accepted one; at exactly one minute it is still refused.
            // Refused calls change nothing, even when they pass a different dictionary. On the
            // first call LastInitDT is DateTime.MinValue, so the difference is huge and the load
            // always passes.
            if (phrases != null && DateTime.UtcNow - LastInitDT > PhrasesValidSpan)
            {
                // Each phrase falls back to its current value, not to the English default. A later
                // load that lacks a key therefore keeps the text from an earlier load. Dictionary
                // keys are the property names exactly, compared as the dictionary's comparer
                // decides.
                StringIsNotHex = GetPhrase(phrases, "StringIsNotHex", StringIsNotHex);
                CompCodeWithError = GetPhrase(phrases, "CompCodeWithError", CompCodeWithError);
                DecodeCompCodeError = GetPhrase(phrases, "DecodeCompCodeError", DecodeCompCodeError);
                RetrieveKeyInfoError = GetPhrase(phrases, "RetrieveKeyInfoError", RetrieveKeyInfoError);
                IncorrectKeyLength = GetPhrase(phrases, "IncorrectKeyLength", IncorrectKeyLength);
                IncorrectKeyInfo = GetPhrase(phrases, "IncorrectKeyInfo", IncorrectKeyInfo);
                ValidKeyStatus = GetPhrase(phrases, "ValidKeyStatus", ValidKeyStatus);
                ValidWithWarnKeyStatus = GetPhrase(phrases, "ValidWithWarnKeyStatus", ValidWithWarnKeyStatus);
                NotValidKeyStatus = GetPhrase(phrases, "NotValidKeyStatus", NotValidKeyStatus);
                ExpiredKeyStatus = GetPhrase(phrases, "ExpiredKeyStatus", ExpiredKeyStatus);
                EmptyKeyStatus = GetPhrase(phrases, "EmptyKeyStatus", EmptyKeyStatus);
                KeyWithErrorStatus = GetPhrase(phrases, "KeyWithErrorStatus", KeyWithErrorStatus);
                IncorrectKeyStatus = GetPhrase(phrases, "IncorrectKeyStatus", IncorrectKeyStatus);
                KeyFileNotFoundError = GetPhrase(phrases, "KeyFileNotFoundError", KeyFileNotFoundError);
                LoadCompCodeError = GetPhrase(phrases, "LoadCompCodeError", LoadCompCodeError);
                SaveCompCodeError = GetPhrase(phrases, "SaveCompCodeError", SaveCompCodeError);
                LoadKeyError = GetPhrase(phrases, "LoadKeyError", LoadKeyError);
                SaveKeyError = GetPhrase(phrases, "SaveKeyError", SaveKeyError);
                CheckRegistration = GetPhrase(phrases, "CheckRegistration", CheckRegistration);
                CompCodeIs = GetPhrase(phrases, "CompCodeIs", CompCodeIs);
                RegistrationFailed = GetPhrase(phrases, "RegistrationFailed", RegistrationFailed);
                RegistrationFailedFor = GetPhrase(phrases, "RegistrationFailedFor", RegistrationFailedFor);

                // The timestamp is taken after all phrases are replaced and only when a load was
                // accepted. It is kept in UTC to match the comparison above.
                LastInitDT = DateTime.UtcNow;
            }
        }
    }
}
