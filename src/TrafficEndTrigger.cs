/*
 * Forwards every object entering this trigger to the owning TrafficSpawner. That spawner is
 * assigned by the spawner's own Awake, not in the Inspector.
 */
using UnityEngine;

public class TrafficEndTrigger : MonoBehaviour
{
    [System.NonSerialized]
    public TrafficSpawner mySpawner;

    #region MonoBehaviour Functions        

    private void OnTriggerEnter(Collider other)
    {
        mySpawner.EndTriggerReached(other.gameObject);
    }

    #endregion

    #region Coroutines

    #endregion

    #region Public Functions

    #endregion

    #region Private Functions

    #endregion
}
