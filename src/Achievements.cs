/*
 * Tracks each achievement's completion as a fraction from 0 to 1, indexed by the AchievementId
 * enum, and syncs it with the platform Social API. A stored value gets a dirty flag only when a
 * new value rises above it. ReportAll sends just the dirty entries, as percentages, and clears
 * their flags. Refresh replaces local progress with the platform's values and then clears every
 * flag, so loaded values are not reported back.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;

public static class Achievements 
{
    /// <summary>
    /// Indexed by AchievementId. The static constructor needs at least (int)AchievementId.Count
    /// entries and no repeated strings, because Dictionary.Add throws on a duplicate key.
    /// </summary>
    internal static readonly string[] gpgAchievementId =
    {
        "ACHIEVEMENT_ID_01",
        "ACHIEVEMENT_ID_02",
        "ACHIEVEMENT_ID_03",
        "ACHIEVEMENT_ID_04",
        "ACHIEVEMENT_ID_05",
        "ACHIEVEMENT_ID_06",
        "ACHIEVEMENT_ID_07",
        "ACHIEVEMENT_ID_08",
        "ACHIEVEMENT_ID_09",
        "ACHIEVEMENT_ID_10",
        "ACHIEVEMENT_ID_11",
        "ACHIEVEMENT_ID_12",
        "ACHIEVEMENT_ID_13",
        "ACHIEVEMENT_ID_14",
        "ACHIEVEMENT_ID_15",
        "ACHIEVEMENT_ID_16",
        "ACHIEVEMENT_ID_17",
        "ACHIEVEMENT_ID_18",
    };

	static Dictionary<string, int> idLookup;
	static float[] progress;
	static bool[] dirty;

    static Achievements() 
	{
        progress = new float[(int)AchievementId.Count];
		dirty = new bool[(int)AchievementId.Count];

        int ACHIEVEMENT_COUNT = (int)AchievementId.Count;

        idLookup = new Dictionary<string, int>(ACHIEVEMENT_COUNT);
        // Builds the reverse map from platform id string to enum index, which GetIdFromString
        // uses.
        for (int i = 0; i < ACHIEVEMENT_COUNT; ++i) 
        {
            idLookup.Add(gpgAchievementId[i], i);
        }
    }

    public static AchievementId GetIdFromString(string idStr)
    {
       	int result;
        if (idLookup != null && idLookup.TryGetValue(idStr, out result)) 
        {
            return (AchievementId)result;
        }
        else 
        {
            Debug.LogError("Unable to resolve AchievementId => " + idStr);
            return AchievementId.Invalid;
        }
    }

	public static bool IdIsValid(AchievementId id) 
	{
		return id >= 0 && id < AchievementId.Count;
	}

	public static void Clear() 
	{
		progress = new float[(int)AchievementId.Count];
        dirty = new bool[(int)AchievementId.Count];
	}

	public static void SetProgress( AchievementId id, float progress)
	{
        if (!IdIsValid(id))
            return;

	    // The flag only tracks increases: going from 0.5 to 0.75 marks the entry. Going from 0.75
	    // to 0.5, or repeating 0.75, clears any pending flag but still stores the value.
	    dirty[(int)id] = Achievements.progress[(int)id] < progress;
		Achievements.progress[(int)id] = progress;
	}


	public static void SetProgress(AchievementId id, int progress, int target)
	{
		// The float cast keeps the ratio fractional, so 3 of 4 gives 0.75 rather than integer 0.
		// Clamp01 caps an overshoot such as 5 of 4 at 1.
		SetProgress(id, Mathf.Clamp01((float)progress / target));
	}	

	public static float GetProgress(AchievementId id)
	{
		return IdIsValid(id)? Achievements.progress[(int)id] : 0.0f;
	}

    public static void NoReport()
    {
        for (int i = 0; i < (int)AchievementId.Count; ++i)
        {
            dirty[i] = false;
        }
    }

	public static void ReportAll()
	{
        for (int i = 0; i < (int)AchievementId.Count; ++i)
        {
            if (!dirty[i] || gpgAchievementId[i] == null)
                continue;
              
            // Converts the fraction to the percentage scale, so 0.75 is reported as 75. No
            // callback is passed, so the flag below is cleared as soon as the call is issued.
            UnityEngine.Social.ReportProgress(gpgAchievementId[i], progress[i] * 100.0f, null);
            dirty[i] = false;
        }
	}

	public static void Refresh()
	{
		UnityEngine.Social.LoadAchievements((achievements) => 
        {
            // Clear zeroes progress, so SetProgress marks every nonzero loaded entry dirty;
            // NoReport then drops those flags. Ids missing from the lookup resolve to Invalid and
            // are logged.
            Clear();
            foreach (IAchievement achievement in achievements)
            {
				AchievementId ach = GetIdFromString(achievement.id);
                double p = achievement.percentCompleted;
				// percentCompleted is on a 0 to 100 scale, so 75 becomes 0.75.
				SetProgress(ach, (float)(p * 0.01));
            }
            NoReport();
        });
	}

	public static void Show()
	{
		UnityEngine.Social.ShowAchievementsUI();
	}

	public static void Reset()
	{
		Clear();
	}
}
