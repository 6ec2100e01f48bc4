// Registration stand-in of the web station (compiled into the plugin). The check always
// refuses: it redirects to the registration page when asked to and there is a request, and
// throws when asked to.
using System.Web;

namespace Utils.KeyGen
{
    internal static class WebReg
    {
        public static bool Check(IAppReg appReg, string configDir, ILog log,
            bool throwOnFail, bool redirectOnFail, string registrationUrl)
        {
            if (RegKey.ValidateKey(configDir, configDir, appReg, false, out string regKeyStr, out string compCodeStr, out string errMsg))
                return true;

            string failMsg = string.Format(KeyGenPhrases.RegistrationFailedFor, appReg.ProdName);
            log?.WriteError(failMsg + " " + errMsg);

            if (redirectOnFail && HttpContext.Current != null)
                HttpContext.Current.Response.Redirect(registrationUrl);

            if (throwOnFail)
                throw new Scada.ScadaException(failMsg);

            return false;
        }
    }

    internal static class WebRegPublic
    {
        /// <summary>
        /// Puts the registration state of the product into the user's session, if there is one.
        /// </summary>
        public static void AddToSession(IAppReg appReg, string configDir)
        {
            var session = HttpContext.Current?.Session;

            if (session != null)
            {
                RegKey.ValidateKey(configDir, configDir, appReg, false, out string regKeyStr, out string compCodeStr, out string errMsg);
                session["Reg_" + appReg.ProdCode] = errMsg;
            }
        }
    }
}
