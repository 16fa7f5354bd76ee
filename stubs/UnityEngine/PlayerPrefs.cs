// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in a JSON file under
// Application.persistentDataPath; written by Save(), by EngineHost.Pause(true) and EngineHost.Quit().
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// One key holds one value of one type, as in Unity.
		sealed class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		static readonly JsonSerializerOptions s_json = new JsonSerializerOptions
		{
			IncludeFields = true,
			WriteIndented = true,
			NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
		};

		static Store s_store;

		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Store store
		{
			get
			{
				if (s_store == null)
					s_store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file), s_json) : new Store();
				return s_store;
			}
		}

		public static void SetInt(string key, int value) { DeleteKey(key); store.ints[key] = value; }
		public static void SetFloat(string key, float value) { DeleteKey(key); store.floats[key] = value; }
		public static void SetString(string key, string value) { DeleteKey(key); store.strings[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return store.ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			float value;
			return store.floats.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return store.strings.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static bool HasKey(string key) { return store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			store.ints.Remove(key);
			store.floats.Remove(key);
			store.strings.Remove(key);
		}

		public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(store, s_json)); }
	}
}
