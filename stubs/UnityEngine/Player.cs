// Stands in for the Unity player loop: frames on a virtual clock, deferred Destroy, and the typed commands a person or test uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Player
	{
		internal static List<Object> destroyQueue = new List<Object>();

		public static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
		}

		static List<MonoBehaviour> Live() { return GameObject.All().Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<MonoBehaviour>()).ToList(); }
		static void Resume(List<MonoBehaviour> bs, bool endOfFrame)
		{
			foreach (var c in bs.SelectMany(b => b.routines).ToList()) if (!c.done && c.owner.go.activeInHierarchy && c.Ready(endOfFrame)) c.Step();
		}

		// One frame: Start, Update, coroutines, animation events, LateUpdate, end-of-frame coroutines, then pending Destroys.
		public static void RunFrame()
		{
			// Every frame advances the clocks by a fixed 1/30 s scaled by timeScale, and no
			// FixedUpdate is sent, whereas Unity measures each frame's real duration and also runs
			// FixedUpdate.
			Time.frameCount++;
			Time.t += Time.deltaTime;
			Time.ut += Time.unscaledDeltaTime;
			var bs = Live();
			foreach (var b in bs) if (!b.started && b.awoken && b.isActiveAndEnabled) { b.started = true; b.Message("Start"); }
			foreach (var b in bs) if (b.started && b.isActiveAndEnabled) b.Message("Update");
			Resume(bs, false);
			foreach (var a in Animator.pending.ToArray()) a.Fire();
			bs = Live();
			foreach (var b in bs) if (b.started && b.isActiveAndEnabled) b.Message("LateUpdate");
			Resume(bs, true);
			FlushDestroys();
		}

		internal static void FlushDestroys()
		{
			while (destroyQueue.Count > 0) { var o = destroyQueue[0]; destroyQueue.RemoveAt(0); DestroyNow(o); }
		}

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			if (o is GameObject g)
			{
				var tree = g.Tree().ToArray();
				foreach (var x in tree) foreach (var b in x.comps.OfType<Behaviour>().ToArray()) if (b.awoken) { b.Deactivate(); b.Message("OnDestroy"); }
				var t = g.transform;
				if (t.parent_ != null) t.parent_.children.Remove(t); else GameObject.roots.Remove(g);
				foreach (var x in tree) { x.destroyed = true; foreach (var c in x.comps) c.destroyed = true; }
			}
			else if (o is Component c && !(c is Transform))
			{
				c.go.comps.Remove(c);
				if (c is Behaviour b && b.awoken) { b.Deactivate(); b.Message("OnDestroy"); }
				c.destroyed = true;
			}
			else o.destroyed = true;
		}

		// Runs frames for this many seconds of the virtual clock; HTTP answers are awaited in real time between frames.
		// While the app is paused (in the background) no frames run: only the real-time clock moves on.
		public static void Wait(float seconds)
		{
			if (s_paused) { Time.ut += seconds; return; }
			int n = Math.Max(1, (int)Math.Ceiling(seconds * 30 - 1e-3));
			for (int i = 0; i < n && !Application.quitRequested; i++) { AwaitHttp(); RunFrame(); }
		}
		static void AwaitHttp()
		{
			for (int i = 0; WWW.Pending > 0 && i < 3000; i++) Thread.Sleep(10);
		}
		// Runs frames until no HTTP answer or animation event is pending for a few frames in a row.
		public static void Settle()
		{
			for (int quiet = 0, i = 0; quiet < 10 && i < 3000 && !Application.quitRequested; i++)
			{
				quiet = WWW.Pending > 0 || Animator.pending.Any(a => a.Due) ? 0 : quiet + 1;
				AwaitHttp(); RunFrame();
			}
		}
		static bool s_paused;
		public static void Pause(bool paused) { s_paused = paused; foreach (var g in GameObject.All().ToArray()) g.SendMessage("OnApplicationPause", paused, SendMessageOptions.DontRequireReceiver); }

		// The canvases' active objects, topmost screen first (canvases by sorting order, their last child first).
		static IEnumerable<GameObject> UiObjects()
		{
			var canvases = GameObject.roots.Where(g => g.activeInHierarchy && g.comps.OfType<Canvas>().Any())
				.Select((g, i) => (g, i)).OrderByDescending(x => x.g.GetComponent<Canvas>().sortingOrder).ThenByDescending(x => x.i).Select(x => x.g).ToList();
			foreach (var c in canvases)
				foreach (var s in c.transform.children.AsEnumerable().Reverse().ToList())
					foreach (var g in s.gameObject.Tree()) if (g.activeInHierarchy) yield return g;
		}
		static string PathOf(GameObject g) { var p = g.name; for (var t = g.transform.parent; t != null; t = t.parent) p = t.name + "/" + p; return p; }
		// NAME is an object name or the end of its path; "NAME#2" is the second match.
		public static GameObject Find(string name)
		{
			int h = name.LastIndexOf('#'), n = 1;
			if (h > 0 && int.TryParse(name.Substring(h + 1), out n)) name = name.Substring(0, h); else n = 1;
			return UiObjects().Where(g => g.name == name || PathOf(g).EndsWith("/" + name)).Skip(n - 1).FirstOrDefault();
		}

		public static string Screen()
		{
			var sb = new StringBuilder();
			foreach (var g in UiObjects())
			{
				sb.Append(PathOf(g));
				var inp = g.comps.OfType<InputField>().FirstOrDefault();
				if (inp != null) sb.Append(" [input] \"" + inp.text + "\"");
				else if (g.comps.OfType<Text>().FirstOrDefault() is Text t) sb.Append(" \"" + t.text.Replace("\n", "\\n") + "\"");
				if (g.comps.OfType<Button>().Any()) sb.Append(" [button]");
				if (g.comps.OfType<Toggle>().FirstOrDefault() is Toggle tg) sb.Append(tg.isOn ? " [toggle on]" : " [toggle off]");
				if (g.comps.OfType<Slider>().FirstOrDefault() is Slider sl) sb.Append(" [slider " + sl.value + "]");
				sb.Append('\n');
			}
			return sb.ToString();
		}

		// One typed command: screen | click NAME | type NAME TEXT | toggle NAME | drag NAME TARGET | wait SECONDS | pause SECONDS | key NAME | quit. Returns its output.
		public static string Execute(string line)
		{
			line = (line ?? "").Trim();
			int sp = line.IndexOf(' ');
			string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			int errors = Debug.errors.Count;
			string r = "";
			Guard(() => r = Run(cmd, arg));
			if (cmd != "screen" && cmd != "quit" && cmd != "") Settle();
			foreach (var e in Debug.errors.Skip(errors)) r += "error: " + e.Split('\n')[0] + "\n";
			return r;
		}
		static string Run(string cmd, string arg)
		{
			switch (cmd)
			{
				case "": return "";
				case "screen": return Screen();
				case "quit": Application.Quit(); return "";
				case "wait": Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); return "";
				case "pause": Pause(true); Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); Pause(false); return "";
				case "key":
					if (!Enum.TryParse(arg, out KeyCode k)) return "no key " + arg + "\n";
					Input.pressed = k; RunFrame(); Input.pressed = KeyCode.None; return "";
				case "click": case "toggle":
				{
					var g = Find(arg);
					if (g == null) return "no active object " + arg + "\n";
					// Only the first of Toggle, Button or EventTrigger found on the object
					// receives the click, whereas Unity's event system sends it to every handler
					// on that object.
					if (g.comps.OfType<Toggle>().FirstOrDefault() is Toggle t) { if (!t.IsInteractable()) return arg + " is not interactable\n"; t.Press(); return ""; }
					if (g.comps.OfType<Button>().FirstOrDefault() is Button b) { if (!b.IsInteractable()) return arg + " is not interactable\n"; b.Press(); return ""; }
					if (g.comps.OfType<EventTrigger>().FirstOrDefault() is EventTrigger e)
					{
						var d = new PointerEventData { pointerPress = g };
						e.Execute(EventTriggerType.PointerDown, d); e.Execute(EventTriggerType.PointerUp, d); e.Execute(EventTriggerType.PointerClick, d);
						return "";
					}
					return arg + " is not a button or toggle\n";
				}
				case "drag":
				{
					var ns = arg.Split(' ');
					var src = Find(ns[0]); var dst = ns.Length > 1 ? Find(ns[1]) : null;
					var a = src == null ? null : src.comps.OfType<EventTrigger>().FirstOrDefault(); var b = dst == null ? null : dst.comps.OfType<EventTrigger>().FirstOrDefault();
					if (a == null || b == null) return "cannot drag " + arg + "\n";
					var d = new PointerEventData { pointerPress = dst };
					a.Execute(EventTriggerType.PointerDown, d); a.Execute(EventTriggerType.BeginDrag, d); a.Execute(EventTriggerType.Drag, d); a.Execute(EventTriggerType.PointerUp, d); b.Execute(EventTriggerType.Drop, d); a.Execute(EventTriggerType.EndDrag, d);
					return "";
				}
				case "type":
				{
					int sp = arg.IndexOf(' ');
					var g = Find(sp < 0 ? arg : arg.Substring(0, sp));
					var f = g == null ? null : g.comps.OfType<InputField>().FirstOrDefault();
					if (f == null) return "no active input field " + arg + "\n";
					f.Type(sp < 0 ? "" : arg.Substring(sp + 1));
					return "";
				}
				default: return "commands: screen | click NAME | type NAME TEXT | toggle NAME | drag NAME TARGET | wait SECONDS | pause SECONDS | key NAME | quit\n";
			}
		}
	}
}
