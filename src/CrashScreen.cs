/*
 * Wires the crash screen's two buttons in Awake. EndButton moves the HUD to the GameOver screen,
 * and Screenshot asks GameManager for screenshot mode; both play the select sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrashScreen : MonoBehaviour
{
    #region Variables

    private Button endButton;

    #endregion

    #region MonoBehaviour Functions

    private void Awake()
    {
        Transform parent = transform;

        endButton = parent.Find("EndButton").GetComponent<Button>();
        endButton.onClick.AddListener(End);

        parent.Find("Screenshot").GetComponent<Button>().onClick.AddListener(delegate {

            GameManager.instance.ScreenshotMode();
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
        });
    }

    #endregion

    #region Private Functions

    private void End()
    {
        HUDManager.instance.GoToScreen(HUDManager.Screen.GameOver);
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
    }

    #endregion
}
