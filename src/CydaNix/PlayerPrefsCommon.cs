/*
 * Static pass-throughs to Unity's PlayerPrefs, with defaults of 0, 0f and an empty string when a
 * key is absent.
 */
using UnityEngine;

namespace CydaNix
{
	public class PlayerPrefsCommon
	{
		public static void SetInt(string key, int val)
		{
			PlayerPrefs.SetInt (key, val);
		}

		public static void SetFloat(string key, float val)
		{
			PlayerPrefs.SetFloat (key, val);
		}

		public static void SetString(string key, string val)
		{
			PlayerPrefs.SetString (key, val);
		}

		public static int GetInt(string key, int val = 0)
		{
			return PlayerPrefs.GetInt (key, val);
		}

		public static float GetFloat(string key, float val = 0f)
		{
			return PlayerPrefs.GetFloat (key, val);
		}

		public static string GetString(string key, string val = "")
		{
			return PlayerPrefs.GetString (key, val);
		}

		public static bool HasKey(string key)
		{
			return PlayerPrefs.HasKey (key);
		}

		public static void DeleteKey(string key)
		{
			PlayerPrefs.DeleteKey (key);
		}

		public static void DeleteAll()
		{
			PlayerPrefs.DeleteAll ();
		}

		public static bool Save()
		{
			// The result is always true, because PlayerPrefs.Save reports no status.
			PlayerPrefs.Save ();
			return true;
		}
	}
}
