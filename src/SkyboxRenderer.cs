/*
 * Renders each child camera once into its own RenderTexture and can save every face as a PNG for
 * building a skybox. Awake binds a texture to each camera and disables the camera so it does not
 * draw every frame. Update triggers a single Render on the first frame, and OnDestroy releases the
 * textures.
 */
using UnityEngine;
using System.IO;

public class SkyboxRenderer : MonoBehaviour
{
    public int faceWidth = 1024;
    public int faceHeight = 1024;


    public bool writeToDisk;


    Camera[] cameras;
    RenderTexture[] cubeFaces;
    bool rendered = false;


    void Awake()
    {
        cameras = GetComponentsInChildren<Camera>();

        cubeFaces = new RenderTexture[cameras.Length];

        for (int i = 0; i < cameras.Length; ++i)
        {
            // Uses a 24-bit depth buffer, with 8x antialiasing and anisotropic level 9.
            cubeFaces[i] = new RenderTexture(faceWidth, faceHeight, 24);
            cubeFaces[i].antiAliasing = 8;
            cubeFaces[i].anisoLevel = 9;

            cameras[i].targetTexture = cubeFaces[i];

            cameras[i].gameObject.SetActive(false);
        }
    }

    void Render()
    {
        rendered = true;

        foreach (Camera camera in cameras)
        {
            camera.gameObject.SetActive(true);
            camera.Render();

            if (writeToDisk)
            {
                // ReadPixels copies from the active render texture, so this camera's target must
                // be made active first.
                RenderTexture.active = camera.targetTexture;
                Texture2D tex2D = new Texture2D(faceWidth, faceHeight, TextureFormat.RGB24, false);
                tex2D.ReadPixels(new Rect(0, 0, faceWidth, faceHeight), 0, 0);


                byte[] bytes = tex2D.EncodeToPNG();

                Debug.Log("Writing " + bytes.Length + " bytes");

                // Saves into SkyTextures under the data path, using the camera's name. The folder
                // must already exist, or File.WriteAllBytes throws.
                File.WriteAllBytes(Application.dataPath + "/SkyTextures/" + camera.name + ".png", bytes);
                Destroy(tex2D);
            }


            camera.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (!rendered)
            Render();
    }

    void OnDestroy()
    {
        foreach (RenderTexture face in cubeFaces)
            Destroy(face);
    }
}
