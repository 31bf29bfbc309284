/*
 * Runs the intro scene's endless road. A ring of road sections scrolls backward under a vehicle
 * that stays in place. The vehicle's wheel meshes spin, and while sound is unmuted and the game is
 * unpaused it gets noise-driven downward impulses. Awake sizes the ring from the prefab's EndPoint
 * child, whose local z is taken as one section's length, and builds the linked sections. Update
 * then moves them every frame.
 */
using UnityEngine;

/// <summary>
/// One road section and its neighbours in the ring. The first section's previous link is the last
/// one, and the last section's next link is the first.
/// </summary>
public class SectionLink
{
	public GameObject	mySection;
	public GameObject	nextSection;
	public GameObject	prevSection;
}

public class IntroController : MonoBehaviour 
{
	public GameObject		roadSectionprefab;
	
	public Vehicle 			vehicle;
	
	public float			vehicleWheelSpeed = 330f;
	public float			roadTranslateSpeed;
	public float 			vehicleVibrationScale = 100f;
	
	public int 				roadLength = 400;		
	
	private float 			roadSectionLength;	
	private int 			numRoadSections;
	private SectionLink[] 	sections;
	private float 			roadHalfLength;
	
	void Awake()
	{
		roadSectionLength = roadSectionprefab.transform.Find ("EndPoint").transform.localPosition.z;
		roadHalfLength = roadLength / 2;
		// Example: roadLength 400 and a section length of 37.5 truncated to 37 give 10 sections.
		// roadHalfLength is 200, because 400 / 2 is integer division.
		numRoadSections = roadLength / (int)roadSectionLength;
		
		CreateSections();
	}
	
	void Update()
	{
		if(vehicle == null)
		{
			return;
		}
		
		UpdateSections();
		RotateVehicleWheels();
		if(GameManager.muted == false &&
			GameManager.instance.paused == false)
		{
			AddVehiclePhysicsVibrations();
		}
	}
	
	void CreateSections()
	{
		sections = new SectionLink[numRoadSections];
		// Sections are laid from +roadHalfLength backward in steps of one section length, so index
		// 0 is frontmost.
		float position = roadHalfLength;
		for (int count = 0; count < numRoadSections; count++) 
		{
			sections[count] = new SectionLink();
			
			sections[count].mySection = Instantiate (roadSectionprefab, Vector3.zero, Quaternion.identity);
			sections[count].mySection.name = "Section_0" + count;
			sections[count].mySection.transform.parent = transform;
			sections[count].mySection.transform.localPosition = new Vector3 (0, 0, position);
			position -= roadSectionLength;
		}
	
		// Linking reads sections[1] for index 0, so the ring needs at least two sections.
		for(int count = 0; count < numRoadSections; count++)	
		{
			if(count == 0)
			{
				sections[0].prevSection = sections[sections.Length - 1].mySection;
				sections[0].nextSection = sections[1].mySection;
				continue;
			}
			if(count == (sections.Length - 1))
			{
				sections[sections.Length - 1].nextSection = sections[0].mySection;
				sections[sections.Length - 1].prevSection = sections[sections.Length - 2].mySection;
				continue;
			}
			
			sections[count].prevSection = sections[count - 1].mySection;
			sections[count].nextSection = sections[count + 1].mySection;
		}		
	}
	
	void UpdateSections()
	{
		for(int count = 0; count < numRoadSections; count++)	
		{
			// A section that passes -roadHalfLength jumps to its next link's EndPoint. The last
			// index reaches this point first and its next is index 0, the front. Each later
			// section then follows the one that jumped before it, so the ring stays gap-free.
			if(sections[count].mySection.transform.localPosition.z <= -roadHalfLength)
			{
				sections[count].mySection.transform.position = sections[count].nextSection.transform.Find("EndPoint").transform.position;
			}
			sections[count].mySection.transform.Translate( Vector3.back * roadTranslateSpeed * Time.deltaTime);
		}
	}
	
	void RotateVehicleWheels()
	{
		for(int i = 0; i < vehicle.wheels.Length; i++)
		{
			// Spins only around the wheel's local x axis; the y and z terms are always zero.
			vehicle.wheels[i].wheelMeshxForm.Rotate(Time.smoothDeltaTime * vehicleWheelSpeed , Time.smoothDeltaTime * 0f, Time.smoothDeltaTime * 0f);
		}
	}

	void AddVehiclePhysicsVibrations()
	{
		float roadRoughness = 1f; 
		float roadWobble = 4f;
		// PerlinNoise sampled along time gives a smooth value mostly between 0 and 1. The impulse
		// is applied every rendered frame at up to vehicleVibrationScale.
		float intensity = roadRoughness * Mathf.PerlinNoise( Time.time * roadWobble , 0);
		vehicle.rBody.AddForce(Vector3.down * intensity * vehicleVibrationScale, ForceMode.Impulse);
	}
}
