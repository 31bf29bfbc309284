/*
 * Drives the start menu. Awake wires the shop, settings, start and secondary-screen buttons. Start
 * covers the screen and fades in only after any interstitial ad has closed, with the game muted
 * while it waits. Update watches for a hidden tap sequence, which raises the static
 * onEasterEggHatched event once enough quick hits land, and for the Escape key.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using System;
using System.Collections;

public class StartScreen : MonoBehaviour
{
    public LayerMask easterEggMask;
    
    /// <summary>
    /// Set once the event has fired, which stops Update from counting any more taps.
    /// </summary>
    bool eggHatched = false;
    Vector3 touchPos;
    /// <summary>
    /// Seconds allowed after one counted tap for the next one, before the count resets.
    /// </summary>
    float touchTimeWindow = 0.25f;
    float nextTouchTime;
    int count = 0;
    /// <summary>
    /// Number of hits needed in one chain. For example, seven hits each within 0.25 s of the one
    /// before fire the event on the seventh.
    /// </summary>
    int requiredCount = 7;

    public static event Action onEasterEggHatched;

    void Awake()
    {
        Transform canvas = transform;

        Button shop = canvas.Find("ShopButton").GetComponent<Button>();
        Button settings = canvas.Find("SettingsButton").GetComponent<Button>();
        Button start = canvas.Find("StartButton").GetComponent<Button>();
        Button draranor = canvas.Find("DraranorButton").GetComponent<Button>();

        shop.onClick.AddListener(delegate
        {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);

            // set timescale to normal, as watching ad mutes & pauses the game
            Time.timeScale = 1;

            // disable buttons and fade out before loading scene
            shop.interactable = settings.interactable = start.interactable = draranor.interactable = false;
            // With all four buttons disabled, a second click cannot start another fade and scene
            // load while this one runs.
            Fader.instance.FadeOut(0.15f, ()=> SceneManager.LoadScene(2));

        });
        settings.onClick.AddListener(delegate { AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select); HUDManager.instance.GoToScreen(HUDManager.Screen.Settings); });
        start.onClick.AddListener(delegate { AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select); GameManager.instance.StartGameIntro(); HUDManager.instance.GoToScreen(HUDManager.Screen.Game); });
        draranor.onClick.AddListener(delegate { AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select); HUDManager.instance.GoToScreen(HUDManager.Screen.Draranor); });
        
        Transform autoRecordButton = canvas.Find("AutoRecordButton");
        autoRecordButton.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        
    }

    void Start()
    {
        // cover the whole screen until we know if the ad is shown or not
        Fader.instance.SetFadeLevel(1);

        // if the interstitial ad has not closed, it means the ad was shown, so mute the game
        if (!InterstitialAd.IsClosed())
        {
            StartCoroutine(MuteUntilAdClosed());
        }
        else
        {
            Fader.instance.FadeIn(0.15f);
        }
    }

    /// <summary>
    /// Checks once per frame until the ad reports closed. The do-while yields before its first
    /// check, so unmuting and the fade-in always happen on a later frame.
    /// </summary>
    IEnumerator MuteUntilAdClosed()
    {
        GameManager.MuteGame();
        
        do
        {
            yield return null;
        }
        while (!InterstitialAd.IsClosed());

        GameManager.UnmuteGame();
        Fader.instance.FadeIn(0.15f);
    }

    void BigHeadEasterEgg()
    {
        if(Input.touchCount > 0)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);

            // Only a touch that ends this frame over a collider in easterEggMask counts, so a held
            // finger adds one hit, not one per frame.
            if(Input.GetTouch(0).phase == TouchPhase.Ended && Physics.Raycast(ray, Mathf.Infinity, easterEggMask))
            {
                count++;
                nextTouchTime = Time.time + touchTimeWindow;
            }
        }

        if (Input.GetMouseButtonDown(0)) {

            Vector3 temp = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f);
            Ray ray = Camera.main.ScreenPointToRay(temp);
            
            if (Physics.Raycast(ray, Mathf.Infinity, easterEggMask))
            {
                count++;
                nextTouchTime = Time.time + touchTimeWindow;
            }
        }

        // Fires only when the count equals requiredCount exactly. eggHatched then stops this
        // method from running again.
        if (count == requiredCount)
        {
            if (onEasterEggHatched != null)
                onEasterEggHatched();

            eggHatched = true;
        }

        // Before any hit, nextTouchTime is zero, so count keeps resetting to zero with no effect.
        // After a hit, the count lasts only touchTimeWindow seconds.
        if(Time.time > nextTouchTime)
        {
            count = 0;
        }
    }

    void Update()
    {
        if (!eggHatched)
        {
            BigHeadEasterEgg();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape (the Android back key) starts a main/home intent from the current activity.
            // This shows the launcher and sends the app to the background.
            using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                var currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
                using (var intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.MAIN"))
                {
                    intent.Call<AndroidJavaObject>("addCategory", "android.intent.category.HOME");
                    currentActivity.Call("startActivity", intent);
                }
            }
        }
    }
}
