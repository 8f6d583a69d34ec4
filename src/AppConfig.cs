/*
 * Reads, writes and removes appSettings entries of the executable's own configuration file through
 * one shared object, and each write or removal saves changed sections to disk at once.
 */
using System.Configuration;

namespace SyriNix
{
	internal class AppConfig
	{
		/// <summary>
		/// Gives null when the key is absent.
		/// </summary>
		public static string GetValue(string key)
		{
			string result = null;
			if (AppConfig.config.AppSettings.Settings[key] != null)
			{
				result = AppConfig.config.AppSettings.Settings[key].Value;
			}
			return result;
		}

		/// <summary>
		/// Overwrites an existing key, otherwise adds it.
		/// </summary>
		public static void SetValue(string key, string value)
		{
			if (AppConfig.config.AppSettings.Settings[key] != null)
			{
				AppConfig.config.AppSettings.Settings[key].Value = value;
			}
			else
			{
				AppConfig.config.AppSettings.Settings.Add(key, value);
			}
			AppConfig.config.Save(ConfigurationSaveMode.Modified);
		}

		public static void DelValue(string key)
		{
			AppConfig.config.AppSettings.Settings.Remove(key);
			AppConfig.config.Save(ConfigurationSaveMode.Modified);
		}

		/// <summary>
		/// Level None opens the application-wide file, not a per-user one.
		/// </summary>
		private static Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
	}
}
