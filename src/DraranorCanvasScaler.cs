/*
 * Sets the root canvas scale factor from the square root of the ratio between the screen's pixel
 * area and the reference resolution's area. The result snaps to eighths when the screen is smaller
 * than the reference and to quarters otherwise. It also runs in edit mode and recalculates on
 * enable and every Update.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
[ExecuteInEditMode]
public class DraranorCanvasScaler : MonoBehaviour
{
    #region Variables

    private Canvas m_Canvas;

    [Tooltip("The resolution the UI layout is designed for. If the screen resolution is larger, the UI will be scaled up, and if it's smaller, the UI will be scaled down. This is done in accordance with the Screen Match Mode.")]
    public Vector2 referenceResolution = new Vector2(1280, 720);

    private Vector2 screenSize = new Vector2();

    #endregion

    #region Monobehaviour Functions

    private void OnEnable()
    {
        m_Canvas = GetComponent<Canvas>();

        Handle();
    }

    private void Update()
    {
        Handle();
    }

    #endregion

    #region Private Functions

    private void Handle()
    {
        // Only root canvases in a screen-space mode are scaled; nested and world-space canvases
        // keep their own scale factor.
        if (m_Canvas == null || !m_Canvas.isRootCanvas || m_Canvas.renderMode == RenderMode.WorldSpace)
        {
            return;
        }

        if (screenSize.x == Screen.width && screenSize.y == Screen.height)
        {
            return;
        }

        float resolution = referenceResolution.x * referenceResolution.y;
        float curRes = Screen.width * Screen.height;

        // This just calculates how much the image will have to resize per block width of the inverse of the dpi at which it is displayed.
        float res = Mathf.Sqrt(curRes / resolution);

        // Example: 1920x1080 against 1280x720 gives res = sqrt(2073600 / 921600) = 1.5, so blocks
        // = 0.25 * round(6) = 1.5. 960x540 gives res = 0.75, so blocks = 0.125 * round(6) = 0.75.
        float blocks;

        if (curRes < resolution)
        {
            blocks = 0.125f * Mathf.Round(8.0f * res);
        }
        else
        {
            blocks = 0.25f * Mathf.Round(4.0f * res);
        }

        m_Canvas.scaleFactor = blocks;
    }

    #endregion
}
