/*
 * Runs one scripted game from the menu through a crash and back, printing which screens are active
 * at each step. Main moves time only through Engine.Frame and presses buttons by calling the
 * game's handlers directly. No physics runs, so the flight loop compares the plane's z with the
 * first two pylons and sends their trigger and collision to the plane itself through SendMessage.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds the scene, then drives its frames along the main path, doing the engine's
/// part (the taps and the physics reports) and printing what the screens show.
/// </summary>
public static class Program {
	/// <summary>
	/// At 1/30 s a frame, 30 frames make one second, so the flight loop prints once a second and
	/// the 60 frames after the crash cover two seconds.
	/// </summary>
	const float FrameTime = 1 / 30f;

	public static void Main() {
		Scene scene = new Scene();
		GameManager game = scene.Game;
		Transform plane = game.Plane.transform;

		Engine.Frame(FrameTime);
		Show(game, "Start");
		game.ButtonPlay();
		Engine.Frame(FrameTime);
		Show(game, "Play");
		Engine.Frame(FrameTime, true);
		Show(game, "Tap");

		Transform first = game.LevelGen.transform.GetChild(0);
		Transform second = game.LevelGen.transform.GetChild(1);
		bool passed = false;
		// The loop has no frame limit, so it relies on the collision sent at the second pylon to
		// leave the Flying state.
		for(int frame = 1; game.Plane.State == PlaneScript.PlaneState.Flying; frame++) {
			Engine.Frame(FrameTime, frame % 50 == 0);
			if(frame % 30 == 0) {
				Console.WriteLine("Flying: plane at " + plane.position + ", points " + game.TextPoints.text);
			}
			// passed stops the gate from being reported again on every later frame, and each
			// report would score another point.
			if(!passed && plane.position.z >= first.position.z) {
				passed = true;
				Console.WriteLine("The plane passes the gate of the pylon at " + first.position);
				// SendMessage reaches private handlers too, because Engine.Call also looks up
				// non-public methods.
				plane.gameObject.SendMessage("OnTriggerEnter", first.Find("AddPoint").GetComponent<Collider>());
			}
			if(plane.position.z >= second.position.z) {
				Console.WriteLine("The plane hits a post of the pylon at " + second.position);
				Collider post = second.Find("Posts").GetChild(0).GetComponent<Collider>();
				plane.gameObject.SendMessage("OnCollisionEnter", new Collision(post, plane.position));
			}
		}
		Show(game, "Crash");

		for(int frame = 0; frame < 60; frame++) {
			Engine.Frame(FrameTime);
		}
		Show(game, "Two seconds later");
		Text camouflage = game.TextCamouflageUnlocked.gameObject.activeSelf ? game.TextCamouflageUnlocked : game.TextCamouflageNotUnlocked;
		Console.WriteLine("Score " + game.TextScoreFinal.text + ", best " + game.TextScoreBestFinal.text + ", " + camouflage.text + ", share replay shown: " + game.PanelShareReplay.activeSelf);

		game.ButtonBack();
		Show(game, "Back");
		Console.WriteLine("Rank shown: " + game.Score.leaderboard.PanelRank.activeSelf + ", rank " + game.Score.leaderboard.TextRank.text);
	}

	static void Show(GameManager game, string step) {
		GameObject[] screens = { game.CanvasMenu, game.CanvasReady, game.Tutorial, game.CanvasInGame, game.CanvasEndGame };
		Console.WriteLine(step + ": showing " + string.Join(", ", screens.Where(s => s.activeSelf).Select(s => s.name)) + "; points " + game.TextPoints.text);
	}
}
