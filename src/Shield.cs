/*
 * Acts as a pickup. When a collider on the Vehicle layer enters its trigger, it turns on god mode,
 * plays the pickup sound, clears the static shieldOnField flag, raises onShieldCollected and
 * deactivates itself.
 */
using UnityEngine;

public class Shield : MonoBehaviour 
{
    public delegate void Collected();
    public static event Collected onShieldCollected;

    int vehicleLayer;

    void Awake() 
    {
        vehicleLayer = LayerMask.NameToLayer("Vehicle");       
    }

    public static bool shieldOnField = false;

    void OnTriggerEnter(Collider other) 
    {
        if (other.gameObject.layer == vehicleLayer) 
        {
            GameManager.instance.EnableGodMode();
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.ShieldPickup, true, false, transform);       
            shieldOnField = false;

            if (onShieldCollected != null) 
            {
                onShieldCollected();
            }

            gameObject.SetActive(false);
        }
    }
}
