using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Photo mode: shows the orbit camera rig at the driver while open; Back leaves photo mode.
/// </summary>
public class ScreenshotScreen : MonoBehaviour
{
	public static ScreenshotScreen instance;

	/// <summary>
	/// True while a shot is being shared; the orbit camera then ignores input. Nothing shares here.
	/// </summary>
	public static bool shareState;

	/// <summary>
	/// Starts inactive once its Start has run, so it is wired here rather than found.
	/// </summary>
	public ScreenShotCameraController cameraRig;

	RectTransform preview;
	readonly Vector3[] corners = new Vector3[4];

	void Awake()
	{
		instance = this;

		preview = transform.Find("Preview").GetComponent<RectTransform>();

		transform.Find("Back").GetComponent<Button>().onClick.AddListener(Back);
	}

	void OnEnable()
	{
		cameraRig.transform.position = GameManager.instance.playerVehicle.myDriver.mainBody.position;
		cameraRig.gameObject.SetActive(true);
	}

	void OnDisable()
	{
		if (cameraRig != null)
		{
			cameraRig.gameObject.SetActive(false);
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Back();
		}
	}

	void Back()
	{
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
		GameManager.instance.ScreenshotMode();
	}

	/// <summary>
	/// The preview area in screen pixels.
	/// </summary>
	public Rect GetPreviewRect()
	{
		preview.GetWorldCorners(corners);
		return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
	}

	public bool InputInsidePreviewRect(Vector2 position)
	{
		return GetPreviewRect().Contains(position);
	}
}
