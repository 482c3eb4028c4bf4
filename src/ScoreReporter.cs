/*
 * Submits the player's PvP win points to the configured leaderboard through Unity's Social API
 * when the local user is signed in, logging success or failure.
 */
using UnityEngine;

public static class ScoreReporter
{
	public static void ReportScore() {
		if (Social.localUser.authenticated) { // else report it after signIn
			Social.ReportScore(Env.play.rules.gameState.pvpWinPoints, Env.ids.leaderboardReferenceName, OnScoreReported);
		}
	}
	static void OnScoreReported(bool success) {
		if (success) {
			LoggerSingleton<AppLogger>.Info("Score reported to Leaderboard");
		}else {
			LoggerSingleton<AppLogger>.Error("Score not reported to Leaderboard!");
		}
	}
}
