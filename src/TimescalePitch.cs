/*
 * Multiplies the AudioSource pitch read at Awake by Time.timeScale each frame, so the sound
 * follows game speed.
 */
using UnityEngine;

public class TimeScalePitch : MonoBehaviour
{
    private AudioSource source;
    private float startPitch = 1f;

#region MonoBehaviour Functions       

    private void Awake()
    {
        source = GetComponent<AudioSource>();
        startPitch = source.pitch;
    }

    private void Update()
    {
        source.pitch = startPitch * Time.timeScale;
    }

    #endregion
}
