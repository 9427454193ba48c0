using System.Collections.Generic;
using System.IO;

namespace TalraVan
{
    class Settings
    {
        internal const string BOOSTAPI_URL = "https://plugin-api.example/";

        private static string GetSettingsPath()
        {
            var folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var filepath = Path.Combine(folder, "TalraVan", "settings.txt");
            return filepath;
        }

        public static SettingsData Load()
        {
            var filepath = GetSettingsPath();

            var settings = new SettingsData();
            // A missing file, or missing lines, leave the empty defaults in place. The endpoint is
            // read from an optional third line and otherwise stays at the built-in URL.
            if (File.Exists(filepath))
            {
                // The first line is ApiID, the second UserID and the third Endpoint; Save writes
                // them in the same order.
                var lines = File.ReadAllLines(filepath);
                if (lines.Length > 0)
                    settings.ApiID = lines[0];
                if (lines.Length > 1)
                    settings.UserID = lines[1];
                if (lines.Length > 2)
                    settings.Endpoint = lines[2];
            }
            return settings;
        }

        public static void Save(SettingsData data)
        {
            List<string> lines = new List<string>();
            lines.Add(data.ApiID);
            lines.Add(data.UserID);
            lines.Add(data.Endpoint);

            var filepath = GetSettingsPath();
            // The folder is created first because WriteAllLines does not create missing
            // directories.
            Directory.CreateDirectory(Path.GetDirectoryName(filepath));
            File.WriteAllLines(filepath, lines.ToArray());
        }
    }

    class SettingsData
    {
        public string ApiID { get; set; } = "";
        public string UserID { get; set; } = "";
        public string Endpoint { get; set; } = Settings.BOOSTAPI_URL; // default
    }
}
