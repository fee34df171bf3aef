// Stand-in for the Unity engine's PlayerPrefs (a real key-value store saved to a file),
// Resources (text files under Resources/ beside the program, and prefabs that the host or a test
// registers) and JsonUtility (public and [SerializeField] fields).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        /// <summary>
        /// Values persist as a tab-separated text file under the user's application-data folder,
        /// read and written only through this class, unlike Unity, which keeps PlayerPrefs in
        /// platform storage such as the registry on Windows or a plist on macOS.
        /// </summary>
        static string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Game", "PlayerPrefs.txt");

        /// <summary>The file that Save writes and the first read loads; setting it reloads.</summary>
        public static string path
        {
            get { return filePath; }
            set
            {
                filePath = value;
                values = null;
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null) values = Load();
                return values;
            }
        }

        static Dictionary<string, object> Load()
        {
            var loaded = new Dictionary<string, object>();
            if (!File.Exists(filePath)) return loaded;
            foreach (var line in File.ReadAllLines(filePath))
            {
                var parts = line.Split('\t');
                if (parts.Length != 3) continue;
                var key = Uri.UnescapeDataString(parts[1]);
                var value = Uri.UnescapeDataString(parts[2]);
                if (parts[0] == "i") loaded[key] = int.Parse(value, CultureInfo.InvariantCulture);
                else if (parts[0] == "f") loaded[key] = float.Parse(value, CultureInfo.InvariantCulture);
                else loaded[key] = value;
            }
            return loaded;
        }

        public static void Save()
        {
            var lines = Values.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t"
                + Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            File.WriteAllLines(filePath, lines);
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text))
        {
        }

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }

        public byte[] bytes
        {
            get { return data; }
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

        /// <summary>Folder that holds the text resources (src/Resources, copied beside the program).</summary>
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            Object prefab;
            if (prefabs.TryGetValue(path, out prefab)) return type.IsInstanceOfType(prefab) ? prefab : null;
            // Only text files and prefabs registered in the prefabs table can be loaded; any type
            // that TextAsset can't be assigned to gives null, unlike Unity, which loads any asset
            // type found in a Resources folder.
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            var file = TextFile(path);
            if (file == null) return null;
            return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }

        static string TextFile(string path)
        {
            var dir = Path.GetDirectoryName(Path.Combine(root, path));
            if (!Directory.Exists(dir)) return null;
            var fileName = Path.GetFileName(path);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == fileName);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            // Returns only registered prefabs whose key starts with the path and a slash, never
            // text files, unlike Unity, which returns every asset of the type in that folder.
            return prefabs.Where(p => p.Key.StartsWith(path + "/")).Select(p => p.Value).OfType<T>().ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unloads nothing and hands back an operation that is already done, unlike Unity,
            // which frees unused assets asynchronously.
            return new AsyncOperation { isDone = true, progress = 1f };
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        public static T FromJson<T>(string json)
        {
            using (var doc = JsonDocument.Parse(json))
            {
                return (T)Read(doc.RootElement, typeof(T));
            }
        }

        static void Write(StringBuilder sb, object value)
        {
            if (value == null)
            {
                sb.Append("null");
            }
            else if (value is string || value is bool || value is float || value is double || value.GetType().IsPrimitive)
            {
                sb.Append(JsonSerializer.Serialize(value));
            }
            else if (value.GetType().IsEnum)
            {
                sb.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is IList)
            {
                sb.Append('[');
                bool first = true;
                foreach (var item in (IList)value)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, item);
                }
                sb.Append(']');
            }
            else
            {
                sb.Append('{');
                bool first = true;
                foreach (var f in Object.SerializedFields(value.GetType()))
                {
                    if (!first) sb.Append(',');
                    first = false;
                    sb.Append(JsonSerializer.Serialize(f.Name)).Append(':');
                    Write(sb, f.GetValue(value));
                }
                sb.Append('}');
            }
        }

        static object Read(JsonElement e, Type type)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return e.GetString();
            if (type == typeof(bool)) return e.GetBoolean();
            if (type.IsEnum) return Enum.ToObject(type, e.GetInt64());
            if (type.IsPrimitive) return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
            if (type.IsArray)
            {
                var items = e.EnumerateArray().ToList();
                var array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(Read(items[i], type.GetElementType()), i);
                return array;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in e.EnumerateArray()) list.Add(Read(item, type.GetGenericArguments()[0]));
                return list;
            }
            var result = Activator.CreateInstance(type, true);
            foreach (var f in Object.SerializedFields(type))
            {
                JsonElement fieldValue;
                if (e.TryGetProperty(f.Name, out fieldValue)) f.SetValue(result, Read(fieldValue, f.FieldType));
            }
            return result;
        }
    }
}
