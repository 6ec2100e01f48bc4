// Stand-in for the SCADA web station's sign-in: the session's user is logged on with the role
// that the application setting "StubUserRole" gives: "Admin" (view and configuration rights),
// "Guest" (view right) or anything else (not logged on). Report items are the interface objects
// of the SCADA-Server stand-in.
using System;
using System.Configuration;
using System.Web;
using Scada.Data.Models;
using Scada.Web.Shell;

namespace Scada.Web
{
    public class UserRights
    {
        public bool ViewRight { get; set; }

        public bool ConfigRight { get; set; }

        public EntityRights GetUiObjRights(int uiObjID)
        {
            return new EntityRights(ViewRight);
        }
    }

    public class UserContent
    {
        public ReportItem GetReportItem(int reportID, Type reportSpecType, bool throwOnFail)
        {
            UiObjProps props = AppData.GetAppData().DataAccess.GetUiObjProps(reportID);

            if (props == null && throwOnFail)
                throw new ScadaException(CommonPhrases.NoRights);

            return props == null ? null : new ReportItem { Text = props.Title, Path = props.Path };
        }
    }

    public class UserData
    {
        public UserData()
        {
            UserLogin = "";
            UserRights = new UserRights();
            UserContent = new UserContent();
        }

        public bool LoggedOn { get; set; }

        public string UserLogin { get; set; }

        public UserRights UserRights { get; set; }

        public UserContent UserContent { get; private set; }

        /// <summary>
        /// Checks that the user is logged on, else redirects to the login page or throws.
        /// </summary>
        public void CheckLoggedOn(bool redirectToLogin)
        {
            if (LoggedOn)
                return;

            if (redirectToLogin && HttpContext.Current != null)
                HttpContext.Current.Response.Redirect("~/Login.aspx");

            throw new ScadaException(CommonPhrases.NotLoggedOn);
        }

        /// <summary>
        /// Gets the user data of the session, logged on with the role of the setting.
        /// </summary>
        public static UserData GetUserData()
        {
            var session = HttpContext.Current?.Session;

            if (!(session?["UserData"] is UserData userData))
            {
                string role = ConfigurationManager.AppSettings["StubUserRole"] ?? "";
                bool admin = role == "Admin";
                userData = new UserData
                {
                    LoggedOn = admin || role == "Guest",
                    UserLogin = role,
                    UserRights = new UserRights { ViewRight = admin || role == "Guest", ConfigRight = admin }
                };

                if (session != null)
                    session["UserData"] = userData;
            }

            return userData;
        }
    }
}
