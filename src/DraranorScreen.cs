/*
 * Runs a screen of outbound links with a back control. Awake wires each link button in both the
 * Landscape and Portrait layouts to one shared opener per destination. OnEnable remembers which
 * HUD screen to return to. The Back button and the Escape key both play the back sound and return
 * to that screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class DraranorScreen : MonoBehaviour
{
    const string draranorInvaders_URL = "https://play.google.com/store/apps/details?id=com.examplestudio.gameone&hl=en";
    const string cartoonSurvivor_URL = "https://play.google.com/store/apps/details?id=com.examplestudio.gametwo&hl=en";
    const string twitterURL = "https://twitter.com/examplestudio";
    const string facebookURL = "https://www.facebook.com/examplestudio";

    /// <summary>
    /// Screen to return to on Back or Escape. OnEnable fills it, but leaves its old value when this
    /// screen was reached from Credits.
    /// </summary>
    HUDManager.Screen lastScreen;

    void Awake()
    {
        // Both orientation layouts live under this object, so each destination needs a listener on
        // its Landscape button and on its Portrait button. If a child is renamed, Find returns
        // null and the GetComponent call on it throws.
        Button backButton = transform.Find("Back").GetComponent<Button>();
        backButton.onClick.AddListener(delegate
        {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
            HUDManager.instance.GoToScreen(lastScreen);
        });

        Button csButtonL = transform.Find("Landscape/CS/CSButton").GetComponent<Button>();
        csButtonL.onClick.AddListener(OpenCartoonSurvivor);

        Button csButtonP = transform.Find("Portrait/GamesRect/CS/CSButton").GetComponent<Button>();
        csButtonP.onClick.AddListener(OpenCartoonSurvivor);

        Button siButtonL = transform.Find("Landscape/SI/SIButton").GetComponent<Button>();
        siButtonL.onClick.AddListener(OpenDraranorInvaders);

        Button siButtonP = transform.Find("Portrait/GamesRect/SI/SIButton").GetComponent<Button>();
        siButtonP.onClick.AddListener(OpenDraranorInvaders);

        Button twitterButtonL = transform.Find("Landscape/Twitter").GetComponent<Button>();
        twitterButtonL.onClick.AddListener(OpenTwitter);

        Button twitterButtonP = transform.Find("Portrait/Twitter").GetComponent<Button>();
        twitterButtonP.onClick.AddListener(OpenTwitter);

        Button faceBookButtonL = transform.Find("Landscape/Facebook").GetComponent<Button>();
        faceBookButtonL.onClick.AddListener(OpenFaceBook);

        Button faceBookButtonP = transform.Find("Portrait/Facebook").GetComponent<Button>();
        faceBookButtonP.onClick.AddListener(OpenFaceBook);
    }

    void OnEnable()
    {
        HUDManager.Screen previous = HUDManager.instance.GetLastScreen();

        // Because Credits is skipped, a trip to Credits and back does not overwrite the earlier
        // caller, so Back still leads to the screen the player came from before that.
        if(previous != HUDManager.Screen.Credits)
        {
            lastScreen = previous;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
            HUDManager.instance.GoToScreen(lastScreen);
        }
    }

    void OpenCartoonSurvivor()
    {
        Application.OpenURL(cartoonSurvivor_URL);
    }
    void OpenDraranorInvaders()
    {
        Application.OpenURL(draranorInvaders_URL);
    }
    void OpenTwitter()
    {
        Application.OpenURL(twitterURL);
    }
    void OpenFaceBook()
    {
        Application.OpenURL(facebookURL);
    }
}
