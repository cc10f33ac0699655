// Engine stand-in (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): UI elements that
// keep their state, events with listeners, and pointer clicks delivered to click handlers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => listeners.Add(call);
		public void RemoveAllListeners() => listeners.Clear();

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray())
				call();
		}
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => listeners.Add(call);

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in listeners.ToArray())
				call(arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem
	{
		public static EventSystem current { get; set; }
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system is ignored here, while Unity's BaseEventData keeps it.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public interface IEventSystemHandler { }

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (handler, data) => handler.OnPointerClick((PointerEventData)data);

		/// <summary>Sends the event to every active and enabled handler on the target.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			bool handled = false;
			foreach (Component c in target.components.ToArray())
				if (c is T handler && !(c is Behaviour b && !b.isActiveAndEnabled))
				{
					functor(handler, eventData);
					handled = true;
				}
			return handled;
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform => transform as RectTransform;

		public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();

		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.fade(alpha, duration, ignoreTimeScale);
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
		public TextAnchor alignment;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;

		/// <summary>Interactable itself and inside no canvas group that blocks interaction.</summary>
		public bool IsInteractable()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled && !group.interactable)
					return false;
			}
			return interactable;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent onClickEvent = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get => onClickEvent; set => onClickEvent = value; }

		/// <summary>
		/// Any pointer button counts as a click here, while Unity's Button and Toggle react only to
		/// the left button.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData)
		{
			if (isActiveAndEnabled && IsInteractable())
				onClickEvent.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool isOnValue;
		[SerializeField] ToggleGroup groupValue;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group
		{
			get => groupValue;
			// Only the group's list changes here; Unity's Toggle also turns the group's other
			// toggles off when this one is on and active.
			set
			{
				groupValue?.toggles.Remove(this);
				groupValue = value;
				groupValue?.toggles.Add(this);
			}
		}

		public bool isOn { get => isOnValue; set => set(value, true); }

		/// <summary>The scene's saved state, set without calling the listeners.</summary>
		public void SetIsOnWithoutNotify(bool value) => set(value, false);

		void set(bool value, bool notify)
		{
			if (isOnValue == value)
				return;
			isOnValue = value;
			// In a group that allows no switch-off, turning the last toggle off turns it on again.
			if (groupValue != null && groupValue.isActiveAndEnabled && isActiveAndEnabled
				&& (isOnValue || (!groupValue.allowSwitchOff && !groupValue.anyOn())))
			{
				isOnValue = true;
				groupValue.turnOthersOff(this, notify);
			}
			if (notify)
				onValueChanged.Invoke(isOnValue);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (isActiveAndEnabled && IsInteractable())
				isOn = !isOn;
		}
	}

	public class ToggleGroup : Behaviour
	{
		internal readonly List<Toggle> toggles = new List<Toggle>();

		public bool allowSwitchOff;

		internal bool anyOn() => toggles.Exists(t => t.isOn);

		internal void turnOthersOff(Toggle on, bool notify)
		{
			foreach (Toggle t in toggles.ToArray())
				if (t != on && t.isOn)
				{
					if (notify)
						t.isOn = false;
					else
						t.SetIsOnWithoutNotify(false);
				}
		}
	}

	public class ScrollRect : Behaviour
	{
		/// <summary>
		/// This does nothing here, while Unity's ScrollRect sets its velocity to zero.
		/// </summary>
		public void StopMovement() { }
	}
}

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
	}
}
