/*
 * When a collider tagged Player enters, moves and rotates that collider's parent transform onto
 * refPoint, so the parent hierarchy is relocated, not just the tagged child.
 */
using UnityEngine;

public class Teleport : MonoBehaviour
{
    public Transform refPoint;

    #region MonoBehaviour Functions

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            Transform parent = other.transform.parent;
            parent.position = refPoint.position;
            parent.rotation = refPoint.rotation;
        }
    }

    #endregion

    #region Coroutines

    #endregion

    #region Public Functions

    #endregion

    #region Private Functions

    #endregion
}
