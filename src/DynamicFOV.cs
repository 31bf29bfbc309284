/*
 * Sets the FOV each LateUpdate so that fovHeight world units fill the view at the target's depth
 * along forward, clamped to minFov–maxFov.
 */
using UnityEngine;

public class DynamicFOV : MonoBehaviour {
	Camera myCamera;
	Lookat lookAt;

	public Transform target;
	Transform xForm;

	public float fovHeight = 2f;
	public float minFov = 35f;
	public float maxFov = 65f;

	void Awake () {
		xForm = transform;

		myCamera = GetComponent<Camera>();

		// Without an assigned target, the Lookat's target is copied once here.
		if(target == null) {
			lookAt = GetComponent<Lookat>();

			if(lookAt != null) {
				target = lookAt.target;
			}
		}
	}

	void LateUpdate () {
		UpdateFieldOfView();
	}
	
	void UpdateFieldOfView () {
		Vector3 distance = target.position - xForm.position;

        float forwardDistance = Vector3.Dot(distance, xForm.forward);
        // Example: fovHeight 2 at 2 units ahead gives 2·atan(0.5) ≈ 53°, inside the default range.
        float angle = Mathf.Atan(fovHeight * 0.5f / forwardDistance);

		myCamera.fieldOfView = angle * 2f * Mathf.Rad2Deg;

		if(myCamera.fieldOfView > maxFov) {
			myCamera.fieldOfView = maxFov;
		} else if (myCamera.fieldOfView < minFov) {
			myCamera.fieldOfView = minFov;
		}
	}
}
