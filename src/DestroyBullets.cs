/*
 * Destroys its own game object once more than one second of frame time has built up.
 */
using UnityEngine;
using GameEngine;

public class DestroyBullets : MonoBehaviour {

    float time;

	void Update () {
        time += Time.deltaTime;
        if(time > 1) {
            Destroy(this.gameObject);
        }
	}
}
