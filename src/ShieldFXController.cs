/*
 * Drives the shield's particle effect and mesh scale while god mode runs. TurnOn runs when god
 * mode starts: it plays the particles, grows the mesh from zero and schedules a shrink. TurnOff
 * runs at that scheduled time from Update, or earlier if the vehicle crashes or goes over a cliff;
 * it stops the particles and shrinks the mesh away.
 */
using UnityEngine;
using System.Collections;

public class ShieldFXController : MonoBehaviour 
{
    public ParticleSystem fx;
    public GameObject mesh;

    Transform meshXForm;
    Vector3 initScale;
    bool on;

    float timeToScaleDown;
    float scaleUpDuration = 0.3f;
    float scaleDownDuration = 1.0f;

    void Awake() 
    {
        meshXForm = mesh.transform;
        initScale = meshXForm.localScale;
    }

    void OnEnable() 
    {
        GameManager.onGodModeStarted += TurnOn;
        Vehicle.onVehicleCliffed += TurnOff;
        Vehicle.onVehicleCrashed += TurnOff;
    }

    void OnDisable() 
    {
        GameManager.onGodModeStarted -= TurnOn;
        Vehicle.onVehicleCliffed -= TurnOff;
        Vehicle.onVehicleCrashed -= TurnOff;
    }

	void TurnOn ()
    {
        fx.Play();
        on = true;
        // Starts shrinking one scaleDownDuration early so the mesh disappears as god mode ends.
        // For example, a 5-second god mode begins shrinking 4 seconds in.
        timeToScaleDown = Time.time + (GameManager.instance.godModeDuration - scaleDownDuration);
        // Cancels any shrink still running from an earlier shield, which could otherwise hide the
        // mesh after this one has grown.
        StopAllCoroutines();
        StartCoroutine(ScaleShieldUp());
	}

    void TurnOff() 
    {
        // This guard stops a crash after the timed shutdown from replaying the off sound and the
        // shrink.
        if (!on)
            return;
        
        on = false;
        fx.Stop();
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.ShieldPickupOff, false, false, null);
        StartCoroutine(ScaleShieldDown());
    }

    void Update() 
    {
        if (on && Time.time >= timeToScaleDown) 
        {
            TurnOff();
        }
    }

    IEnumerator ScaleShieldUp() 
    {
        float lerp = 0.0f;

        Vector3 scale = initScale;
        float current = 0.0f;

        meshXForm.localScale = Vector3.zero;
        mesh.SetActive(true);

        while (lerp < scaleUpDuration) 
        {
            lerp += Time.deltaTime;
            current = lerp / scaleUpDuration;
            // Clamped so the final frame cannot overshoot initScale; after the loop, the exact
            // scale is set.
            if (current > 1.0f) current = 1.0f;

            meshXForm.localScale = scale * current;
            yield return 0;
        }
        meshXForm.localScale = initScale;
    }

    IEnumerator ScaleShieldDown() 
    {
        float lerp = 0.0f;

        Vector3 scale = initScale;
        float current = 0.0f;
        
        while (lerp < scaleDownDuration) 
        {
            lerp += Time.deltaTime;
            current = 1.0f - (lerp / scaleDownDuration);
            if (current < 0.0f) current = 0.0f;

            meshXForm.localScale = scale * current;
            yield return 0;
        }
        
        // Hides the mesh and restores its scale; ScaleShieldUp sets the scale back to zero before
        // showing it again.
        mesh.SetActive(false);
        meshXForm.localScale = initScale;
    }


}
