using System.IO;
using LitJson;
using UnityEngine;

namespace Britero.Core
{
	/// <summary>
	/// A JSON file under Application.persistentDataPath; Load gives null when there is none.
	/// </summary>
	public static class SaveFile
	{
		public static JsonData Load(string name)
		{
			string path = Path.Combine(Application.persistentDataPath, name);
			return File.Exists(path) ? JsonMapper.ToObject(File.ReadAllText(path)) : null;
		}

		public static void Save(string name, JsonData data)
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(Path.Combine(Application.persistentDataPath, name), data.ToJson());
		}
	}
}
