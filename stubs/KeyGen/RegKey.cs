// Registration stand-in (compiled into each part that checks registration). It reads and saves
// key files and shows this computer's code, but no key ever validates: there is no key
// algorithm here, every check answers "not valid".
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Utils.KeyGen
{
    internal static class RegKey
    {
        /// <summary>
        /// Gets the code of this computer for the product.
        /// </summary>
        public static string GetCompCode(IAppReg appReg)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + appReg.ProdCode));
                return string.Concat(hash.Take(12).Select(b => b.ToString("X2")));
            }
        }

        private static string GetCompCodeFileName(string compCodeDir, IAppReg appReg)
        {
            return Path.Combine(compCodeDir, appReg.ProdCode + "_CompCode.txt");
        }

        /// <summary>
        /// Validates the key against the computer code. No key is ever valid.
        /// </summary>
        public static bool ValidateKey(string regKeyStr, string compCodeStr, IAppReg appReg, out string errMsg)
        {
            errMsg = string.IsNullOrWhiteSpace(regKeyStr) ? KeyGenPhrases.EmptyKeyStatus : KeyGenPhrases.NotValidKeyStatus;
            return false;
        }

        /// <summary>
        /// Validates the key of the key file; with saveCompCode, the computer code is written into
        /// compCodeDir for the configurator to show.
        /// </summary>
        public static bool ValidateKey(string keyDir, string compCodeDir, IAppReg appReg, bool saveCompCode, out string errMsg)
        {
            string compCode = GetCompCode(appReg);
            string regKeyStr = LoadKey(keyDir, appReg);
            ValidateKey(regKeyStr, compCode, appReg, out string status);
            errMsg = string.Format(KeyGenPhrases.CheckRegistration, appReg.ProdName) + " " + status + ". " +
                string.Format(KeyGenPhrases.CompCodeIs, compCode);

            if (saveCompCode)
            {
                try
                {
                    File.WriteAllText(GetCompCodeFileName(compCodeDir, appReg), compCode);
                }
                catch (Exception ex)
                {
                    errMsg += Environment.NewLine + KeyGenPhrases.SaveCompCodeError + ": " + ex.Message;
                }
            }

            return false;
        }

        /// <summary>
        /// Loads the key of the key file and, with loadCompCode, the computer code that the
        /// service wrote into compCodeDir (empty if it has not run), then validates the key.
        /// </summary>
        public static bool ValidateKey(string keyDir, string compCodeDir, IAppReg appReg, bool loadCompCode,
            out string regKeyStr, out string compCodeStr, out string errMsg)
        {
            string compCodeFileName = GetCompCodeFileName(compCodeDir, appReg);
            compCodeStr = !loadCompCode ? GetCompCode(appReg) :
                File.Exists(compCodeFileName) ? File.ReadAllText(compCodeFileName).Trim() : "";
            regKeyStr = LoadKey(keyDir, appReg);
            return ValidateKey(regKeyStr, compCodeStr, appReg, out errMsg);
        }

        private static string LoadKey(string keyDir, IAppReg appReg)
        {
            string fileName = Path.Combine(keyDir, appReg.KeyFileName);
            return File.Exists(fileName) ? File.ReadAllText(fileName).Trim() : "";
        }

        /// <summary>
        /// Saves the key into the key file of the configuration directory.
        /// </summary>
        public static bool SaveKey(string keyDir, IAppReg appReg, string regKeyStr, out string errMsg)
        {
            try
            {
                File.WriteAllText(Path.Combine(keyDir, appReg.KeyFileName), regKeyStr ?? "");
                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = KeyGenPhrases.SaveKeyError + ": " + ex.Message;
                return false;
            }
        }
    }
}
