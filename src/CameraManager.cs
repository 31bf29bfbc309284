/*
 * Runs the player's camera rig. The rig has a chase camera that follows target, a cockpit camera
 * mounted on cockpitPosition, a crash camera, and a sky camera that copies whichever of these is
 * active. Every LateUpdate, and on crash, cliff and screenshot events, CheckState derives a
 * CameraState from the vehicle's flags, picks the matching stateSettings entry and eases distance
 * toward its value. LateUpdate then sets the shadow distance and, while tracking, places the chase
 * camera behind the target with damped yaw, height and x. myVehicle must be set before Start, and
 * the cockpit choice persists under the CockpitView key.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {

	/// <summary>
	/// GetStateIndex searches this array by state and takes the first match, falling back to index
	/// 0, so the array must hold at least one entry.
	/// </summary>
	public CameraSettings[] stateSettings;

	public static CameraManager instance;
	/// <summary>
	/// Not serialized, so code must assign it before Start runs, because Start dereferences
	/// myVehicle.myDriver.
	/// </summary>
	[System.NonSerialized] public Vehicle myVehicle;
		
	public GameObject crashCam;
    /// <summary>
    /// The Lookat and DynamicFOV components are cached in Awake so that CheckState can switch them
    /// off when a crash forces the view out of the cockpit.
    /// </summary>
    public GameObject cockpitCam; private Lookat cockpitLookat; private DynamicFOV cockpitDynamicFOV;
    /// <summary>
    /// vrcam pins the chase yaw to 0 in LateUpdate. cockpit tracks the current view and is cleared
    /// by cliff and crash states without touching the saved preference.
    /// </summary>
    public bool vrcam, cockpit;
    public enum CameraState { None, Grounded, Airborne, Crashed, CliffZone }

	public Transform xForm; //of this script (the camera to be used for orientation)
	public Transform target;
	public Transform crashedTarget;
    public Transform cockpitPosition;

	private Vector3 startLocalTargetPosition;
	/// <summary>
	/// Only y is ever set, from landscapeTargetHeightOffset in Awake, so changing that field later
	/// has no effect on the offset.
	/// </summary>
	private Vector3 landscapeOffsetVector;

	private GameObject myCameraGO;

	/// <summary>
	/// When the two states differ, CheckState looks up the state index again and restarts the
	/// distance easing.
	/// </summary>
	CameraState currentState = CameraState.Grounded;
	CameraState lastState = CameraState.Grounded;
	
	private int currentStateIndex;

    public float distanceLerpRate = 1f;

    public float landscapeTargetHeightOffset = 1f;

	/// <summary>
	/// Eased in CheckState and used in LateUpdate as how far the chase camera sits behind the
	/// target along its damped yaw.
	/// </summary>
	private float distance = 15.0f;
	private float height = 5.0f;
	private float heightDamping = 3.0f;
	private float rotationDamping = 3.0f;
	private float horizontalRate = 0.5f;
    public Transform skyCameraXForm; 
	public Transform activeCameraTransform;

	CameraNoise mainCamNoise;

	Camera drivingCamera;
	Camera activeCamera;
    Camera cockpitCamera;
	Camera crashCamera;
	Camera skyCamera;

	/// <summary>
	/// Restarts at 0 on every state change and grows by deltaTime times distanceLerpRate until
	/// capped at 1. At rate 1 and 60 fps it reaches 1 after about 60 frames, where distance lands
	/// exactly on the goal.
	/// </summary>
	private float distanceLerp;
	private float wantedRotationAngle;
	private float wantedHeight;
	private float wantedHorizontal;
	private float currentRotationAngle;
	private float currentHeight;
	private float currentHorizontal;
	private Vector3 newPos;

	void Awake() {
		xForm = transform;

		activeCameraTransform = xForm;

		instance = this;

        // GetComponentInChildren also checks this object itself. The chase view is switched on and
        // off by activating this GameObject.
        myCameraGO = GetComponentInChildren<Camera>().gameObject;

        drivingCamera = myCameraGO.GetComponent<Camera>();

        activeCamera = drivingCamera;

        mainCamNoise = GetComponentInChildren<CameraNoise>();

        cockpitLookat = cockpitCam.GetComponent<Lookat>();
        cockpitDynamicFOV = cockpitCam.GetComponent<DynamicFOV>();

        // Clears the shared zone flag so CrashCam starts out following its own rules rather than a
        // zone's fixed pose.
        CrashCamZone.inCrashCamZone = false;

		landscapeOffsetVector.y = landscapeTargetHeightOffset;
	}

    void OnEnable() {
        // Events call CheckState at once instead of waiting for the next LateUpdate.
        Vehicle.onVehicleCrashed += CheckState;
        Vehicle.onVehicleCliffed += CheckState;
		GameManager.onOrientationChanged += CheckOrientation;
		GameManager.onScreenShotToggled += CheckState;
    }

    void OnDisable() {
        Vehicle.onVehicleCrashed -= CheckState;
        Vehicle.onVehicleCliffed -= CheckState;
		GameManager.onOrientationChanged -= CheckOrientation;
		GameManager.onScreenShotToggled -= CheckState;
    }

	// Use this for initialization
	void Start() {
		skyCamera = skyCameraXForm.GetComponent<Camera>();
		skyCameraXForm.rotation = activeCameraTransform.rotation;

		skyCamera.fieldOfView = activeCamera.fieldOfView;
		skyCamera.enabled = true;

		crashedTarget = myVehicle.myDriver.driversHead.transform;
		crashCam.GetComponent<CrashCam>().target = crashedTarget;
		// Detached from the rig so the crash camera moves in world space on its own.
		crashCam.transform.parent = null;
		crashCamera = crashCam.GetComponent<Camera>();

		cockpitCam.GetComponent<Lookat>().target = crashedTarget;
		// Zeroing the local pose makes the cockpit camera sit exactly on cockpitPosition and ride
		// with it.
		cockpitCam.transform.parent = cockpitPosition;
        cockpitCam.transform.localPosition = Vector3.zero;
        cockpitCam.transform.localEulerAngles = Vector3.zero;
		cockpitCamera = cockpitCam.GetComponent<Camera>();

		//necessary for orientation management
		startLocalTargetPosition = target.localPosition;

        // On first run it only stores 0 without calling ChangeView, so the chase view set up in
        // Awake stays. Later runs restore the saved view.
        if (!PlayerPrefs.HasKey("CockpitView")) {
            PlayerPrefs.SetInt("CockpitView", 0);
        } else {
            cockpit = PlayerPrefs.GetInt("CockpitView") == 1;
            ChangeView(cockpit);
        }

		// Must run after startLocalTargetPosition is captured, or the landscape offset would be
		// baked into the base position.
		CheckOrientation();

		targetPos = target.position;

        // Unity expects one entry per layer (32), and 0 means the camera's far clip plane. The
        // three named layers must exist, since a missing name yields -1.
        float[] distances = new float[32];
        int destructibleLayer = LayerMask.NameToLayer("Destructible");
        int destructibleSmallLayer = LayerMask.NameToLayer("DestructibleSmall");
        int shadowsLayer = LayerMask.NameToLayer("Shadows");

        distances[destructibleLayer] = 300f;
        distances[destructibleSmallLayer] = 200f;
        distances[shadowsLayer] = 125f;

        drivingCamera.layerCullDistances = distances;
        cockpitCamera.layerCullDistances = distances;
        crashCamera.layerCullDistances = distances;
	}

	void CheckOrientation() {
		if(GameManager.instance.orientation == ScreenOrientation.LandscapeLeft) {
			target.localPosition = startLocalTargetPosition + landscapeOffsetVector;
		} else {
			target.localPosition = startLocalTargetPosition;
		}
	}

	int GetStateIndex() {

		for(int i=0;i<stateSettings.Length;i++) {
			if(stateSettings[i].state == currentState)
				return i;
		}

		return 0;
	}

	/// <summary>
	/// CheckState recomputes currentState from the vehicle flags straight away, so the passed state
	/// lasts only while screenshot mode makes it return early.
	/// </summary>
	public void SetState(CameraState state) {
		currentState = state;
		CheckState();
	}

	void CheckState() {
		// In screenshot mode every camera including the sky is hidden and the driver's head is
		// shown, and the state and FOV work is skipped.
		if(GameManager.instance.screenshotMode) {
			myCameraGO.SetActive(false);
			crashCam.SetActive(false);
			cockpitCam.SetActive(false);
            skyCameraXForm.gameObject.SetActive(false);

			myVehicle.myDriver.driversHead.gameObject.SetActive(true);

			return;
		}

        // An inactive sky camera means screenshot mode just ended, so it is re-enabled and the
        // saved view reapplied to bring the right camera back.
        if (!skyCameraXForm.gameObject.activeInHierarchy) {
            skyCameraXForm.gameObject.SetActive(true);
            ChangeView(cockpit);
        }

		// The priority order is cliffed, then crashed, then airborne, then grounded. The cliff
		// state forces the chase camera.
		if(myVehicle.cliffed) {
			currentState = CameraState.CliffZone;
            cockpit = false;
            myCameraGO.gameObject.SetActive(true);
            activeCameraTransform = xForm;
            activeCamera = drivingCamera;
            crashCam.SetActive(false);
            cockpitCam.SetActive(false);
            myVehicle.myDriver.driversHead.gameObject.SetActive(true);
            myVehicle.ShowWindScreen(true);
		} else if(myVehicle.crashed) {
			currentState = CameraState.Crashed;
			myCameraGO.SetActive(false);
			myVehicle.myDriver.driversHead.gameObject.SetActive(true);
            // Leaving the cockpit here does not write PlayerPrefs, so the saved preference
            // survives the crash.
            if (cockpit) {
                cockpit = false;
                cockpitCam.SetActive(false);
                cockpitLookat.enabled = false;
                cockpitDynamicFOV.enabled = false;
                myVehicle.ShowWindScreen(true);
            }
			crashCam.SetActive(true);
            activeCameraTransform = crashCam.transform;
            activeCamera = crashCamera;
		} else if(myVehicle.airborne) {
			currentState = CameraState.Airborne;
			// Noise is switched off in the air and back on while grounded.
			mainCamNoise.enabled = false;
		} else {
			currentState = CameraState.Grounded;
			mainCamNoise.enabled = true;
		}
		
		if(lastState != currentState) {
			currentStateIndex = GetStateIndex();

			lastState = currentState;
			
			distanceLerp = 0f;
		}

		//still interpolating towards target distance/FOV
        if (distanceLerp < 1f) {
            distanceLerp += Time.deltaTime * distanceLerpRate;
        }
        else {
        	distanceLerp = 1f;
        }

		//apply portrait or landscape FOV as appropriate
		if(GameManager.instance.orientation == ScreenOrientation.Portrait) {
			drivingCamera.fieldOfView = stateSettings[currentStateIndex].portraitFOV;

			//lerp to target distance
			distance = Mathf.Lerp(distance, stateSettings[currentStateIndex].portraitDistance, distanceLerp);
		} else {
			drivingCamera.fieldOfView = stateSettings[currentStateIndex].landscapeFOV;
			distance = Mathf.Lerp(distance, stateSettings[currentStateIndex].landscapeDistance, distanceLerp);
		}
	}

    /// <summary>
    /// Returns the new value of cockpit after the switch.
    /// </summary>
    public bool ToggleView() {
        if (cockpit) {
            ChangeView(false);
        } else {
            ChangeView(true);
        }
        
        return cockpit;
    }

    /// <summary>
    /// The cockpit view hides the driver's head and windscreen. Both branches save the choice to
    /// PlayerPrefs.
    /// </summary>
    public void ChangeView(bool inCockpit) {
        
        if (inCockpit) {
            cockpit = true;
            myCameraGO.gameObject.SetActive(false);
            cockpitCam.SetActive(true);
            activeCameraTransform = cockpitCam.transform;
            activeCamera = cockpitCamera;
            myVehicle.myDriver.driversHead.gameObject.SetActive(false);
            myVehicle.ShowWindScreen(false);
            PlayerPrefs.SetInt("CockpitView", 1);
        } else {
            cockpit = false;
            myCameraGO.gameObject.SetActive(true);
            activeCameraTransform = xForm;
            activeCamera = drivingCamera;
            cockpitCam.SetActive(false);
            myVehicle.myDriver.driversHead.gameObject.SetActive(true);
            myVehicle.ShowWindScreen(true);
            PlayerPrefs.SetInt("CockpitView", 0);
        }
    }

    /// <summary>
    /// CrashCam also calls this, so the sky always matches whichever camera is active.
    /// </summary>
    public void UpdateSky() {
        skyCameraXForm.rotation = activeCameraTransform.rotation;
        skyCamera.fieldOfView = activeCamera.fieldOfView;
    }

	void LateUpdate() {
		// Running CheckState each frame is what advances distanceLerp.
		CheckState();
        
        // Shadows reach 30 on the prize screen and 10 in screenshot mode. Otherwise they reach
        // just as far as the distance from the current camera to the target.
        if (HUDManager.instance.GetCurrentScreen() == HUDManager.Screen.Prize) {
            QualitySettings.shadowDistance = 30f;
        } else if (GameManager.instance.screenshotMode) {
            QualitySettings.shadowDistance = 10f;
        } else if (cockpit) {
            QualitySettings.shadowDistance = Vector3.Distance(cockpitCam.transform.position, target.position);
        } else {
            QualitySettings.shadowDistance = Vector3.Distance(xForm.position, target.position);
        }

		// After a crash or cliff the chase camera stays where it is and only turns toward the
		// target.
		if(myVehicle.crashed || myVehicle.cliffed) {
			xForm.LookAt(target);
		} else if(target) {

			//early exit update if not tracking
			if(!stateSettings[currentStateIndex].doTrack)
				return;

			if(GameManager.instance.orientation == ScreenOrientation.Portrait) {
				height = stateSettings[currentStateIndex].portraitHeight;
			} else {
				height = stateSettings[currentStateIndex].landscapeHeight;
			}

			//all tracking params either set above, or "fixed" params, so...
			heightDamping = stateSettings[currentStateIndex].heightDamping;
			rotationDamping = stateSettings[currentStateIndex].rotationDamping;
			horizontalRate = stateSettings[currentStateIndex].horizontalRate;
						
			wantedRotationAngle = target.eulerAngles.y;
			wantedHeight = target.position.y + height;
            wantedHorizontal = target.position.x;

			currentRotationAngle = xForm.eulerAngles.y;
			currentHeight = xForm.position.y;
            currentHorizontal = xForm.position.x;

			// LerpAngle takes the short way across 0/360. With damping 3 at 60 fps, t is 0.05, so
			// each frame closes 5% of the remaining gap.
			if(!vrcam) {
                currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime); 
            } else {
                currentRotationAngle = 0f;
            }
			
			currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
            currentHorizontal = Mathf.Lerp(currentHorizontal, wantedHorizontal, horizontalRate * Time.deltaTime); 

			Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

			//set forward as forward, assuming this is the left side of the 'fixed' position
			newPos = target.position;
			// Backs off distance along the damped yaw, then x and y are replaced by their own
			// damped values. For example, yaw 0, distance 15 and target z 100 give z 85.
			newPos -= currentRotation * Vector3.forward * distance;
            newPos.x = currentHorizontal;
			newPos.y = currentHeight;

			xForm.position = newPos;

			xForm.LookAt(target);
            // Outside VR mode the camera's x is kept within ±20.
            if (!GameManager.instance.vrMode) {
                ClampHorizontal();
            }    
		}

        UpdateSky();
	}

    private float x;

	private void ClampHorizontal(){
        // For example, x 25 becomes 20 while y and z are kept.
        x = Mathf.Clamp(xForm.position.x, -20, 20);
        xForm.position = new Vector3(x, xForm.position.y, xForm.position.z);
    }

    private Vector3 targetPos;
}
