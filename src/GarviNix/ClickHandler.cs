/*
 * Receives pointer clicks from the UI event system and forwards each one to the inspector-assigned
 * OnClick event. Subclasses override OnPointerClick and call base to keep the event.
 */
namespace GarviNix
{
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.Events;

	public class ClickHandler : MonoBehaviour, IPointerClickHandler 
	{
		[Header("Events")]
		public UnityEvent OnClick;
		
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (OnClick != null)
			{
				OnClick.Invoke();
			}
		}
	}
}
