// Stand-in for Xamarin.Essentials' Preferences, which throws off-device: Get, Set and Remove as
// LoginViewModel calls them, kept in a JSON file (SOLMELOR_PREFERENCES names it; by default
// solmelor-preferences.json in the user's application data folder).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Keeps each value as a string in one JSON file, reading the file on every Get and rewriting
    /// all of it on every Set or Remove, unlike Xamarin.Essentials, which uses the platform's own
    /// preference store.
    /// </summary>
    public static class Preferences
    {
        static string FilePath => Environment.GetEnvironmentVariable("SOLMELOR_PREFERENCES")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "solmelor-preferences.json");

        static Dictionary<string, string> Load() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        static void Save(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }

        public static string Get(string key, string defaultValue) => Load().TryGetValue(key, out var value) ? value : defaultValue;

        public static bool Get(string key, bool defaultValue) => Load().TryGetValue(key, out var value) ? bool.Parse(value) : defaultValue;

        public static void Set(string key, string value)
        {
            var values = Load();
            values[key] = value;
            Save(values);
        }

        public static void Set(string key, bool value) => Set(key, value.ToString());

        public static void Remove(string key)
        {
            var values = Load();
            values.Remove(key);
            Save(values);
        }
    }
}
