// Stand-in for the mod loader: plugin attribute, plugin base, log source and config file.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
namespace BepInEx
{
    public class BepInPlugin(string GUID, string Name, string Version) : Attribute
    {
        public string GUID = GUID, Name = Name, Version = Version;
    }
    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected ManualLogSource Logger;
        protected ConfigFile Config;
        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile("BepInEx/config/" + info.GUID + ".cfg");
        }
    }
}
namespace BepInEx.Logging
{
    public class ManualLogSource(string name)
    {
        public void LogDebug(object data) => Console.WriteLine("[Debug  :" + name + "] " + data);
        public void LogMessage(object data) => Console.WriteLine("[Message:" + name + "] " + data);
    }
}
namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }
    public class ConfigFile(string path)
    {
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            // The section is ignored and a key is matched anywhere in the file, unlike BepInEx,
            // which keeps entries under their section.
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : [])
            {
                var parts = line.Split('=', 2);
                if (parts.Length == 2 && parts[0].Trim() == key)
                    return new ConfigEntry<T> { Value = (T)Convert.ChangeType(parts[1].Trim(), typeof(T), CultureInfo.InvariantCulture) };
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.AppendAllText(path, "## " + description + "\n" + key + " = " + Convert.ToString(defaultValue, CultureInfo.InvariantCulture) + "\n");
            return new ConfigEntry<T> { Value = defaultValue };
        }
    }
}
