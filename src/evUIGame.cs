/*
 * Restarts play by reloading the currently loaded scene when clickRestart is called.
 */
using UnityEngine;
using GameEngine;

public class evUIGame : MonoBehaviour {

	public void clickRestart () {
		Application.LoadLevel(Application.loadedLevel);
	}

}
