/*
 * On each game start, requests the top 25 all-time leaderboard scores and turns them into
 * ScoreMarkers along the track. Scores are sorted highest first and then consumed from the end,
 * lowest first. This lets AddMarkers place every score that falls within a section and keep the
 * rest pending for later sections.
 */
using UnityEngine;
using System;

public class ScoreMarkerManager : MonoBehaviour 
{
    public static ScoreMarkerManager instance;
    public GameObject markerPrefab;

    const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";

    LeaderboardScore[] scores;
    int nextScore = -1;

    void Awake() 
    {
        instance = this;
    }

    void Start() 
    {
        GameManager.onGameStarted += OnGameStarted;
    }

    void OnDestroy() 
    {
        if (instance == this)
            instance = null;

        GameManager.onGameStarted -= OnGameStarted;
    }

    void OnGameStarted() 
    {
        scores = null;
        nextScore = -1;
        Leaderboards.GetScores(LEADERBOARD_ID, true, GKLeaderboardTimeScope.AllTime, 0, 25, OnScoresReceived);
    }

    void OnScoresReceived(LeaderboardScore[] new_scores) 
    {
        if (new_scores == null || new_scores.Length <= 0)
            return;

        scores = new_scores;
        nextScore = scores.Length - 1;
        // Sorts in descending order of value, so nextScore begins at the lowest score.
        Array.Sort(scores, (x, y) => (int)(y.value - x.value));
        WorldBuilder.instance.ForEachActiveSection(AddMarkers);
    }

    public void AddMarkers(WorldSection section) 
    {
        if (nextScore < 0)
            return;

        Vector3 pos = section.GetEndPoint().position;
        float maxZ = pos.z;

        while (nextScore >= 0) 
        {
            // Maps a score to a track z position: a value of 2,500,000 gives 2500 - 2000 = 500.
            float z = (scores[nextScore].value / 1000.0f) - 2000.0f;
            // Remaining scores only increase from here, so the first one past the section end
            // stops the loop and stays pending.
            if (maxZ < z)
                break;
            GameObject go = Instantiate(markerPrefab);
            go.GetComponent<ScoreMarker>().Setup(section, z, scores[nextScore].player.displayName);
            --nextScore;
        }
    }

}
