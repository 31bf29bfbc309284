/*
 * Runs the player's car, or a driverless car. Awake gathers the rigidbody, effects, sounds and
 * wheels from fixed child paths and links each Wheel back to this component, then OnEnable spawns
 * a driver for the first car in a game. Each frame Update turns the steering input into
 * steeringAngle and, for a driven car still running, checks for a crash, updates airborne state,
 * engine pitch and currentTorque, and clamps rotation. FixedUpdate adds steering torque, drag,
 * downforce and air control, and may trigger a flip. Wheel reads steeringAngle, currentTorque and
 * currentBreakTorque from here, and Crash, Cliffed and Explode end the run.
 */
using UnityEngine;

/// <summary>
/// 車クラス
/// </summary>
public class Vehicle : MonoBehaviour
{
    /// <summary>
    /// Raised by Crash only on the first crash of a car. The event is static, so subscribers hear
    /// it from any Vehicle instance.
    /// </summary>
    public delegate void VehicleCrashed();
    public static event VehicleCrashed onVehicleCrashed;

    /// <summary>
    /// Raised on every call to Cliffed, because Cliffed has no check against being called again.
    /// </summary>
    public delegate void VehicleCliffed();
    public static event VehicleCliffed onVehicleCliffed;

    //試運転用---------------
    /// <summary>
    /// ドライバー
    /// </summary>
    public GameObject driverPrefab;
    /// <summary>
    /// When set, OnEnable creates a driver even without a GameManager, and Update holds the brake
    /// torque at 1000 and skips the rest of its work. CheckCrash never crashes the car, and Wheel
    /// applies no motor torque.
    /// </summary>
    public bool  testSteering;
    //-----------

    /// <summary>
    /// ヨーが範囲を超えたときに横転させるかどうか
    /// </summary>
    public bool  flipRoll;
    /// <summary>
    /// idle中のエンジン音
    /// </summary>
    public AudioClip  idleClip;
    /// <summary>
    /// 走行中のエンジン音
    /// </summary>
    public AudioClip  runningClip;
    private AudioSource roadNoiseSoundSource;
    /// <summary>
    /// エンジン音
    /// </summary>
    private AudioSource engineSoundSource;
    /// <summary>
    /// 四輪に接地していないかどうか
    /// </summary>
    public bool  airborne = false;
    /// <summary>
    /// 衝突したかどうか
    /// </summary>
    public bool  crashed = false;
    /// <summary>
    /// 転落したかどうか
    /// </summary>
    public bool  cliffed = false;
    /// <summary>
    /// 裏返ったかどうか
    /// </summary>
    public bool  flipped = false;
    /// <summary>
    /// The Time.time value after which Update explodes a car that has gone over a cliff. Cliffed
    /// sets it to the current time plus cliffedTimeDisable.
    /// </summary>
    private float timeToDisable;
    /// <summary>
    /// タイヤの回転角度
    /// </summary>
    [System.NonSerialized]
    public float  steeringAngle = 0f;
    /// <summary>
    /// 物理挙動を担っているリジッドボディ
    /// </summary>
    [System.NonSerialized]
    public Rigidbody  rBody;
    /// <summary>
    /// 最後に何かに接触した時の座標
    /// </summary>
    [System.NonSerialized]
    public Vector3  lastContactPoint;
    /// <summary>
    /// 最後の速度
    /// </summary>
    [System.NonSerialized]
    public Vector3  lastvelocity;
    [System.NonSerialized]
    public Transform driverSeat;
    [System.NonSerialized]
    public Transform leftHandIKTarget;
    [System.NonSerialized]
    public Transform rightHandIKTarget;
    /// <summary>
    /// カメラの動きを調整するための目印
    /// </summary>
    [System.NonSerialized]
    public Transform camTarget;
    /// <summary>
    /// コックピットでカメラを置くぐらいの高さ
    /// </summary>
    [System.NonSerialized]
    public Transform cockpitCamPosition;
    /// <summary>
    /// These effect objects are found under Body/FX in Awake. Crash and Explode switch them on and
    /// off.
    /// </summary>
    private GameObject exhaustFX;
    private GameObject engineSmokeFX;
    private ParticleSystem crashFX;
    private GameObject explosionSmokeFX;
    private GameObject explosion;
    private GameObject explosionLight;
    private GameObject windscreen;
    /// <summary>
    /// フロントガラスのコライダー
    /// </summary>
    public GameObject  windscreenCollider;
    /// <summary>
    /// Angular drag as it was in Awake. FixedUpdate restores it while the grounded car is steering,
    /// after the air or yaw-resistance branches have changed it.
    /// </summary>
    private float initAngularDrag;
    /// <summary>
    /// The steering wheel model. Update turns it about its local z axis, and OnEnable finds the
    /// hand anchors under it; Awake has already run by then and set this field.
    /// </summary>
    private Transform steeringWheelRoot;
    /// <summary>
    /// Every Wheel under this object. Airborne expects each one to carry a WheelCollider.
    /// </summary>
    [System.NonSerialized]
    public Wheel[] wheels;
    /// <summary>
    /// Every MeshRenderer under this object. ChangeMeshLayer moves their objects to another layer,
    /// and Explode hides them.
    /// </summary>
    private MeshRenderer[] meshes;
    /// <summary>
    /// Crash disables these animators and also the rotators below.
    /// </summary>
    private Animator[] animators;
    private Rotator[] rotators;
    /// <summary>
    /// ドライバー
    /// </summary>
    [System.NonSerialized]
    public Driver myDriver;
    /// <summary>
    /// ステアリング入力値
    /// </summary>
    private float inputAngle;
    /// <summary>
    /// Local position of the rigidbody's transform taken in Awake. MoveVehicle puts the body back
    /// here under the root.
    /// </summary>
    private Vector3 start_rBodyLocalPosition;
    /// <summary>
    /// Steering direction stored at the end of the previous FixedUpdate. CheckDirectionChange
    /// compares it with the current direction.
    /// </summary>
    private InputManager.SteeringDirection lastSteeringDirection;
    /// <summary>
    /// UIでの表示スケール
    /// </summary>
    [Header("Constraints")]
    public float  UIDisplayScale = 1f;
    /// <summary>
    /// 車のピッチの制約のオンオフ
    /// </summary>
    public bool orientationXConstraint = true;
    /// <summary>
    /// 車のヨーの制約のオンオフ
    /// </summary>
    public bool orientationYConstraint = true;
    /// <summary>
    /// 車の横回転の制約のオンオフ
    /// </summary>
    public bool orientationZConstraint = true;
    /// <summary>
    /// 車のヨーの制約の角度
    /// </summary>
    public float  maxYawRange = 15f;
    /// <summary>
    /// 車のピッチの制約の角度
    /// </summary>
    public float  maxPitchRange = 15f;
    /// <summary>
    /// 車の横回転の制約の角度
    /// </summary>
    public float  maxRollRange = 15f;
    /// <summary>
    /// idle中の音量？
    /// </summary>
    [Header("Sound Settings")]
    public float  idleVolume = 0.25f;
    /// <summary>
    /// 走行中の音量
    /// </summary>
    public float  runningVolume = 0.25f;
    /// <summary>
    /// エンジン音の最小Pitch
    /// </summary>
    public float  engineMinPitch = 0.8f;
    /// <summary>
    /// エンジン音の最大Pitch
    /// </summary>
    public float  engineMaxPitch = 1.2f;
    /// <summary>
    /// 最大ピッチ時の速度
    /// </summary>
    public float  peakPitchVelocity = 24f;
    /// <summary>
    /// 最低ピッチ時の速度
    /// </summary>
    public float  basePitchVelocity = 15f;
    /// <summary>
    /// ピッチの変更のレート？
    /// </summary>
    public float  enginePitchChangeRate = 1f;
    /// <summary>
    /// ステアリングの回転の最大角度
    /// </summary>
    [Header("Physics & Handling")]
    public float  maxSteeringAngle = 15f;
    /// <summary>
    /// ステアリングホイールの回転の倍率
    /// </summary>
    public float  steeringWheelMultiplier = 2f;
    /// <summary>
    /// 開始時の速度
    /// </summary>
    public float  startVelocity = 25f;
    /// <summary>
    /// クラッシュする時に速さの少なくともこれぐらい速さを失う
    /// </summary>
    public float  crashVelocityLossMin = 15f;
    /// <summary>
    /// この速さを下回るとクラッシュする
    /// </summary>
    public float  crashVelocityMin = 15f;
    /// <summary>
    /// 車のモータートルク
    /// </summary>
    public float  motorTorque = 100f;
    /// <summary>
    /// 車の今のモータートルク
    /// </summary>
    public float  currentTorque = 100f;
    /// <summary>
    /// 車の今のブレーキトルク
    /// </summary>
    public float  currentBreakTorque = 100f;
    /// <summary>
    /// モータートルクが削減され始める速さ
    /// </summary>
    public float  maxVelocityCutoff = 5f;
    /// <summary>
    /// 空中での車のピッチ方向のトルク
    /// </summary>
    public float  pitchTorque = 1f;
    /// <summary>
    /// ステアリング入力角で加えられるステアリングの力
    /// </summary>
    public float  steerTorque = 1f;
    /// <summary>
    /// 空中でステアリング角に応じて加える横方向の力
    /// </summary>
    public float  afterTouchForce = 1f;
    /// <summary>
    /// 接地時のダウンフォース
    /// </summary>
    public float  downForce = 1f;
    /// <summary>
    /// 飛んでいる状態のダウンフォース
    /// </summary>
    public float  airborneDownForce = 1f;
    /// <summary>
    /// Size of the impulse torque about the body's forward axis that CheckFlipOver applies to roll
    /// the car over. Its sign follows the side to which the yaw left its range.
    /// </summary>
    public float  flipForce = 75000f;
    /// <summary>
    /// 回転の抵抗
    /// </summary>
    public float  angularInertiaResistence = 5f;
    /// <summary>
    /// 回転の抵抗がかかり始めるヨー角
    /// </summary>
    public float  angularResistenceYawAngle = 15f;
    /// <summary>
    /// Seconds between Cliffed and the point when Update calls Explode.
    /// </summary>
    public float  cliffedTimeDisable = 7f;

    /// <summary>
    /// Children are looked up by fixed paths, and the Body/COM, FX, Sound and SteeringWheelRoot
    /// children must exist. The windscreen mesh and its collider are optional and are checked
    /// first.
    /// </summary>
    void  Awake ()
    {
        rBody = GetComponentInChildren<Rigidbody>();
        rBody.centerOfMass = transform.Find("Body/COM").localPosition;
        start_rBodyLocalPosition = rBody.transform.localPosition;
        exhaustFX = transform.Find("Body/FX/ExhaustFX").gameObject;
        engineSmokeFX = transform.Find("Body/FX/EngineSmokeFX").gameObject;
        crashFX = transform.Find("Body/FX/CrashFX").GetComponent<ParticleSystem>();
        explosion = transform.Find("Body/FX/Explosion").gameObject;
        explosionSmokeFX = transform.Find("Body/FX/ExplosionSmokeFX").gameObject;
        explosionLight = transform.Find("Body/FX/ExplosionLight").gameObject;
        engineSoundSource = transform.Find("Body/Sound/EngineSoundSource").GetComponent<AudioSource>();
        roadNoiseSoundSource = transform.Find("Body/Sound/RoadNoiseSoundSource").GetComponent<AudioSource>();
        roadNoiseSoundSource.gameObject.AddComponent<TimeScalePitch>();
        Transform windscreenTf = transform.Find("Body/Mesh/Glass");
        if(windscreenTf)
        {
            windscreen = windscreenTf.gameObject;
        }
        windscreenTf = transform.Find("Body/Collision/COL_Glass");
        if(windscreenTf)
        {
            windscreenCollider = windscreenTf.gameObject;
        }
        initAngularDrag = rBody.angularDrag;
        wheels = GetComponentsInChildren<Wheel>();
        meshes = GetComponentsInChildren<MeshRenderer>();
        // Each Wheel gets this vehicle and the rigidbody here. Wheel.Update and Wheel.FixedUpdate
        // dereference myVehicle, so this step must happen before they run.
        foreach(Wheel wheel in wheels)
        {
            wheel.parentRigidbody = rBody;
            wheel.myVehicle = this;
        }
        steeringWheelRoot = transform.Find("Body/SteeringWheelRoot").transform;
        animators = GetComponentsInChildren<Animator>();
        rotators = GetComponentsInChildren<Rotator>();
    }

    /// <summary>
    /// ドライバーを生成
    /// </summary>
    void  OnEnable ()
    {
        // The static flag means only the first car enabled while a GameManager exists gets a
        // driver. Later cars keep myDriver null, which the rest of the code treats as a car
        // without a player: idle sound, full brake and no crash checks.
        if(GameManager.playerDriverCreated)
        {
            return;
        }
        // testSteering creates a driver with no GameManager present. The flag is set only when a
        // GameManager exists, so in test runs every enabled car gets its own driver.
        if(GameManager.instance != null || testSteering)
        {
            Transform  driverSeat = transform.Find("Body/DriverPosition");
            Transform  leftHandIKTarget = this.steeringWheelRoot.Find("LeftHandAnchor");
            Transform  rightHandIKTarget = this.steeringWheelRoot.Find("RightHandAnchor");
            // The driver sits under the DriverPosition seat, and its arm IK targets are the hand
            // anchors on the steering wheel. The hands therefore follow the wheel as Update
            // rotates it.
            myDriver = Instantiate(driverPrefab, driverSeat.position, driverSeat.rotation).GetComponent<Driver>();
            myDriver.myVehicle = this;
            myDriver.transform.parent = driverSeat;
            myDriver.leftArmIK.target = leftHandIKTarget;
            myDriver.rightArmIK.target = rightHandIKTarget;
        }
        if(GameManager.instance)
        {
            GameManager.playerDriverCreated = true;
        }
    }

    /// <summary>
    /// meshを全て同じレイヤーにする
    /// </summary>
    /// <param name="layer"></param>
    public void  ChangeMeshLayer ( int layer )
    {
        for(int i = 0; i < this.meshes.Length; i++)
        {
            this.meshes[i].gameObject.layer = layer;
        }
    }

    void  Start ()
    {
        // A driven car starts with the running clip at runningVolume, and any other car with the
        // idle clip at idleVolume. Both start at pitch 1, which EngineSound later moves for a
        // driven car.
        if(myDriver != null)
        {
            this.engineSoundSource.clip = this.runningClip;
            this.engineSoundSource.pitch = 1f;
            this.engineSoundSource.volume = this.runningVolume;
            this.engineSoundSource.Play();
        }
        else
        {
            this.engineSoundSource.clip = this.idleClip;
            this.engineSoundSource.pitch = 1f;
            this.engineSoundSource.volume = this.idleVolume;
            this.engineSoundSource.Play();
        }
    }

    /// <summary>
    /// 車のトランスフォームを変更する
    /// </summary>
    /// <param name="newPosition"></param>
    public void  MoveVehicle ( Vector3 newPosition )
    {
        // After moving the root, the body's local position is reset, so any drift of the physics
        // body away from the root is dropped. Rotation and velocity are left as they are.
        transform.position = newPosition;
        this.rBody.transform.localPosition = this.start_rBodyLocalPosition;
    }

    public void  ShowWindScreen ( bool state )
    {
        // The windscreen exists only if Body/Mesh/Glass was found in Awake.
        if(this.windscreen != null)
        {
            this.windscreen.SetActive(state);
        }
    }

    /// <summary>
    /// 車のデモモードの制御
    /// 車を走らせる
    /// </summary>
    void  AttractModeControl ()
    {
        // Keeps the demo car near worldRoot's z position. Behind it, the car brakes with a sixth
        // of motorTorque while faster than 2, or else pushes forward with an eighth. Ahead of it,
        // the brake is the same and the push goes backward. For example, motorTorque 100 gives a
        // brake of 16.67 or a torque of ±12.5. At exactly equal z neither branch runs, so the
        // previous torques stay.
        if(rBody.transform.position.z < GameManager.instance.worldRoot.position.z)
        {
            if(rBody.velocity.magnitude > 2f)
            {
                currentBreakTorque = motorTorque / 6;
                currentTorque = 0f;
            }
            else
            {
                currentBreakTorque = 0f;
                currentTorque = motorTorque  / 8;
            }
            return;
        }
        else if(rBody.transform.position.z > GameManager.instance.worldRoot.position.z)
        {
            if(rBody.velocity.magnitude > 2f)
            {
                currentBreakTorque = motorTorque / 6;
                currentTorque = 0f;
            }
            else
            {
                currentBreakTorque = 0f;
                currentTorque = -(motorTorque  / 8);
            }
            return;
        }
    }

    /// <summary>
    /// 車が浮いているかどうか
    /// </summary>
    /// <returns></returns>
    bool  Airborne ()
    {
        // The loop returns false as soon as any wheel collider touches the ground. The car
        // therefore counts as airborne only when every wheel is off the ground, and with no wheels
        // at all.
        int i;
        for(i = 0; i < wheels.Length; i++)
        {
            if(wheels[i].GetComponent<WheelCollider>().isGrounded)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 車の回転を制限する
    /// </summary>
    void  ClampRotation ()
    {
        // pitchの制限
        if(orientationXConstraint)
        {
            // Euler angles run from 0 to 360, so a value above 180 is a tilt in the negative
            // direction. With maxPitchRange 15, x = 330 is set to 345 and x = 20 is set to 15.
            // Each clamp also zeroes all angular velocity, not just the clamped axis.
            float  xRot = rBody.transform.eulerAngles.x;
            if(xRot > 180 && xRot < (360 - maxPitchRange))
            {
                rBody.transform.eulerAngles = new Vector3(360 - maxPitchRange, rBody.transform.eulerAngles.y, rBody.transform.eulerAngles.z);
                rBody.angularVelocity = Vector3.zero;
            }
            else if(xRot < 180 && xRot > maxPitchRange)
            {
                rBody.transform.eulerAngles = new Vector3(maxPitchRange, rBody.transform.eulerAngles.y, rBody.transform.eulerAngles.z);
                rBody.angularVelocity = Vector3.zero;
            }
        }
        // yawの制限（回転）
        if(orientationYConstraint)
        {
            // The yaw limit works the same way: with maxYawRange 15, y = 300 becomes 345 and y =
            // 40 becomes 15. CheckFlipOver uses the same limit to decide when to roll the car
            // over.
            float  yRot = rBody.transform.eulerAngles.y;
            if(yRot > 180 && yRot < (360 - maxYawRange))
            {
                rBody.transform.eulerAngles = new Vector3(rBody.transform.eulerAngles.x, 360 - maxYawRange, rBody.transform.eulerAngles.z);
                rBody.angularVelocity = Vector3.zero;
            }
            else if(yRot < 180 && yRot > maxYawRange)
            {
                rBody.transform.eulerAngles = new Vector3(rBody.transform.eulerAngles.x, maxYawRange, rBody.transform.eulerAngles.z);
                rBody.angularVelocity = Vector3.zero;
            }
        }
        // rollの制限
        if(orientationZConstraint)
        {
            float  zRot = rBody.transform.eulerAngles.z;
            if(zRot > 180 && zRot < (360 - maxRollRange))
            {
                rBody.transform.eulerAngles = new Vector3(rBody.transform.eulerAngles.x, rBody.transform.eulerAngles.y, 360 - maxRollRange);
                rBody.angularVelocity = Vector3.zero;
                return;
            }
            else if(zRot < 180 && zRot > maxRollRange)
            {
                rBody.transform.eulerAngles = new Vector3(rBody.transform.eulerAngles.x, rBody.transform.eulerAngles.y, maxRollRange);
                rBody.angularVelocity = Vector3.zero;
                return;
            }
        }
    }

    /// <summary>
    /// 衝突時の処理
    /// </summary>
    public void  Crash ( Vector3 pos, Quaternion rot, bool speedCrash = false, bool flipCrash = false )
    {
        // The crashed flag makes this run only once. Time scaling starts only if the car has not
        // gone over a cliff and screenshot mode is off.
        if(!crashed)
        {
            if(!cliffed)
            {
                if(GameManager.instance.screenshotMode == false)
                {
                    TimeScaleController.instance.timescaling = true;
                }
            }
            crashed = true;
            if(onVehicleCrashed != null)
            {
                onVehicleCrashed();
            }
            AudioManager.instance.PlayOutro();
            // A flip crash ejects the driver with false and adds to GameData.carFlips, while every
            // other crash ejects with true. myDriver must not be null here.
            if(flipCrash)
            {
                myDriver.Eject(false);
                GameData.carFlips++;
            }
            else
            {
                myDriver.Eject(true);
            }
            engineSoundSource.Stop();
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.Crash, true, false, rBody.transform);
            // Callers that pass speedCrash also pass zero and identity, so the crash effect stays
            // at its local origin. Without speedCrash, pos and rot are world-space values.
            if(speedCrash)
            {
                crashFX.transform.localPosition = pos;
                crashFX.transform.localRotation = rot;
            }
            else
            {
                crashFX.transform.position = pos;
                crashFX.transform.rotation = rot;
            }
            FXManager.instance.CreateFX(FXManager.FXType.Spark, crashFX.transform.position, crashFX.transform.rotation);
            exhaustFX.SetActive(false);
            engineSmokeFX.SetActive(true);
            crashFX.Play();
            foreach(Animator animator in animators)
            {
                animator.enabled = false;
            }
            foreach(Rotator rotator in rotators)
            {
                rotator.enabled = false;
            }
        }
    }

    /// <summary>
    /// Crashes the car once its speed drops below crashVelocityMin, and only for a driven, non-test
    /// car after the game has started; otherwise it records the current velocity. For example, with
    /// crashVelocityMin 15 a speed of 14.9 calls Crash(zero, identity, true). Update calls this
    /// every frame, so the car must stay fast from the moment the game starts.
    /// </summary>
    public void  CheckCrash ()
    {
        // クラッシュ時の制御
        if(crashed || testSteering || myDriver == null || !GameManager.gameStarted)
        {
            return;
        }
        else
        {
            if(rBody.velocity.magnitude < crashVelocityMin)
            {
                Crash(Vector3.zero, Quaternion.identity, true);
            }
            else
            {
                lastvelocity = rBody.velocity;
            }
        }
    }

    /// <summary>
    /// エンジンの音の制御
    /// 飛行中
    /// </summary>
    void  EngineSound ()
    {
        // While grounded, the pitch maps speed linearly from basePitchVelocity to
        // peakPitchVelocity onto the range engineMinPitch to engineMaxPitch, and is then clamped.
        // With the defaults, speed 19.5 gives 0.8 + 4.5 × 0.4 / 9 = 1.0; speed 15 or below gives
        // 0.8, and 24 or above gives 1.2. In the air the pitch drops to the minimum.
        float  pitch = 1f;
        if(airborne)
        {
            pitch = engineMinPitch;
        }
        else
        {
            pitch = engineMinPitch + (rBody.velocity.magnitude - basePitchVelocity) * ( engineMaxPitch - engineMinPitch ) / ( peakPitchVelocity - basePitchVelocity );
        }
        pitch = Mathf.Clamp(pitch, engineMinPitch, engineMaxPitch);
        // When time is stopped the pitch is set to 0. Otherwise the target is scaled by timeScale
        // and approached by Lerp at enginePitchChangeRate × deltaTime, so slow motion lowers the
        // pitch.
        if(Time.timeScale == 0f)
        {
            engineSoundSource.pitch = 0f;
        }
        else
        {
            engineSoundSource.pitch = Mathf.Lerp(engineSoundSource.pitch, pitch * Time.timeScale, enginePitchChangeRate * Time.deltaTime);
        }
    }

    /// <summary>
    /// 落ちた時
    /// </summary>
    public void  Cliffed ()
    {
        // Each call restarts the explosion timer. Once cliffed is set, Update and FixedUpdate stop
        // steering and driving the car.
        AudioManager.instance.PlayOutro();
        this.timeToDisable = Time.time + this.cliffedTimeDisable;
        this.cliffed = true;
        if(onVehicleCliffed != null)
        {
            onVehicleCliffed();
        }
    }

    /// <summary>
    /// 裏返る
    /// </summary>
    void  CheckFlipOver ()
    {
        // This only acts when flipRoll is set and the car is grounded and not yet crashed. If the
        // yaw leaves ±maxYawRange, for example yaw 340 with a range of 15, the car's center of
        // mass, drag and angular drag are lowered. A roll impulse is then applied: negative
        // forward torque when the yaw is past 180, positive below it. After that the car crashes
        // as a flip and flipped is set.
        if(this.flipRoll && !this.airborne && !this.crashed)
        {
            float  yRot = this.rBody.transform.eulerAngles.y;
            if(yRot > 180 && yRot < (360 - this.maxYawRange))
            {
                this.rBody.centerOfMass = new Vector3(0f, 0f, 0.1f);
                this.rBody.drag = 0.1f;
                this.rBody.angularDrag = 0.05f;
                this.rBody.AddRelativeTorque(-(Vector3.forward * this.flipForce), ForceMode.Impulse);
                Crash(Vector3.zero, Quaternion.identity, true, true);
                this.flipped = true;
                return;
            }
            else if(yRot < 180 && yRot > this.maxYawRange)
            {
                this.rBody.centerOfMass = new Vector3(0f, 0f, 0.1f);
                this.rBody.drag = 0.1f;
                this.rBody.angularDrag = 0.05f;
                this.rBody.AddRelativeTorque(Vector3.forward * this.flipForce, ForceMode.Impulse);
                Crash(Vector3.zero, Quaternion.identity, true, true);
                this.flipped = true;
                return;
            }
        }
    }

    /// <summary>
    /// Startボタンを押した後の制御
    /// </summary>
    public void  GameStarted ()
    {
        // Switches to the running clip and volume and starts the road noise. The pitch is left at
        // its current value.
        this.engineSoundSource.clip = this.runningClip;
        engineSoundSource.volume = runningVolume;
        engineSoundSource.Play();
        this.roadNoiseSoundSource.Play();
    }

    /// <summary>
    /// 爆発する
    /// </summary>
    void  Explode ()
    {
        // The driver is ejected only if no crash has already done it. Making the body kinematic
        // stops physics and also makes Update's isKinematic test fail, so a cliffed car explodes
        // only once.
        if(!this.crashed)
        {
            this.myDriver.Eject(true);
        }
        this.rBody.isKinematic = true;
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.DistantExplosion, false);
        this.roadNoiseSoundSource.Stop();
        this.engineSoundSource.Stop();
        this.exhaustFX.SetActive(false);
        this.explosion.SetActive(true);
        this.explosionSmokeFX.SetActive(true);
        this.engineSmokeFX.SetActive(false);
        this.explosionLight.SetActive(true);
        foreach(MeshRenderer meshRenderer in this.meshes)
        {
            meshRenderer.enabled = false;
        }
    }

    /// <summary>
    /// モデルのトランスフォームの制御
    /// </summary>
    void  Update ()
    {
        // Steering input maps linearly onto ±maxSteeringAngle. For example, input -0.5 with a
        // maximum of 15 gives -7.5 degrees, and the wheel model then turns to 15 degrees on z with
        // multiplier 2.
        this.inputAngle = InputManager.steeringInputValue;
        this.steeringAngle = this.maxSteeringAngle * this.inputAngle;
        if(this.inputAngle < 0)
        {
            this.steeringAngle = -(-this.maxSteeringAngle * this.inputAngle);
        }
        this.steeringWheelRoot.localEulerAngles = new Vector3(this.steeringWheelRoot.localEulerAngles.x, 0, -(this.steeringAngle * this.steeringWheelMultiplier));
        // A car with no driver, or in test steering, only holds a brake torque of 1000 here. Wheel
        // also brakes driverless cars by itself.
        if(myDriver == null || testSteering)
        {
            this.currentBreakTorque = 1000f;
            return;
        }
        // In intro mode AttractModeControl takes over, and all crash, sound and torque handling
        // below is skipped.
        if(GameManager.introMode)
        {
            AttractModeControl();
            return;
        }
        if(this.cliffed && Time.time > this.timeToDisable && !this.rBody.isKinematic)
        {
            Explode();
        }
        // Road noise plays at 0.35 on the ground, is muted in the air, and stops after a crash.
        if(this.crashed)
        {
            this.roadNoiseSoundSource.Stop();
        }
        else if(!this.airborne)
        {
            this.roadNoiseSoundSource.volume = 0.35f;
        }
        else if(this.airborne)
        {
            this.roadNoiseSoundSource.volume = 0f;
        }
        // After a crash or a fall off a cliff, no further control is applied.
        if(this.cliffed || this.crashed)
        {
            return;
        }
        // CheckCrash runs before airborne is updated, and currentTorque is full only on the ground
        // below maxVelocityCutoff. With a cutoff of 5, a speed of 4 gives motorTorque and a speed
        // of 6 gives 0.
        CheckCrash();
        this.airborne = Airborne();
        EngineSound();
        if(this.rBody.velocity.magnitude < this.maxVelocityCutoff && this.airborne == false)
        {
            this.currentTorque = this.motorTorque;
        }
        else
        {
            this.currentTorque = 0f;
        }
        ClampRotation();
    }

    /// <summary>
    /// When the steering direction differs from the one stored at the end of the last FixedUpdate,
    /// angular velocity is cut to a third, which damps spin when the steering reverses. It is
    /// called only while grounded.
    /// </summary>
    public void  CheckDirectionChange ()
    {
        if(this.lastSteeringDirection != InputManager.instance.steerDirection)
        {
            this.rBody.angularVelocity = this.rBody.angularVelocity * 0.33f;
        }
    }

    /// <summary>
    /// 物理の制御
    /// 車の動きの制御（回転、挙動）
    /// </summary>
    void  FixedUpdate ()
    {
        // Nothing happens before the game starts or for a car without a driver.
        if(!GameManager.gameStarted || myDriver == null)
        {
            return;
        }
        // The flip check runs before the exit for crashed cars, but CheckFlipOver itself skips any
        // car that has already crashed.
        if(!this.flipped)
        {
            CheckFlipOver();
        }
        if(this.cliffed || this.crashed || this.flipped)
        {
            return;
        }
        this.lastvelocity = this.rBody.velocity;
        if(!this.airborne)
        {    
            CheckDirectionChange();
        }
        // Steering torque about the body's up axis is proportional to the raw input, so it turns
        // the car both on the ground and in the air.
        this.rBody.AddRelativeTorque(new Vector3(0, this.steerTorque, 0) * this.inputAngle);
        // Above maxVelocityCutoff a linear drag of 0.1 applies; at or below it there is none.
        if(this.rBody.velocity.magnitude > this.maxVelocityCutoff)
        {
            this.rBody.drag = 0.1f;
        }
        else
        {
            this.rBody.drag = 0.0f;
        }
        // In the air: angular drag becomes 2, extra downward force is added, and a world-x force
        // proportional to steeringAngle lets the player nudge the car sideways.
        if(this.airborne && !this.flipped)
        {
            this.rBody.angularDrag = 2f;
            this.rBody.AddForce(new Vector3(0, -this.airborneDownForce, 0));
            this.rBody.AddForce(new Vector3(this.afterTouchForce * this.steeringAngle, 0, 0));
            // This pitch correction works on the local x angle. Values in [0,15) or (180,360) get
            // negative pitch torque, and values in [15,90) get positive torque. For example, 10
            // gets -pitchTorque, 40 gets +pitchTorque, and 120 gets none.
            if((rBody.transform.localEulerAngles.x >= 0f && rBody.transform.localEulerAngles.x < 15f)
                || (rBody.transform.localEulerAngles.x > 180f && rBody.transform.localEulerAngles.x < 360f))
            {
                this.rBody.AddRelativeTorque(new Vector3(-this.pitchTorque, 0f, 0f));
            }
            else if(rBody.transform.localEulerAngles.x >= 15f)
            {
                if(rBody.transform.localEulerAngles.x < 90)
                {
                    this.rBody.AddRelativeTorque(new Vector3(this.pitchTorque, 0f, 0));
                }
                
            }
        }
        else
        {
            // On the ground, downforce is added. While steering, the initial angular drag is
            // restored. With no steering and yaw past angularResistenceYawAngle (for example 30
            // with a limit of 15), angular drag rises to angularInertiaResistence. Inside the
            // range the drag stays at whatever it already was.
            this.rBody.AddForce(new Vector3(0, -this.downForce, 0));
            if(this.steeringAngle != 0f)
            {
                this.rBody.angularDrag = this.initAngularDrag;
            }
            else
            {
                float  yRot = this.rBody.transform.eulerAngles.y;
                if(yRot > 180 && yRot < (360 - this.angularResistenceYawAngle))
                {
                    this.rBody.angularDrag = this.angularInertiaResistence;
                }
                else if(yRot < 180 && yRot > this.angularResistenceYawAngle)
                {
                    this.rBody.angularDrag = this.angularInertiaResistence;
                }
            }
        }
        // Stored at the end of the step, so the next CheckDirectionChange compares against this
        // frame's direction.
        this.lastSteeringDirection = InputManager.instance.steerDirection;
    }
}
