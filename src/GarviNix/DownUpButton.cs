namespace GarviNix
{
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	/// <summary>
	/// Tints the image while held.
	/// </summary>
	public class DownUpButton : DownUpHandler
	{
		#region PRIVATE_DATA
		Image image;
		#endregion

        public Color pressedColor = Color.gray;

		#region PUBLIC_METHODS
		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);
			
			if (image == null)
			{
				image = GetComponent<Image>();
			}
			
			image.color = pressedColor;
		}
		
		public override void OnPointerUp(PointerEventData eventData)
		{
			base.OnPointerUp(eventData);
			
			// Restores white, not the original colour; OnPointerUp before any down leaves image
			// null here.
			image.color = Color.white;
		}
		#endregion
	}
}
