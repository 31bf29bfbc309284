/*
 * A lazily created singleton. GetInstance adds a new GameObject when none exists and relies on
 * Awake, which runs during AddComponent, to set the instance. OnDestroy clears the instance only
 * if it is this one.
 */
using UnityEngine;

public class DebugGraph : MonoBehaviour
{
	static DebugGraph instance;
	static Material lineMaterial;

	public float shadowOffset = 1.0f;
	public  float SHADE_SCALE = 5.0f;
	Vector2 pos = new Vector2(-.5f, -.5f);
	Vector2 size = new Vector2(1.0f, 1.0f);

	static public DebugGraph GetInstance()
	{
		if (!instance)
		{
			GameObject go = new GameObject("DebugGraph");
			go.AddComponent<DebugGraph>();
		}
		return instance;
	}

	public void AddData(float sample)
	{
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
