/*
 * Static recording interface with read-only state flags and change events. The RectTransform
 * overload of ShowUI converts the anchor to a normalized screen rectangle before calling the
 * position-and-size overload.
 */
using UnityEngine;
using System;

public class ReplayManager : MonoBehaviour
{
	public static event Action<bool> recordabilityChanged;
	public static event Action<bool> recordingStateChanged;

	public static bool canRecord {
		get; private set;
	}

	public static bool isRecording {
		get; private set;
	}

	public static bool hasRecording {
		get; private set;
	}

	private static ReplayManager instance;

	public static bool IsStarting()
	{
		return false;
	}

	public static void Init()
	{
	}

	public static void StartRecording(bool enableMic=false)
	{
		Debug.Assert(!hasRecording);
	}

	public static void StopRecording()
	{
	}

	public static void ShowUI(RectTransform anchor, Action callback = null)
	{
		Vector3 screenSizeInv = new Vector3(1f / Screen.width, 1f / Screen.height, 0f);

		Vector3[] v = new Vector3[4];
		// GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that order.
		// So v[0] is the lower-left corner, and v[2] - v[0] is the size.
		anchor.GetWorldCorners(v);
		// Multiplying by the inverse screen size maps pixels to 0..1; for example, (640, 360) on a
		// 1280x720 screen becomes (0.5, 0.5).
		v[0].Scale(screenSizeInv);
		v[2].Scale(screenSizeInv);

		ShowUI(v[0], v[2] - v[0], callback);
	}

	public static void ShowUI(Vector3 anchorPos, Vector3 anchorSize, Action callback = null)
	{
		Debug.Assert(hasRecording);
	}

	public static void Discard()
	{
	}
}
