/*
 * Deactivates the object delay seconds of scaled time after each enable. Deactivation stops the
 * pending coroutine, so every enable restarts the countdown.
 */
using UnityEngine;
using System.Collections;

public class TimedDisableOnEnable : MonoBehaviour
{
    public float delay = 2f;

    #region MonoBehaviour Functions

    private void OnEnable()
    {
        StartCoroutine(DelayedDisable());
    }

    #endregion

    #region Coroutines

    IEnumerator DelayedDisable()
    {
        yield return new WaitForSeconds(delay);
        gameObject.SetActive(false);
    }

    #endregion
}
