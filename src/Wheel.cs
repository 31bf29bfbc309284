/*
 * Drives one wheel of a player Vehicle. Update copies the vehicle's steeringAngle to steered
 * wheels, eases the wheel mesh toward the collider's pose, and starts or stops a particle effect
 * based on grounding and rpm. FixedUpdate sets brake and motor torque from the vehicle's driver,
 * game and crash state. Vehicle.Awake must assign myVehicle and parentRigidbody before either of
 * these runs.
 */
using UnityEngine;

/// <summary>
/// タイヤ
/// </summary>
public class Wheel : MonoBehaviour
{
    /// <summary>
    /// ステアリングで向きが変わるタイヤかどうか
    /// </summary>
    public bool  steeringWheel = false;
    /// <summary>
    /// 駆動輪かどうか
    /// </summary>
    public bool  driveWheel = false;
    public Transform  wheelMeshxForm;
    private ParticleSystem  fx;
    private WheelCollider wheel;
    private WheelHit wHit;
    private Vector3  wheelColliderPosition;
    private Quaternion  wheelColliderRotation;
    public Rigidbody parentRigidbody;
    /// <summary>
    /// 車
    /// </summary>
    [System.NonSerialized]
    public Vehicle myVehicle;
    /// <summary>
    /// Share of the vehicle's currentTorque that this wheel uses; for example, 0.5 with a
    /// currentTorque of 100 gives 50.
    /// </summary>
    public float  driveWheelRatio = 1f;
    private float  wheelPoseLerpRate = 30f;

    void  Awake ()
    {
        wheelMeshxForm = transform.FindChild("Mesh");
        wheel = GetComponent<WheelCollider>();
        fx = GetComponentInChildren<ParticleSystem>();
    }

    void  Update ()
    {
        if(this.steeringWheel)
        {
            this.wheel.steerAngle = this.myVehicle.steeringAngle;
        }
        this.wheel.GetWorldPose(out this.wheelColliderPosition, out this.wheelColliderRotation);
        // The Lerp factor is 30 × deltaTime. At 60 fps that is 0.5, so the mesh closes half the
        // gap to the collider each frame.
        this.wheelMeshxForm.position = Vector3.Lerp(this.wheelMeshxForm.position, this.wheelColliderPosition, this.wheelPoseLerpRate * Time.deltaTime);
        if (GameManager.introMode) return;

        // The mesh rotation follows the collider only for driven or test cars, and not at all in
        // intro mode.
        if(myVehicle.myDriver != null || myVehicle.testSteering)
        {
            this.wheelMeshxForm.rotation = Quaternion.Slerp(this.wheelMeshxForm.rotation, this.wheelColliderRotation, wheelPoseLerpRate * Time.deltaTime);
        }
        if(!GameManager.gameStarted)
        {
            return;
        }
        if(this.myVehicle.myDriver == null)
        {
            this.fx.Stop();
        }
        else
        {
            // The effect stops below 1 rpm or when the wheel leaves the ground, and starts when
            // the wheel is grounded and above 1 rpm.
            if(this.wheel.rpm < 1 && this.fx.isPlaying)
            {
                this.fx.Stop();
            }
            if(this.wheel.isGrounded)
            {
                if(this.wheel.rpm > 1 && !this.fx.isPlaying)
                {
                    this.fx.Play();
                }
            }
            else if(this.fx.isPlaying)
            {
                this.fx.Stop();
            }
        }
    }

    /// <summary>
    /// 物理でタイヤの制御
    /// </summary>
    void  FixedUpdate ()
    {
        // Driverless cars brake at 1000. Driven cars use the vehicle's currentBreakTorque before
        // the start, which AttractModeControl or Update sets, and no brake after the start.
        if(myVehicle.myDriver == null)
        {
            this.wheel.brakeTorque = 1000f;
        }
        else if(!GameManager.gameStarted)
        {
            this.wheel.brakeTorque = this.myVehicle.currentBreakTorque;
        }
        else
        {
            this.wheel.brakeTorque = 0f;
        }
        if(this.myVehicle.crashed)
        {
            this.wheel.motorTorque = 0f;
        }
        else if(!this.myVehicle.testSteering)
        {
            // A grounded drive wheel both pushes the body at its contact point and sets the
            // collider's motor torque, each sized by currentTorque × driveWheelRatio. Once the
            // wheel leaves the ground, its last motor torque is kept.
            if(this.wheel.isGrounded && this.driveWheel)
            {
                this.wheel.GetGroundHit(out this.wHit);
                this.parentRigidbody.AddForceAtPosition(transform.forward * (this.myVehicle.currentTorque * this.driveWheelRatio), this.wHit.point, ForceMode.Force);
                this.wheel.motorTorque = this.myVehicle.currentTorque * this.driveWheelRatio;
            }
        }
    }
}
