/*
 * Turns the best score, stored in PlayerPrefs under best_score, into camouflage tiers 0 to 3 at
 * every 10 points. It also builds the text for the end screen. GameManager calls SaveScore at each
 * crash, then reads UnlockedNextCamouflage and AchievementText.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour {


	public Leaderboard leaderboard;

	private string[] CamouflageDescription = { "bronze", "silver", "gold" };

	public bool UnlockedNextCamouflage = false;
	public string AchievementText = string.Empty;


	public void SaveScore(int Points) {
		UnlockedNextCamouflage = false;
		AchievementText = string.Empty;

		int currentCamouflage = CurrentCamouflage();

		// records
		int best = PlayerPrefs.GetInt("best_score");
		if(Points > best) {
			PlayerPrefs.SetInt("best_score", Points);

			// Checks the highest tier first. For example, from tier 0 with 25 points, 30 fails and
			// 20 passes, so silver is unlocked.
			for(int i = 3; i > currentCamouflage; i--) {
				if(Points >= i * 10) {
					UnlockedNextCamouflage = true;
					AchievementText = "Congratulations! You unlocked " + CamouflageDescription[i-1] + " camouflage";
					break;
				}
			}
		}

		if(!UnlockedNextCamouflage && currentCamouflage < 3) {
			// Uses the tier from before saving. For example, tier 1 with 13 points gives "7 more
			// points needed to unlock silver camouflage".
			int pointsForNext = (currentCamouflage + 1)*10 - Points;
			AchievementText = pointsForNext + " more points needed to unlock " + CamouflageDescription[currentCamouflage] + " camouflage";
		}

		if(Points > 0) {
			leaderboard.SaveScore(Points);
		}
	}

	public void ShowRank() {
		leaderboard.LoadLocalPlayerScore();
	}

	public int CurrentCamouflage() {
		int camouflage = 0;
		int best = PlayerPrefs.GetInt("best_score");
		// A best of 25 gives tier 2, and 45 or more gives tier 3.
		for(int i = 1; i < 4; i++) {
			if(best >= i * 10) {
				camouflage = i;
			}
		}
		return camouflage;
	}
}
