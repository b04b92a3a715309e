// Stand-in for the engine's UI package (UnityEngine.UI graphics and controls), its event system types
// (UnityEngine.EventSystems pointer data and handler interfaces) and UnityEngine.Events: nothing is laid
// out or drawn. Graphics keep their colour, text, sprite and fill; a Button invokes onClick when clicked
// while interactable; a ScrollRect moves its content by drag and scroll deltas. The host delivers pointer
// events by calling the handler methods (OnPointerClick, OnDrag, ...) with a PointerEventData.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		// Listeners added from code are not copied by Instantiate.
		[NonSerialized]
		readonly List<UnityAction> m_Listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			m_Listeners.Add(call);
		}

		public void RemoveAllListeners()
		{
			m_Listeners.Clear();
		}

		public void Invoke()
		{
			foreach (UnityAction call in m_Listeners.ToArray())
				call();
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		/// <summary>Pointer movement since the last event, in screen pixels.</summary>
		public Vector2 delta;
		/// <summary>Wheel movement (positive y: wheel up).</summary>
		public Vector2 scrollDelta;
	}

	public interface IPointerClickHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IBeginDragHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	public interface IScrollHandler
	{
		void OnScroll(PointerEventData eventData);
	}
}

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		/// <summary>A pointer hits the graphic while it is active and enabled (the engine's
		/// Graphic.Raycast does not test the rectangle itself).</summary>
		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			return isActiveAndEnabled;
		}
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		float m_FillAmount = 1f;

		public Sprite sprite;

		/// <summary>Kept between 0 and 1.</summary>
		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		/// <summary>A click invokes onClick only while the button is active, enabled and interactable.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (isActiveAndEnabled && interactable)
				m_OnClick.Invoke();
		}
	}

	public class Slider : Selectable
	{
	}

	/// <summary>Drag moves the content by the pointer's delta between OnBeginDrag and OnEndDrag; the
	/// wheel moves it by the scroll delta (wheel up moves the content down).</summary>
	public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		public Transform content;

		bool m_Dragging;

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			m_Dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || content == null)
				return;
			content.localPosition += new Vector3(eventData.delta.x, eventData.delta.y, 0f);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			m_Dragging = false;
		}

		public virtual void OnScroll(PointerEventData data)
		{
			if (content == null)
				return;
			content.localPosition -= new Vector3(data.scrollDelta.x, data.scrollDelta.y, 0f);
		}
	}
}
