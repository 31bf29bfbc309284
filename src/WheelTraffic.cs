/*
 * Drives one wheel of a VehicleTraffic car. Update eases the wheel mesh toward the collider's
 * pose, and FixedUpdate applies the car's motorTorque while grounded or brakes once the car has
 * crashed. VehicleTraffic.Awake must set myVehicle and parentRigidbody before either runs.
 */
using UnityEngine;

/// <summary>
/// タイヤ
/// </summary>
public class WheelTraffic : MonoBehaviour
{
    /// <summary>
    /// リジットボディ
    /// </summary>
    [System.NonSerialized]
    public Rigidbody  parentRigidbody;
    /// <summary>
    /// 車
    /// </summary>
    [System.NonSerialized]
    public VehicleTraffic  myVehicle;
    private Transform wheelMeshxForm;
    private WheelCollider wheel;
    private WheelHit wHit;
    private Vector3 wheelColliderPosition;
    private Quaternion wheelColliderRotation;
    private float wheelPoseLerpRate = 30f;

    void  Awake ()
    {
        wheelMeshxForm = transform.FindChild("Mesh");
        wheel = GetComponent<WheelCollider>();
    }

    void  Update ()
    {
        this.wheel.GetWorldPose(out this.wheelColliderPosition, out this.wheelColliderRotation);
        this.wheelMeshxForm.position = Vector3.Lerp(this.wheelMeshxForm.position, this.wheelColliderPosition, this.wheelPoseLerpRate * Time.deltaTime);
        this.wheelMeshxForm.rotation = Quaternion.Slerp(this.wheelMeshxForm.rotation, this.wheelColliderRotation, this.wheelPoseLerpRate * Time.deltaTime);
    }
    
    void  FixedUpdate ()
    {
        // A crashed car brakes with the car's brakeTorque and drops its motor torque.
        if(this.myVehicle.crashed)
        {
            this.wheel.brakeTorque = this.myVehicle.brakeTorque;
            this.wheel.motorTorque = 0f;
            return;
        }
        else
        {
            if(this.wheel.isGrounded)
            {
                this.wheel.GetGroundHit(out this.wHit);
                // Each grounded wheel adds a force equal to motorTorque along its forward axis at
                // the contact point, and also sets the collider's motor torque to the same value.
                this.parentRigidbody.AddForceAtPosition(transform.forward * myVehicle.motorTorque, this.wHit.point, ForceMode.Force);
                this.wheel.motorTorque = this.myVehicle.motorTorque;
            }
        }
    }
}
