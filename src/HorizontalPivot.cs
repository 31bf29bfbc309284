using UnityEngine;

public class HorizontalPivot : MonoBehaviour {
	
	public bool useLerping = true;	// Do we apply gradual decceleration when stopping
	public float rotationSpeed;		// How fast to rotate the pivot
	public float initAngle;
	public float lerpSpeed;			// How fast to decelerate

	private float speed;			// Current speed
	private float holdTimer;		// How long a user has held before
	private float xAxis;			// Mouse input in x axis
	private int lastTouch = 0;
	
	private Transform xForm;

	void Awake(){
		xForm = transform;
	}

	void OnEnable () {
		xForm.localEulerAngles = new Vector3(0, initAngle, 0);
    }
    
    // Update is called once per frame
	void Update () {

		if(Input.touchCount < 2 && lastTouch < 2){

			if(Input.touchCount == 0){
				lastTouch = 0;

			}

			if( Input.GetMouseButton( 0 ) ){
				holdTimer++;
			}
			
			if( Input.GetMouseButton( 0 ) && holdTimer > 3  ) {
				holdTimer++;
				xAxis = Input.GetAxis("Mouse X");
				speed = xAxis;
			}else if( useLerping ){
				float delta = Time.deltaTime*lerpSpeed;
				speed = Mathf.Lerp( speed, 0, delta );
			}else {
				speed = 0;
			}
			
			if( Input.GetMouseButtonUp(0) ) {
				holdTimer = 0;
			}
			
			xForm.Rotate(0,speed*rotationSpeed , 0);
		}else{
			lastTouch = Input.touchCount;
			speed = 0;
		}

	}
}
