/*
 * Bobs the camera's local position with Perlin noise sampled along time. CameraManager disables it
 * while airborne.
 */
using UnityEngine;

public class CameraNoise : MonoBehaviour {
	private Transform xForm;
	public float heightScale = 1;
	public float widthScale = 1;
	public float yfrequency = 1;
	public float xfrequency = 1;
	public bool verticalNoise = true;
	
	public bool horizontalNoise;
 
 	void Awake() {
		xForm = transform;	
 	}
 
 	void Update() {
 		
		float height =  heightScale * Mathf.PerlinNoise( (Time.time)*yfrequency, 0.0f ) ;
 		float width =  widthScale * Mathf.PerlinNoise( (Time.time)*xfrequency, 0.0f ) ;
 		
 		Vector3 pos = xForm.localPosition;
 		if (verticalNoise) {
 			// The axis is replaced rather than offset, so local y swings between about 0 and
 			// heightScale.
 			pos.y = height;
 		}
		if (horizontalNoise) {
 			pos.x = width;
 		}
 		xForm.localPosition = pos;
 
 		
 	}
 }
