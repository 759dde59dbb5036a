// Stand-in for UnityEngine.PlayerPrefs: ints, floats and strings in memory, read at first use from the file named by the
// environment variable REKILLERS_PREFS (default prefs.txt in the working folder) and written there on Save().
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath
		{
			get { return Environment.GetEnvironmentVariable("REKILLERS_PREFS") ?? "prefs.txt"; }
		}

		// One line a key: kind (i, f or s), a tab, the key, a tab, the value with \ and line breaks escaped.
		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] parts = line.Split('\t');
							if (parts.Length != 3)
							{
								continue;
							}
							string text = parts[2].Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
							values[parts[1]] = parts[0] == "i" ? int.Parse(text, CultureInfo.InvariantCulture)
								: parts[0] == "f" ? float.Parse(text, CultureInfo.InvariantCulture) : (object)text;
						}
					}
				}
				return values;
			}
		}

		internal static void Unload()
		{
			values = null;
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

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}

		public static void Save()
		{
			File.WriteAllLines(FilePath, Values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p =>
			{
				string kind = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				string text = Convert.ToString(p.Value, CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
				return kind + "\t" + p.Key + "\t" + text;
			}));
		}
	}
}
