/*
 * A trigger pickup. When a collider on the Vehicle or Driver layer enters, it adds a coin to
 * GameData, raises onCoinCollected, spawns the collect effect and sound, then deactivates itself.
 */
using UnityEngine;

public class DraranorCoin : MonoBehaviour
{
    public delegate void CoinCollected();
    public static event CoinCollected onCoinCollected;

    private int vehicleLayer;
    private int driverLayer;

    #region MonoBehaviour Functions

    private void Awake()
    {
        // Layer indices are looked up once by name. If a layer name does not exist, NameToLayer
        // returns -1, and that comparison never matches a real object's layer.
        vehicleLayer = LayerMask.NameToLayer("Vehicle");
        driverLayer = LayerMask.NameToLayer("Driver");
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == vehicleLayer ||
            other.gameObject.layer == driverLayer)
        {
            GameData.AddCollectedCoin();
            if (onCoinCollected != null)
            {
                onCoinCollected();
            }
            FXManager.instance.CreateFX(FXManager.FXType.CoinCollect, transform.position, Quaternion.identity);
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.CoinPickup, true, false, transform);

            // The coin is deactivated rather than destroyed, so DraranorCoinSpawner can show it
            // again when the spawner is re-enabled.
            gameObject.SetActive(false);
        }
    }

    #endregion

    #region Coroutines

    #endregion

    #region Public Functions

    #endregion

    #region Private Functions

    #endregion
}
