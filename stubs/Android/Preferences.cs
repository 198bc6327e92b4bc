// Stand-in for Android's shared preferences (Android.Content.ISharedPreferences and its editor,
// Android.Preferences.PreferenceManager): one small JSON file per name under the phone's data
// folder, so values survive a restart of the phone.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.StandIn;
using Newtonsoft.Json;

namespace Android.Content
{
    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);

        int GetInt(string key, int defValue);

        bool GetBoolean(string key, bool defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        void Apply();

        bool Commit();
    }

    /// <summary>A handle on the named file of the phone that is running now.</summary>
    internal sealed class SharedPreferences : ISharedPreferences
    {
        private readonly string name;

        public SharedPreferences(string name)
        {
            this.name = name;
        }

        public string GetString(string key, string defValue) => get(key, defValue);

        public int GetInt(string key, int defValue) => get(key, defValue);

        public bool GetBoolean(string key, bool defValue) => get(key, defValue);

        public ISharedPreferencesEditor Edit() => new Editor(name);

        /// <summary>A key holding a value of another type throws, as Android's ClassCastException.</summary>
        private T get<T>(string key, T defValue)
        {
            object value = Phone.preferencesFile(name).get(key);
            if (value == null)
            {
                return defValue;
            }
            if (value is T typed)
            {
                return typed;
            }
            throw new InvalidCastException(PreferencesFile.javaName(value.GetType()) + " cannot be cast to " + PreferencesFile.javaName(typeof(T)));
        }

        /// <summary>Buffers puts until Apply or Commit, then writes them to the file at once.</summary>
        private sealed class Editor : ISharedPreferencesEditor
        {
            private readonly string name;
            private readonly Dictionary<string, object> changes = new Dictionary<string, object>();

            public Editor(string name)
            {
                this.name = name;
            }

            public ISharedPreferencesEditor PutString(string key, string value) => put(key, value);

            public ISharedPreferencesEditor PutInt(string key, int value) => put(key, value);

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => put(key, value);

            /// <summary>
            /// Apply writes the file synchronously before it returns, unlike Android, where apply
            /// updates the in-memory values at once and writes them to disk in the background.
            /// </summary>
            public void Apply() => Commit();

            public bool Commit()
            {
                Dictionary<string, object> pending;
                lock (changes)
                {
                    pending = new Dictionary<string, object>(changes);
                    changes.Clear();
                }
                Phone.preferencesFile(name).write(pending);
                // Commit always returns true here, and a failed write throws out of write instead,
                // whereas Android's commit returns false when the values could not be written.
                return true;
            }

            private ISharedPreferencesEditor put(string key, object value)
            {
                lock (changes)
                {
                    changes[key] = value;
                }
                return this;
            }
        }
    }

    /// <summary>The values of one name, loaded from and saved to NAME.json.</summary>
    internal sealed class PreferencesFile
    {
        private readonly string path;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public PreferencesFile(string path)
        {
            this.path = path;
            if (File.Exists(path))
            {
                var stored = JsonConvert.DeserializeObject<Dictionary<string, StoredValue>>(File.ReadAllText(path));
                foreach (var pair in stored)
                {
                    values[pair.Key] = pair.Value.toValue();
                }
            }
        }

        public object get(string key)
        {
            lock (values)
            {
                return values.TryGetValue(key, out object value) ? value : null;
            }
        }

        /// <summary>A null value removes the key, as putString(key, null) does.</summary>
        public void write(Dictionary<string, object> changes)
        {
            lock (values)
            {
                foreach (var pair in changes)
                {
                    if (pair.Value == null)
                    {
                        values.Remove(pair.Key);
                    }
                    else
                    {
                        values[pair.Key] = pair.Value;
                    }
                }
                var stored = new Dictionary<string, StoredValue>();
                foreach (var pair in values)
                {
                    stored[pair.Key] = StoredValue.from(pair.Value);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(stored, Formatting.Indented));
            }
        }

        public static string javaName(Type type)
        {
            if (type == typeof(int))
            {
                return "java.lang.Integer";
            }
            if (type == typeof(bool))
            {
                return "java.lang.Boolean";
            }
            return "java.lang.String";
        }

        private sealed class StoredValue
        {
            public string type { get; set; }

            public string value { get; set; }

            public static StoredValue from(object value)
            {
                if (value is int i)
                {
                    return new StoredValue { type = "int", value = i.ToString(System.Globalization.CultureInfo.InvariantCulture) };
                }
                if (value is bool b)
                {
                    return new StoredValue { type = "boolean", value = b ? "true" : "false" };
                }
                return new StoredValue { type = "string", value = (string)value };
            }

            public object toValue()
            {
                switch (type)
                {
                    case "int":
                        return int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                    case "boolean":
                        return value == "true";
                    default:
                        return value;
                }
            }
        }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        /// <summary>The file named PACKAGE_preferences, as on Android.</summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
        }
    }
}
