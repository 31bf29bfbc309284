/*
 * On enable, optionally deactivates the listed objects. When a collider tagged triggeredByTag
 * enters, sets every listed object active or inactive according to setEnabled, so the same trigger
 * can reveal or hide objects.
 */
using UnityEngine;

public class TriggerEnable : MonoBehaviour
{
    public bool disableOnStart;
    public GameObject[] objectsToEnable;
    public string triggeredByTag = "Player";
    public bool setEnabled = true;

    #region MonoBehaviour Functions

    private void OnEnable()
    {
        if (disableOnStart)
        {
            foreach (GameObject go in objectsToEnable)
            {
                go.SetActive(false);
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag != triggeredByTag)
        {
            return;
        }

        foreach (GameObject go in objectsToEnable)
        {
            go.SetActive(setEnabled);
        }
    }

    #endregion
}
