/*
 * Turns the object to face the target, or the target's position plus a world-space offset when
 * useOffset is set. It does this on enable and every frame, and does nothing while target is null.
 */
using UnityEngine;

public class Lookat : MonoBehaviour 
{
	public Transform target;
	public bool useOffset;
	public Vector3 offset;
	
	private Transform		xForm;

	void Awake()
	{
		xForm = transform;
	}

	void OnEnable() 
	{
		if (target != null) 
		{
			if(useOffset)
				xForm.LookAt(target.position + offset);
			else
				xForm.LookAt(target);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (target == null)
			return;
		if(useOffset)
			xForm.LookAt(target.position + offset);
		else
			xForm.LookAt(target);
	}
}
