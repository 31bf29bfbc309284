/*
 * Lerps the Image color from startColor to endColor over duration seconds of scaled time, then
 * disables this component so Update stops running.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeImageOverTime : MonoBehaviour
{
    public float duration = 3f;
    public Color startColor;
    public Color endColor;

    private Image image;
    private Color currentColor;
    private float currentTime;
    private bool fadeComplete;

    #region MonoBehaviour Functions

    private void Awake()
    {
        image = GetComponent<Image>();
    }

    private void Update()
    {
        if (!fadeComplete)
        {
            currentTime += Time.deltaTime;
            // Color.Lerp clamps t to 0..1, so the final frame lands exactly on endColor even when
            // currentTime overshoots duration.
            image.color = Color.Lerp(startColor, endColor, currentTime / duration);

            if (currentTime >= duration)
            {
                fadeComplete = true;
                enabled = false;
            }
        }
    }

    #endregion
}
