/*
 * Runs the game's screen flow through four states: menu, ready, play and end. SetGameState stores
 * the state, and RefreshGUI shows only the canvas that matches it. ButtonPlay resets the level,
 * the plane and the points, then waits in ready for a tap. The tap, or ButtonRestart directly,
 * starts an Everyplay recording and the flight. PlaneScript calls AddPoint when a point is scored
 * and Crash after its delay. Crash stops the recording, shows ads, saves the score through
 * ScoreManager and fills in the end screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {
	public ScoreManager Score;

	public GameObject CanvasMenu;
	public GameObject CanvasInGame;
	public GameObject CanvasReady;
	public GameObject CanvasEndGame;

	public PlaneScript Plane;
	public LevelGenerator LevelGen;

	public Text TextPoints;
	public Text TextScoreFinal;
	public Text TextScoreBestFinal;
	public Text TextCamouflageNotUnlocked;
	public Text TextCamouflageUnlocked;
	public Image CamouflageIcon;
	public Sprite[] CamouflageIcons;

	public AudioSource AudioCrash;
	public AudioSource AudioCoin;

	public GameObject Tutorial;
	public GameObject PanelInfo;
	public GameObject PanelSettings;

	public Ads AdManager;

	private int Points;

	/// <summary>
	/// Recreated at each StartFlying and filled by Everyplay thumbnails; shown on the end screen.
	/// </summary>
	private Texture2D TextureThumbnail;
	public RawImage ImageThumbnail;
	public GameObject PanelShareReplay;

	enum GameState {
		menu,
		ready,
		play,
		end
	}
	private GameState State;

	void Awake() {
	}

	// Use this for initialization
	void Start() {
		Input.simulateMouseWithTouches = true;

		ShowPoints();
		SetGameState(GameState.menu);
	}
	
	// Update is called once per frame
	void Update() {

		// Escape quits from the menu. From any other state it ends the recording and returns to
		// the menu, resetting the plane but keeping the camera where it is.
		if(Input.GetKeyUp(KeyCode.Escape)) {
			if(State == GameState.menu) {
				Application.Quit();
			} else {
				if(Everyplay.IsRecording()) {
					Everyplay.StopRecording();
				}

				SetGameState(GameState.menu);
				Plane.NewGame(false);
			}
		}

		// Start sets simulateMouseWithTouches, so a touch counts as mouse button 0 here.
		if(State == GameState.ready) {
			if(Input.GetMouseButtonDown(0)) {
				StartFlying();
			}
		}
	}

	void StartFlying() {
		// Each run gets a new 256x256 texture, so the previous one is destroyed first to keep them
		// from piling up.
		if(TextureThumbnail != null) {
			Destroy(TextureThumbnail);
		}
		TextureThumbnail = new Texture2D(256, 256);
		Everyplay.SetThumbnailTargetTexture(TextureThumbnail);
		Everyplay.StartRecording();

		SetGameState(GameState.play);
		Plane.StartFlying(Score.CurrentCamouflage());
	}

	public void AddPoint() {
		AudioCoin.Play();
		Points++;
		ShowPoints();

		// take thumbnail on coin
		Everyplay.TakeThumbnail();
	}
	void ShowPoints() {
		TextPoints.text = Points.ToString();
	}

	public void Crash() {
		Everyplay.SetMetadata("score", Points);
		Everyplay.StopRecording();

		AdManager.ShowInterstitial();
		AdManager.ShowBanner();

		SetGameState(GameState.end);
		// SaveScore must run before best_score and UnlockedNextCamouflage are read below, because
		// it updates both.
		Score.SaveScore(Points);
		TextScoreFinal.text = Points.ToString();
		TextScoreBestFinal.text = PlayerPrefs.GetInt("best_score").ToString();
		TextCamouflageUnlocked.gameObject.SetActive(Score.UnlockedNextCamouflage);
		TextCamouflageNotUnlocked.gameObject.SetActive(!Score.UnlockedNextCamouflage);

		if(Score.UnlockedNextCamouflage) {
			TextCamouflageUnlocked.text = Score.AchievementText;
			// CurrentCamouflage is read after SaveScore, so it already reflects the new best score
			// and picks the icon of the tier just unlocked.
			CamouflageIcon.sprite = CamouflageIcons[Score.CurrentCamouflage()];
		} else {
			TextCamouflageNotUnlocked.text = Score.AchievementText;
		}

		// thumbnail, replay
		if(Points > 0 && Everyplay.IsRecordingSupported()) {
			ImageThumbnail.texture = TextureThumbnail;
			PanelShareReplay.SetActive(true);
		} else {
			PanelShareReplay.SetActive(false);
		}
	}

	public void PlayCrashSound() {
		AudioCrash.Play();
	}
			
	/// <summary>
	/// Rebuilds the pylons and resets the plane, including the camera, before zeroing the counter
	/// shown in game.
	/// </summary>
	void NewGame() {
		AdManager.HideBanner();
		LevelGen.GenerateNewLevel();
		Plane.NewGame(true);
		Points = 0;
		ShowPoints();
	}

	void SetGameState(GameState state) {
		// Info and settings panels are closed on every state change.
		PanelInfo.SetActive(false);
		PanelSettings.SetActive(false);

		State = state;
		RefreshGUI();

		if(state == GameState.menu) {
			Score.ShowRank();
		}
	}

	void RefreshGUI() {
		CanvasInGame.SetActive(State == GameState.play);
		CanvasMenu.SetActive(State == GameState.menu);
		CanvasReady.SetActive(State == GameState.ready);
		Tutorial.SetActive(State == GameState.ready);
		CanvasEndGame.SetActive(State == GameState.end);

	}

	// buttons
	public void ButtonPlay() {
		NewGame();
		SetGameState(GameState.ready);
	}

	/// <summary>
	/// Restart skips the ready state and the tutorial and flies at once.
	/// </summary>
	public void ButtonRestart() {
		NewGame();
		StartFlying();
	}

	public void ButtonBack() {
		SetGameState(GameState.menu);
	}

	public void OpenLinkApp() {
		Application.OpenURL("http://play.google.com/store/apps/details?id=com.lorberel.airracers");
	}

	public void OpenLinkFB() {
		Application.OpenURL("https://www.facebook.com/AirRacersGame");
	}

	public void ShareReplay() {
		Everyplay.ShowSharingModal();
	}

	public void PlayReplay() {
		Everyplay.PlayLastRecording();
	}

	public void ShowEveryplay() {
		Everyplay.ShowWithPath("/feed/game");
	}
}
