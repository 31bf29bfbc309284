/*
 * A trigger that marks the player cliffed. A driver-layer collider sets the driver's flag and a
 * vehicle-layer collider calls Cliffed.
 */
using UnityEngine;

public class CliffCamZone : MonoBehaviour {
    int vehicleLayer, driverLayer;
    void Awake() {
        driverLayer = LayerMask.NameToLayer("Driver");
        vehicleLayer = LayerMask.NameToLayer("Vehicle");
    }

    void OnTriggerEnter(Collider other) {
        // Once either the vehicle or the driver is cliffed, later contacts are ignored.
        if (GameManager.instance.playerVehicle.cliffed 
            || GameManager.instance.playerVehicle.myDriver.cliffed)
            return;

        if (other.gameObject.layer == driverLayer) {
            GameManager.instance.playerVehicle.myDriver.cliffed = true;
        } else if (other.gameObject.layer == vehicleLayer) {
            GameManager.instance.playerVehicle.Cliffed();
        }
    }
}
