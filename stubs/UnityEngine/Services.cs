// Stands in for Unity's engine services: Resources (with prefab views), Animator, assets, PlayerPrefs, Application, WWW, Time, Input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LitJson;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum FogMode { Linear = 1, Exponential, ExponentialSquared }
	public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13, Mouse0 = 323 }

	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }

	// Art is not shipped: these load as blank placeholders.
	public class Texture : Object { public int width = 1, height = 1; }
	public class Texture2D : Texture
	{
		public Texture2D(int w, int h) { width = w; height = h; }
	}
	public class RenderTexture : Texture
	{
		public RenderTexture(int w, int h, int depth) { width = w; height = h; }
	}
	public class Sprite : Object { }
	/// <summary>
	/// Any name gives a new shader and every shader reports support, while Unity's Shader.Find
	/// returns null for a shader it cannot find.
	/// </summary>
	public class Shader : Object { public static Shader Find(string n) { return new Shader { name = n }; } public bool isSupported { get { return true; } } }
	public class Material : Object
	{
		Dictionary<string, object> m_props = new Dictionary<string, object>();
		public Material(Shader s) { shader = s; }
		public Material(Material m) { shader = m.shader; m_props = new Dictionary<string, object>(m.m_props); }
		public Shader shader { get; set; }
		public void SetTexture(string n, Texture t) { m_props[n] = t; }
		public void SetFloat(string n, float v) { m_props[n] = v; }
		public float GetFloat(string n) { return m_props.TryGetValue(n, out var v) ? (float)v : 0; }
		public Texture GetTexture(string n) { return m_props.TryGetValue(n, out var v) ? v as Texture : null; }
	}
	/// <summary>
	/// Length is always 0 here, where Unity gives the clip's duration in seconds.
	/// </summary>
	public class AudioClip : Object { public float length { get { return 0; } } }
	public class Font : Object { }
	public class TextAsset : Object
	{
		internal byte[] data = new byte[0];
		public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}
	public class Light : Behaviour { public float intensity = 1, range = 10; public Color color = Color.white; }
	public class Camera : Behaviour
	{
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;
		/// <summary>
		/// Returns the point unchanged, where Unity projects it through the camera; the next method
		/// behaves the same way.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
		public Vector3 WorldToViewportPoint(Vector3 p) { return p; }
		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z); }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		// Renders nothing; the image effects on this object (OnRenderImage) run in order, each one's output the next one's input.
		public void Render()
		{
			var fx = GetComponents<MonoBehaviour>().Where(b => b.isActiveAndEnabled).Select(b => (b, m: b.GetType().GetMethod("OnRenderImage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))).Where(x => x.m != null).ToArray();
			var src = new RenderTexture(pixelWidth, pixelHeight, 24);
			for (int i = 0; i < fx.Length; i++) { var dst = i == fx.Length - 1 ? targetTexture : new RenderTexture(pixelWidth, pixelHeight, 0); fx[i].m.Invoke(fx[i].b, new object[] { src, dst }); src = dst; }
		}
	}
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// No sound plays, and isPlaying stays true until Stop or Pause, whereas Unity clears it
		/// when a non-looping clip ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		/// <summary>
		/// Does nothing, while Unity creates a temporary source that plays the clip.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip c, Vector3 p, float v = 1) { }
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		public int nameHash { get { return Animator.StringToHash(name ?? ""); } }
		public float normalizedTime { get; internal set; }
		/// <summary>
		/// Always 1, where Unity reports the state's length in seconds.
		/// </summary>
		public float length { get { return 1; } }
		public bool IsName(string n) { return n == name || n == "Base Layer." + name; }
	}

	// States play in no time: the message the view names for a state is sent on the next frame.
	public class Animator : Behaviour
	{
		internal static List<Animator> pending = new List<Animator>();
		internal Dictionary<string, string[]> states = new Dictionary<string, string[]>();
		[NonSerialized] string m_state, m_msg;
		[NonSerialized] int m_due;
		[NonSerialized] Dictionary<string, object> m_params = new Dictionary<string, object>();
		public static int StringToHash(string n) { int h = 0; foreach (char c in n) h = h * 31 + c; return h; }

		// A view gives trigger -> "Message", or -> [state, message, seconds]; "entry" is the state played on enable.
		internal void Configure(JsonData anim)
		{
			foreach (var k in anim.Keys) { var v = anim[k]; states[k] = v.IsArray ? new[] { (string)v[0], (string)v[1], v.Count > 2 ? v[2].ToString() : "0" } : new[] { k, (string)v, "0" }; }
		}
		internal override void Message(string m) { if (m == "OnEnable" && states.ContainsKey("entry")) Enter(states["entry"]); }
		internal bool Due { get { return m_due <= Time.frameCount + 1; } }
		void Enter(string[] s)
		{
			m_state = s[0]; m_msg = s[1];
			m_due = Time.frameCount + Math.Max(1, (int)Math.Ceiling(float.Parse(s[2], System.Globalization.CultureInfo.InvariantCulture) * 30));
			if (m_msg != null && !pending.Contains(this)) pending.Add(this);
		}
		internal void Fire()
		{
			if (Time.frameCount < m_due) return;
			pending.Remove(this);
			var msg = m_msg; m_msg = null;
			if (msg != null && isActiveAndEnabled) go.SendMessage(msg, null, SendMessageOptions.DontRequireReceiver);
		}

		public void SetTrigger(string t)
		{
			if (!isActiveAndEnabled) return;
			Enter(states.TryGetValue(t, out var s) ? s : new[] { t, null, "0" });
		}
		/// <summary>
		/// Does nothing, unlike Unity, which clears a set trigger; here SetTrigger enters its state
		/// at once, so no trigger is left waiting.
		/// </summary>
		public void ResetTrigger(string t) { }
		public void Play(string state, int layer = -1, float time = 0) { var s = states.Values.FirstOrDefault(x => x[0] == state); if (isActiveAndEnabled) Enter(s ?? new[] { state, null, "0" }); }
		public void Play(int hash, int layer = -1, float time = 0) { Play(states.Values.Select(x => x[0]).Append(m_state).FirstOrDefault(n => n != null && StringToHash(n) == hash) ?? m_state, layer, time); }
		/// <summary>
		/// normalizedTime is only 0 before the state is due and 1 after it, where Unity reports
		/// fractional progress.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { name = m_state, normalizedTime = Time.frameCount >= m_due ? 1 : 0 }; }
		public void SetBool(string n, bool v) { m_params[n] = v; }
		public void SetFloat(string n, float v) { m_params[n] = v; }
		public float GetFloat(string n) { return m_params.TryGetValue(n, out var v) ? (float)v : 0; }
	}

	public class Animation : Behaviour
	{
		public bool Play() { return true; }
		public void Stop() { }
	}

	public static class Graphics
	{
		public static readonly List<(Texture source, RenderTexture dest, Material material)> Blits = new List<(Texture, RenderTexture, Material)>(); // each blit, with a copy of its material's parameters then
		/// <summary>
		/// Records the call instead of copying pixels as Unity does.
		/// </summary>
		public static void Blit(Texture s, RenderTexture d) { Blits.Add((s, d, null)); }
		public static void Blit(Texture s, RenderTexture d, Material m, int pass = -1) { Blits.Add((s, d, m == null ? null : new Material(m))); }
	}
	public static class RenderSettings { public static Material skybox; public static bool fog; public static FogMode fogMode; public static Color fogColor; public static float fogStartDistance, fogEndDistance; }

	public static class Resources
	{
		static Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static JsonData s_views;
		internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		static string FindFile(string path)
		{
			var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
			return Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)).OrderBy(f => f).FirstOrDefault() : null;
		}
		public static Object Load(string path) { return FindFile(path) != null ? Load(path, typeof(TextAsset)) : null; }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type t)
		{
			var key = t.Name + ":" + path;
			if (s_cache.TryGetValue(key, out var o)) return o;
			if (t == typeof(TextAsset)) { var f = FindFile(path); o = f == null ? null : new TextAsset { data = File.ReadAllBytes(f) }; }
			else if (t == typeof(GameObject) || t == typeof(Object)) o = Prefab(path);
			else if (t == typeof(Texture2D)) o = new Texture2D(1, 1);
			else o = (Object)Activator.CreateInstance(t, true);
			// Apart from a TextAsset whose file is missing, every type yields an object, whereas
			// Unity's Load returns null when no asset is at the path.
			if (o != null) o.name = Path.GetFileName(path);
			return s_cache[key] = o;
		}
		/// <summary>
		/// Does nothing, while Unity unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object o) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		// A prefab is built from its views in PrefabViews.json ("default", then its path; "dir/name*" matches by prefix); lookups grow it.
		static GameObject Prefab(string path)
		{
			if (s_views == null) { var f = Path.Combine(Root, "PrefabViews.json"); s_views = File.Exists(f) ? JsonMapper.ToObject(File.ReadAllText(f)) : new JsonData(); s_views.SetJsonType(JsonType.Object); }
			var g = new GameObject(Path.GetFileName(path), true) { grows = true };
			foreach (var v in s_views.Keys.Where(k => k == path || k.EndsWith("*") && path.StartsWith(k.TrimEnd('*'))).Prepend("default"))
			{
				if (!s_views.ContainsKey(v)) continue;
				foreach (var node in s_views[v].Keys)
				{
					var spec = s_views[v][node];
					var n = node == "" ? g : g.transform.Find(node).gameObject;
					n.placed = node.Contains('/');
					if (spec.ContainsKey("add"))
						foreach (JsonData c in spec["add"])
						{
							var type = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(GameObject).Assembly).Assemblies.Select(a => a.GetType((string)c)).FirstOrDefault(x => x != null);
							if (type == null) Debug.LogError("PrefabViews: no class " + c);
							else if (n.comps.All(x => x.GetType() != type)) n.AddComponent(type).Grown();
						}
					if (spec.ContainsKey("anim")) n.GetComponent<Animator>().Configure(spec["anim"]);
					if (spec.ContainsKey("active")) n.SetActive((bool)spec["active"]);
					if (spec.ContainsKey("tag")) n.tag = (string)spec["tag"];
					if (spec.ContainsKey("size")) ((RectTransform)n.transform).sizeDelta = new Vector2((int)spec["size"][0], (int)spec["size"][1]);
					if (spec.ContainsKey("group")) n.GetComponent<UI.Toggle>().group = g.transform.Find((string)spec["group"]).GetComponent<UI.ToggleGroup>();
				}
			}
			return g;
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_data;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, object> Data
		{
			get
			{
				if (s_data != null) return s_data;
				s_data = new Dictionary<string, object>();
				if (File.Exists(FilePath)) foreach (var kv in JsonMapper.ToObject<Dictionary<string, object>>(File.ReadAllText(FilePath))) s_data[kv.Key] = kv.Value;
				return s_data;
			}
		}
		internal static void Reset() { s_data = null; }
		/// <summary>
		/// Each set writes the file at once, whereas Unity's PlayerPrefs writes to disk on Save or
		/// on quit.
		/// </summary>
		static void Set(string k, object v) { Data[k] = v; Save(); }
		public static void SetInt(string k, int v) { Set(k, v); }
		public static int GetInt(string k, int d = 0) { return Data.TryGetValue(k, out var v) && v is int i ? i : d; }
		public static void Save() { Directory.CreateDirectory(Application.persistentDataPath); File.WriteAllText(FilePath, JsonMapper.ToJson(Data)); }
	}

	public static class Application
	{
		static string s_data;
		// The game's saved files live in a folder under the user's home; a test may point it elsewhere.
		public static string persistentDataPath
		{
			get { return s_data ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile, Environment.SpecialFolderOption.DoNotVerify), ".draromex"); }
			set { s_data = value; PlayerPrefs.Reset(); }
		}
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } } // the phone the game is built for
		public static List<string> openedUrls = new List<string>();
		public static bool quitRequested;
		/// <summary>
		/// Only records and logs the address, where Unity opens it in the browser or handling app.
		/// </summary>
		public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL " + url); }
		public static void Quit() { quitRequested = true; }
	}

	public static class Time
	{
		internal static double t, ut; // the clocks are summed in double: a float sum of 1/30 s steps falls behind
		public static float time { get { return (float)t; } }
		public static float deltaTime { get { return 1f / 30 * timeScale; } }
		public static float unscaledDeltaTime { get { return 1f / 30; } }
		public static float realtimeSinceStartup { get { return (float)ut; } }
		public static float timeScale { get; set; } = 1;
		public static int frameCount { get; internal set; }
	}

	public static class Debug
	{
		public static List<string> errors = new List<string>();
		public static bool verbose = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";
		public static void Log(object m) { if (verbose) Console.Error.WriteLine(m); }
		public static void LogError(object m) { errors.Add("" + m); Console.Error.WriteLine("ERROR " + m); }
		public static void LogException(Exception e) { LogError(e); }
	}

	public struct Resolution { public int width, height; }
	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720, where Unity reports the real screen or window size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
	}
	public static class Input
	{
		/// <summary>
		/// Always zero, unlike Unity, which tracks the pointer.
		/// </summary>
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		internal static KeyCode pressed; // a key tapped during this frame (the player's "key" command)
		public static bool GetKeyUp(KeyCode k) { return k == pressed && k != KeyCode.None; }
	}
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "headless-" + Environment.MachineName; } }
		public static string deviceModel { get { return "Headless"; } }
	}

	public class GUIStyle { public int fontSize; public TextAnchor alignment; public GUIStyleState normal = new GUIStyleState(); }
	public class GUIStyleState { public Color textColor; }
	public static class GUI { public static void Label(Rect r, string t, GUIStyle s = null) { } public static Color color { get; set; } }
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform { }
}
