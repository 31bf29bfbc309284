/*
 * Keeps this object a fixed height above a head transform every frame. Once GameManager reports
 * game over, a coroutine fades its audio to silence over one second.
 */
using UnityEngine;
using System.Collections;

public class DizzyStars : MonoBehaviour
{
    public Transform head;
    public AudioSource sound;

    public float offset = 0.25f;

    float fadeTime = 1.0f;
    
    /// <summary>
    /// This is set when the fade starts, so Update starts the fade only once.
    /// </summary>
    private bool soundFaded;

    void Awake()
    {
        // This replaces any sound assigned in the inspector with the AudioSource on this object.
        sound = GetComponent<AudioSource>();
    }

    void Update()
    {
        transform.position = head.position + new Vector3(0, offset, 0);

        if ( GameManager.gameOver && !soundFaded )
        {
            StartCoroutine ( FadeOutSound () );
        }
    }

    IEnumerator FadeOutSound()
    {
        soundFaded = true;
        float time = 0.0f;
        float startVolume = sound.volume;
        while (time < fadeTime)
        {
            // Linear fade from the starting volume to 0 over fadeTime.
            sound.volume = startVolume * (1.0f - time / fadeTime);
            time += Time.deltaTime;
            yield return 0;
        }
        sound.volume = 0.0f;
    }
}
