// Stand-in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi), over the local Social
// platform: a silent sign-in succeeds only when the player is already signed in, an interactive one signs in
// the local player; the leaderboard UI prints the board it shows.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : Local
	{
		static PlayGamesPlatform instance;
		string defaultBoard;

		public static PlayGamesPlatform Instance
		{
			get { return instance ?? (instance = new PlayGamesPlatform()); }
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			instance = new PlayGamesPlatform();
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public void Authenticate(Action<bool> callback, bool silent)
		{
			if (!silent)
				signedIn = true;
			callback?.Invoke(signedIn);
		}

		public void SignOut()
		{
			signedIn = false;
		}

		public void SetDefaultLeaderboardForUI(string leaderboardId)
		{
			defaultBoard = leaderboardId;
		}

		public void ShowLeaderboardUI(string leaderboardId, Action<UIStatus> callback)
		{
			if (!signedIn)
			{
				callback?.Invoke(UIStatus.NotAuthorized);
				return;
			}
			ShowBoard(leaderboardId ?? defaultBoard);
			callback?.Invoke(UIStatus.Valid);
		}

		public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
			LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
		{
			if (!signedIn)
			{
				callback(new LeaderboardScoreData(null));
				return;
			}
			DateTime today = DateTime.Today;
			DateTime since = timeSpan == LeaderboardTimeSpan.Daily ? today
				: timeSpan == LeaderboardTimeSpan.Weekly ? today.AddDays(-(int)today.DayOfWeek)
				: DateTime.MinValue;
			// The one player is in his own circle, so the social collection holds the same scores as the public one.
			callback(new LeaderboardScoreData(Best(leaderboardId, since).Take(rowCount).ToArray()));
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum UIStatus
	{
		Valid = 1,
		NotAuthorized = -3,
	}

	public enum LeaderboardStart
	{
		TopScores = 1,
	}

	public enum LeaderboardCollection
	{
		Public = 1,
		Social = 2,
	}

	public enum LeaderboardTimeSpan
	{
		Daily = 1,
		Weekly = 2,
		AllTime = 3,
	}

	public class LeaderboardScoreData
	{
		internal LeaderboardScoreData(IScore[] scores)
		{
			Valid = scores != null;
			Scores = scores ?? new IScore[0];
		}

		public bool Valid { get; private set; }
		public IScore[] Scores { get; private set; }
	}

	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}
