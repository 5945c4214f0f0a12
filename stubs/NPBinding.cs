// Stand-in for NPBinding's game services, the sign-in and leaderboard service: one local user who
// signs in at once, the reported scores held in memory, and the boards it would show printed.
using System;
using System.Collections.Generic;
using System.Linq;
using VoxelBusters.NativePlugins;

public static class NPBinding {
	public static GameServices GameServices = new GameServices();
}

namespace VoxelBusters.NativePlugins {
	public enum eLeaderboardTimeScope {
		TODAY
	}

	public class LocalUser {
		public bool IsAuthenticated { get; private set; }

		public void Authenticate(Action<bool, string> onCompletion) {
			IsAuthenticated = true;
			onCompletion(true, null);
		}

		public override string ToString() => "local user, signed in: " + IsAuthenticated;
	}

	public class Score {
		public long Value;
		public int Rank;
	}

	public class Leaderboard {
		List<long> scores;

		internal Leaderboard(List<long> scores) {
			this.scores = scores;
		}

		public void LoadPlayerCenteredScores(Action<Score[], Score, string> onCompletion) {
			if(scores.Count == 0) {
				onCompletion(null, null, "the local user has no score");
				return;
			}
			Score[] board = scores.OrderByDescending(s => s).Select((s, i) => new Score { Value = s, Rank = i + 1 }).ToArray();
			onCompletion(board, board[0], null);
		}
	}

	public class GameServices {
		public LocalUser LocalUser = new LocalUser();
		Dictionary<string, List<long>> boards = new Dictionary<string, List<long>>();

		List<long> Board(string id) {
			if(!boards.ContainsKey(id)) {
				boards[id] = new List<long>();
			}
			return boards[id];
		}

		public void ReportScoreWithGlobalID(string id, long score, Action<bool, string> onCompletion) {
			if(LocalUser.IsAuthenticated) {
				Board(id).Add(score);
			}
			onCompletion?.Invoke(LocalUser.IsAuthenticated, LocalUser.IsAuthenticated ? null : "not signed in");
		}

		public Leaderboard CreateLeaderboardWithGlobalID(string id) => new Leaderboard(Board(id));

		public void ShowLeaderboardUIWithGlobalID(string id, eLeaderboardTimeScope timeScope, Action<string> onCompletion) {
			UnityEngine.Debug.Log("Leaderboard " + id + " " + timeScope + ": " + string.Join(", ", Board(id).OrderByDescending(s => s)));
			onCompletion?.Invoke(null);
		}
	}
}
