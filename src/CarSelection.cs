/*
 * Shows one vehicle model as a child of this object, picked by index into VehicleInfoSet's data.
 * Awake sets time scale, frame rate and shadow distance, publishes the static instance and shows
 * the vehicle stored in GameData. SetCar replaces the spawned copy, and OnDestroy clears the
 * instance.
 */
using UnityEngine;

public class CarSelection : MonoBehaviour
{
    public static CarSelection instance;

    GameObject currentCar;
    /// <summary>
    /// -1 means nothing is shown yet, so the first SetCar call is not skipped, even for index 0.
    /// </summary>
    int carIndex = -1;

    private void Awake()
    {
        Time.timeScale = 1.0f;
        Application.targetFrameRate = 60;
        // Shadows, make farther away for the shine shots.
        QualitySettings.shadowDistance = 15f;

        instance = this;
        SetCar(GameData.GetVehicle());
    }

    private void OnDestroy()
    {
        instance = null;
    }
    public void SetCar(int index)
    {
        // Set the 'Default'
        if (carIndex == index)
            return;

        if (currentCar != null)
            Destroy(currentCar);
        currentCar = null;

        carIndex = index;
        // An out-of-range index is still stored and leaves no car shown; for example, index 5 with
        // 5 entries shows nothing.
        if (carIndex < 0 || carIndex >= VehicleInfoSet.instance.data.Length)
        {
            return;
        }

        currentCar = Instantiate(VehicleInfoSet.instance.data[carIndex].prefab, transform.position, transform.rotation);
        currentCar.transform.parent = transform;
    }
}
