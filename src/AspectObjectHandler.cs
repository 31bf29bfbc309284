/*
 * Shows one of two objects based on the orientation stored on GameManager.instance, and re-checks
 * whenever GameManager raises onOrientationChanged. OnEnable subscribes, but checks straight away
 * only if the instance already exists. Start checks again for the case where it did not.
 */
using UnityEngine;

public class AspectObjectHandler : MonoBehaviour
{
    public GameObject portraitObject;
    public GameObject ladscapeObject;

    #region MonoBehaviour Functions

    private void OnEnable()
    {
        GameManager.onOrientationChanged += CheckOrientation;

        if (GameManager.instance != null)
        {
            CheckOrientation();
        }
    }

    private void OnDisable()
    {
        GameManager.onOrientationChanged -= CheckOrientation;
    }

    private void Start()
    {
        CheckOrientation();
    }

    #endregion

    #region Public Functions

    private void CheckOrientation()
    {
        // Orientations other than Landscape and Portrait match no case, so both objects keep their
        // current active state.
        switch(GameManager.instance.orientation)
        {
            case ScreenOrientation.Landscape:
                ladscapeObject.SetActive(true);
                portraitObject.SetActive(false);
                break;
            case ScreenOrientation.Portrait:
                ladscapeObject.SetActive(false);
                portraitObject.SetActive(true);
                break;
        }
    }

    #endregion
}
