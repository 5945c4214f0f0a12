/*
 * Each test builds a fresh scene through SceneTest, drives it frame by frame and with button
 * calls, then checks score texts, stored prefs, plane state, canvases, animations and the log.
 * Scores go through ScoreManager.SaveScore, while collisions and triggers reach the plane as sent
 * messages, the way the SceneTest helpers deliver them.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class RuleTests : SceneTest {
	[Fact]
	public void ZeroIsNotReportedAndScoresBelowTheNextSchemeSayWhatIsNeeded() {
		Engine.Frame(0.1f);
		ScoreManager score = Game.Score;
		score.SaveScore(0);
		string failure = null;
		// A score of 0 leaves the board without an entry, so loading player-centred scores reports
		// an error through the callback.
		NPBinding.GameServices.CreateLeaderboardWithGlobalID("High Score").LoadPlayerCenteredScores((scores, best, error) => failure = error);
		Assert.NotNull(failure);

		score.SaveScore(10);
		Assert.Equal("Congratulations! You unlocked bronze camouflage", score.AchievementText);

		score.SaveScore(16);
		Assert.False(score.UnlockedNextCamouflage);
		// 16 plus the 4 points named here puts silver at 20, with bronze at 10; best_score holds
		// 16 after saving 0, 10 and 16.
		Assert.Equal("4 more points needed to unlock silver camouflage", score.AchievementText);
		Assert.Equal(16, PlayerPrefs.GetInt("best_score"));
		Assert.Equal(1, score.CurrentCamouflage());

		score.SaveScore(30);
		score.SaveScore(35);
		Assert.False(score.UnlockedNextCamouflage);
		// After saving 30 and 35, no goal text remains and the camouflage index is 3.
		Assert.Equal(string.Empty, score.AchievementText);
		Assert.Equal(3, score.CurrentCamouflage());
	}

	[Fact]
	public void OnlyAFlyingPlaneCountsTriggersAndAnyOtherTriggerCrashes() {
		Engine.Frame(0.1f);
		Game.ButtonPlay();
		Engine.Frame(0.1f);
		// One frame after Play the plane is not yet flying, so passing the point trigger leaves
		// the count at 0.
		Report("AddPoint", PylonAt(0));
		Assert.Equal("0", Game.TextPoints.text);

		// This flagged frame gets the plane flying, as in Fly; the border trigger then crashes it.
		Engine.Frame(0.1f, true);
		Plane.gameObject.SendMessage("OnTriggerEnter", Game.LevelGen.LeftBorder.GetComponent<Collider>());
		Assert.Equal(PlaneScript.PlaneState.Crashed, Plane.State);
		Assert.True(Game.AudioCrash.isPlaying);
		Report("AddPoint", PylonAt(0));
		Assert.Equal("0", Game.TextPoints.text);
		// After the crash the pylon's first light stays white, because the point is not counted.
		Assert.Equal(Color.white, LightColor(PylonAt(0), 0));
	}

	[Fact]
	public void ASecondHitBlendsIntoTheSwingAlreadyPlaying() {
		Fly();
		Hit(PylonAt(0), 1);
		// Post 1 starts the right swing and post 0 the left; both stay in the playing list while
		// they blend.
		Hit(PylonAt(0), 0);
		Assert.Equal(new[] { "right", "left" }, PylonAt(0).Find("Posts").GetComponent<Animation>().Playing);
	}

	[Fact]
	public void RestartFliesAtOnceBackGoesToTheMenuEscapeThereQuitsAndPanelsClose() {
		Fly();
		FlyTo(10);
		Hit(PylonAt(0), 1);
		// 21 frames of 0.1 seconds let 2.1 seconds pass after the crash before restarting.
		Frames(21);
		Game.ButtonRestart();
		Assert.Equal(PlaneScript.PlaneState.Flying, Plane.State);
		Assert.True(Game.CanvasInGame.activeSelf);
		Assert.False(Game.CanvasReady.activeSelf || Game.CanvasEndGame.activeSelf);
		Assert.Equal("0", Game.TextPoints.text);
		Assert.False(Game.AdManager.BannerShown);
		// Restart moves the static objects back to z 0 and hides the banner.
		Assert.Equal(0f, Plane.StaticObjects.position.z);

		Game.PanelSettings.GetComponent<ToggleActive>().Toggle();
		Game.ButtonBack();
		Assert.True(Game.CanvasMenu.activeSelf);
		Assert.False(Game.PanelSettings.activeSelf);
		// Escape on the menu ends the game, which shows up as the last log line.
		Engine.Frame(0.1f, false, KeyCode.Escape);
		Assert.Equal("Application quits", Engine.Log[^1]);
	}

	[Fact]
	public void ShowingTheLeaderboardSignsInFirstWhenSignedOut() {
		// The local user starts signed out because SceneTest installs fresh game services for each
		// test.
		Game.Score.leaderboard.ShowLeaderboard();
		Assert.True(NPBinding.GameServices.LocalUser.IsAuthenticated);
		Assert.StartsWith("Leaderboard High Score TODAY", Engine.Log[^1]);
	}
}
