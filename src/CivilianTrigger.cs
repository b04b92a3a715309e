/*
 * Sets the shared Game.isCity flag to true when a collider tagged Player or Vehicle enters this
 * trigger; nothing here sets it back.
 */
using UnityEngine;
using GameEngine;

public class CivilianTrigger : MonoBehaviour {

	public CharacterData charactersCivilian;

	void OnTriggerEnter(Collider other) {
		if(other.CompareTag("Player") || other.CompareTag("Vehicle")) {
            if (!Game.isCity) {
                Game.isCity = true;
            }
		}
	}

}
