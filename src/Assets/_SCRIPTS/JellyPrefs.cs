/*
 * Saving turns the object into JSON with System.Text.Json and stores the text under the key;
 * loading reads that text back into the asked type. Only fields take part, since OnlyFields strips
 * every property from object contracts.
 */
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

// Saves the PrivateData objects of the stage (their fields) as text under a key of SecurePrefs.
public static class JellyPrefs
{
	private static readonly JsonSerializerOptions m_Options = new JsonSerializerOptions
	{
		IncludeFields		= true,
		TypeInfoResolver	= new DefaultJsonTypeInfoResolver { Modifiers = { OnlyFields } },
	};
	//----------------------------
	private static void OnlyFields(JsonTypeInfo info)
	{
		if (info.Kind != JsonTypeInfoKind.Object)
			return;
		for (int i = info.Properties.Count - 1; i >= 0; i--)
		{
			// Entries not backed by a field are removed; the loop runs backwards so RemoveAt does
			// not skip the entry after a removed one.
			if (!(info.Properties[i].AttributeProvider is FieldInfo))
				info.Properties.RemoveAt(i);
		}
	}
	//----------------------------
	public static void SaveObject(string strKey, object obj)
	{
		SecurePrefs.SetString(strKey, JsonSerializer.Serialize(obj, obj.GetType(), m_Options));
	}
	//----------------------------
	public static object LoadObject(string strKey, Type type)
	{
		string strData = SecurePrefs.GetString(strKey, string.Empty);
		// An unset or empty key gives null, not a default object.
		if (strData.Length == 0)
			return null;
		return JsonSerializer.Deserialize(strData, type, m_Options);
	}
}
