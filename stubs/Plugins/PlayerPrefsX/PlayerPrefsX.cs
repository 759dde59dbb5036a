// Stand-in for the game's PlayerPrefsX (ArrayPrefs2 extended with scalars): every value lives in UnityEngine.PlayerPrefs, one key space.
using System;
using System.Globalization;
using UnityEngine;

public static class PlayerPrefsX
{
	// Bools are stored as ints 0/1. An array is one string: its kind and length, then its items joined by '|', numbers in the
	// invariant culture (shortest exact form), a Vector3 or Quaternion as "x,y,z(,w)"; in strings '%' and '|' are escaped as
	// %25 and %7C. E.g. "Vector3[2]:1,0,2.5|-3,0,4", "string[1]:Turret_Handgun". A getter finding another kind returns its default.

	public static int GetInt(string key, int defaultValue = 0)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static float GetFloat(string key, float defaultValue)
	{
		return PlayerPrefs.GetFloat(key, defaultValue);
	}

	public static void SetFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}

	// Two reads with different defaults agree only when an int is stored.
	public static bool GetBool(string key, bool defaultValue = false)
	{
		int value = PlayerPrefs.GetInt(key, 0);
		return value == PlayerPrefs.GetInt(key, 1) ? value != 0 : defaultValue;
	}

	public static bool SetBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
		return true;
	}

	public static bool SetIntArray(string key, int[] intArray)
	{
		return SetArray(key, "int", intArray, v => v.ToString(CultureInfo.InvariantCulture));
	}

	public static int[] GetIntArray(string key)
	{
		return GetArray(key, "int", s => int.Parse(s, CultureInfo.InvariantCulture));
	}

	public static bool SetFloatArray(string key, float[] floatArray)
	{
		return SetArray(key, "float", floatArray, Text);
	}

	public static float[] GetFloatArray(string key)
	{
		return GetArray(key, "float", Number);
	}

	public static bool SetStringArray(string key, string[] stringArray)
	{
		return SetArray(key, "string", stringArray, s => (s ?? "").Replace("%", "%25").Replace("|", "%7C"));
	}

	public static string[] GetStringArray(string key)
	{
		return GetArray(key, "string", s => s.Replace("%7C", "|").Replace("%25", "%"));
	}

	public static bool SetVector3Array(string key, Vector3[] vector3Array)
	{
		return SetArray(key, "Vector3", vector3Array, v => Text(v.x) + "," + Text(v.y) + "," + Text(v.z));
	}

	public static Vector3[] GetVector3Array(string key)
	{
		return GetArray(key, "Vector3", s =>
		{
			float[] f = Numbers(s, 3);
			return new Vector3(f[0], f[1], f[2]);
		});
	}

	public static bool SetQuaternionArray(string key, Quaternion[] quaternionArray)
	{
		return SetArray(key, "Quaternion", quaternionArray, q => Text(q.x) + "," + Text(q.y) + "," + Text(q.z) + "," + Text(q.w));
	}

	public static Quaternion[] GetQuaternionArray(string key)
	{
		return GetArray(key, "Quaternion", s =>
		{
			float[] f = Numbers(s, 4);
			return new Quaternion(f[0], f[1], f[2], f[3]);
		});
	}

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}

	static bool SetArray<T>(string key, string kind, T[] values, Func<T, string> format)
	{
		if (values == null)
		{
			return false;
		}
		PlayerPrefs.SetString(key, kind + "[" + values.Length + "]:" + string.Join("|", Array.ConvertAll(values, v => format(v))));
		return true;
	}

	// An absent key, another kind or a malformed value reads as an empty array, as ArrayPrefs2 answers for an absent key.
	static T[] GetArray<T>(string key, string kind, Func<string, T> parse)
	{
		string text = PlayerPrefs.GetString(key, "");
		string prefix = kind + "[";
		int colon = text.IndexOf("]:", StringComparison.Ordinal);
		int count;
		if (!text.StartsWith(prefix, StringComparison.Ordinal) || colon < 0
			|| !int.TryParse(text.Substring(prefix.Length, colon - prefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out count))
		{
			return new T[0];
		}
		string[] items = count == 0 ? new string[0] : text.Substring(colon + 2).Split('|');
		if (items.Length != count)
		{
			return new T[0];
		}
		try
		{
			return Array.ConvertAll(items, s => parse(s));
		}
		catch (Exception e) when (e is FormatException || e is OverflowException)
		{
			return new T[0];
		}
	}

	static string Text(float value)
	{
		return value.ToString("R", CultureInfo.InvariantCulture);
	}

	static float Number(string text)
	{
		return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	static float[] Numbers(string text, int count)
	{
		string[] parts = text.Split(',');
		if (parts.Length != count)
		{
			throw new FormatException();
		}
		return Array.ConvertAll(parts, Number);
	}
}
