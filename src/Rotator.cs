/*
 * Turns the object every frame by the given per-axis speeds in degrees per second, scaled by the
 * smoothed frame time.
 */
using UnityEngine;

public class Rotator : MonoBehaviour 
{
	public int				xRotationSpeed;
	public int				yRotationSpeed;
	public int				zRotationSpeed;
	
	private Transform		xForm;
	
	void Start()
	{
		xForm = transform;
	}
	
	void Update()
	{
		xForm.Rotate(Time.smoothDeltaTime * xRotationSpeed , Time.smoothDeltaTime * yRotationSpeed, Time.smoothDeltaTime * zRotationSpeed);
	}
}
