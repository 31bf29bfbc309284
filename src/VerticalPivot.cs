/*
 * Tilts this object about its local X axis from vertical mouse drags. A drag counts only after the
 * button has been held for more than three frames. After that, speed either lerps toward zero or
 * stops at once. The tilt builds up in rotationY, is clamped, and is applied on top of the
 * rotation captured in Start. Frames with two or more touches, and the first frame after them,
 * zero the speed and skip rotation.
 */
using UnityEngine;


public class VerticalPivot : MonoBehaviour
{
    public bool useLerping = true;
    public float minimumTilt = -30F;
    public float maximumTilt = 30F;

    public float initAngle;
    public float cameraTopLimit;
    public float cameraBottomLimit;

    public float thresholdTop;
    public float thresholdBottom;

    public float moveSpeed;
    public float rotationSpeed;
    public float lerpSpeed;

    private float holdTimer = 0;

    private float yaxis;
    private float speed;

    private float rotationY;
    private Quaternion originalRotation;
    private int lastTouch;

    Transform xForm;

    void Awake()
    {
        xForm = transform;
    }

    void OnEnable()
    {
        xForm.localEulerAngles = new Vector3(initAngle, 0.0f, 0.0f);
    }

    void Start()
    {

        // Start runs after the first OnEnable, so originalRotation already includes initAngle.
        originalRotation = xForm.localRotation;
    }

    void Update()
    {
		// If there is a single touch only on the screen, first update the Touch Interface and then the normal control.
        if (Input.touchCount < 2 && lastTouch < 2)
        {
            if (Input.touchCount == 0)
            {
                lastTouch = 0;
            }
            // Read the Mouse Axis
            if (Input.GetMouseButton(0))
            {
                // holdTimer counts frames held, so the drag takes effect from the fourth held
                // frame.
                holdTimer++;
            }

            if (Input.GetMouseButton(0) && holdTimer > 3)
            {
                yaxis = -Input.GetAxis("Mouse Y");
                speed = yaxis;
            }
            else
            {
                if (useLerping)
                {
                    var step = Time.deltaTime * lerpSpeed;
                    // The lerp removes a fraction deltaTime × lerpSpeed of speed each frame:
                    // lerpSpeed 5 at 60 fps removes about 8% per frame.
                    speed = Mathf.Lerp(speed, 0, step);
                }
                else
                {
                    speed = 0;
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                holdTimer = 0;
            }

            // A Mouse Y of 0.5 gives speed -0.5; with rotationSpeed 2, rotationY rises by 0.8.
            rotationY += speed * -rotationSpeed * 0.8f;
            // The limits are negated and swapped because the rotation is about Vector3.left, so
            // the X tilt stays between minimumTilt and maximumTilt.
            rotationY = ClampAngle(rotationY, -maximumTilt, -minimumTilt);


            Quaternion yQuaternion = Quaternion.AngleAxis(rotationY, Vector3.left);

            xForm.localRotation = originalRotation * yQuaternion;
        }
        else
        {
            lastTouch = Input.touchCount;
            speed = 0;
        }
    }

    /// <summary>
    /// Wraps once by 360 when beyond ±360, then clamps; for example, 370 becomes 10 before
    /// clamping.
    /// </summary>
    static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360f)
            angle += 360f;
        if (angle > 360f)
            angle -= 360f;
        return Mathf.Clamp(angle, min, max);
    }
}
