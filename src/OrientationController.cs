/*
 * Moves the camera to a portrait or landscape pose, FOV and optional near clip. Orientation is
 * inferred by polling the screen size each frame, with width greater than height counting as
 * landscape. Awake forces the first check.
 */
using UnityEngine;

public class OrientationController : MonoBehaviour {
	private Camera myCamera;
	public float portraitFOV, landscapeFOV, portraitNearClip = 0.3f, landscapeNearClip = 0.3f;
	public bool useClipValues;
	public Transform portraitXForm, landscapeXForm;
	private Transform xForm;

	//logic
	private Vector2 screenResolution;
	private ScreenOrientation orientation, lastOrientation;

	void Awake () {
		xForm = transform;

		myCamera = GetComponent<Camera>();

		screenResolution = new Vector2(Screen.width, Screen.height);

		CheckOrientation(true);
	}

	void CheckOrientation(bool forceCheck) {

		// Orientation is recomputed only when forced or when the resolution changes.
		if(forceCheck || screenResolution.x != Screen.width || screenResolution.y != Screen.height) {

			screenResolution = new Vector2(Screen.width, Screen.height);

			// A square screen counts as portrait.
			if(screenResolution.x > screenResolution.y) {
				orientation = ScreenOrientation.LandscapeLeft;
			} else {
				orientation = ScreenOrientation.Portrait;
			}

		}

		//when the orientation changes, move the transform to its new position.
		if(orientation != lastOrientation) {
			switch(orientation) {
				case ScreenOrientation.LandscapeLeft:
					xForm.position = landscapeXForm.position;
					xForm.rotation = landscapeXForm.rotation;
					myCamera.fieldOfView = landscapeFOV;
					// Near clip is touched only when useClipValues is set.
					if (useClipValues)
						myCamera.nearClipPlane = landscapeNearClip;
					break;
				case ScreenOrientation.Portrait:
					xForm.position = portraitXForm.position;
					xForm.rotation = portraitXForm.rotation;
					myCamera.fieldOfView = portraitFOV;
					if (useClipValues)
						myCamera.nearClipPlane = portraitNearClip;
					break;
			}

			lastOrientation = orientation;
		}
	}



	void Update () {
		CheckOrientation(false);
	}
}
