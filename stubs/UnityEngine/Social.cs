// Stand-in for Unity's Social API (UnityEngine.Social and UnityEngine.SocialPlatforms). Sign-in is not rebuilt:
// the platform is local, one player ("local", "Player") signs in when asked, and the scores and achievement
// progress reported while signed in are kept for the run and read back from it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform active;

		public static ISocialPlatform Active
		{
			get { return active ?? (active = new Local()); }
			set { active = value; }
		}

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Active.ReportScore(score, board, callback);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			Active.LoadAchievements(callback);
		}

		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			Active.LoadUsers(userIDs, callback);
		}

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
		string userName { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IScore
	{
		string userID { get; }
		int rank { get; }
		long value { get; }
		string formattedValue { get; }
	}

	public interface IAchievement
	{
		string id { get; }
		double percentCompleted { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
		void ShowAchievementsUI();
	}

	public class Local : ISocialPlatform
	{
		class User : ILocalUser
		{
			public string id { get { return "local"; } }
			public string userName { get { return "Player"; } }
			public bool authenticated { get { return signedIn; } }

			public void Authenticate(Action<bool> callback)
			{
				signedIn = true;
				callback?.Invoke(true);
			}
		}

		internal class Score : IScore
		{
			public string board;
			public DateTime date;
			public string userID { get; set; }
			public int rank { get; set; }
			public long value { get; set; }
			public string formattedValue { get { return value.ToString(CultureInfo.InvariantCulture); } }
		}

		class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
		}

		internal static bool signedIn;
		static readonly User user = new User();
		static readonly List<Score> reported = new List<Score>();
		static readonly Dictionary<string, double> progress = new Dictionary<string, double>();

		/// <summary>Signs out and forgets every reported score and achievement.</summary>
		public static void Reset()
		{
			signedIn = false;
			reported.Clear();
			progress.Clear();
		}

		public ILocalUser localUser { get { return user; } }

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (signedIn)
				reported.Add(new Score { board = board, date = DateTime.Now, userID = user.id, value = score });
			callback?.Invoke(signedIn);
		}

		public void ReportProgress(string achievementID, double percent, Action<bool> callback)
		{
			if (signedIn)
			{
				double old;
				progress.TryGetValue(achievementID, out old);
				progress[achievementID] = Math.Max(old, percent);
			}
			callback?.Invoke(signedIn);
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			IAchievement[] list = signedIn
				? progress.Select(p => (IAchievement)new Achievement { id = p.Key, percentCompleted = p.Value }).ToArray()
				: new IAchievement[0];
			callback?.Invoke(list);
		}

		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			bool found = signedIn && userIDs.Contains(user.id);
			callback?.Invoke(found ? new IUserProfile[] { user } : new IUserProfile[0]);
		}

		/// <summary>
		/// Only writes the progress to the host log; Unity shows the platform's achievements
		/// screen.
		/// </summary>
		public void ShowAchievementsUI()
		{
			if (!signedIn)
			{
				Host.Log("achievements: not signed in");
				return;
			}
			Host.Log("achievements: " + progress.Count);
			foreach (var p in progress)
				Host.Log("  " + p.Key + " " + p.Value.ToString("0.#", CultureInfo.InvariantCulture) + "%");
		}

		/// <summary>Each player's best score on the board reported since the given time, best first, ranked from 1.</summary>
		internal static List<Score> Best(string board, DateTime since)
		{
			return reported.Where(s => s.board == board && s.date >= since)
				.GroupBy(s => s.userID)
				.Select(g => g.MaxBy(s => s.value))
				.OrderByDescending(s => s.value)
				.Select((s, i) => new Score { userID = s.userID, value = s.value, rank = i + 1 })
				.ToList();
		}

		/// <summary>
		/// Logs each player's best score on the board, in place of Unity's leaderboard screen,
		/// counting every score still kept since the last Reset.
		/// </summary>
		internal static void ShowBoard(string board)
		{
			List<Score> best = Best(board, DateTime.MinValue);
			Host.Log("leaderboard " + board + ": " + best.Count);
			foreach (Score s in best)
				Host.Log("  " + s.rank + ". " + (s.userID == user.id ? user.userName : s.userID) + " " + s.formattedValue);
		}
	}
}
