// Stands in for Unity's object model: Object, GameObject, Component, Transform, MonoBehaviour, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		[NonSerialized] internal bool destroyed;
		string m_name = "";
		public virtual string name { get { return m_name; } set { m_name = value; } }
		/// <summary>
		/// The identity hash code used here need not be unique, whereas Unity gives each live
		/// object its own instance ID.
		/// </summary>
		public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public static bool operator ==(Object a, Object b) { bool x = Dead(a), y = Dead(b); return x || y ? x && y : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return GetInstanceID(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>
		/// The delay t is ignored in this stub, and the object is queued at once, whereas Unity
		/// destroys it only after t seconds.
		/// </summary>
		public static void Destroy(Object o, float t = 0) { if (!Dead(o)) Player.destroyQueue.Add(o); }
		public static void DestroyImmediate(Object o) { Player.DestroyNow(o); }
		public static Object Instantiate(Object o) { return Clone(o); }
		public static T Instantiate<T>(T o) where T : Object { return (T)Clone(o); }

		static Object Clone(Object o)
		{
			if (o is Component c) { var g = (GameObject)Clone(c.gameObject); return g.comps[c.gameObject.comps.IndexOf(c)]; }
			// An object that is neither a GameObject nor a Component comes back as itself here,
			// whereas Unity's Instantiate copies any Object.
			if (!(o is GameObject src)) return o;
			var map = new Dictionary<object, object>();
			var copy = src.CloneTree(map, null);
			foreach (var kv in map) if (kv.Key is Component sc) GameObject.CopyFields(sc, (Component)kv.Value, map);
			copy.name = src.name + "(Clone)";
			copy.Wake();
			return copy;
		}
	}

	public class GameObject : Object
	{
		[NonSerialized] internal List<Component> comps = new List<Component>();
		[NonSerialized] internal bool asset, grows, inScene, placed;
		internal static List<GameObject> roots = new List<GameObject>();
		bool m_active = true;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] types) : this(name, false) { foreach (var t in types) AddComponent(t); }
		internal GameObject(string name, bool isAsset)
		{
			this.name = name; asset = isAsset;
			// Every object gets a RectTransform here, whereas Unity gives a plain GameObject a
			// Transform.
			comps.Add(new RectTransform { go = this });
			if (!asset) { inScene = true; roots.Add(this); }
		}

		public Transform transform { get { return (Transform)comps[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy { get { return inScene && !destroyed && m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public bool Grows { get { return grows || (transform.parent != null && transform.parent.gameObject.Grows); } }

		public void SetActive(bool v)
		{
			if (m_active == v) return;
			bool was = activeInHierarchy;
			m_active = v;
			if (!was && activeInHierarchy) Wake();
			else if (was && !activeInHierarchy) Sleep();
		}

		internal IEnumerable<GameObject> Tree()
		{
			yield return this;
			foreach (var c in transform.children.ToArray()) foreach (var g in c.gameObject.Tree()) yield return g;
		}
		internal static IEnumerable<GameObject> All() { return roots.ToArray().SelectMany(r => r.Tree()); }

		// Awake/OnEnable for the active part of this tree, as Unity does when it becomes active.
		internal void Wake()
		{
			if (!activeInHierarchy) return;
			foreach (var g in Tree().ToArray())
				if (g.activeInHierarchy) foreach (var b in g.comps.OfType<Behaviour>().ToArray()) b.Activate();
		}
		internal void Sleep()
		{
			foreach (var g in Tree().ToArray())
				foreach (var b in g.comps.OfType<Behaviour>().ToArray()) b.Deactivate();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = this; comps.Add(c);
			if (c is Behaviour b && activeInHierarchy) b.Activate();
			return c;
		}
		// Component types a prefab lookup may add: the stand-in's own concrete ones, not the base classes.
		static bool Auto(Type t) { return t.Assembly == typeof(GameObject).Assembly && !t.IsAbstract && typeof(Component).IsAssignableFrom(t) && !new[] { typeof(Component), typeof(Transform), typeof(Behaviour), typeof(MonoBehaviour), typeof(EventSystems.UIBehaviour) }.Contains(t); }
		public Component GetComponent(Type t)
		{
			var c = comps.FirstOrDefault(x => t.IsInstanceOfType(x));
			// Under a growing tree, a missing concrete stub component is added and returned,
			// whereas Unity's GetComponent gives null when none is attached.
			if (c == null && Grows && Auto(t)) { c = AddComponent(t); c.Grown(); }
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			var c = comps.FirstOrDefault(x => x.GetType().Name == type);
			if (c == null && Grows) { var t = typeof(GameObject).Assembly.GetTypes().FirstOrDefault(x => x.Name == type && Auto(x)); if (t != null) { c = AddComponent(t); c.Grown(); } }
			return c;
		}
		public T[] GetComponents<T>() { return comps.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var c = GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
			return c == null && Grows && Auto(typeof(T)) ? GetComponent<T>() : c;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToArray();
		}

		public void SendMessage(string method, object value = null, SendMessageOptions o = SendMessageOptions.RequireReceiver)
		{
			bool got = false;
			if (activeInHierarchy)
				foreach (var b in comps.OfType<MonoBehaviour>().ToArray()) got |= b.Call(method, value);
			if (!got && o == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		public static GameObject Find(string path)
		{
			bool abs = path.StartsWith("/");
			var parts = path.Trim('/').Split('/');
			foreach (var g in All())
			{
				if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
				var t = g.transform; int i = parts.Length - 1;
				while (i > 0 && t.parent != null && t.parent.name == parts[i - 1]) { t = t.parent; i--; }
				if (i == 0 && (!abs || t.parent == null)) return g;
			}
			return null;
		}
		/// <summary>
		/// An undefined tag gives null here, and FindGameObjectsWithTag gives an empty array,
		/// whereas Unity throws for both.
		/// </summary>
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return All().Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }

		internal GameObject CloneTree(Dictionary<object, object> map, Transform parent)
		{
			var g = new GameObject(name, false) { tag = tag, layer = layer, m_active = m_active, grows = Grows, placed = placed };
			if (parent != null) { roots.Remove(g); g.transform.parent_ = parent; parent.children.Add(g.transform); }
			map[this] = g; map[transform] = g.transform;
			foreach (var c in comps.Skip(1)) { var n = (Component)Activator.CreateInstance(c.GetType(), true); n.go = g; g.comps.Add(n); map[c] = n; }
			foreach (var ch in transform.children) ch.gameObject.CloneTree(map, g.transform);
			return g;
		}

		// Copies what Unity would serialize: public fields (all fields of stand-in types), remapping refs into the tree.
		internal static void CopyFields(Component s, Component d, Dictionary<object, object> map)
		{
			for (var t = s.GetType(); t != typeof(Component); t = t.BaseType)
			{
				bool mine = t.Assembly == typeof(GameObject).Assembly;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType) || !(mine || f.IsPublic)) continue;
					f.SetValue(d, CopyValue(f.GetValue(s), map));
				}
			}
		}
		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (map.TryGetValue(v, out var m)) return m;
			if (v is Events.UnityEventBase e) return e.CopyPersistent();
			if (v is EventSystems.EventTrigger.Entry en) return new EventSystems.EventTrigger.Entry { eventID = en.eventID };
			if (v is Array a) { var n = (Array)a.Clone(); for (int i = 0; i < n.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i); return n; }
			if (v is IList l && v.GetType().IsGenericType) { var n = (IList)Activator.CreateInstance(v.GetType()); foreach (var x in l) n.Add(CopyValue(x, map)); return n; }
			return v;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject { get { return go; } }
		// Sets up the parts a component added under a prefab needs (its usual child nodes).
		internal virtual void Grown() { }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool inactive = false) { return go.GetComponentInChildren<T>(inactive); }
		public T[] GetComponentsInChildren<T>(bool inactive = false) { return go.GetComponentsInChildren<T>(inactive); }
		public void SendMessage(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) { go.SendMessage(m, v, o); }
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;
		[NonSerialized] internal bool awoken, started, onEnabled;
		public bool enabled { get { return m_enabled; } set { if (m_enabled == value) return; m_enabled = value; if (value) Activate(); else if (onEnabled) { onEnabled = false; Message("OnDisable"); } } }
		public bool isActiveAndEnabled { get { return m_enabled && go.activeInHierarchy; } }
		internal virtual void Message(string m) { }
		internal virtual void Activate()
		{
			if (!go.activeInHierarchy) return;
			if (!awoken) { awoken = true; Message("Awake"); }
			if (m_enabled && !onEnabled && !destroyed) { onEnabled = true; Message("OnEnable"); }
		}
		internal virtual void Deactivate() { if (onEnabled) { onEnabled = false; Message("OnDisable"); } }
	}

	public class MonoBehaviour : Behaviour
	{
		static Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
		[NonSerialized] internal List<Coroutine> routines = new List<Coroutine>();

		internal static MethodInfo Method(Type t, string n)
		{
			if (s_methods.TryGetValue((t, n), out var m)) return m;
			for (var x = t; m == null && x != null && x != typeof(MonoBehaviour); x = x.BaseType)
				m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(i => i.Name == n && i.GetParameters().Length <= 1);
			return s_methods[(t, n)] = m;
		}
		internal bool Call(string name, object arg = null)
		{
			var m = Method(GetType(), name);
			if (m == null) return false;
			var ps = m.GetParameters();
			var r = m.Invoke(this, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
			if (r is IEnumerator e) StartCoroutine(e);
			return true;
		}
		internal override void Message(string m) { Player.Guard(() => Call(m)); }
		internal override void Deactivate() { base.Deactivate(); StopAllCoroutines(); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!"); return null; }
			var c = new Coroutine { owner = this };
			c.stack.Push(routine);
			routines.Add(c);
			c.Step();
			return c;
		}
		public void StopCoroutine(Coroutine c) { if (c != null) c.Stop(); }
		public void StopAllCoroutines() { foreach (var c in routines.ToArray()) c.Stop(); }
	}

	public class YieldInstruction { }
	public class WaitForEndOfFrame : YieldInstruction { }
	public class WaitForSeconds : YieldInstruction { internal float s; public WaitForSeconds(float seconds) { s = seconds; } }
	public class AsyncOperation : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done;
		internal void Stop() { done = true; owner.routines.Remove(this); }
		// Is the current wait over at this point of the frame (endOfFrame: the frame's end pass).
		internal bool Ready(bool endOfFrame)
		{
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || Time.frameCount <= frame) return false;
			if (wait is WaitForSeconds) return Time.time >= until;
			if (wait is WWW w) return w.isDone;
			if (wait is Coroutine c) return c.done;
			return true;
		}
		internal void Step()
		{
			while (!done)
			{
				var e = stack.Peek();
				bool more = false;
				Player.Guard(() => more = e.MoveNext());
				if (done) return;
				if (!more) { stack.Pop(); if (stack.Count == 0) { Stop(); return; } continue; }
				var y = e.Current;
				if (y is IEnumerator n) { stack.Push(n); continue; }
				wait = y; frame = Time.frameCount;
				if (y is WaitForSeconds s) until = Time.time + s.s;
				return;
			}
		}
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parent_;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		/// <summary>
		/// localEulerAngles is a separate field here with no link to localRotation, whereas in
		/// Unity both describe one rotation.
		/// </summary>
		public Vector3 localPosition, localScale = Vector3.one, localEulerAngles;
		public Quaternion localRotation = Quaternion.identity;
		/// <summary>
		/// This stub sums local positions up the chain and ignores the parents' rotation and scale,
		/// which Unity applies.
		/// </summary>
		public Vector3 position { get { return parent_ == null ? localPosition : parent_.position + localPosition; } set { localPosition = parent_ == null ? value : value - parent_.position; } }
		/// <summary>
		/// Only localRotation is read and written, so parent rotations are ignored, unlike in
		/// Unity.
		/// </summary>
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
		public Transform parent { get { return parent_; } set { SetParent(value); } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		/// <summary>
		/// worldPositionStays is ignored and localPosition is kept, so the world position shifts
		/// with the new parent, whereas Unity, given true, adjusts the local values to hold it.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			var g = gameObject;
			bool was = g.activeInHierarchy;
			if (parent_ != null) parent_.children.Remove(this); else GameObject.roots.Remove(g);
			parent_ = p;
			if (p != null) p.children.Add(this); else if (g.inScene) GameObject.roots.Add(g);
			if (!was && g.activeInHierarchy) g.Wake(); else if (was && !g.activeInHierarchy) g.Sleep();
		}
		public void SetAsLastSibling() { if (parent_ != null) { parent_.children.Remove(this); parent_.children.Add(this); } }
		public void SetAsFirstSibling() { if (parent_ != null) { parent_.children.Remove(this); parent_.children.Insert(0, this); } }

		// A path of child names; under a prefab a missing child is the node of that name its view placed deeper, else a new blank active node.
		public Transform Find(string path)
		{
			var t = this;
			foreach (var n in path.Split('/'))
			{
				var c = t.children.FirstOrDefault(x => x.name == n);
				if (c == null && t.gameObject.Grows) c = t.gameObject.Tree().FirstOrDefault(x => x.placed && x.name == n)?.transform;
				if (c == null && t.gameObject.Grows) { c = new GameObject(n, t.gameObject.asset) { grows = true }.transform; c.SetParent(t, false); }
				if (c == null) return null;
				t = c;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		/// <summary>
		/// The vector is added to localPosition as is, with no regard for rotation, whereas Unity's
		/// default moves along the object's own axes.
		/// </summary>
		public void Translate(Vector3 v) { localPosition += v; }
		/// <summary>
		/// Only localEulerAngles changes, and localRotation stays as it was, whereas Unity's Rotate
		/// turns the object's rotation.
		/// </summary>
		public void Rotate(float x, float y, float z) { localEulerAngles += new Vector3(x, y, z); }
	}
}
