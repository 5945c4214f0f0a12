/*
 * Drives a pylon's hit animation and its signal lights. The plane calls Crash on a collision and
 * TurnOnLights on a trigger, and LevelGenerator calls TurnOffLights when it recycles the pylon.
 * Colour is always set on each light's last material.
 */
using UnityEngine;

public class Pylon : MonoBehaviour 
{
	public Renderer[] Lights;

	public void Crash(Collider collider) {
		audio.Play();

		string name = "right";
		// A collider whose name contains "lavy" plays the "left" clip; any other plays "right".
		if(collider.name.Contains("lavy")) {
			name = "left";
		}

		// If the animation is already playing, a second hit blends into it instead of restarting
		// it.
		if(collider.transform.parent.animation.isPlaying) {
			collider.transform.parent.animation.Blend(name);
		} else {
			collider.transform.parent.animation.Play(name);
		}

		TurnOnLights(true);
	}

	public void TurnOnLights(bool crash) {
		foreach(Renderer ren in Lights) {
			Material mat = ren.materials[ren.materials.Length - 1];
			if(crash) {
				mat.color = Color.red;
			} else {
				mat.color = Color.green;
			}
			ren.enabled = true;
		}
	}

	public void TurnOffLights() {
		for(int i = 0; i < Lights.Length; i++) {
			Renderer ren = Lights[i];
			Material mat = ren.materials[ren.materials.Length - 1];
			mat.color = Color.white;
			// Only the first two lights are hidden; the rest stay visible in white.
			if(i < 2) {
				ren.enabled = false;
			}
		}
	}

	void Start() {
		foreach(Renderer ren in Lights) {
			Material mat = ren.materials[ren.materials.Length - 1];
			// The shader is replaced only on renderers that have more than one material.
			if(ren.materials.Length > 1) {
				mat.shader = Shader.Find("Diffuse");
			}
		}
	}
}
