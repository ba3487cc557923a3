// Stand-in for the Unity engine (headless): UnityEngine.EventSystems (EventSystem, event data, handler interfaces, input module base).
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject firstSelectedGameObject { get; set; }
		public bool sendNavigationEvents = true;
		public GameObject currentSelectedGameObject { get; private set; }
		/// <summary>
		/// Unity keeps one chosen module and calls ActivateModule and DeactivateModule when it
		/// changes; this stub takes the first BaseInputModule component and never calls either.
		/// </summary>
		public BaseInputModule currentInputModule => GetComponent<BaseInputModule>();

		public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (selected == currentSelectedGameObject) return;
			// Unity sends selection events only to active and enabled handlers and refuses a
			// selection made during another; this stub calls every handler component directly.
			if (currentSelectedGameObject != null) foreach (var h in currentSelectedGameObject.GetComponents<IDeselectHandler>()) h.OnDeselect(pointer);
			currentSelectedGameObject = selected;
			if (selected != null) foreach (var h in selected.GetComponents<ISelectHandler>()) h.OnSelect(pointer);
		}
		public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
		public bool IsPointerOverGameObject(int pointerId) { var m = currentInputModule; return m != null && m.IsPointerOverGameObject(pointerId); }

		protected override void OnEnable() { current = this; }
		/// <summary>
		/// Unity keeps every enabled event system, and current falls back to another one on
		/// disable; this stub only clears it.
		/// </summary>
		protected override void OnDisable() { if (current == this) current = null; }
		protected override void Start() { if (firstSelectedGameObject != null && currentSelectedGameObject == null) SetSelectedGameObject(firstSelectedGameObject); }
		protected virtual void Update()
		{
			var m = currentInputModule;
			if (m == null || !m.isActiveAndEnabled) return;
			m.UpdateModule();
			if (m.ShouldActivateModule()) m.Process();
		}
	}

	public abstract class BaseInputModule : UIBehaviour
	{
		protected EventSystem eventSystem => GetComponent<EventSystem>();
		public abstract void Process();
		public virtual void UpdateModule() { }
		public virtual bool ShouldActivateModule() { return enabled && gameObject.activeInHierarchy; }
		public virtual void ActivateModule() { }
		public virtual void DeactivateModule() { }
		public virtual bool IsPointerOverGameObject(int pointerId) { return false; }
	}

	public abstract class AbstractEventData
	{
		protected bool m_Used;
		public virtual bool used => m_Used;
		public virtual void Use() { m_Used = true; }
		public virtual void Reset() { m_Used = false; }
	}

	public class BaseEventData : AbstractEventData
	{
		readonly EventSystem m_EventSystem;
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
		public BaseInputModule currentInputModule => m_EventSystem != null ? m_EventSystem.currentInputModule : null;
		public GameObject selectedObject
		{
			get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
			set { m_EventSystem.SetSelectedGameObject(value, this); }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public int pointerId;
		public Vector2 position, delta, pressPosition;
		public InputButton button;
		public int clickCount;
		public GameObject pointerEnter, pointerPress, pointerDrag;
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
}
