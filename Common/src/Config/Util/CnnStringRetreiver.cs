using System.Configuration;

namespace Garlavia.Sollerix.Zenrator.Config.Util
{
    /// <summary>
    /// Reads the application configuration file: connectionStrings by name and appSettings by key.
    /// Both return null when the entry is missing.
    /// </summary>
    public static class CnnStringRetreiver
    {
        public static string GetConnectionString(string key)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[key];
            return settings == null ? null : settings.ConnectionString;
        }

        public static string GetKeyValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
