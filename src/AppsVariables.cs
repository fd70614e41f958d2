using System.Collections.Generic;

namespace ObsaTra
{
    /// <summary>
    /// The app's names and the state that the windows and dialogs share.
    /// </summary>
    public static class AppsVariables
    {
        public const string App_Name = "Web Phone & Email Extractor";
        public const string App_Code = "WebPhoneEmailExt";
        public const string App_Id = "1";
        public const string App_Revision = "1.0.0";
        /// <summary>
        /// Joined with the route ("verify", "otp", ...); the server is handed separately.
        /// </summary>
        public const string ApiBase = "api/";
        public const string UserDashboardUrl = "http://localhost:5080/dashboard";
        public static string ApiMainServer;
        public static string ApiFallbackServer;
        public static int ErrorState = 0;
        public static int OnUserPanel = 0;
        public static string Update_Message;
        public static string Custom_Message;
        public static string SavedFileName;
        public static bool filterDomain = false;
        public static bool filterUser = false;
        public static bool filterContent = false;
        public static List<string> lstRestricted1 = new List<string>();
        public static List<string> lstRestricted2 = new List<string>();
        public static List<string> lstRestricted3 = new List<string>();
    }
}
