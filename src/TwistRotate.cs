using UnityEngine;

public class TwistRotate : MonoBehaviour
{
	public float rotationScale = 1.0f;

	Transform xForm;
	float oldAngle;
	Vector2 v2;

	void Awake()
	{
		xForm = transform;
	}

	void Update()
	{
		// Sets z rotation from the angle of the line between the first two touches. Atan2 gives
		// radians, turned into degrees and scaled by rotationScale.
		if (Input.touchCount < 2)
			return;
		Vector2 touchDelta = Input.GetTouch(0).position - Input.GetTouch(1).position;
		float newAngle = Mathf.Atan2(touchDelta.y, touchDelta.x) * Mathf.Rad2Deg;
		float diffAngle = Mathf.DeltaAngle(newAngle, oldAngle);
		oldAngle = newAngle;

		xForm.localEulerAngles = new Vector3(0, 0, newAngle * rotationScale);
	}
}
