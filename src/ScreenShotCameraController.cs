/*
 * An orbit camera for a touch-driven screenshot preview. A Pivot child holds yaw, pitch and roll,
 * and a Camera child sits behind it on a boom that a raycast shortens. Each Update, unless
 * sharing, it sets the boom length and then handles a two-finger gesture that rolls, zooms by
 * field of view and pans the camera inside the pivot. Only when no pinch is active does a
 * one-finger drag orbit the pivot. Enabling resets every angle and the field of view.
 */
using UnityEngine;

public class ScreenShotCameraController : MonoBehaviour
{
	/// <summary>
	/// The minimum pixel distance between two touches before a pinch starts; it is compared
	/// squared, as 625.
	/// </summary>
	const float rotGestureWidth = 25.0f;

    public GameObject[] disableOnStartObjects;

    public float minFOV = 25.0f;
	public float maxFOV = 90.0f;

    Transform xForm;
	Transform camXForm;
    Camera cam;
	float defaultFov;

    public float rotationSpeed = 1.0f;
    float pitch = 0.0f;
    float yaw = 0.0f;
    float roll = 0.0f;

    public float cameraZOffset = 8.0f;
    public float cameraZCollisionBuffer = 1.0f;
    public float cameraYCollisionBuffer = 0.25f;

    public LayerMask collisionMask;

	Vector3 currentOffset;
	Vector3 camPanEuler = Vector3.zero;
	RaycastHit hit;

	bool pinchGesture = false;
	Vector2 startPinchVector;
	float startPinchVectorMag;
	Vector2 lastPinchCenter;
	float startRoll;
	float startFOV;

    bool dragGesture = false;
    Vector2 lastDragPosition;

	void Awake()
    {
		xForm = transform.Find("Pivot");
        cam = xForm.Find("Camera").GetComponent<Camera>();
		defaultFov = cam.fieldOfView;
		camXForm = cam.transform;
        // The camera starts at full distance behind the pivot, raised by the Y buffer.
        currentOffset = new Vector3(0, cameraYCollisionBuffer, -cameraZOffset);
		camXForm.localPosition = currentOffset; 
	}

    void Start()
    {
        foreach (GameObject go in disableOnStartObjects)
        {
            go.SetActive(false);
        }

        // The controller stays off until something enables it, which runs the OnEnable reset.
        gameObject.SetActive(false);
    }

    private void OnEnable() {
        ResetCamera();
    }

    void UpdatePinchGesture() {
		if (Input.touchCount < 2) {
			pinchGesture = false;
			return;
		}

		// Pinch Mode Enable
		if (!pinchGesture) {
			// A pinch can only start with both fingers inside the preview rectangle.
			if (!ScreenshotScreen.instance.InputInsidePreviewRect(Input.GetTouch(0).position) ||
				!ScreenshotScreen.instance.InputInsidePreviewRect(Input.GetTouch(1).position))
				return;
			
			Vector2 vec = Input.GetTouch(1).position - Input.GetTouch(0).position;
			// must be some minimum distance sqr between touches
			if (vec.sqrMagnitude <= rotGestureWidth * rotGestureWidth)
				return;

			pinchGesture = true;
			startPinchVector = vec;
			startPinchVectorMag = startPinchVector.magnitude;
			// The pinch center is the midpoint of the two touches, and it drives the pan.
			lastPinchCenter = Input.GetTouch(0).position + startPinchVector * 0.5f;
			startRoll = roll;
			startFOV = cam.fieldOfView;
		} else { // Pinch mode update
			// Get Pinch 'rotation'
			Vector2 pinchVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
			float pinchMag = pinchVector.magnitude;
			// Vector2.Angle is unsigned (0 to 180), so the sign of the cross product's z picks the
			// direction: turning the fingers 30 degrees counterclockwise gives positive z and roll
			// = startRoll - 30.
			float deltaAngle = Vector2.Angle(startPinchVector, pinchVector);
			Vector2 pinchCenter = Input.GetTouch(0).position + pinchVector * 0.5f;
			Vector3 cross = Vector3.Cross(startPinchVector, pinchVector);
			roll = startRoll - Mathf.Sign(cross.z) * deltaAngle;
			// Roll is wrapped back into -180..180 once, so 190 becomes -170.
			if (roll > 180.0f)
                roll -= 360.0f;
			else if (roll < -180.0f)
				roll += 360.0f;
			
			xForm.rotation = Quaternion.Euler(pitch, yaw, roll);

			// Get pinch zoom
			cam.fieldOfView = Mathf.Clamp(startFOV * startPinchVectorMag / pinchMag, minFOV, maxFOV);

			// Pinch Pan
			float fov = cam.fieldOfView;
			Rect previewRect = ScreenshotScreen.instance.GetPreviewRect();
			Vector2 deltaPos = pinchCenter - lastPinchCenter;
			// Pixel movement of the center becomes degrees scaled by the field of view. With fov
			// 60, moving 100 px up in a 500 px tall preview adds 12 degrees of pitch; the result
			// is then clamped to ±24 degrees (0.4 of fov).
			camPanEuler += new Vector3(fov * deltaPos.y / previewRect.height, -fov * deltaPos.x / previewRect.width, 0.0f);
			camPanEuler.x = Mathf.Clamp(camPanEuler.x, -fov * 0.4f,  fov * 0.4f);
			camPanEuler.y = Mathf.Clamp(camPanEuler.y, -fov * 0.4f,  fov * 0.4f);
			camXForm.localEulerAngles = camPanEuler;
			lastPinchCenter = pinchCenter;

			// Pinch mode disable
			TouchPhase phase0 = Input.GetTouch(0).phase;
			TouchPhase phase1 = Input.GetTouch(1).phase;
			// Lifting either finger ends the pinch, and the roll and pan it produced stay in
			// place.
			if (phase0 == TouchPhase.Ended || phase0 == TouchPhase.Canceled ||
				phase1 == TouchPhase.Ended || phase1 == TouchPhase.Canceled) {
				pinchGesture = false;
			}
		}
	}

    void UpdateDragGesture()
    {
        if (Input.touchCount <= 0)
        {
            dragGesture = false;
            return;
        }

        // Get the first touch
        TouchPhase phase = Input.GetTouch(0).phase;

        // Waiting for drag to start
        if (!dragGesture)
        {
            // Not when cancelling or finishing
            if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
                return;

            // Check if we are inside the preview screen
            if (!ScreenshotScreen.instance.InputInsidePreviewRect(Input.GetTouch(0).position))
                return;

            // A drag can only start on a touch inside the preview; after that, movement is tracked
            // anywhere.
            dragGesture = true;
            lastDragPosition = Input.GetTouch(0).position;
        }
        else
        {
            Rect screenRect = ScreenshotScreen.instance.GetPreviewRect();

            Vector2 touchVec = Input.GetTouch(0).position;
            Vector2 dragVec = touchVec - lastDragPosition;

            // normalize to [ (-1,-1), (1,1) ]
            dragVec.x /= screenRect.width;
            dragVec.y /= screenRect.height;
            lastDragPosition = touchVec;

            // Account for roll
			// rotate drag to camera frame
			float rollRads = roll * Mathf.Deg2Rad;
			float sina = Mathf.Sin(rollRads);
			float cosa = Mathf.Cos(rollRads);
			// Rotating by roll makes drag directions match the rolled view: at roll 90, a
			// horizontal drag changes pitch instead of yaw.
			Vector2 sDragVec = new Vector2(dragVec.x * cosa - dragVec.y * sina,
			    dragVec.x * sina + dragVec.y * cosa);

            yaw += sDragVec.x * rotationSpeed * 180.0f;
            pitch -= sDragVec.y * rotationSpeed * 180.0f;

            // Clamp
            yaw = Mathf.Repeat(yaw, 360.0f);
            pitch = Mathf.Clamp(pitch, -90.0f, 90.0f);
			xForm.rotation = Quaternion.Euler(pitch, yaw, roll);

			// Check for drag end
			if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
			{
				dragGesture = false;
			}
        }
	}

	void Update()
    {
        // Do not Update on Share
		if (ScreenshotScreen.shareState) return;

        // The boom is tested before the gestures run, so it uses the pivot's rotation from the
        // last frame.
        CollisionTest();

        UpdatePinchGesture();
        // An active pinch cancels any drag, so the two never apply in the same frame.
        if (pinchGesture)
        {
            dragGesture = false;
            return;
        }

        UpdateDragGesture();
	}

    void CollisionTest()
    {
        // Handle Translation
        currentOffset.y = cameraYCollisionBuffer;
        if (Physics.Raycast(xForm.position, -xForm.forward, out hit, cameraZOffset, collisionMask))
            currentOffset.z = -(hit.distance - cameraZCollisionBuffer);
        else
            currentOffset.z = -cameraZOffset;
        camXForm.localPosition = currentOffset;
    }

    void ResetCamera()
    {
        // Reset Gestures
        pinchGesture = false;
        dragGesture = false;

        // Reset Orientations
        pitch = 0.0f;
		yaw = 0.0f;
		roll = 0.0f;
		camPanEuler = Vector3.zero;
		// The orbit lives on the pivot and the pan on the camera's local rotation, so both are
		// cleared.
		xForm.rotation = Quaternion.identity;
		camXForm.localRotation = Quaternion.identity; 

        // Reset FOV
        cam.fieldOfView = defaultFov;
    }
}
