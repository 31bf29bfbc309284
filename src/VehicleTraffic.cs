/*
 * Runs a simple non-player car. Awake finds the rigidbody, mesh, audio source and wheels and
 * records the body's starting local pose. Each time the component is enabled, Reset restores that
 * pose, clears the crash state and launches the body forward. WheelTraffic components read
 * motorTorque, brakeTorque and crashed from here to drive or brake, and Crash swaps the engine
 * clip for the horn and plays it.
 */
using UnityEngine;

/// <summary>
/// 車
/// </summary>
public class VehicleTraffic : MonoBehaviour
{
    /// <summary>
    /// エンジン音
    /// </summary>
    private AudioClip  engineSound;
    /// <summary>
    /// 衝突したときの音
    /// </summary>
    public AudioClip  hornSound;
    /// <summary>
    /// This is the first AudioSource under this object. Its clip at Awake becomes engineSound,
    /// which Reset puts back after Crash has replaced it.
    /// </summary>
    private AudioSource  mySound;
    /// <summary>
    /// タイヤのリスト
    /// </summary>
    [System.NonSerialized]
    public WheelTraffic[] wheels;
    /// <summary>
    /// リジットボディ
    /// </summary>
    [System.NonSerialized]
    public Rigidbody rBody;
    /// <summary>
    /// クラッシュしたかどうか
    /// </summary>
    public bool  crashed = false;
    /// <summary>
    /// モータートルク
    /// </summary>
    public float  motorTorque = 100f;
    /// <summary>
    /// ブレーキトルク
    /// </summary>
    public float  brakeTorque = 100f;
    /// <summary>
    /// Starting local pose of the rigidbody's transform. Reset restores it, so re-enabling the car
    /// restarts it from the same place under its root.
    /// </summary>
    private Vector3  rBodyStartLocalPosition;
    private Quaternion  rBodyStartLocalRotation;
    /// <summary>
    /// 車
    /// </summary>
    private GameObject mesh;
    /// <summary>
    /// 開始時の速度
    /// </summary>
    public float  startVelocity = 25f;

    void  Awake ()
    {
        rBody = GetComponentInChildren<Rigidbody>();
        rBody.centerOfMass = transform.Find("Body/COM").localPosition;
        mesh = transform.Find("Body/Mesh").gameObject;
        mySound = GetComponentInChildren<AudioSource>();
        engineSound = mySound.clip;
        wheels = GetComponentsInChildren<WheelTraffic>();

        foreach(WheelTraffic wheel in wheels)
        {
            wheel.parentRigidbody = rBody;
            wheel.myVehicle = this;
        }
        rBodyStartLocalPosition = rBody.transform.localPosition;
        rBodyStartLocalRotation = rBody.transform.localRotation;
    }

    void  OnEnable ()
    {
        Reset();
    }

    public void  Reset ()
    {
        this.crashed = false;
        // Reset only swaps the clip back and does not call Play.
        this.mySound.clip = this.engineSound;
        this.rBody.detectCollisions = true;
        this.rBody.isKinematic = false;
        this.mesh.SetActive(true);
        this.rBody.transform.localPosition = this.rBodyStartLocalPosition;
        this.rBody.transform.localRotation = this.rBodyStartLocalRotation;
        // Velocity follows the body's restored forward axis; startVelocity 25 gives a speed of 25
        // along it.
        this.rBody.velocity = this.rBody.transform.forward * this.startVelocity;
    }

    /// <summary>
    /// クラッシュしたときに実行される
    /// </summary>
    public void  Crash ()
    {
        // Crash leaves physics running. WheelTraffic sees crashed and starts braking.
        this.mySound.clip = this.hornSound;
        this.mySound.Play();
        this.crashed = true;
    }
}
