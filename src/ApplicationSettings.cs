/*
 * Chooses the API base address from the RenvoLor environment variable and, as a side effect, sets
 * Global.Theme.
 */
using System;
namespace SolvoRix
{
    public static class ApplicationSettings
    {
        public static string GetBaseUrl()
        {
            string strApiUrl = string.Empty;
            string baseUrlKey = Environment.GetEnvironmentVariable("RenvoLor") ?? "LIVE";

            // Matching ignores case; an unset variable or any value other than TEST or UAT selects
            // the live address and the default theme color.
            switch (baseUrlKey.ToUpper())
            {
                case "TEST":
                    strApiUrl = "https://apitest.playerservice.example/";
                    Global.Theme = System.Drawing.Color.Red;
                    break;
                case "UAT":
                    strApiUrl = "https://apiuat.playerservice.example/";
                    Global.Theme = System.Drawing.Color.Green;
                    break;
                default:
                    strApiUrl = "https://api.playerservice.example/";
                    Global.Theme = System.Drawing.Color.FromArgb(0, 130, 198);
                    break;
            }

            return strApiUrl;
        }
    }
}
