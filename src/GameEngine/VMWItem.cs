using UnityEngine;
using UnityEngine.UI;

namespace GameEngine {
	[System.Serializable]
	public class VMWItem {
		public Image image;//image of weapon inside vending machine
		public Sprite selectedSprite;//selected weapon image
		[HideInInspector]
		public Sprite defaultSprite;//default weapon sprite
		public Text label;//weapon name label
		public Color selectedColor;//selected weapon name color
		[HideInInspector]
		public Color defaultColor;//default weapon name color
		public WeaponID weapon;//current weapon ID from the character configuration
		public int bullets;//amount of bullets if this particular weapon is picked
		public int price;//price of the items

		/// <summary>
		/// Captures the inspector-set look as the unselected state; calling it after Toggle(true)
		/// would store the selected look instead.
		/// </summary>
		public void Initialize(string weaponLabel) {
			//store sprite and color to the default
			defaultSprite = image.sprite;
			defaultColor = label.color;
			//set image label text
			label.text = weaponLabel;
		}

		//method to toggle selected sprite or its default states
		public void Toggle(bool value) {
			if (value) {
				image.sprite = selectedSprite;
				label.color = selectedColor;
			} else {
				image.sprite = defaultSprite;
				label.color = defaultColor;
			}
		}
	}
}
