/*
 * Loads a Resources text asset and parses it as JSON; LoadTextJsonFile forwards to LoadJsonFile
 * with the same name.
 */
using LitJson;
using UnityEngine;

namespace Britero.Core
{
	public static class Utils
	{
		public static JsonData LoadJsonFile(string name)
		{
			TextAsset asset = (TextAsset)Resources.Load(name);
			return JsonMapper.ToObject(asset.text);
		}

		public static JsonData LoadTextJsonFile(string name)
		{
			return LoadJsonFile(name);
		}
	}
}
