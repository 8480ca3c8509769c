/*
 * Reads and writes the appSettings section of an executable's configuration file. ConfigFilePath
 * chooses which executable's file is edited. Each setter opens the configuration, adds or updates
 * the key, saves, refreshes the cached section and, when editing the running program's own file,
 * records the value in a dictionary. Each typed getter goes through Read, which checks that
 * dictionary first and otherwise uses the running process's appSettings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;

namespace Zentevik.Pronto.Common
{
    public sealed class AppConfiguration
    {
        // Path of the executable whose configuration is edited; empty means the current one.
        public static string ConfigFilePath = "";

        // Values this process saved to its own configuration. They are read before the cached
        // appSettings, which Mono does not reload on RefreshSection.
        private static readonly Dictionary<string, string> saved = new Dictionary<string, string>();

        private AppConfiguration()
        {
        }

        private static Configuration OpenConfiguration()
        {
            if (string.IsNullOrEmpty(ConfigFilePath))
            {
                // The path names the executable, so a value such as ...\ProntoEdit Professional
                // 3.exe opens the .config file that sits beside it.
                return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            }
            return ConfigurationManager.OpenExeConfiguration(ConfigFilePath);
        }

        public static void SetValue(string key, string value)
        {
            Configuration config = OpenConfiguration();
            KeyValueConfigurationElement setting = config.AppSettings.Settings[key];
            if (setting == null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                setting.Value = value;
            }
            config.Save();
            // Drops the cached section so later reads through ConfigurationManager.AppSettings
            // load the file again.
            ConfigurationManager.RefreshSection("appSettings");
            if (string.IsNullOrEmpty(ConfigFilePath))
            {
                // Recorded only for the running program's own file, because Read consults that
                // process's settings and not those of ConfigFilePath.
                saved[key] = value;
            }
        }

        public static void SetValue(string key, bool value)
        {
            // Convert.ToString gives "True" or "False", which Convert.ToBoolean in the bool getter
            // turns back into a bool.
            SetValue(key, Convert.ToString(value));
        }

        public static void SetValue(string key, int value)
        {
            SetValue(key, Convert.ToString(value));
        }

        public static void GetValue(string key, out string value)
        {
            value = Read(key);
        }

        public static void GetValue(string key, out bool value)
        {
            value = Convert.ToBoolean(Read(key));
        }

        public static void GetValue(string key, out int value)
        {
            value = Convert.ToInt32(Read(key));
        }

        public static void GetValue(string key, out Point value)
        {
            string[] parts = Read(key).Split(',');
            value = new Point(ParsePart(parts, 0), ParsePart(parts, 1));
        }

        public static void GetValue(string key, out Size value)
        {
            string[] parts = Read(key).Split(',');
            value = new Size(ParsePart(parts, 0), ParsePart(parts, 1));
        }

        public static void GetValue(string key, out Color value)
        {
            string[] parts = Read(key).Split(',');
            // Expects "r,g,b", so "255,128,0" gives an opaque colour of red 255, green 128, blue
            // 0; a missing or non-numeric part becomes 0.
            value = Color.FromArgb(ParsePart(parts, 0), ParsePart(parts, 1), ParsePart(parts, 2));
        }

        public static void RemoveKey(string key)
        {
            Configuration config = OpenConfiguration();
            // An absent key is left alone: under Mono, saving after removing it writes an empty
            // appSettings section, which drops every other key.
            if (config.AppSettings.Settings[key] == null)
            {
                return;
            }
            config.AppSettings.Settings.Remove(key);
            // Modified mode writes only the sections that changed.
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
            if (string.IsNullOrEmpty(ConfigFilePath))
            {
                // Storing null makes Read return null for the removed key rather than the stale
                // cached value.
                saved[key] = null;
            }
        }

        private static string Read(string key)
        {
            string value;
            return saved.TryGetValue(key, out value) ? value : ConfigurationManager.AppSettings[key];
        }

        // Returns the number at the given position of a comma separated value, or 0.
        private static int ParsePart(string[] parts, int index)
        {
            int number = 0;
            if (parts.Length > index)
            {
                // A failed parse leaves 0, so "12,abc" yields 0 at index 1, just as "12" does.
                int.TryParse(parts[index], out number);
            }
            return number;
        }
    }
}
