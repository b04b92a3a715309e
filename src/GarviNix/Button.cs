/*
 * A UI click button that forwards a click to the OnClick event at most once per delay seconds. It
 * briefly tints its Image with pressedColor and then restores the colour.
 */
namespace GarviNix
{
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	public class Button : ClickHandler
	{
		#region PRIVATE_DATA
		[SerializeField]
		Color pressedColor = Color.gray;
		[SerializeField]
		float delay = 0.35f;
		
		float nextClickTime = 0f;
		bool pressed;
		#endregion
		
		#region PRIVATE_METHODS
		Color defaultColor;
		Image image;
		
		void RestoreColor()
		{
			image.color = defaultColor;
		}
		#endregion
		
		#region PUBLIC_METHODS
		public override void OnPointerClick(PointerEventData eventData)
		{
			if (Time.time < nextClickTime)
			{
				return;
			}
			
			// With delay 0.35, an accepted click at t = 1.0 ignores further clicks until t = 1.35.
			nextClickTime = Time.time + delay;
			
			base.OnPointerClick(eventData);
			
			if (!image)
			{
				image = GetComponent<Image>();
			}
			
			// The colour is captured on each accepted click and put back by RestoreColor, which
			// Invoke calls by name 0.15 s later.
			defaultColor = image.color;
			
			image.color = pressedColor;
			
			Invoke("RestoreColor", 0.15f);
		}
		#endregion
	}
}
