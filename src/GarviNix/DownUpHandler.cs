/*
 * Forwards pointer-down and pointer-up from the UI event system to the OnDown and OnUp events. The
 * methods are virtual so that subclasses can add behaviour around the base call.
 */
namespace GarviNix {
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.Events;

	public class DownUpHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		#region PUBLIC_METHODS
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (OnDown != null)
			{
				OnDown.Invoke();
			}
		}
		/// <summary>
		/// Unity sends pointer-up to the object that received the pointer-down, even if the pointer
		/// is released elsewhere.
		/// </summary>
		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (OnUp != null)
			{
				OnUp.Invoke();
			}
		}
		#endregion
		
		#region PUBLIC_DATA
		[Header("Events")]
		public UnityEvent OnDown;
		public UnityEvent OnUp;
		#endregion
	}
}
