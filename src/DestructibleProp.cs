/*
 * A prop that breaks when a vehicle, driver or traffic vehicle enters its trigger. It plays each
 * listed effect and its optional sound at that effect's location. It then hides either itself or
 * its whole root object, and counts trees hit in GameData. By default it reacts only while
 * GameManager's god mode is on.
 */
using UnityEngine;

[System.Serializable]
public class EffectsSet
{
    public FXManager.FXType effect;
    public AudioManager.SoundType sound;
    public Transform location;
    public bool useTransformRotation;
}

public class DestructibleProp : MonoBehaviour
{
    public bool requiresGodeMode = true;

    public bool isTree;
    public bool disableSelf;

    public EffectsSet[] effects;

    GameObject parentObject;

    int driverLayer;
    int vehicleTrafficLayer;
    int vehicleLayer;

    void Awake()
    {
        // The root of the hierarchy is what gets hidden unless disableSelf is set.
        parentObject = transform.root.gameObject;

        driverLayer = LayerMask.NameToLayer("Driver");
        vehicleTrafficLayer = LayerMask.NameToLayer("Vehicle_Traffic");
        vehicleLayer = LayerMask.NameToLayer("Vehicle");
    }

    void OnTriggerEnter(Collider other)
    {
        // Only react in god mode when required
        if (requiresGodeMode && !GameManager.instance.godMode)
            return;

        int otherLayer = other.gameObject.layer;

        // Layers are compared by the indexes found in Awake; a layer name that doesn't exist gives
        // -1, which no object's layer matches.
        if (otherLayer == vehicleLayer || otherLayer == driverLayer || otherLayer == vehicleTrafficLayer)
        {
            foreach (EffectsSet effect in effects)
            {
                if (effect.useTransformRotation)
                {
                    FXManager.instance.CreateFX(effect.effect, effect.location.position, effect.location.rotation);
                }
                else
                {
                    FXManager.instance.CreateFX(effect.effect, effect.location.position, Quaternion.identity);
                }

                // NONE skips only the sound; the visual effect for that entry is still created.
                if (effect.sound != AudioManager.SoundType.NONE)
                {
                    AudioManager.instance.PlaySoundEffect(effect.sound, true, false, effect.location);
                }
            }

            // Destroy Prop
            if (disableSelf)
            {
                gameObject.SetActive(false);
            }
            else
            {
                parentObject.SetActive(false);
            }

            // Update Data
            if (isTree)
            {
                GameData.treesHit++;
            }
        }
    }
}
