/*
 * Each test gets its own Scene and fresh game services. The helpers advance the shared static
 * engine in 0.1 second frames, press buttons and hand collisions and triggers to the plane as
 * messages, so tests read like player actions.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

// The engine stand-in is one static world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the start's scene afresh for each test and drives it as the player and the engine would.
/// </summary>
public abstract class SceneTest {
	/// <summary>
	/// The field initializer builds the scene before the constructor body replaces the game
	/// services.
	/// </summary>
	protected Scene Scene = new Scene();
	protected GameManager Game => Scene.Game;
	protected PlaneScript Plane => Game.Plane;

	protected SceneTest() {
		NPBinding.GameServices = new GameServices();
	}

	protected void Frames(int count) {
		for(int i = 0; i < count; i++) {
			Engine.Frame(0.1f);
		}
	}

	/// <summary>
	/// Play sits between two plain frames; the last frame, with its flag set, gets the plane
	/// flying.
	/// </summary>
	protected void Fly() {
		Engine.Frame(0.1f);
		Game.ButtonPlay();
		Engine.Frame(0.1f);
		Engine.Frame(0.1f, true);
	}

	/// <summary>
	/// Steps whole 0.1 second frames, so the plane can pass the target z by up to one frame's
	/// travel.
	/// </summary>
	protected void FlyTo(float z) {
		while(Plane.transform.position.z < z) {
			Engine.Frame(0.1f);
		}
	}

	protected Transform PylonAt(int index) => Game.LevelGen.transform.GetChild(index);

	protected void Report(string trigger, Transform pylon) {
		Plane.gameObject.SendMessage("OnTriggerEnter", pylon.Find(trigger).GetComponent<Collider>());
	}

	protected void Hit(Transform pylon, int post) {
		Collider collider = pylon.Find("Posts").GetChild(post).GetComponent<Collider>();
		Plane.gameObject.SendMessage("OnCollisionEnter", new Collision(collider, Plane.transform.position));
	}

	/// <summary>
	/// Reads the colour of the last material on the chosen light's renderer.
	/// </summary>
	protected Color LightColor(Transform pylon, int light) {
		Material[] materials = pylon.GetComponent<Pylon>().Lights[light].materials;
		return materials[materials.Length - 1].color;
	}
}
