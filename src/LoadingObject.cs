/*
 * Survives scene loads and destroys its object once a load leaves the scene with build index 2
 * active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingObject : MonoBehaviour 
{

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void OnLevelWasLoaded()
	{
		if(SceneManager.GetActiveScene().buildIndex == 2)
			Destroy(gameObject);
	}
}
