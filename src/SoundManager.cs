/*
 * Keeps a global mute setting. Volume loads from the PlayerPrefs key sound (default 1).
 * ToggleSound switches it between 0 and 1 and saves it, and the button sprite follows the change.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour {

	public Button SoundButton;
	public Sprite SoundOn;
	public Sprite SoundOff;

	// Use this for initialization
	void Start() {
		AudioListener.volume = PlayerPrefs.GetFloat("sound", 1f);
		SetSoundImage();
	}

	public void ToggleSound() {
		if(AudioListener.volume == 0) {
			AudioListener.volume = 1;
		} else {
			AudioListener.volume = 0;
		}

		PlayerPrefs.SetFloat("sound", AudioListener.volume);
		SetSoundImage();
	}

	public void ButtonSound() {
		audio.Play();
	}

	void SetSoundImage() {
		if(AudioListener.volume == 0) {
			SoundButton.image.sprite = SoundOff;
		} else {
			SoundButton.image.sprite = SoundOn;
		}
	}
}
