/*
 * Wraps the native game-services leaderboard. Start signs in silently, and a successful sign-in
 * loads the player's rank into TextRank and reveals PanelRank. ShowLeaderboard opens today's board
 * if the user is signed in; otherwise it signs in first and opens the board from the callback.
 * SaveScore reports to the same board id.
 */
using UnityEngine;
using UnityEngine.UI;

public class Leaderboard : MonoBehaviour {

	public Text TextRank;
	public GameObject PanelRank;

	// game services
	private string LeaderboardID = "High Score";
	public void ShowLeaderboard() {		
		if(NPBinding.GameServices.LocalUser.IsAuthenticated) {
			NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(LeaderboardID, VoxelBusters.NativePlugins.eLeaderboardTimeScope.TODAY, null);		
		} else {
			// Sign-in runs with show_leaderboard true, so a successful callback calls
			// ShowLeaderboard again, and that call takes the authenticated branch.
			Authenticate(true);
		}		
	}

	public void SaveScore(int score) {
		NPBinding.GameServices.ReportScoreWithGlobalID(LeaderboardID, score, null);		
	}


	// Use this for initialization
	void Start() {
		PanelRank.SetActive(false);
		Authenticate(false);
	}

	void Authenticate(bool show_leaderboard) {
		// Failures are only logged, so the rank panel stays hidden.
		NPBinding.GameServices.LocalUser.Authenticate((bool _success, string _error) => {
			if(_success) {
				Debug.Log("Sign-In Successfully");
				Debug.Log("Local User Details : " + NPBinding.GameServices.LocalUser.ToString());
				LoadLocalPlayerScore();

				if(show_leaderboard) {
					ShowLeaderboard();
				}

			} else {
				Debug.Log("Sign-In Failed with error " + _error);
			}
		});
	}
	
	// Update is called once per frame
	void Update() {
	}



	public void LoadLocalPlayerScore() {
		if(NPBinding.GameServices.LocalUser.IsAuthenticated) {
			//create leaderboard
			VoxelBusters.NativePlugins.Leaderboard _leaderboard = NPBinding.GameServices.CreateLeaderboardWithGlobalID(LeaderboardID);
			//get player score
			_leaderboard.LoadPlayerCenteredScores(OnLoadScoresFinished);
		}		
	}

	private void OnLoadScoresFinished(VoxelBusters.NativePlugins.Score[] _scores, VoxelBusters.NativePlugins.Score _localUserScore, string _error) {
		// The panel is shown only when a score list came back; the rank comes from the local
		// user's entry.
		if(_scores != null) {
			TextRank.text = _localUserScore.Rank.ToString();
			PanelRank.SetActive(true);
		}
	}
}
