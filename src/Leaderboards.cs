/*
 * Wraps Social and Play Games calls for reporting scores, opening the leaderboard UI and fetching
 * a page of scores with player names. GetScores makes two nested asynchronous requests, scores
 * then user profiles, and hands the result back through a waiter from Global.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class LeaderboardScore {
	public struct Player {
		public string id;
		public string alias;
		public string displayName;
	}

	public Player player;
	public long rank;
	public long context;
	public long value;
	public string formattedValue;
}

public static class  Leaderboards {
	/// <summary>
	/// A scope without an entry here makes the lookup in GetScores throw KeyNotFoundException.
	/// </summary>
	internal static readonly Dictionary<GKLeaderboardTimeScope, LeaderboardTimeSpan> timeScopeMap = new Dictionary<GKLeaderboardTimeScope, LeaderboardTimeSpan> {
		{GKLeaderboardTimeScope.Today, LeaderboardTimeSpan.Daily},
		{GKLeaderboardTimeScope.Week, LeaderboardTimeSpan.Weekly},
		{GKLeaderboardTimeScope.AllTime, LeaderboardTimeSpan.AllTime},
	};

	/// <summary>
	/// The default-leaderboard call runs at once, not after the report completes.
	/// </summary>
	public static void ReportScore(string leaderboardId, long score, bool setAsDefault, Action<bool> onComplete = null) {
		Social.ReportScore(score, leaderboardId, success => {
			if (onComplete != null) {
				onComplete(success);
			}
		});

		if (setAsDefault) {
			PlayGamesPlatform.Instance.SetDefaultLeaderboardForUI(leaderboardId);
		}
	}
	
	public static void ReportTime(string leaderboardId, float levelTime, bool setAsDefault, Action<bool> onComplete = null) {
		// Seconds become whole milliseconds, truncated: 12.3456 s reports 12345.
		Social.ReportScore((long)(levelTime * 1000), leaderboardId, success => {
			if (onComplete != null) {
				onComplete(success);
			}
		});

		if (setAsDefault) {
			PlayGamesPlatform.Instance.SetDefaultLeaderboardForUI(leaderboardId);
		}
	}

	/// <summary>
	/// Does nothing unless signed in; a NotAuthorized result from the UI signs the user out.
	/// </summary>
	public static void Show(string leaderboardId) {
		if (!Global.UserSignedIn) {
			return;
		}

		PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardId, status => {
			if (status == UIStatus.NotAuthorized) {
				Global.SignOut();
			}
		});
	}

	/// <summary>
	/// The lambda captures the variable resultScores, so onResult gets whatever it holds when
	/// wrappedResult runs; on invalid score data that is still null.
	/// </summary>
	public static void GetScores(string leaderboardId, bool friendsOnly, GKLeaderboardTimeScope timeScope, int skip, int limit, Action<LeaderboardScore[]> onResult) {
		LeaderboardScore[] resultScores = null;
		Action wrappedResult = () => onResult(resultScores);
		var waiter = Global.CreateWaiter(wrappedResult);

		LeaderboardCollection collection = friendsOnly ? LeaderboardCollection.Social : LeaderboardCollection.Public;
		// Asks for the top skip + limit scores and drops the first skip: skip 10, limit 5 requests
		// 15 and keeps up to 5.
		PlayGamesPlatform.Instance.LoadScores(leaderboardId, LeaderboardStart.TopScores, skip + limit, collection, timeScopeMap[timeScope], scoreData => {
			IScore[] scores = (scoreData != null && scoreData.Valid) ? scoreData.Scores.Skip(skip).ToArray() : null;
			if (scores == null) {
				Global.ReleaseWaiter(waiter);
				return;
			}

			string[] userIds = Array.ConvertAll(scores, score => score.userID);
			Social.LoadUsers(userIds, users => {
				var userMap = new Dictionary<string, IUserProfile>(users.Length);
				foreach (var user in users) {
					userMap.Add(user.id, user);
				}

				LeaderboardScore[] loadedScores = new LeaderboardScore[scores.Length];
				for (int i = 0; i < scores.Length; ++i) {
					loadedScores[i] = new LeaderboardScore();
					loadedScores[i].rank = scores[i].rank;
					loadedScores[i].value = scores[i].value;
					loadedScores[i].formattedValue = scores[i].formattedValue;
					loadedScores[i].player.id = scores[i].userID;

					IUserProfile user;
					// A player with no returned profile shows the raw user id as display name.
					if (userMap.TryGetValue(scores[i].userID, out user)) {
						loadedScores[i].player.displayName = user.userName;
					} else {
						loadedScores[i].player.displayName = scores[i].userID;
					}
				}

				resultScores = loadedScores;
				Global.ReleaseWaiter(waiter);
			});
		});
	}

}
