/// <summary>
/// How the driving camera frames the vehicle in one CameraManager state.
/// </summary>
[System.Serializable]
public class CameraSettings
{
	public CameraManager.CameraState state;

	public float portraitFOV = 60f;
	public float landscapeFOV = 60f;

	public float portraitDistance = 15f;
	public float landscapeDistance = 15f;

	public float portraitHeight = 5f;
	public float landscapeHeight = 5f;

	public float heightDamping = 3f;
	public float rotationDamping = 3f;
	public float horizontalRate = 0.5f;

	/// <summary>
	/// False leaves the camera where it is in this state.
	/// </summary>
	public bool doTrack = true;
}
