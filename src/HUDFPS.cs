using UnityEngine;

public class HUDFPS : MonoBehaviour
{
	public float updateInterval = 0.5F;
 
	private float accum = 0;
	private int frames = 0; 
	private float timeleft; 
 
	void Start()
	{
		timeleft = updateInterval; 
	}
 
	void Update()
	{
		timeleft -= Time.deltaTime;
		// Each sample is timeScale divided by frame time: at 0.02 s it is 50, and at timeScale 0.5
		// it counts as 25.
		accum += Time.timeScale / Time.deltaTime;
		++frames;
 
		if (timeleft <= 0.0f)
		{
			float fps = accum / frames;
			
			string format = System.String.Format("FPS {0:F2}", fps);
			
			DebugCanvas.line1 = format;
			
			if(fps < 10)
				DebugCanvas.color1 = Color.red;
			else
				if(fps < 30)
					DebugCanvas.color1 = Color.yellow;
				else 
					DebugCanvas.color1 = Color.green;
			
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}
