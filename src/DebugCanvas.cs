/*
 * Shows two static debug strings in the first two child Text labels, each with its own static
 * color. When the clear flags are set, Update empties the strings, and LateUpdate copies them to
 * the labels. Text therefore shows only if it is set again after this Update in the same frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugCanvas : MonoBehaviour
{
    public bool clear1OnUpdate = true;
    public bool clear2OnUpdate = true;
    public static string line1;
    public static string line2;
    public static Color color1 = Color.white;
    public static Color color2 = Color.white;

    Text[] labels;

    void Awake()
    {
        labels = GetComponentsInChildren<Text>();
    }

    void Update()
    {
        if (clear1OnUpdate)
        {
            line1 = string.Empty;
        }
        if (clear2OnUpdate)
        {
            line2 = string.Empty;
        }
    }

    void LateUpdate()
    {
        labels[0].color = color1;
        labels[0].text = line1;
        labels[1].color = color2;
        labels[1].text = line2;
    }
}
