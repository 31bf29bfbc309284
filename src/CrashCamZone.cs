/*
 * Trigger zones publish a fixed camera position and FOV limits through static fields that CrashCam
 * reads. Because the fields are shared, the last zone entered wins, and leaving any zone clears
 * the flag.
 */
using UnityEngine;


public class CrashCamZone : MonoBehaviour {
	public static bool inCrashCamZone;
	public static Vector3 crashCamPos;
	public static Quaternion crashCamRot;
	public static float sMinFOV = 20f;
	public static float sMaxFOV = 65f;

	public float minFOV = 20f;
	public float maxFOV = 65f;
	
	private Transform camXForm;
	private bool iAmActive;

	void OnEnable() {
		// Each zone needs a child named CamXForm.
		camXForm = transform.FindChild("CamXForm");

		inCrashCamZone = false;
	}
	
	void OnTriggerEnter(Collider other) {
		inCrashCamZone = true;
		iAmActive = true;
	
		UseMyData();
	}
	
	void OnTriggerExit(Collider other) {
		inCrashCamZone = false;
		iAmActive = false;
	}

	void UseMyData() {
		crashCamPos = camXForm.position;
		crashCamRot = camXForm.rotation;
		sMinFOV = minFOV;
		sMaxFOV = maxFOV;
	}
	
	void Update() {
        // While active, the zone republishes its data every frame, so a moving CamXForm is
        // followed.
        if (iAmActive) {
            UseMyData();
        }
	}
}
