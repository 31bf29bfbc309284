/*
 * Drives the crash camera that CameraManager activates on a crash. When enabled, it goes
 * crashZOffset ahead of the target if the line of sight is clear, otherwise to the chase camera's
 * position. Each LateUpdate pins it to the pose of the current CrashCamZone, or jumps it ahead
 * again once the target passes more than maxDistance beyond it. It then eases toward a point
 * behind and above the target, keeps it above the ground, sizes the FOV and smooths its aim.
 */
using UnityEngine;

public class CrashCam : MonoBehaviour {
	public static CrashCam instance;

	public float courseWidth = 20f;
	public float minGroundHeight = 5f;
	public float minTrackDistance = 5f;

	public float maxDistance = 50f;
	public float crashZOffset = 25f;
	public float fovHeight = 2f;
	public float minFov = 35f;
	public float maxFov = 65f;
	public float yOffset = 2;
	public float trackRate = 1f;
	public float lookAtRate = 1f;

	public LayerMask groundMask;
	public LayerMask lineOfSightmask;
	
	public CameraManager myManager;
    public Transform target;
	public Transform xForm;

	Camera myCamera;
	GameObject smoothedTarget;
	void Awake () {
		instance = this;

		xForm = transform;

		myCamera = GetComponent<Camera>();

		// It stays off until CameraManager.CheckState activates it, at which point OnEnable places
		// it.
		gameObject.SetActive(false);
	}

	void OnEnable () {
		UpdatePosition(true);

		xForm.LookAt(target);

		// Seeding the smoothed aim point at the target stops the first frames from swinging in
		// from an old point.
		targetVector = target.position;
	}

	void LateUpdate () {
		if(CrashCamZone.inCrashCamZone) {
            xForm.position = CrashCamZone.crashCamPos;
        } else {

			//if the target is behind us, we're either going away from distant crashee or not updated our track to it yet.
			if(target.position.z > xForm.position.z ) {
				
				//if the distance to the target is large, we need to swoop, otherwise just track
				if(target.position.z - xForm.position.z > maxDistance && !GameManager.instance.playerVehicle.myDriver.cliffed) {
					UpdatePosition(false);
				}
			}
		}
		
		// Tracking stops once the vehicle or the driver is cliffed, leaving the camera where it
		// is.
		if(!myManager.myVehicle.cliffed && !GameManager.instance.playerVehicle.myDriver.cliffed)
			UpdateTrackPos();

		UpdateFieldOfView();

		UpdateLookatTarget();

        // The extra 4 units let shadows reach just past the target.
        QualitySettings.shadowDistance = Vector3.Distance(xForm.position, target.position) + 4f;

        CameraManager.instance.UpdateSky();
	}

	void UpdateFieldOfView () {
		Vector3 distance = target.position - xForm.position;

		float forwardDistance = Vector3.Dot(distance,  xForm.forward);
		// Example: fovHeight 2 at 10 units ahead gives 2·atan(0.1) ≈ 11.4°, clamped up to 35. At 1
		// unit ahead it gives 90°, clamped to 65. A target behind the camera yields a negative
		// angle and so the minimum.
		float angle = Mathf.Atan(fovHeight * 0.5f / forwardDistance);

		myCamera.fieldOfView = angle * 2f * Mathf.Rad2Deg;

		if(CrashCamZone.inCrashCamZone) {

			if(myCamera.fieldOfView > CrashCamZone.sMaxFOV) {
				myCamera.fieldOfView = CrashCamZone.sMaxFOV;
			} else if (myCamera.fieldOfView < CrashCamZone.sMinFOV) {
				myCamera.fieldOfView = CrashCamZone.sMinFOV;
			}

		} else {

			if(myCamera.fieldOfView > maxFov) {
				myCamera.fieldOfView = maxFov;
			} else if (myCamera.fieldOfView < minFov) {
				myCamera.fieldOfView = minFov;
			}
		}
	}

	Vector3 targetVector;
	void UpdateLookatTarget () {
		// Once stars exist, the aim rate is reset to 1 every frame.
		if(GameManager.instance.playerVehicle.myDriver.starsCreated) {
			lookAtRate = 1f;
		}
		targetVector = Vector3.Lerp(targetVector, target.position, Time.deltaTime * lookAtRate);
		xForm.rotation = Quaternion.LookRotation(targetVector - xForm.position);
	}

	void UpdateTrackPos () {

        // The wanted point is minTrackDistance behind the target and yOffset above it. trackRate
        // drops to 0.25 once stars exist.
        Vector3 wantedPos = new Vector3(target.position.x, target.position.y + yOffset, target.position.z - minTrackDistance);
		if(GameManager.instance.playerVehicle.myDriver.starsCreated) {
			trackRate = 0.25f;
		}

		xForm.position = Vector3.Lerp(xForm.position, wantedPos, trackRate * Time.deltaTime);

        RaycastHit rayHit;
        bool groundBelow = Physics.Raycast(xForm.position, Vector3.down, out rayHit, 250f, groundMask);

        // If the camera is closer to the ground than minGroundHeight, it is lifted to exactly that
        // height above the hit point.
        if (groundBelow && rayHit.distance < minGroundHeight) {
			xForm.position = new Vector3(xForm.position.x, rayHit.point.y + minGroundHeight, xForm.position.z);
        }
	}

	void UpdatePosition(bool firstUpdate) {
        // x is clamped to ±courseWidth, and the wanted point is crashZOffset ahead of the target.
        float xClamped = Mathf.Clamp(target.position.x, -courseWidth, courseWidth);
        Vector3 wantedPos = new Vector3(xClamped, target.position.y, target.position.z + crashZOffset);
        RaycastHit hit;

		if(firstUpdate) {
			Vector3 linePos = wantedPos; linePos.z = target.position.z + 20f;
			Vector3 lineDir = target.position - linePos;
			
			// Checks the line from a point 20 ahead of the target back toward it. Any hit on
			// lineOfSightmask within 250 falls back to the chase camera's position.
			if(!Physics.Raycast(linePos,lineDir,out hit, 250f, lineOfSightmask)) {
				xForm.position = wantedPos;
			} else {
				xForm.position = CameraManager.instance.xForm.position;
			}

			firstUpdate = false;
		} else {
            if (Physics.Raycast(wantedPos, Vector3.down, out hit, 250f, groundMask)) {
                // With ground at y 0 and minGroundHeight 5 the camera goes to y 8. With no ground
                // hit it keeps the target's y.
                wantedPos.y = hit.point.y + minGroundHeight * 1 + 3f;
            }
            xForm.position = wantedPos;
		}
    }// UpdatePosition
}
