/*
 * Produces one static steering value between -1 and 1, plus a flag saying whether input was seen
 * this physics step. A touch on the left or right half of the screen ramps the value by
 * steeringSensitivity per second. Without a touch, the Horizontal axis sets the value directly.
 * With neither, the value decays toward zero at straightenRate. The screen midpoint is recomputed
 * whenever GameManager raises its orientation event, which this component subscribes to only while
 * enabled.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    public static InputManager instance = null;

    public enum SteeringDirection
    {
        None,
        /// <summary>
        /// Turning to the left.
        /// </summary>
        Left,
        /// <summary>
        /// Turning to the right.
        /// </summary>
        Right
    }

    /// <summary>
    /// Static, so other code reads it without a reference. Left is negative, right is positive.
    /// </summary>
    public static float steeringInputValue;

    public static bool steering;

    public SteeringDirection steerDirection;
		
	public bool testSteering;

    public float steeringSensitivity = 8.0f;
    public float straightenRate = 4.0f;

    private Touch touch;

    //variables for determining the side of the screen being touched
    //to control left and right with touches
    private int screenMid;

    private void Awake()
    {
        //player input off at start
        steeringInputValue = 0.0f;
        steering = false;

        instance = this;

        // Integer division: a width of 1081 gives 540, so x = 540 counts as a right-half touch.
        screenMid = Screen.width / 2;
    }

    private void UpdateScreenMid()
    {
        screenMid = Screen.width / 2;
    }

    private void OnEnable()
    {
        GameManager.onOrientationChanged += UpdateScreenMid;
    }

    private void OnDisable()
    {
        GameManager.onOrientationChanged -= UpdateScreenMid;
    }

    private void UpdateSteeringInput()
    {
        // Cleared first, so the later checks can tell whether a touch or the axis already supplied
        // input this step.
        steering = false;

        if (Input.touchCount > 0)
        {
            // Only the first touch is used. Its side alone decides the direction.
            touch = Input.GetTouch(0);

            if (touch.position.x < screenMid)
            {
                TurnLeft();
            }
            else
            {
                TurnRight();
            }
        }

        // The axis value replaces steeringInputValue outright rather than ramping it, and it is
        // only read when no touch was present.
        if (!steering && Input.GetAxis("Horizontal") != 0.0f)
        {
            steeringInputValue = Input.GetAxis("Horizontal");
            steering = true;
        }

        if (!steering && steeringInputValue != 0.0f)
        {
            Straighten();
        }
    }

    void TurnLeft()
    {
        steerDirection = SteeringDirection.Left;
        steering = true;
        // Called from FixedUpdate, so Time.deltaTime is the fixed step. With sensitivity 8 and a
        // 0.02 s step, each step adds 0.16, reaching full lock from 0 in 7 steps.
        steeringInputValue -= steeringSensitivity * Time.deltaTime;

        if (steeringInputValue < -1.0f)
        {
            steeringInputValue = -1.0f;
        }
    }

    void TurnRight()
    {
        steerDirection = SteeringDirection.Right;
        steering = true;
        steeringInputValue += steeringSensitivity * Time.deltaTime;

        if (steeringInputValue > 1.0f)
        {
            steeringInputValue = 1.0f;
        }
    }

    void Straighten()
    {
        steerDirection = SteeringDirection.None;

        // Each branch clamps at zero so the value never crosses to the other side. For example,
        // -0.05 plus 4 × 0.02 = 0.03 becomes 0.
        if (steeringInputValue != 0.0f)//>0 right, < 0 left
        {
            if (steeringInputValue < 0.0f)
            {
                steeringInputValue += straightenRate * Time.deltaTime;

                if (steeringInputValue > 0.0f)
                {
                    steeringInputValue = 0.0f;
                }
            }
            else if (steeringInputValue > 0.0f)
            {
                steeringInputValue -= straightenRate * Time.deltaTime;

                if (steeringInputValue < 0.0f)
                {
                    steeringInputValue = 0.0f;
                }
            }
        }
    }

    void FixedUpdate()
    {
        // Screenshot mode holds the wheel straight and skips all input.
        if (GameManager.instance != null && GameManager.instance.screenshotMode)
        {
            steeringInputValue = 0.0f;
            return;
        }

        // Before the game starts, input is ignored unless testSteering is set.
        if (!GameManager.gameStarted && !testSteering)
        {
            return;
        }
        //no gameplay controls when car is in accident
        if (testSteering)
        {
            if (GameManager.instance == null)
            {
                return;
            }

            // Only the testSteering branch checks the player vehicle; a crash there zeroes the
            // value.
            if (!GameManager.instance.playerVehicle.crashed)
            {
                UpdateSteeringInput();
            }
            else
            {
                steeringInputValue = 0.0f;
            }
        }
        else
        {
            UpdateSteeringInput();
        }
    }
}
