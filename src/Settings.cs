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
            // never read from the file and always stays at the built-in URL.
            if (File.Exists(filepath))
            {
                // The first line is ApiID and the second UserID; Save writes them in the same
                // order.
                var lines = File.ReadAllLines(filepath);
                if (lines.Length > 0)
                    settings.ApiID = lines[0];
                if (lines.Length > 1)
                    settings.UserID = lines[1];
            }
            return settings;
        }

        public static void Save(SettingsData data)
        {
            List<string> lines = new List<string>();
            lines.Add(data.ApiID);
            lines.Add(data.UserID);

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
