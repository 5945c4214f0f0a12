/*
 * Checks the game through the scene and the stubs. Each test drives the game with Engine.Frame,
 * button handlers and helpers inherited from SceneTest. It then reads back canvases, transforms,
 * plane state, and stub state such as Everyplay's counters, Ads.BannerShown and the lines
 * Debug.Log wrote to Engine.Log.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each job in JOBS.md, in its order.
/// </summary>
public class JobTests : SceneTest {
	[Fact]
	public void PlayShowsTheReadyScreenAndATapStartsTheFlight() {
		// A best of 20 is stored before the first frame. After the tap, the third of the four
		// camouflages is the one expected active.
		PlayerPrefs.SetInt("best_score", 20);
		Engine.Frame(0.1f);
		Game.ButtonPlay();
		Engine.Frame(0.1f);
		Assert.True(Game.CanvasReady.activeSelf && Game.Tutorial.activeSelf);
		Assert.False(Game.CanvasMenu.activeSelf);
		Assert.Equal(PlaneScript.PlaneState.Idle, Plane.State);

		Engine.Frame(0.1f, true);
		Assert.Equal(PlaneScript.PlaneState.Flying, Plane.State);
		Assert.True(Game.CanvasInGame.activeSelf);
		Assert.False(Game.CanvasReady.activeSelf);
		Assert.Equal("0", Game.TextPoints.text);
		Assert.True(Everyplay.IsRecording());
		Assert.Equal(new[] { false, false, true, false }, Plane.Camouflages.Select(c => c.activeSelf));
		Assert.True(Plane.audio.isPlaying);
	}

	[Fact]
	public void ThePlaneTurnsGentlyPastZeroAndATapReversesTheTurn() {
		Fly();
		FlyTo(-1);
		// Before any tap the plane holds its line: x and the rig's z stay at 0, and the rotation
		// stays at identity.
		Assert.Equal(0f, Plane.transform.position.x);
		Assert.Equal(Quaternion.identity, Plane.transform.rotation);
		Assert.Equal(0f, Plane.StaticObjects.position.z);

		Frames(40);
		float bank = Plane.transform.rotation.z;
		Assert.NotEqual(0f, bank);
		Assert.InRange(Mathf.Abs(Plane.transform.rotation.y), 0.001f, 0.5f * Plane.MaxRotation);
		Engine.Frame(0.1f, true);
		Frames(60);
		Quaternion rotation = Plane.transform.rotation;
		// A tap must flip the bank, so the z components before and after the tap multiply to a
		// negative number.
		Assert.True(rotation.z * bank < 0);
		Assert.InRange(Mathf.Abs(rotation.z), 0f, Plane.MaxRotation);
		// Engine pitch follows the bank. For example, a z component of 0.25 gives 0.25 × 0.4 + 0.7
		// = 0.8, checked to three places.
		Assert.Equal(Mathf.Abs(rotation.z) * 0.4f + 0.7f, Plane.audio.pitch, 3);

		float x = Plane.transform.position.x;
		Engine.Frame(0.1f);
		// Sideways travel in one 0.1 s frame is SpeedX × rotation.y × Speed × 0.1, so a plane
		// whose y component is 0 does not drift.
		Assert.Equal(Plane.SpeedX * rotation.y * Plane.Speed * 0.1f, Plane.transform.position.x - x, 2);
		Assert.Equal(5f, Plane.transform.position.y);
		Assert.Equal(Plane.transform.position.z, Plane.StaticObjects.position.z);

		// With a tap every 40 frames over 300 frames, the y component must stay within MaxRotation
		// on every frame.
		for(int i = 0; i < 300; i++) {
			Engine.Frame(0.1f, i % 40 == 0);
			Assert.InRange(Mathf.Abs(Plane.transform.rotation.y), 0f, Plane.MaxRotation);
		}
	}

	[Fact]
	public void ALevelHasAlternatingPylonsSeamarksAndWaterAndEachGameGetsANewOne() {
		Engine.Frame(0.1f);
		Transform level = Game.LevelGen.transform;
		Assert.Equal(10, level.childCount);
		for(int i = 0; i < 10; i++) {
			Vector3 pos = PylonAt(i).position;
			// Pylons stand 30 apart starting from z 50, so the fourth one, i = 3, is at 140.
			Assert.Equal(50f + 30f * i, pos.z);
			Assert.InRange(pos.x, -11.9f, 11.9f);
			if(i > 0) {
				// The side switches, or stays within 1 of the centre after a pylon near the edge.
				Assert.True(pos.x * PylonAt(i - 1).position.x <= 0 || Mathf.Abs(pos.x) <= 1f);
			}
			Transform[] seamarks = PylonAt(i).Cast<Transform>().Where(t => t.GetComponent<Seamark>() != null).ToArray();
			Assert.All(seamarks, s => Assert.Equal(pos.z, s.position.z));
			// The seamark slots sit at x = -23.8 + 9k for k from 0 to 5, that is -23.8, -14.8,
			// -5.8, 3.2, 12.2 and 21.2. Only slots more than 18 from the pylon's x are expected,
			// so a pylon at x 0 keeps -23.8 and 21.2.
			float[] expected = Enumerable.Range(0, 6).Select(k => -23.8f + 9f * k).Where(sx => Mathf.Abs(sx - pos.x) > 18f).ToArray();
			Assert.Equal(expected.Select(sx => MathF.Round(sx, 1)), seamarks.Select(s => MathF.Round(s.position.x, 1)));
		}

		Transform water = Game.LevelGen.WaterParent;
		Assert.Equal(10, water.childCount);
		for(int i = 0; i < 10; i++) {
			Transform section = water.GetChild(i);
			// Water sections are 67 apart starting from z -10, so the tenth one is at 593.
			Assert.Equal(-10f + 67f * i, section.position.z);
			Transform[] parts = section.Cast<Transform>().Where(t => t.name.StartsWith("WaterPart")).ToArray();
			Assert.Equal(2, parts.Length);
			Assert.Equal(Quaternion.identity, parts[0].localRotation);
			// The second part is turned half around the y axis, which makes its quaternion's y
			// component ±1.
			Assert.Equal(1f, Mathf.Abs(parts[1].localRotation.y), 3);
			Assert.Equal(0.5625f / 0.625f, parts[0].localScale.x, 3);
			Assert.Single(section.Cast<Transform>(), t => t.name.StartsWith("WaterTop"));
		}
		Transform[] extras = water.Cast<Transform>().SelectMany(s => s.Cast<Transform>()).ToArray();
		Assert.Contains(extras, t => t.name.StartsWith("Fish"));
		Assert.Contains(extras, t => t.name.StartsWith("Cloud"));

		Transform[] old = level.Cast<Transform>().ToArray();
		Game.ButtonPlay();
		// Destroyed objects leave only at the end of Engine.Frame, so just after ButtonPlay the
		// old and new pylons both count, 20 in all.
		Assert.Equal(20, level.childCount);
		Engine.Frame(0.1f);
		Assert.Equal(10, level.childCount);
		Assert.Empty(level.Cast<Transform>().Intersect(old));
	}

	[Fact]
	public void PylonsAndWaterLeftBehindMoveToTheFront() {
		Fly();
		Transform first = PylonAt(0);
		Transform water = Game.LevelGen.WaterParent.GetChild(0);
		Report("AddPoint", first);
		FlyTo(149);
		Assert.Equal(50f, first.position.z);

		FlyTo(151);
		Frames(2);
		// Past z 151 the first pylon moves ten spacings ahead, to 50 + 30 × 10 = 350, and becomes
		// the last child. Its lights go back to white with only the third enabled. Water moves in
		// the same way, to -10 + 67 × 10 = 660.
		Assert.Equal(350f, first.position.z);
		Assert.Same(first, PylonAt(9));
		Assert.Equal(Color.white, LightColor(first, 0));
		Assert.Equal(new[] { false, false, true }, first.GetComponent<Pylon>().Lights.Select(l => l.enabled));
		Assert.Equal(-10f + 67f * 10, water.position.z);
		Assert.Same(water, Game.LevelGen.WaterParent.GetChild(8));
	}

	[Fact]
	public void PassingAGateAddsAPointAndLightsThePylonGreen() {
		Fly();
		int thumbnails = Everyplay.ThumbnailsTaken;
		Report("AddPoint", PylonAt(0));
		Assert.Equal("1", Game.TextPoints.text);
		Assert.True(Game.AudioCoin.isPlaying);
		Assert.Equal(thumbnails + 1, Everyplay.ThumbnailsTaken);
		Assert.All(Enumerable.Range(0, 3), i => Assert.Equal(Color.green, LightColor(PylonAt(0), i)));
		// The first material of light 0 is expected to stay white while the light counts as green.
		Assert.Equal(Color.white, PylonAt(0).GetComponent<Pylon>().Lights[0].materials[0].color);
		Assert.Equal(Color.white, LightColor(PylonAt(1), 0));

		// Flying past the pylon plays its sound but adds no point and does not end the flight.
		Report("FlyBySound", PylonAt(0));
		Assert.True(PylonAt(0).Find("FlyBySound").GetComponent<AudioSource>().isPlaying);
		Assert.Equal("1", Game.TextPoints.text);
		Assert.Equal(PlaneScript.PlaneState.Flying, Plane.State);
	}

	[Fact]
	public void HittingAPostSwingsThePylonAndTwoSecondsLaterShowsTheEndScreen() {
		Fly();
		Report("AddPoint", PylonAt(0));
		Transform pylon = PylonAt(1);
		Hit(pylon, 0);
		Assert.Equal(new[] { "left" }, pylon.Find("Posts").GetComponent<Animation>().Playing);
		Assert.Equal(Color.red, LightColor(pylon, 0));
		Assert.True(pylon.GetComponent<AudioSource>().isPlaying && Game.AudioCrash.isPlaying);
		Assert.Equal(PlaneScript.PlaneState.Crashed, Plane.State);
		// Exactly one particle clone exists, named by Instantiate with "(Clone)", at the plane's
		// position.
		Assert.Equal(Plane.transform.position, Engine.Objects.Single(o => o.name == "ParticleHitPylon(Clone)").transform.position);
		Hit(pylon, 1);

		Frames(19);
		Assert.False(Game.CanvasEndGame.activeSelf);
		Frames(2);
		Assert.True(Game.CanvasEndGame.activeSelf);
		Assert.False(Game.CanvasInGame.activeSelf);
		Assert.Equal("1", Game.TextScoreFinal.text);
		Assert.Equal("1", Game.TextScoreBestFinal.text);
		Assert.True(Game.TextCamouflageNotUnlocked.gameObject.activeSelf);
		Assert.False(Game.TextCamouflageUnlocked.gameObject.activeSelf);
		// With a score of 1, bronze needs 9 more points, so bronze starts at 10.
		Assert.Equal("9 more points needed to unlock bronze camouflage", Game.TextCamouflageNotUnlocked.text);
		Assert.True(Game.PanelShareReplay.activeSelf);
		Assert.NotNull(Game.ImageThumbnail.texture);
		Assert.True(Game.AdManager.BannerShown);
		Assert.Single(Engine.Log, "Ad: interstitial");
		long reported = 0;
		// Reads back the score sent to the High Score board as the best entry, since the local
		// user is the only one reporting.
		NPBinding.GameServices.CreateLeaderboardWithGlobalID("High Score").LoadPlayerCenteredScores((scores, best, error) => reported = best.Value);
		Assert.Equal(1, reported);
	}

	[Fact]
	public void ANewBestUnlocksTheHighestNewCamouflageShownOnTheNextFlight() {
		PlayerPrefs.SetInt("best_score", 5);
		Fly();
		for(int i = 0; i < 25; i++) {
			// Twenty-five gate reports on the same pylon give a score of 25, above the stored best
			// of 5.
			Report("AddPoint", PylonAt(0));
		}
		Hit(PylonAt(0), 1);
		Frames(21);
		Assert.True(Game.TextCamouflageUnlocked.gameObject.activeSelf);
		Assert.Equal("Congratulations! You unlocked silver camouflage", Game.TextCamouflageUnlocked.text);
		Assert.Same(Game.CamouflageIcons[2], Game.CamouflageIcon.sprite);

		Game.ButtonRestart();
		Assert.Equal(new[] { false, false, true, false }, Plane.Camouflages.Select(c => c.activeSelf));
	}

	[Fact]
	public void EscapeInFlightStopsTheRecordingAndReturnsToTheMenuLeavingTheCameraRig() {
		Fly();
		FlyTo(10);
		Engine.Frame(0.1f, false, KeyCode.Escape);
		Assert.True(Game.CanvasMenu.activeSelf);
		Assert.False(Game.CanvasInGame.activeSelf);
		Assert.False(Everyplay.IsRecording());
		Assert.Equal(PlaneScript.PlaneState.Idle, Plane.State);
		// Escape puts the plane back at its start, (0, 5, -20), while the rig keeps its forward
		// position.
		Assert.Equal(new Vector3(0, 5, -20), Plane.transform.position);
		Assert.True(Plane.StaticObjects.position.z > 10);

		Fly();
		Hit(PylonAt(0), 1);
		// Escape after a crash returns to the menu, and the end screen stays hidden even after the
		// delay.
		Engine.Frame(0.1f, false, KeyCode.Escape);
		Frames(21);
		Assert.True(Game.CanvasMenu.activeSelf);
		Assert.False(Game.CanvasEndGame.activeSelf);
	}

	[Fact]
	public void SignsInAtStartShowsTheRankOnceAScoreIsHeldAndOpensTodaysBoard() {
		Engine.Frame(0.1f);
		Assert.True(NPBinding.GameServices.LocalUser.IsAuthenticated);
		Assert.False(Game.Score.leaderboard.PanelRank.activeSelf);

		Game.Score.SaveScore(7);
		Game.ButtonBack();
		Assert.True(Game.Score.leaderboard.PanelRank.activeSelf);
		Assert.Equal("1", Game.Score.leaderboard.TextRank.text);
		Game.Score.leaderboard.ShowLeaderboard();
		Assert.Equal("Leaderboard High Score TODAY: 7", Engine.Log.Last());
	}

	[Fact]
	public void TheSavedSoundSettingIsAppliedAndTheButtonTogglesIt() {
		// A stored sound value of 0 mutes the listener on the first frame.
		PlayerPrefs.SetFloat("sound", 0f);
		Engine.Frame(0.1f);
		Assert.Equal(0f, AudioListener.volume);
		Assert.Same(Scene.Sound.SoundOff, Scene.Sound.SoundButton.image.sprite);

		Scene.Sound.ToggleSound();
		Assert.Equal(1f, AudioListener.volume);
		Assert.Equal(1f, PlayerPrefs.GetFloat("sound", 0f));
		Assert.Same(Scene.Sound.SoundOn, Scene.Sound.SoundButton.image.sprite);
		Scene.Sound.ButtonSound();
		Assert.True(Scene.Sound.audio.isPlaying);
	}

	[Fact]
	public void TheLastRecordingCanBeSharedAndPlayedAndTheFeedOpened() {
		Fly();
		Report("AddPoint", PylonAt(0));
		Hit(PylonAt(0), 1);
		Frames(21);
		Game.ShareReplay();
		Game.PlayReplay();
		Game.ShowEveryplay();
		string[] shown = { "sharing of the last recording", "the last recording", "/feed/game" };
		// Each Everyplay call logs the metadata of the recording that was stopped, so its score of
		// 1 appears in all three lines.
		Assert.Equal(shown.Select(s => "Everyplay shows " + s + " (score 1)"), Engine.Log.TakeLast(3));
	}

	[Fact]
	public void TheStoreAndSocialPagesOpen() {
		Game.OpenLinkApp();
		Game.OpenLinkFB();
		Assert.StartsWith("Opening http://play.google.com/store/apps/details?id=", Engine.Log[0]);
		Assert.StartsWith("Opening https://www.facebook.com/", Engine.Log[1]);
	}

	[Fact]
	public void TheInfoAndSettingsButtonsToggleTheirPanels() {
		Engine.Frame(0.1f);
		foreach(GameObject panel in new[] { Game.PanelInfo, Game.PanelSettings }) {
			panel.GetComponent<ToggleActive>().Toggle();
			Assert.True(panel.activeSelf);
			panel.GetComponent<ToggleActive>().Toggle();
			Assert.False(panel.activeSelf);
		}
	}

	[Fact]
	public void ThePropellerSpinsSeamarksAnimateWithinTwoSecondsAndWaterScrolls() {
		Engine.Frame(0.1f);
		Transform propeller = Plane.transform.Find("Propeller");
		Quaternion turned = propeller.localRotation;
		Assert.NotEqual(Quaternion.identity, turned);
		Engine.Frame(0.1f);
		Assert.NotEqual(turned, propeller.localRotation);

		Frames(20);
		Seamark[] seamarks = Engine.Objects.Select(o => o.GetComponent<Seamark>()).Where(s => s != null && s.gameObject.activeInHierarchy).ToArray();
		Assert.NotEmpty(seamarks);
		Assert.All(seamarks, s => Assert.True(s.animation.isPlaying));
		Material water = Game.LevelGen.WaterParent.GetChild(0).GetChild(0).renderer.material;
		Vector2 offset = water.mainTextureOffset;
		Engine.Frame(0.1f);
		Assert.True(offset.x > 0);
		// Water scrolls 0.1 per second on both axes, so a 0.1 s frame moves it 0.01, checked to
		// four places.
		Assert.Equal(offset.x + 0.1f * 0.1f, water.mainTextureOffset.x, 4);
		Assert.Equal(offset.y + 0.1f * 0.1f, water.mainTextureOffset.y, 4);
	}

	[Fact]
	public void ImageTagEnumsHoldTheirNumericCodes() {
		Assert.Equal(1, (ushort)ExifLibrary.ColorSpace.sRGB);
		Assert.Equal(4095, (ushort)ExifLibrary.ColorSpace.Uncalibrated);
		Assert.Equal(6, (ushort)ExifLibrary.Compression.JPEGCompression);
		Assert.Equal(2, (ushort)ExifLibrary.Contrast.Hard);
		Assert.Equal(1, (ushort)ExifLibrary.CustomRendered.CustomProcess);
	}
}
