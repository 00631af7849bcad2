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
		public int GetPersistentEventCount() { return 0; }
	}
	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> m_calls = new List<UnityAction>();
		public void AddListener(UnityAction a) { m_calls.Add(a); }
		public void RemoveListener(UnityAction a) { m_calls.Remove(a); }
		public void RemoveAllListeners() { m_calls.Clear(); }
		public void Invoke() { foreach (var a in m_calls.ToArray()) a(); }
	}
	public class UnityEvent<T0> : UnityEventBase
	{
		List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> a) { m_calls.Add(a); }
		public void RemoveListener(UnityAction<T0> a) { m_calls.Remove(a); }
		public void RemoveAllListeners() { m_calls.Clear(); }
		public void Invoke(T0 v) { foreach (var a in m_calls.ToArray()) a(v); }
	}
}

namespace UnityEngine.EventSystems
{
	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }
	public class BaseEventData { public GameObject selectedObject { get; set; } public void Use() { } }
	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public InputButton button { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public GameObject pointerDrag { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public Camera pressEventCamera { get; set; }
		public int clickCount { get; set; } = 1;
	}
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData e); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData e); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData e); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData e); }

	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : UnityEvent<BaseEventData> { }
		public class Entry { public EventTriggerType eventID = EventTriggerType.PointerClick; public TriggerEvent callback = new TriggerEvent(); }
		public List<Entry> delegates = new List<Entry>();
		public List<Entry> triggers { get { return delegates; } set { delegates = value; } }
		// Runs the listeners of one event type, as the event system does on a touch.
		public void Execute(EventTriggerType id, BaseEventData e) { foreach (var x in delegates.ToArray()) if (x.eventID == id) x.callback.Invoke(e); }
		// a prefab's trigger carries the entries its code hooks: one of each type
		internal override void Grown() { foreach (EventTriggerType t in Enum.GetValues(typeof(EventTriggerType))) delegates.Add(new Entry { eventID = t }); }
	}
}

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition, sizeDelta = new Vector2(100, 100), anchorMin = new Vector2(.5f, .5f), anchorMax = new Vector2(.5f, .5f), pivot = new Vector2(.5f, .5f), offsetMin, offsetMax;
		public enum Axis { Horizontal, Vertical }
		public enum Edge { Left, Right, Top, Bottom }
		public Vector3 anchoredPosition3D { get { return new Vector3(anchoredPosition.x, anchoredPosition.y, localPosition.z); } set { anchoredPosition = value; } }
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
		public void SetSizeWithCurrentAnchors(Axis a, float size) { if (a == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size; }
		public void SetInsetAndSizeFromParentEdge(Edge e, float inset, float size) { SetSizeWithCurrentAnchors(e < Edge.Top ? Axis.Horizontal : Axis.Vertical, size); }
		public void GetWorldCorners(Vector3[] c) { var r = rect; var p = position; c[0] = p + new Vector3(r.xMin, r.yMin); c[1] = p + new Vector3(r.xMin, r.yMax); c[2] = p + new Vector3(r.xMax, r.yMax); c[3] = p + new Vector3(r.xMax, r.yMin); }
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public int sortingOrder;
		public bool overrideSorting;
		public float planeDistance = 100, scaleFactor = 1;
		public static void ForceUpdateCanvases() { }
	}
	public class CanvasGroup : Component { public float alpha = 1; public bool interactable = true, blocksRaycasts = true, ignoreParentGroups; }
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public Material material;
		public bool raycastTarget = true;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		public void CrossFadeAlpha(float a, float d, bool ignoreTimeScale) { color.a = a; }
		public void CrossFadeColor(Color c, float d, bool ignoreTimeScale, bool useAlpha) { color = c; }
		public virtual void SetAllDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetNativeSize() { }
	}
	public class MaskableGraphic : Graphic { public bool maskable = true; }
	public class Text : MaskableGraphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14, lineSpacing = 1;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool supportRichText = true, resizeTextForBestFit;
		public float preferredWidth { get { return text.Length * fontSize; } }
		public float preferredHeight { get { return fontSize * (1 + text.Count(c => c == '\n')); } }
	}
	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public Sprite sprite, overrideSprite;
		public Type type;
		public FillMethod fillMethod;
		public float fillAmount = 1;
		public bool fillClockwise = true, preserveAspect;
		public int fillOrigin;
	}
	public class RawImage : MaskableGraphic { public Texture texture; public Rect uvRect; }
	public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
	public class Outline : UIBehaviour { public Color effectColor; public Vector2 effectDistance; }
	public class Shadow : Outline { }
	public class LayoutElement : UIBehaviour { public float minWidth, minHeight, preferredWidth, preferredHeight, flexibleWidth, flexibleHeight; public bool ignoreLayout; }
	public class LayoutGroup : UIBehaviour { public RectOffset padding = new RectOffset(); public TextAnchor childAlignment; }
	public class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing; public bool childForceExpandWidth = true, childForceExpandHeight = true; }
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup { public Vector2 cellSize = new Vector2(100, 100), spacing; public int constraintCount; }
	public class ContentSizeFitter : UIBehaviour { }
	public static class LayoutRebuilder { public static void ForceRebuildLayoutImmediate(RectTransform r) { } public static void MarkLayoutForRebuild(RectTransform r) { } }

	public class Selectable : UIBehaviour
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		public bool interactable = true;
		public Graphic targetGraphic;
		public Transition transition = Transition.ColorTint;
		public Image image { get { return targetGraphic as Image ?? GetComponent<Image>(); } set { targetGraphic = value; } }
		public virtual bool IsInteractable() { return interactable && isActiveAndEnabled; }
		public virtual void Select() { }
	}
	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public void Press() { if (IsInteractable()) onClick.Invoke(); }
	}
	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
		internal List<Toggle> toggles = new List<Toggle>();
		public void NotifyToggleOn(Toggle t) { foreach (var o in toggles.ToArray()) if (o != t && o.isOn) o.isOn = false; }
		public bool AnyTogglesOn() { return toggles.Any(t => t.isOn); }
		public IEnumerable<Toggle> ActiveToggles() { return toggles.Where(t => t.isOn); }
		public void SetAllTogglesOff() { foreach (var t in toggles.ToArray()) t.isOn = false; }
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
				if (m_group != null && IsActive() && (m_isOn || (!m_group.AnyTogglesOn() && !m_group.allowSwitchOff))) { m_isOn = true; m_group.NotifyToggleOn(this); }
				if (graphic != null) graphic.enabled = m_isOn;
				onValueChanged.Invoke(m_isOn);
			}
		}
		public void Press() { if (IsInteractable()) isOn = !isOn; }
	}
	public class Slider : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue, maxValue = 1;
		public bool wholeNumbers;
		public Direction direction;
		public RectTransform fillRect, handleRect;
		float m_value;
		public float value { get { return m_value; } set { float v = Mathf.Clamp(value, minValue, maxValue); if (wholeNumbers) v = Mathf.Round(v); if (v == m_value) return; m_value = v; onValueChanged.Invoke(v); } }
		public float normalizedValue { get { return maxValue == minValue ? 0 : (m_value - minValue) / (maxValue - minValue); } set { this.value = minValue + (maxValue - minValue) * value; } }
	}
	public class Scrollbar : Selectable
	{
		public class ScrollEvent : UnityEvent<float> { }
		public ScrollEvent onValueChanged = new ScrollEvent();
		public float value, size;
		public int numberOfSteps;
	}
	public class InputField : Selectable
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public enum InputType { Standard, AutoCorrect, Password }
		public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
		public class SubmitEvent : UnityEvent<string> { }
		public class OnChangeEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public OnChangeEvent onValueChange { get { return onValueChanged; } set { onValueChanged = value; } }
		public Graphic placeholder;
		public Text textComponent;
		public int characterLimit;
		public ContentType contentType;
		public InputType inputType;
		public LineType lineType;
		public bool readOnly, isFocused;
		string m_text = "";
		public string text { get { return m_text; } set { var v = value ?? ""; if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit); if (v == m_text) return; m_text = v; if (textComponent != null) textComponent.text = v; onValueChanged.Invoke(v); } }
		internal override void Grown() { placeholder = transform.Find("Placeholder").GetComponent<Text>(); textComponent = transform.Find("Text").GetComponent<Text>(); }
		public void ActivateInputField() { isFocused = true; }
		public void DeactivateInputField() { isFocused = false; }
		// What a player's typing does: set the text, then end the edit.
		public void Type(string s) { if (!IsInteractable() || readOnly) return; text = s; onEndEdit.Invoke(text); }
	}
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }
		public class ScrollRectEvent : UnityEvent<Vector2> { }
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		public RectTransform content, viewport;
		public bool horizontal = true, vertical = true, inertia = true;
		public MovementType movementType = MovementType.Elastic;
		public float elasticity = .1f, decelerationRate = .135f, scrollSensitivity = 1;
		public Scrollbar horizontalScrollbar, verticalScrollbar;
		public Vector2 velocity { get; set; }
		Vector2 m_pos = new Vector2(0, 1);
		public Vector2 normalizedPosition { get { return m_pos; } set { if (m_pos == value || float.IsNaN(value.x + value.y)) return; m_pos = value; onValueChanged.Invoke(value); } }
		public float horizontalNormalizedPosition { get { return m_pos.x; } set { normalizedPosition = new Vector2(value, m_pos.y); } }
		public float verticalNormalizedPosition { get { return m_pos.y; } set { normalizedPosition = new Vector2(m_pos.x, value); } }
		internal override void Grown() { viewport = (RectTransform)transform.Find("Viewport"); content = (RectTransform)viewport.Find("Content"); }
		public void StopMovement() { velocity = Vector2.zero; }
		protected virtual void LateUpdate() { }
		protected virtual void SetContentAnchoredPosition(Vector2 p) { if (content != null) content.anchoredPosition = p; }
		public virtual void OnBeginDrag(PointerEventData e) { }
		public virtual void OnDrag(PointerEventData e) { }
		public virtual void OnEndDrag(PointerEventData e) { }
	}
}

namespace UnityEngine
{
	public class RectOffset { public int left, right, top, bottom; }
}
