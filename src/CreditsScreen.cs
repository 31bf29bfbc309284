/*
 * Returns from the credits to the Settings screen, from either the Back button or the Escape key
 * polled in Update, and plays the back sound on both paths.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsScreen : MonoBehaviour
{
    #region MonoBehaviour Functions

    private void Awake()
    {
        Transform parent = transform;

        parent.Find("Back").GetComponent<Button>().onClick.AddListener(delegate
        {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
            HUDManager.instance.GoToScreen(HUDManager.Screen.Settings);
        });
    }

    private void Update()
    {
        // On Android the hardware back button reports as KeyCode.Escape, so this branch covers it
        // too.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
            HUDManager.instance.GoToScreen(HUDManager.Screen.Settings);
        }
    }

    #endregion
}
