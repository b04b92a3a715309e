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
		Color defaultColor;
		#endregion

        public Color pressedColor = Color.gray;

		#region PUBLIC_METHODS
		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);
			
			if (image == null)
			{
				image = GetComponent<Image>();
				defaultColor = image.color;
			}
			
			image.color = pressedColor;
		}
		
		public override void OnPointerUp(PointerEventData eventData)
		{
			base.OnPointerUp(eventData);
			
			// Restores the colour the image had before the first press; OnPointerUp before any
			// down leaves image null here.
			image.color = defaultColor;
		}
		#endregion
	}
}
