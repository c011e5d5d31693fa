/*
 * Reads appSettings values from the application configuration, with typed helpers that never throw
 * on bad input.
 */
using System;
using System.Configuration;

namespace vallaTro.Command
{
    /// <summary>
    /// 读取web.config的appSettings
    /// </summary>
    public static class Command_Configuration
    {
        public static string GetConfigString(string byKey)
        {
            return ConfigurationManager.AppSettings[byKey];
        }

        public static bool GetConfigBool(string byKey)
        {
            bool vValue;
            // A missing key, or text other than true or false, gives false; "yes", for example,
            // gives false.
            return bool.TryParse(GetConfigString(byKey), out vValue) && vValue;
        }

        public static int GetConfigInt(string byKey)
        {
            int vValue;
            // Missing or non-numeric values such as "12a" give 0, so a result of 0 cannot be told
            // apart from a stored zero.
            return int.TryParse(GetConfigString(byKey), out vValue) ? vValue : 0;
        }
    }
}
