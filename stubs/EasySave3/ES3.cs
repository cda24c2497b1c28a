// Plain stand-in for Easy Save 3 (ES3, ES3Settings, ES3Internal), written for this project.
// A real key/value store: each save file is a JSON object in the save folder the host sets (Stubs.Engine.SaveFolder),
// one entry per key: { "key": { "__type": "System.Int32", "value": 5 } }. The default file is CatCafePlusData0.es3.
// A file that cannot be read makes Load throw, as the real library does.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class ES3Settings {
    internal const string DefaultPath = "CatCafePlusData0.es3";

    /// <summary>File name in the save folder.</summary>
    internal string path;

    public ES3Settings() : this(DefaultPath) {
    }

    public ES3Settings(string path) {
        this.path = path;
    }

    /// <summary>The real baseSettings carries storage options (location, encryption); here there are none to copy.</summary>
    public ES3Settings(string path, ES3Settings baseSettings) : this(path) {
    }

    internal string FullPath {
        get {
            string folder = Stubs.Engine.SaveFolder;
            if (string.IsNullOrEmpty(folder)) throw new InvalidOperationException("ES3: Stubs.Engine.SaveFolder is not set");
            return Path.Combine(folder, path);
        }
    }
}

public static class ES3 {
    public const string backupFileSuffix = ".bac";

    private static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings {
        DateParseHandling = DateParseHandling.None,
        DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind
    });

    /// <summary>Writes the key to the default file (other keys in it are kept).</summary>
    public static void Save<T>(string key, T value) {
        string file = new ES3Settings().FullPath;
        JObject root;
        try {
            root = File.Exists(file) ? ReadFile(file) : new JObject();
        } catch (FormatException) {
            // An unreadable file is replaced, as a fresh write would do.
            root = new JObject();
        }
        Type type = value == null ? typeof(T) : value.GetType();
        root[key] = new JObject {
            { "__type", type.FullName },
            { "value", value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer) }
        };
        WriteFile(file, root);
    }

    /// <summary>The saved value, or defaultValue when the file or the key is missing. Throws if the file is unreadable.</summary>
    public static T Load<T>(string key, string filePath, T defaultValue) {
        string file = new ES3Settings(filePath).FullPath;
        if (!File.Exists(file)) return defaultValue;
        JObject root = ReadFile(file);
        JToken entry;
        if (!root.TryGetValue(key, out entry)) return defaultValue;
        return entry["value"].ToObject<T>(serializer);
    }

    public static bool FileExists(ES3Settings settings) {
        return File.Exists(settings.FullPath);
    }

    /// <summary>Copies the default file to its backup (file name + backupFileSuffix).</summary>
    public static void CreateBackup() {
        ES3Settings settings = new ES3Settings();
        CopyFile(settings, new ES3Settings(settings.path + backupFileSuffix, settings));
    }

    /// <summary>Puts the backup (filePath + backupFileSuffix) in place of the file; false when there is no backup.</summary>
    public static bool RestoreBackup(string filePath) {
        ES3Settings settings = new ES3Settings(filePath);
        ES3Settings backup = new ES3Settings(settings.path + backupFileSuffix, settings);
        if (!FileExists(backup)) return false;
        RenameFile(backup, settings);
        return true;
    }

    /// <summary>Copies the old file over the new one.</summary>
    public static void CopyFile(ES3Settings oldSettings, ES3Settings newSettings) {
        File.Copy(oldSettings.FullPath, newSettings.FullPath, true);
    }

    /// <summary>Moves the old file over the new one.</summary>
    public static void RenameFile(ES3Settings oldSettings, ES3Settings newSettings) {
        File.Move(oldSettings.FullPath, newSettings.FullPath, true);
    }

    private static JObject ReadFile(string file) {
        try {
            using (var text = new StreamReader(file))
            using (var reader = new JsonTextReader(text) { DateParseHandling = DateParseHandling.None }) {
                return JObject.Load(reader);
            }
        } catch (JsonException e) {
            throw new FormatException("ES3: save file " + file + " is corrupt: " + e.Message, e);
        }
    }

    private static void WriteFile(string file, JObject root) {
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        string temp = file + ".tmp";
        File.WriteAllText(temp, root.ToString(Formatting.Indented));
        File.Move(temp, file, true);
    }
}

namespace ES3Internal {
    // The game only imports this namespace.
    internal static class NamespacePlaceholder {
    }
}
