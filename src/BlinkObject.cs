/*
 * Toggles objectToBlink every rate seconds of scaled time. Because on starts false and the object
 * is set to !on, the first toggle hides it.
 */
using UnityEngine;

public class BlinkObject : MonoBehaviour
{
    public GameObject objectToBlink;
    public float rate = 0.5f;

    private float nextBlink;
    private bool on;

    #region MonoBehaviour Functions

    private void Update()
    {
        if (Time.time > nextBlink)
        {
            on = !on;

            objectToBlink.SetActive(!on);

            nextBlink = Time.time + rate;
        }
    }

    #endregion
}
