// Stand-in for the phone's isolated storage settings: the values (ints, bools, doubles, strings) are
// kept in a "type<TAB>key<TAB>value" file in the program's folder, read back on the next start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private static IsolatedStorageSettings applicationSettings;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private static string FilePath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "IsolatedStorageSettings.txt"); }
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (applicationSettings == null)
                {
                    applicationSettings = new IsolatedStorageSettings();
                    if (File.Exists(FilePath))
                        foreach (string[] f in File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(f => f.Length == 3))
                            applicationSettings.values[f[1]] = Parse(f[0], f[2]);
                }
                return applicationSettings;
            }
        }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            values.Add(key, value);
        }

        public void Clear()
        {
            values.Clear();
        }

        public void Save()
        {
            File.WriteAllLines(FilePath, values.Select(v => TypeOf(v.Value) + "\t" + v.Key + "\t"
                + System.Convert.ToString(v.Value, CultureInfo.InvariantCulture)));
        }

        private static string TypeOf(object value)
        {
            // Any other type goes through Convert.ToString and comes back as a string, so a long
            // or a DateTime returns as text; the phone's settings keep any serializable type.
            return value is int ? "int" : value is bool ? "bool" : value is double ? "double" : "string";
        }

        private static object Parse(string type, string text)
        {
            switch (type)
            {
                case "int":
                    return int.Parse(text, CultureInfo.InvariantCulture);
                case "bool":
                    return bool.Parse(text);
                case "double":
                    return double.Parse(text, CultureInfo.InvariantCulture);
                default:
                    return text;
            }
        }
    }
}
