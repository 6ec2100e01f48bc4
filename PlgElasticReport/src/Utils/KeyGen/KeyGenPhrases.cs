using System;
using System.Collections.Generic;

namespace Utils.KeyGen
{
    /// <summary>
    /// Provides translated phrases from the SCADA-Web main dictionary.
    /// <para>Предоставляет переведённые фразы из основного словаря SCADA-Web.</para>
    /// </summary>
    internal static class KeyGenPhrases
    {
        /// <summary>
        /// The dictionary key corresponding to this file.
        /// </summary>
        public const string DictKey = "KeyGen";

        /// <summary>
        /// The time interval after which phrases need to be reloaded.
        /// </summary>
        public static readonly TimeSpan PhrasesValidSpan;


        /// <summary>
        /// Initializes the <see cref="KeyGenPhrases"/> class.
        /// </summary>
        static KeyGenPhrases()
        {
            // The window must be set before Init runs, because later dictionary loads are compared
            // against it. Static readonly fields can only be assigned here.
            PhrasesValidSpan = TimeSpan.FromMinutes(1.0);
            // Fills every phrase from the current culture when the type loads, so callers see text
            // rather than null before any dictionary arrives.
            Init(System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Gets a value indicating whether Russian culture is used.
        /// </summary>
        private static bool CultureIsRussian
        {
            get
            {
                // Matches "ru" and any "ru-" region such as "ru-RU", ignoring case. A null
                // Culture, or any other name such as "en-US", falls back to English.
                return Culture != null &&
                    (Culture.Name.Equals("ru", StringComparison.OrdinalIgnoreCase) || 
                    Culture.Name.StartsWith("ru-", StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Gets or sets the culture information corresponding to the translation.
        /// </summary>
        public static System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// Gets the time of the last initialization of the phrases.
        /// </summary>
        public static DateTime LastInitDT { get; private set; }

        /// <summary>
        /// Gets the translated phrase: String is not hexadecimal.
        /// </summary>
        public static string StringIsNotHex { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Computer code contains error record.
        /// </summary>
        public static string CompCodeWithError { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Error decoding computer code.
        /// </summary>
        public static string DecodeCompCodeError { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Error retrieving registration key info.
        /// </summary>
        public static string RetrieveKeyInfoError { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Registration key length is incorrect.
        /// </summary>
        public static string IncorrectKeyLength { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Registration key info is incorrect.
        /// </summary>
        public static string IncorrectKeyInfo { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Registration key is valid.
        /// </summary>
        public static string ValidKeyStatus { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Registration key is valid. Expiration date is {0}.
        /// </summary>
        public static string ValidWithWarnKeyStatus { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Registration key is not valid.
        /// </summary>
        public static string NotValidKeyStatus { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Registration key is expired {0}.
        /// </summary>
        public static string ExpiredKeyStatus { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Registration key is empty.
        /// </summary>
        public static string EmptyKeyStatus { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Registration key contains error record.
        /// </summary>
        public static string KeyWithErrorStatus { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Registration key is incorrect.
        /// </summary>
        public static string IncorrectKeyStatus { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Registration key file {0} not found.
        /// </summary>
        public static string KeyFileNotFoundError { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Error loading computer code.
        /// </summary>
        public static string LoadCompCodeError { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Error saving computer code.
        /// </summary>
        public static string SaveCompCodeError { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Error loading registration key.
        /// </summary>
        public static string LoadKeyError { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Error saving registration key.
        /// </summary>
        public static string SaveKeyError { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Check "{0}" registration:.
        /// </summary>
        public static string CheckRegistration { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Computer code: {0}.
        /// </summary>
        public static string CompCodeIs { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Registration failed.
        /// </summary>
        public static string RegistrationFailed { get; private set; }

        /// <summary>
        /// Gets the translated phrase: Registration failed for "{0}".
        /// </summary>
        public static string RegistrationFailedFor { get; private set; }


        /// <summary>
        /// Sets the phrases to default values.
        /// </summary>
        private static void SetToDefault()
        {
            // The language depends on Culture at the moment of the call, so Culture has to be
            // assigned before this runs.
            if (CultureIsRussian)
            {
                StringIsNotHex             = "Строка не является 16-ричной записью.";
                CompCodeWithError          = "Код компьютера содержит запись об ошибке.";
                DecodeCompCodeError        = "Ошибка при расшифровке кода компьютера";
                RetrieveKeyInfoError       = "Ошибка при извлечении информации регистрационного ключа";
                IncorrectKeyLength         = "Некорректная длина регистрационного ключа.";
                IncorrectKeyInfo           = "Некорректная информация регистрационного ключа.";
                ValidKeyStatus             = "Регистрационный ключ действителен";
                ValidWithWarnKeyStatus     = "Регистрационный ключ действителен. Дата окончания {0}";
                NotValidKeyStatus          = "Регистрационный ключ не действителен";
                ExpiredKeyStatus           = "Регистрационный ключ истёк {0}";
                EmptyKeyStatus             = "Регистрационный ключ пуст";
                KeyWithErrorStatus         = "Регистрационный ключ содержит запись об ошибке";
                IncorrectKeyStatus         = "Регистрационный ключ некорректный";
                KeyFileNotFoundError       = "Файл регистрационного ключа {0} не найден.";
                LoadCompCodeError          = "Ошибка при загрузке кода компьютера";
                SaveCompCodeError          = "Ошибка при сохранении кода компьютера";
                LoadKeyError               = "Ошибка при загрузке регистрационного ключа";
                SaveKeyError               = "Ошибка при сохранении регистрационного ключа";
                CheckRegistration          = "Проверка регистрации \"{0}\":";
                CompCodeIs                 = "Код компьютера: {0}";
                RegistrationFailed         = "Ошибка регистрации.";
                RegistrationFailedFor      = "Ошибка регистрации для \"{0}\".";
            }
            else
            {
                // defaults
                StringIsNotHex             = "String is not hexadecimal.";
                CompCodeWithError          = "Computer code contains error record.";
                DecodeCompCodeError        = "Error decoding computer code";
                RetrieveKeyInfoError       = "Error retrieving registration key info";
                IncorrectKeyLength         = "Registration key length is incorrect.";
                IncorrectKeyInfo           = "Registration key info is incorrect.";
                ValidKeyStatus             = "Registration key is valid";
                ValidWithWarnKeyStatus     = "Registration key is valid. Expiration date is {0}";
                NotValidKeyStatus          = "Registration key is not valid";
                ExpiredKeyStatus           = "Registration key is expired {0}";
                EmptyKeyStatus             = "Registration key is empty";
                KeyWithErrorStatus         = "Registration key contains error record";
                IncorrectKeyStatus         = "Registration key is incorrect";
                KeyFileNotFoundError       = "Registration key file {0} not found.";
                LoadCompCodeError          = "Error loading computer code";
                SaveCompCodeError          = "Error saving computer code";
                LoadKeyError               = "Error loading registration key";
                SaveKeyError               = "Error saving registration key";
                CheckRegistration          = "Check \"{0}\" registration:";
                CompCodeIs                 = "Computer code: {0}";
                RegistrationFailed         = "Registration failed.";
                RegistrationFailedFor      = "Registration failed for \"{0}\".";
            }
        }

        /// <summary>
        /// Gets the phrase corresponding to the specified key or the default value.
        /// </summary>
        private static string GetPhrase(IDictionary<string, string> phrases, string key, string defaultVal)
        {
            // A missing key keeps the current value, so a dictionary that holds only some keys
            // overrides only those phrases. A key that is present always wins, even when its value
            // is null.
            return phrases.ContainsKey(key) ? phrases[key] : defaultVal;
        }

        /// <summary>
        /// Initializes the phrases of the specified culture.
        /// </summary>
        public static void Init(System.Globalization.CultureInfo culture)
        {
            // Set first, because SetToDefault reads Culture to choose the language.
            Culture = culture;
            // Resetting the stamp to MinValue makes the next dictionary Init apply at once, since
            // UtcNow minus MinValue is far above one minute. Without it, a culture switch made
            // shortly after a dictionary load would leave the plain defaults in place until the
            // window ran out.
            LastInitDT = DateTime.MinValue;
            SetToDefault();
        }

        /// <summary>
        /// Initializes the phrases by using the specified dictionary.
        /// </summary>
        public static void Init(IDictionary<string, string> phrases)
        {
            // Applies a dictionary at most once per PhrasesValidSpan. For example, if one is
            // applied at 10:00:00, a call at 10:00:30 is ignored even if it passes a different
            // dictionary, and a call at 10:01:01 is applied. A null dictionary changes neither the
            // phrases nor the stamp.
            if (phrases != null && DateTime.UtcNow - LastInitDT > PhrasesValidSpan)
            {
                // Each fallback is the phrase's current value, which is either the culture default
                // or the value from the last applied dictionary.
                StringIsNotHex             = GetPhrase(phrases, "StringIsNotHex", StringIsNotHex);
                CompCodeWithError          = GetPhrase(phrases, "CompCodeWithError", CompCodeWithError);
                DecodeCompCodeError        = GetPhrase(phrases, "DecodeCompCodeError", DecodeCompCodeError);
                RetrieveKeyInfoError       = GetPhrase(phrases, "RetrieveKeyInfoError", RetrieveKeyInfoError);
                IncorrectKeyLength         = GetPhrase(phrases, "IncorrectKeyLength", IncorrectKeyLength);
                IncorrectKeyInfo           = GetPhrase(phrases, "IncorrectKeyInfo", IncorrectKeyInfo);
                ValidKeyStatus             = GetPhrase(phrases, "ValidKeyStatus", ValidKeyStatus);
                ValidWithWarnKeyStatus     = GetPhrase(phrases, "ValidWithWarnKeyStatus", ValidWithWarnKeyStatus);
                NotValidKeyStatus          = GetPhrase(phrases, "NotValidKeyStatus", NotValidKeyStatus);
                ExpiredKeyStatus           = GetPhrase(phrases, "ExpiredKeyStatus", ExpiredKeyStatus);
                EmptyKeyStatus             = GetPhrase(phrases, "EmptyKeyStatus", EmptyKeyStatus);
                KeyWithErrorStatus         = GetPhrase(phrases, "KeyWithErrorStatus", KeyWithErrorStatus);
                IncorrectKeyStatus         = GetPhrase(phrases, "IncorrectKeyStatus", IncorrectKeyStatus);
                KeyFileNotFoundError       = GetPhrase(phrases, "KeyFileNotFoundError", KeyFileNotFoundError);
                LoadCompCodeError          = GetPhrase(phrases, "LoadCompCodeError", LoadCompCodeError);
                SaveCompCodeError          = GetPhrase(phrases, "SaveCompCodeError", SaveCompCodeError);
                LoadKeyError               = GetPhrase(phrases, "LoadKeyError", LoadKeyError);
                SaveKeyError               = GetPhrase(phrases, "SaveKeyError", SaveKeyError);
                CheckRegistration          = GetPhrase(phrases, "CheckRegistration", CheckRegistration);
                CompCodeIs                 = GetPhrase(phrases, "CompCodeIs", CompCodeIs);
                RegistrationFailed         = GetPhrase(phrases, "RegistrationFailed", RegistrationFailed);
                RegistrationFailedFor      = GetPhrase(phrases, "RegistrationFailedFor", RegistrationFailedFor);
                
                // The stamp is written only after every phrase is set, and it uses UtcNow to match
                // the comparison above. A local time here would shift the window by the UTC
                // offset.
                LastInitDT = DateTime.UtcNow;
            }
        }
    }
}
