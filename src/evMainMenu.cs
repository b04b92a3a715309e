using UnityEngine;
using GameEngine;

/// <summary>
/// Holds no state or behaviour yet.
/// </summary>
public class evMainMenu : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
