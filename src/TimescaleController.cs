/*
 * Owns Time.timeScale during play. Update first handles screenshot mode and pause, then advances
 * the automatic slow-motion effect armed by TimeScale(), then applies manual slow or fast ramps
 * from the time control buttons. The automatic effect is a phase machine in InAndOutScale that
 * eases from 1 to minScale, holds, then eases back to 1, all in unscaled time. Pressing either
 * button cancels that effect.
 */
using UnityEngine;

public class TimeScaleController : MonoBehaviour
{

    #region Variables

    public static TimeScaleController instance;

	[System.NonSerialized]
    public bool timescaling;

    public bool slowDown;
    private bool speedUp;
    private bool paused;
    private bool screenshotMode;

    public float effectDuration = 3f;
    public float minScale = 0.25f, maxScale = 2f;
    public float changeDuration = 1.5f;
    public float manualDuration = 0.5f;

    private float fullDuration;
    private float timeCurrent;
    private float lerp;
    private bool starting;
    private bool on;
    private bool ending;

    #endregion

#region MonoBehaviour Functions

    private void Awake() 
    {
        instance = this;

        // Total length of the automatic effect (ease in, hold, ease out). With the defaults this
        // is 3 + 2 * 1.5 = 6 seconds.
        fullDuration = effectDuration + 2*changeDuration;
    }

    private void OnEnable()
    {
        GameManager.onPaused += Pause;
        GameManager.onUnPaused += UnPause;
        GameManager.onScreenShotToggled += SetScreenShotState;

        TimeControlButton.onSlowButtonDown += SlowButtonDown;
        TimeControlButton.onSlowButtonUp += SlowButtonUp;

        TimeControlButton.onFastButtonDown += FastButtonDown;
        TimeControlButton.onFastButtonUp += FastButtonUp;
    }

    private void OnDisable()
    {
        GameManager.onPaused -= Pause;
        GameManager.onUnPaused -= UnPause;
        GameManager.onScreenShotToggled -= SetScreenShotState;

        TimeControlButton.onSlowButtonDown -= SlowButtonDown;
        TimeControlButton.onSlowButtonUp -= SlowButtonUp;

        TimeControlButton.onFastButtonDown -= FastButtonDown;
        TimeControlButton.onFastButtonUp -= FastButtonUp;
    }

    #endregion

    #region Public Functions

    private void SetScreenShotState()
    {
        // The local flag flips on every toggle event, but the pause decision reads
        // GameManager.instance.screenshotMode instead.
        screenshotMode = !screenshotMode;
        if(GameManager.instance.screenshotMode) 
        {
            Pause();
        }
        else
        {
            UnPause();
        }
    }

    public void Pause()
    {
        paused = true;
        Time.timeScale = 0f;
    }

    public void UnPause()
    {
        paused = false;

        // With no automatic effect, the scale returns to 1, and during the hold phase to minScale.
        // During ease-in or ease-out it stays 0 until a later InAndOutScale step sets it.
        if (!timescaling)
        {
            Time.timeScale = 1f;
        }
        else if (on)
        {
            Time.timeScale = minScale;
        }
    }

    #endregion

    #region Private Functions

    private void SlowButtonDown()
    {
        // A press cancels any automatic effect by clearing all its phase flags and timers. The
        // manual ramp in Update then continues from whatever the current scale is.
        slowDown = true;

        timescaling = false;
        on = false;
        ending = false;
        starting = false;

        timeCurrent = 0f;
        lerp = 0f;
    }

    private void SlowButtonUp()
    {
        slowDown = false;
    }

    private void FastButtonDown()
    {
        speedUp = true;

        timescaling = false;
        on = false;
        ending = false;
        starting = false;

        timeCurrent = 0f;
        lerp = 0f;
    }

    private void FastButtonUp()
    {
        speedUp = false;
    }

    private void InAndOutScale()
    {
        // Phases run in order: the first call only arms starting, then ease-in runs to
        // changeDuration and the hold to changeDuration + effectDuration. Ease-out then runs until
        // fullDuration. timeCurrent keeps counting across phases, while lerp resets at each
        // change.
        if (ending)
        {
            if (timeCurrent < fullDuration)
            {
                // With changeDuration 1.5 at 60 fps, each frame adds about 0.011 to lerp, so the
                // ease-out reaches 1 after about 1.5 seconds.
                lerp += Time.unscaledDeltaTime / changeDuration;
                Time.timeScale = Mathf.Lerp(minScale, 1f, lerp);
            }
            else
            {
                ending = false;
                lerp = 0f;
                Time.timeScale = 1f;
                timescaling = false;
            }
        }
        else if (!starting && !on)
        {
            timeCurrent = 0f;
            lerp = 0f;
            starting = true;
        }
        else if (starting && !on)
        {
            if (timeCurrent < changeDuration)
            {
                lerp += Time.unscaledDeltaTime / changeDuration;
                Time.timeScale = Mathf.Lerp(1f, minScale, lerp);
            }
            else
            {
                starting = false;
                on = true;
                lerp = 0f;
                Time.timeScale = minScale;
            }
        }
        else if (on && !ending)
        {
            if (timeCurrent >= changeDuration + effectDuration)
            {
                on = false;
                ending = true;
            }
        }

        timeCurrent += Time.unscaledDeltaTime;
    }

    private void Update()
    {
        // In screenshot mode, holding slow ramps the scale up from 0 toward minScale. Otherwise
        // the scale is forced to 0, unless it is exactly 1 or the automatic effect is flagged.
        if(screenshotMode) 
        {
            if(slowDown)
            {
                if (Time.timeScale < minScale)
                {
                    Time.timeScale += Time.unscaledDeltaTime / manualDuration;
                }
            }
            else 
            {
                if(!timescaling && Time.timeScale != 1f)
                {
                    Time.timeScale = 0f;
                }
            }
            return;
        }

        if (paused) { return; }

        if (timescaling)
        {
            InAndOutScale();
        }

        if(slowDown)
        {
            if (Time.timeScale > minScale)
            {
                // With manualDuration 0.5 the scale changes by 2 per unscaled second, so going
                // from 1 to 0.25 takes about 0.375 seconds.
                Time.timeScale -= Time.unscaledDeltaTime / manualDuration;
            }
        }
        else if (speedUp)
        {
            if (Time.timeScale < maxScale)
            {
                Time.timeScale += Time.unscaledDeltaTime / manualDuration;
            }
        }
        else
        {
            // With no button held and no automatic effect, any leftover manual scale snaps
            // straight back to 1.
            if (!timescaling && Time.timeScale != 1f)
            {
                Time.timeScale = 1f;
            }
        }
    }

#endregion

#region Coroutines

    /// <summary>
    /// Only arms the effect, and Update drives it through InAndOutScale on later frames. Calling
    /// this again mid-effect does not restart the phases.
    /// </summary>
    public void TimeScale()
    {
        timescaling = true;
    }

#endregion
}
