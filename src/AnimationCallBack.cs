/*
 * Ends an active headshot display by clearing the UI flag, stopping and hiding the headshot
 * animation's image, then redrawing the strike image with the current sprite and audio.
 */
using UnityEngine;

public class AnimationCallBack : MonoBehaviour {
	public void AnimationCallBackHeadShot(){
		if (GameEngine.Engine.UI.isActiveHeadShot) {
			GameEngine.Engine.UI.isActiveHeadShot = false;
			GameEngine.Engine.UI.headshotAnimation.Stop ();
			GameEngine.Engine.UI.headshotAnimation.gameObject.GetComponent<UnityEngine.UI.Image>().enabled = false;
			GameEngine.Engine.UI.ChangeStrikeImage (
				GameEngine.Engine.UI.currentNumSprite, 
				GameEngine.Engine.UI.currentNumAudio,
				true
			);
		}
		
	}
}
