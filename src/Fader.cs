/*
 * Darkens or clears the screen with a black full-screen Image while moving the global
 * AudioListener volume in step, so picture and sound fade together. FadeIn and FadeOut first end
 * any running fade, then set the start level and the stored callback, then run FadeCo. FadeCo
 * advances alpha each frame and fires the callback at the end. The fadeIn, fadeInProgress and
 * onCompleteCB fields are shared by those calls and the coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Fader : MonoBehaviour
{
	public static Fader instance;

	Image image;

	bool fadeInProgress = false;
	bool fadeIn = false;
	System.Action onCompleteCB;

	void Awake()
	{
		image = transform.GetComponent<Image>();
		image.enabled = false;

		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public void AbortFadeInProgress()
	{
		if (!fadeInProgress)
			return;

		StopAllCoroutines();

		// Snaps to the running fade's end state: 0 (clear) for a fade in, 1 (black) for a fade
		// out.
		SetFadeLevel(fadeIn ? 0.0f : 1.0f);

		fadeInProgress = false;

		if (onCompleteCB != null)
		{
			// The callback is cleared before it runs, so a callback that starts a new fade keeps
			// its new callback instead of having it wiped.
			var cb = onCompleteCB;
			onCompleteCB = null;
			cb();
		}
	}

	public Coroutine FadeIn(float fadeTime, System.Action onComplete = null)
	{
		AbortFadeInProgress();

		SetFadeLevel(1.0f);

		image.enabled = true;
		fadeIn = true;

		onCompleteCB = onComplete;

		fadeInProgress = true;
	
		return StartCoroutine (FadeCo (fadeTime));
	}

	public Coroutine FadeOut(float fadeTime, System.Action onComplete = null)
	{
		AbortFadeInProgress();

		SetFadeLevel(0.0f);
		
		// Needed because SetFadeLevel(0) just disabled the image.
		image.enabled = true;
		fadeIn = false;

		onCompleteCB = onComplete;
		
		fadeInProgress = true;
		return StartCoroutine (FadeCo (fadeTime));
	}

	public void SetFadeLevel(float value)
	{
		if (AudioManager.instance.IsSoundEnabled()) {
			AudioListener.volume = 1.0f - value;
		}
		
		image.enabled = value > 0.0f;
		image.color = new Color (0.0f, 0.0f, 0.0f, value);
	}

	IEnumerator FadeCo(float fadeTime)
	{
		float progress = 0.0f;

		fadeInProgress = true;

		if (fadeIn) {
			// Delays the fade for several frames so any frame logic doesn't have to do anything
			// while the large content gets removed from the screen
			yield return null;
			yield return null;
			yield return null;
		}

		while (true)
		{
			const float referenceDT = 1.0f / 30.0f;

			// Cap dt assuming that a fade in/out will have little issues with a 1/30 frame duration
			float dt = Mathf.Min (Time.unscaledDeltaTime, referenceDT);

			// Example: a fadeTime of 0.5 at 60 fps adds about 0.033 per frame, while a 0.2 s hitch
			// is capped to add only 0.067.
			progress += dt / fadeTime;
			progress = Mathf.Min (progress, 1.0f);

			float fadeValue = fadeIn ? (1.0f - progress) : progress;

			if (AudioManager.instance.IsSoundEnabled()) {
				AudioListener.volume = 1.0f - fadeValue;
			}

			image.color = new Color(0.0f, 0.0f, 0.0f, fadeValue);

			yield return null;

			if (progress >= 1.0f)
				break;
		}

		if (!fadeIn) {
			yield return null;
			yield return null;
			yield return null;
		}

		if (fadeIn) {
			image.enabled = false;
		}

		fadeInProgress = false;

		if (onCompleteCB != null)
		{
			var onComplete = onCompleteCB;
			onCompleteCB = null;
			onComplete();
		}
	}
}
