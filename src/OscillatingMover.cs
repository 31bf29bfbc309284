/*
 * Drives either uniform local scale or the Y coordinate along a sine wave of time. Start applies
 * the formula once so the object is placed before the first frame, and LateUpdate repeats it every
 * frame. Position mode keeps the current X and Z, replaces Y with the wave, and adds posOffset.
 * Scale mode sets all three scale axes to the wave value plus posOffset.
 */
using UnityEngine;

/// <summary>
/// Sets the object's position or scale along a sine wave
/// </summary>
public class OscillatingMover : MonoBehaviour 
{
    public float speed= 1.0f;
    public float phase;
    public float height = 1.0f;
    public Vector3 posOffset;
    public bool applyToScale;
    public bool useLocalSpace;
    public bool randomPhase;
    /// <summary>
    /// Unscaled time keeps the wave moving while Time.timeScale is 0.
    /// </summary>
    public bool useUnscaledTime = true;
    
    private Transform xForm;

    void Start()
    {
        xForm = transform;
        float wavelength = 0.0f;
        if (useUnscaledTime)
        {
            // With speed 1 and phase 0, the sine argument is t·π, so one full cycle takes 2
            // seconds.
            wavelength = (Time.unscaledTime * speed + phase) * Mathf.PI;
        }
        else
        {
            wavelength = (Time.time * speed + phase) * Mathf.PI;
        }

        if (applyToScale)
        {
            // The local shadows the field; the amplitude is half of the height field, so height 1
            // swings between -0.5 and 0.5.
            float height = Mathf.Sin(wavelength) * this.height / 2;
            xForm.localScale = new Vector3(height, height, height) + posOffset;
        }
        else
        {
            float height = Mathf.Sin(wavelength) * this.height / 2;
            if (useLocalSpace)
            {
                xForm.localPosition = new Vector3(xForm.localPosition.x, height, xForm.localPosition.z) + posOffset;
            }
            else
            {
                xForm.position = new Vector3(xForm.position.x, height, xForm.position.z) + posOffset;
            }
        }

        // The random phase is picked after the initial placement, so only LateUpdate uses it.
        if (randomPhase)
        {
            phase = Random.Range(0.0f, 1.0f);
        }
    }

    void LateUpdate()
    {
        float wavelength = 0.0f;
        if (useUnscaledTime)
        {
            wavelength = (Time.unscaledTime * speed + phase) * Mathf.PI;
        }
        else
        {
            wavelength = (Time.time * speed + phase) * Mathf.PI;
        }
        if (applyToScale)
        {
            float height = Mathf.Sin(wavelength) * this.height / 2;
            xForm.localScale = new Vector3(height, height, height) + posOffset;
        }
        else
        {
            float height = Mathf.Sin(wavelength) * this.height / 2;
            if (useLocalSpace)
            {
                xForm.localPosition = new Vector3(xForm.localPosition.x, height, xForm.localPosition.z) + posOffset;
            }
            else
            {
                xForm.position = new Vector3(xForm.position.x, height, xForm.position.z) + posOffset;
            }
        }
    }
}
