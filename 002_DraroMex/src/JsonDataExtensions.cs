/*
 * Checks for a key only on object JsonData; arrays and scalars give false.
 */
using LitJson;

public static class JsonDataExtensions
{
	public static bool Contains(this JsonData data, string key)
	{
		return data.IsObject && data.ContainsKey(key);
	}
}
