using UnityEngine;

/// <summary>
/// Flips this GameObject between active and inactive on each call.
/// </summary>
public class ToggleActive : MonoBehaviour {
	public void Toggle() {
		gameObject.SetActive(!gameObject.activeSelf);
	}
}
