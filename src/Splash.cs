/*
 * Survives the scene load it starts, then destroys itself once the active scene's build index
 * equals nextScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Splash : MonoBehaviour
{
    public int nextScene;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void OnLevelWasLoaded()
    {
        if (SceneManager.GetActiveScene().buildIndex == nextScene)
        {
            Destroy(gameObject);
        }
    }
    
    public void LoadNextScene()
    {
        SceneManager.LoadScene(nextScene);
    }
}
