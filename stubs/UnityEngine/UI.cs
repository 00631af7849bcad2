// Stands in for Unity's uGUI (UnityEngine.UI), UnityEngine.Events and UnityEngine.EventSystems, headless.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 a);
	public delegate void UnityAction<T0, T1>(T0 a, T1 b);

	public abstract class UnityEventBase
	{
		// Listeners added by code are not copied by Instantiate, as in Unity.
		internal UnityEventBase CopyPersistent() { return (UnityEventBase)Activator.CreateInstance(GetType(), true); }
	}
	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> m_calls = new List<UnityAction>();
		public void AddListener(UnityAction a) { m_calls.Add(a); }
		public void RemoveAllListeners() { m_calls.Clear(); }
		public void Invoke() { foreach (var a in m_calls.ToArray()) a(); }
	}
	public class UnityEvent<T0> : UnityEventBase
	{
		List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> a) { m_calls.Add(a); }
		public void RemoveAllListeners() { m_calls.Clear(); }
		public void Invoke(T0 v) { foreach (var a in m_calls.ToArray()) a(v); }
	}
}

namespace UnityEngine.EventSystems
{
	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }
	public class BaseEventData { }
	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public InputButton button { get; set; }
		public GameObject pointerPress { get; set; }
	}

	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : UnityEvent<BaseEventData> { }
		public class Entry { public EventTriggerType eventID = EventTriggerType.PointerClick; public TriggerEvent callback = new TriggerEvent(); }
		public List<Entry> delegates = new List<Entry>();
		// Runs the listeners of one event type, as the event system does on a touch.
		public void Execute(EventTriggerType id, BaseEventData e) { foreach (var x in delegates.ToArray()) if (x.eventID == id) x.callback.Invoke(e); }
		// a prefab's trigger carries the entries its code hooks: one of each type
		internal override void Grown() { foreach (EventTriggerType t in Enum.GetValues(typeof(EventTriggerType))) delegates.Add(new Entry { eventID = t }); }
	}
}

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition, sizeDelta = new Vector2(100, 100), anchorMin = new Vector2(.5f, .5f), anchorMax = new Vector2(.5f, .5f), pivot = new Vector2(.5f, .5f);
		/// <summary>
		/// Only pivot and sizeDelta count here, so pivot (.5,.5) and size 100x100 give
		/// (-50,-50,100,100). Unity also adds the parent's size where the anchors stretch.
		/// </summary>
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder;
	}
	public class CanvasGroup : Component { public float alpha = 1; public bool interactable = true, blocksRaycasts = true; }
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		public virtual void SetNativeSize() { }
	}
	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;
		public TextAnchor alignment;
		/// <summary>
		/// Each line counts as one fontSize, so size 14 with "a\nb" gives 28. Unity measures font
		/// metrics, line spacing and wrapping.
		/// </summary>
		public float preferredHeight { get { return fontSize * (1 + text.Count(c => c == '\n')); } }
	}
	public class Image : Graphic
	{
		public Sprite sprite, overrideSprite;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
		/// <summary>
		/// Falls back to the object's own Image, whereas Unity's getter gives only targetGraphic as
		/// Image.
		/// </summary>
		public Image image { get { return targetGraphic as Image ?? GetComponent<Image>(); } set { targetGraphic = value; } }
		/// <summary>
		/// Ignores CanvasGroup.interactable, which Unity honours.
		/// </summary>
		public virtual bool IsInteractable() { return interactable && isActiveAndEnabled; }
	}
	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public void Press() { if (IsInteractable()) onClick.Invoke(); }
	}
	public class ToggleGroup : UIBehaviour
	{
		internal List<Toggle> toggles = new List<Toggle>();
		public void NotifyToggleOn(Toggle t) { foreach (var o in toggles.ToArray()) if (o != t && o.isOn) o.isOn = false; }
		public bool AnyTogglesOn() { return toggles.Any(t => t.isOn); }
		public void RegisterToggle(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
		public void UnregisterToggle(Toggle t) { toggles.Remove(t); }
	}
	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public Graphic graphic;
		ToggleGroup m_group;
		bool m_isOn;
		public ToggleGroup group { get { return m_group; } set { if (m_group != null) m_group.UnregisterToggle(this); m_group = value; if (value != null) { value.RegisterToggle(this); if (m_isOn) value.NotifyToggleOn(this); } } }
		public bool isOn
		{
			get { return m_isOn; }
			set
			{
				if (m_isOn == value) return;
				m_isOn = value;
				// Acts as Unity's allowSwitchOff set to false, so the last toggle that is on in an
				// active group cannot be switched off.
				if (m_group != null && IsActive() && (m_isOn || !m_group.AnyTogglesOn())) { m_isOn = true; m_group.NotifyToggleOn(this); }
				// Unity fades the graphic's alpha here instead of disabling it.
				if (graphic != null) graphic.enabled = m_isOn;
				onValueChanged.Invoke(m_isOn);
			}
		}
		public void Press() { if (IsInteractable()) isOn = !isOn; }
	}
	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue, maxValue = 1;
		float m_value;
		public float value { get { return m_value; } set { float v = Mathf.Clamp(value, minValue, maxValue); if (v == m_value) return; m_value = v; onValueChanged.Invoke(v); } }
	}
	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public Graphic placeholder;
		public Text textComponent;
		string m_text = "";
		public string text { get { return m_text; } set { var v = value ?? ""; if (v == m_text) return; m_text = v; if (textComponent != null) textComponent.text = v; onValueChanged.Invoke(v); } }
		internal override void Grown() { placeholder = transform.Find("Placeholder").GetComponent<Text>(); textComponent = transform.Find("Text").GetComponent<Text>(); }
		// What a player's typing does: set the text.
		public void Type(string s) { if (IsInteractable()) text = s; }
	}
	public class ScrollRect : UIBehaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		public RectTransform content, viewport;
		public bool horizontal = true, vertical = true, inertia = true;
		public Vector2 velocity { get; set; }
		Vector2 m_pos = new Vector2(0, 1);
		/// <summary>
		/// Stores the value without moving content, unlike Unity.
		/// </summary>
		public Vector2 normalizedPosition { get { return m_pos; } set { if (m_pos == value || float.IsNaN(value.x + value.y)) return; m_pos = value; onValueChanged.Invoke(value); } }
		public float horizontalNormalizedPosition { get { return m_pos.x; } set { normalizedPosition = new Vector2(value, m_pos.y); } }
		public float verticalNormalizedPosition { get { return m_pos.y; } set { normalizedPosition = new Vector2(m_pos.x, value); } }
		internal override void Grown() { viewport = (RectTransform)transform.Find("Viewport"); content = (RectTransform)viewport.Find("Content"); }
		/// <summary>
		/// Empty, so no drag, inertia or elastic motion happens, unlike Unity.
		/// </summary>
		protected virtual void LateUpdate() { }
		protected virtual void SetContentAnchoredPosition(Vector2 p) { if (content != null) content.anchoredPosition = p; }
		public virtual void OnBeginDrag(PointerEventData e) { }
		public virtual void OnEndDrag(PointerEventData e) { }
	}
}
