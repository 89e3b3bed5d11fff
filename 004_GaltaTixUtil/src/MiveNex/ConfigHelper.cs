/*
 * Reads entries from the appSettings section of the application configuration.
 */
using System.Configuration;

namespace MiveNex.Util
{
    /// <summary>
    /// 读取配置文件appSettings
    /// </summary>
    public static class ConfigHelper
    {
        public static string GetValue(string key)
        {
            // A missing key yields null rather than an exception.
            return ConfigurationManager.AppSettings[key];
        }
    }
}
