using UnityEngine;

public class Propeller : MonoBehaviour {
	// Use this for initialization
	void Start() {
	}

	// Update is called once per frame
	void Update() {
		// Spins 1000 degrees a second about z.
		transform.Rotate(new Vector3(0, 0, 1000)*Time.smoothDeltaTime);
	}
}
