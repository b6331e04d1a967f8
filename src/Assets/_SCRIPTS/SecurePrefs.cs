/*
 * Each method passes its arguments unchanged to the PlayerPrefs method of the same name and
 * returns its result, so a key read or written here is the same key PlayerPrefs holds.
 */
using UnityEngine;

// The game's saved data: every key and value is kept through PlayerPrefs.
public static class SecurePrefs
{
	public static bool HasKey(string strKey)
	{
		return PlayerPrefs.HasKey(strKey);
	}
	//----------------------------
	public static int GetInt(string strKey, int nDefault)
	{
		// The default is returned when the key has not been set; GetFloat and GetString do the
		// same.
		return PlayerPrefs.GetInt(strKey, nDefault);
	}
	//----------------------------
	public static float GetFloat(string strKey, float fDefault)
	{
		return PlayerPrefs.GetFloat(strKey, fDefault);
	}
	//----------------------------
	public static string GetString(string strKey, string strDefault)
	{
		return PlayerPrefs.GetString(strKey, strDefault);
	}
	//----------------------------
	public static void SetInt(string strKey, int nValue)
	{
		PlayerPrefs.SetInt(strKey, nValue);
	}
	//----------------------------
	public static void SetFloat(string strKey, float fValue)
	{
		PlayerPrefs.SetFloat(strKey, fValue);
	}
	//----------------------------
	public static void SetString(string strKey, string strValue)
	{
		PlayerPrefs.SetString(strKey, strValue);
	}
	//----------------------------
	public static void DeleteKey(string strKey)
	{
		// Afterwards HasKey is false and each getter returns its default.
		PlayerPrefs.DeleteKey(strKey);
	}
}
