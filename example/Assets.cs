// The game's prefabs and assets, made as bare object trees (art is blank: empty objects, empty clips).
// Register() makes them all and files the Resources ones ("VehicleSet", "Sections/<name>", "Props/<name>").
// Public statics, for the scene builders to wire: DriverPrefab, CameraRigPrefab, IntroPrefab, UIVehiclePrefab,
//   CrowPrefab (for the CrowSpawner's pool), ScoreMarkerPrefab, FXPrefabs (FXManager.prefabs, by FXType),
//   MusicClip, OutroClip, SoundEffects (AudioManager's, a clip per SoundType).
// The store's catalogue gets the locked vehicles' product ids and prices.
// Sections run along +z from StartPoint (0,0,0) to EndPoint (0,0,length); the road is 12 wide at x=0.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Assets
{
	public static GameObject[] FXPrefabs;
	public static GameObject DriverPrefab, CameraRigPrefab, IntroPrefab, UIVehiclePrefab, CrowPrefab, ScoreMarkerPrefab;
	public static AudioClip MusicClip, OutroClip;
	public static AudioManager.SoundEffect[] SoundEffects;

	static VehicleInfoSet vehicleSet;
	static GameObject[] trafficPrefabs;
	static GameObject dizzyStarsPrefab, coinPrefab, shieldPrefab;
	static AudioClip engineIdle, engineRunning, roadNoise, trafficEngine, horn;

	public static void Register()
	{
		engineIdle = Clip("EngineIdle");
		engineRunning = Clip("EngineRunning");
		roadNoise = Clip("RoadNoise");
		trafficEngine = Clip("TrafficEngine");
		horn = Clip("Horn");
		MusicClip = Clip("Music");
		OutroClip = Clip("Outro");
		SoundEffects = new AudioManager.SoundEffect[(int)AudioManager.SoundType.ShieldPickupOff];
		for (int i = 0; i < SoundEffects.Length; ++i)
		{
			AudioManager.SoundType type = (AudioManager.SoundType)(i + 1);
			SoundEffects[i] = new AudioManager.SoundEffect { type = type, clip = Clip(type.ToString()) };
		}

		FXPrefabs = new GameObject[] { null, Effect("SparkFX"), Effect("CoinCollectFX") };

		dizzyStarsPrefab = Host.Prefab(() =>
		{
			GameObject root = Node(null, "DizzyStars");
			root.AddComponent<AudioSource>();
			root.AddComponent<TimeScalePitch>();
			root.AddComponent<DizzyStars>();
			return root;
		});
		DriverPrefab = Host.Prefab(BuildDriver);
		GameObject[] vehiclePrefabs = new[]
		{
			BuildVehicle("Hatchback", 25f, 30f, 15f, false, 1f),
			BuildVehicle("Rally", 28f, 34f, 16f, false, 1f),
			BuildVehicle("Pickup", 24f, 28f, 14f, false, 0.85f),
			BuildVehicle("Van", 22f, 26f, 13f, true, 0.8f),
			BuildVehicle("Kart", 22f, 27f, 12f, false, 1.4f),
		};
		if (vehicleSet != null)
		{
			// A set left from an earlier registration would otherwise stay VehicleInfoSet.instance.
			Object.DestroyImmediate(vehicleSet);
		}
		vehicleSet = ScriptableObject.CreateInstance<VehicleInfoSet>();
		vehicleSet.name = "VehicleSet";
		vehicleSet.data = new[]
		{
			Info("vehicle_hatchback", "hatchback", false, "Hatchback", vehiclePrefabs[0]),
			Info("vehicle_rally", "hatchback", false, "Rally Hatchback", vehiclePrefabs[1]),
			Info("vehicle_pickup", "pickup", false, "Pickup", vehiclePrefabs[2]),
			Info("vehicle_van", "van", false, "Camper Van", vehiclePrefabs[3]),
			Info("vehicle_kart", "kart", true, "Go-Kart", vehiclePrefabs[4]),
		};
		// As when Unity loads the asset: OnEnable runs with the data in place and builds the lookups.
		typeof(VehicleInfoSet).GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(vehicleSet, null);
		Host.RegisterResource("VehicleSet", vehicleSet);
		// The store sells the locked ones; the first is everyone's from the start.
		StandIns.Java.PlayBilling.SetCatalogue(new Dictionary<string, string>
		{
			{ "vehicle_rally", "$0.99" }, { "vehicle_pickup", "$0.99" }, { "vehicle_van", "$1.99" }, { "vehicle_kart", "$2.99" },
		});

		CameraRigPrefab = Host.Prefab(BuildCameraRig);
		GameObject introRoadPrefab = Host.Prefab(() =>
		{
			GameObject root = Node(null, "IntroRoad");
			Node(root, "EndPoint", 0f, 0f, 40f);
			return root;
		});
		IntroPrefab = Host.Prefab(() =>
		{
			GameObject root = Node(null, "Intro");
			IntroController intro = root.AddComponent<IntroController>();
			intro.roadSectionprefab = introRoadPrefab;
			intro.roadTranslateSpeed = 20f;
			// Nothing lies under the car here to push it against: a downward kick would only sink it.
			intro.vehicleVibrationScale = 0f;
			return root;
		});
		UIVehiclePrefab = Host.Prefab(() =>
		{
			GameObject root = Node(null, "UIVehicle");
			Shape(Node(root, "VehicleRoot"), "CarCrate").SetActive(false);
			return root;
		});

		coinPrefab = Host.Prefab(() =>
		{
			GameObject root = Node(null, "Coin");
			root.AddComponent<SphereCollider>().isTrigger = true;
			root.AddComponent<DraranorCoin>();
			return root;
		});
		shieldPrefab = Host.Prefab(() =>
		{
			GameObject root = Node(null, "Shield");
			SphereCollider area = root.AddComponent<SphereCollider>();
			area.isTrigger = true;
			area.radius = 1.2f;
			root.AddComponent<Shield>();
			OscillatingMover bob = Shape(root, "Mesh").AddComponent<OscillatingMover>();
			bob.useLocalSpace = true;
			bob.height = 0.5f;
			bob.posOffset = new Vector3(0f, 0.5f, 0f);
			// The spawner shows it only when a shield is allowed.
			root.SetActive(false);
			return root;
		});
		trafficPrefabs = new[] { BuildTraffic("TrafficCar", 4f, 1200f, 15f), BuildTraffic("TrafficTruck", 7f, 3000f, 12f) };
		CrowPrefab = Host.Prefab(() =>
		{
			GameObject root = Node(null, "Crow");
			root.AddComponent<AudioSource>();
			root.AddComponent<Crow>().flightSpeed = 6f;
			return root;
		});
		ScoreMarkerPrefab = Host.Prefab(() =>
		{
			GameObject root = Node(null, "ScoreMarker");
			root.AddComponent<ScoreMarker>().layerMask = LayerMask.GetMask("Ground");
			Node(Node(Node(root, "Canvas"), "UserMarker"), "Text").AddComponent<Text>();
			Node(root, "GroundLine").AddComponent<LineRenderer>();
			return root;
		});

		FileUnder("Props",
			Breakable("Tree", "Destructible", true, 1f),
			Breakable("BigTree", "Destructible", true, 1.6f),
			Breakable("Bush", "DestructibleSmall", false, 0.7f),
			Breakable("Sign", "Destructible", false, 1f),
			Solid("Rock", "Ground", false),
			Solid("Barrel", "DestructibleSmall", true));
		FileUnder("Sections",
			Section("Straight", 40f, root =>
			{
				Field(root, "Trees", -24f, 0f, 0, 1);
				BoxField(root, "Roadside", 20f, 40f);
				Spot(root, "Sign", 8f, 20f);
				Coins(root, 0f, 10f, 3, 10f);
			}),
			Section("Curve", 30f, root =>
			{
				BoxField(root, "Trees", -20f, 30f);
				BoxField(root, "Roadside", 20f, 30f);
				RandomProp boulder = Spot(root, "Boulder", -9f, 15f);
				boulder.randomScale = true;
				boulder.minScale = 0.8f;
				boulder.maxScale = 1.5f;
				Coins(root, 2f, 15f, 1, 0f);
			}),
			Section("Traffic", 50f, BuildCrossing),
			Section("Crows", 40f, BuildCrows),
			Section("Ramp", 20f, root =>
			{
				BoxField(root, "Trees", -20f, 20f);
				BoxField(root, "Trees", 20f, 20f);
				Show(root, "Cheer", 2f, 10f);
				Coins(root, 0f, 5f, 2, 10f);
			}),
			Section("Tunnel", 60f, root =>
			{
				Show(root, "TunnelLights", 1f, 30f);
				GameObject exit = Node(root, "TunnelExit", 0f, 1.1f, 60f);
				Trigger(root, "TunnelEnd", 0f, 58f, new Vector3(12f, 6f, 2f)).AddComponent<Teleport>().refPoint = exit.transform;
				Coins(root, 0f, 15f, 3, 15f);
			}),
			Section("Cliff", 40f, root =>
			{
				Trigger(root, "CliffEdge", -16f, 20f, new Vector3(8f, 20f, 40f)).AddComponent<CliffCamZone>();
				GameObject zone = Trigger(root, "CrashCamZone", 0f, 20f, new Vector3(30f, 20f, 40f));
				zone.AddComponent<CrashCamZone>();
				Node(zone, "CamXForm", -12f, 8f, -10f);
				Field(root, "Trees", 14f, 0f, 0, 1);
			}));
	}

	/// <summary>Files the assets as Resources under the folder, by name.</summary>
	static void FileUnder(string folder, params GameObject[] assets)
	{
		foreach (GameObject asset in assets)
		{
			Host.RegisterResource(folder + "/" + asset.name, asset);
		}
	}

	/// <summary>A blank clip of one second.</summary>
	static AudioClip Clip(string name)
	{
		return AudioClip.Create(name, 44100, 1, 44100, false);
	}

	public static GameObject Node(GameObject parent, string name, float x = 0f, float y = 0f, float z = 0f)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent.transform, false);
		}
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static GameObject Shape(GameObject parent, string name, float x = 0f, float y = 0f, float z = 0f)
	{
		GameObject go = Node(parent, name, x, y, z);
		go.AddComponent<MeshRenderer>();
		return go;
	}

	static ParticleSystem Particles(GameObject parent, string name, bool active = true)
	{
		GameObject go = Node(parent, name);
		go.SetActive(active);
		return go.AddComponent<ParticleSystem>();
	}

	static AudioSource Source(GameObject parent, string name, AudioClip clip)
	{
		AudioSource source = Node(parent, name).AddComponent<AudioSource>();
		source.clip = clip;
		source.loop = true;
		return source;
	}

	static GameObject Trigger(GameObject parent, string name, float x, float z, Vector3 size)
	{
		GameObject go = Node(parent, name, x, size.y / 2f, z);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = true;
		return go;
	}

	static void SetLayer(GameObject go, string layer)
	{
		go.layer = LayerMask.NameToLayer(layer);
		foreach (Transform child in go.transform)
		{
			SetLayer(child.gameObject, layer);
		}
	}

	static GameObject Effect(string name)
	{
		return Host.Prefab(() => Particles(null, name).gameObject);
	}

	static VehicleInfo Info(string id, string group, bool premium, string label, GameObject prefab)
	{
		VehicleInfo info = ScriptableObject.CreateInstance<VehicleInfo>();
		info.name = label;
		info.id = id;
		info.groupId = group;
		info.premium = premium;
		info.label = label;
		info.prefab = prefab;
		return info;
	}

	/// <summary>
	/// The player's vehicle: the Body carries the Rigidbody, its first child COL_Body the "Player"
	/// collider; the rear wheels drive it up to its top speed, where the drag of Vehicle takes over.
	/// </summary>
	static GameObject BuildVehicle(string name, float startSpeed, float topSpeed, float crashSpeed, bool flipRoll, float uiScale)
	{
		return Host.Prefab(() =>
		{
			GameObject root = Node(null, name);
			Vehicle vehicle = root.AddComponent<Vehicle>();
			GameObject body = Node(root, "Body", 0f, 0.6f, 0f);
			Rigidbody rBody = body.AddComponent<Rigidbody>();
			rBody.mass = 1000f;
			rBody.angularDrag = 3f;
			// GameManager frees the player's; the shop's and the UI's copies stay put.
			rBody.isKinematic = true;
			body.AddComponent<CollisionManager>();
			// The "Player" collider sits right under the body, which a Teleport moves as its parent.
			GameObject hull = Node(body, "COL_Body");
			hull.AddComponent<BoxCollider>().size = new Vector3(1.8f, 1.2f, 4f);
			body.tag = hull.tag = "Player";
			Node(body, "COM", 0f, -0.4f, 0.2f);
			GameObject mesh = Shape(body, "Mesh");
			Shape(mesh, "Glass", 0f, 0.5f, 0.6f);
			Shape(mesh, "Fan", 0f, 0f, 1.8f).AddComponent<Rotator>().zRotationSpeed = 720;
			Node(Node(body, "Collision"), "COL_Glass", 0f, 0.5f, 0.6f);

			GameObject fx = Node(body, "FX");
			Particles(fx, "ExhaustFX");
			Particles(fx, "EngineSmokeFX", false);
			Particles(fx, "CrashFX");
			Particles(fx, "Explosion", false);
			Particles(fx, "ExplosionSmokeFX", false);
			Node(fx, "ExplosionLight").SetActive(false);
			ParticleSystem shieldFX = Particles(fx, "ShieldFX");
			ShieldFXController shield = shieldFX.gameObject.AddComponent<ShieldFXController>();
			shield.fx = shieldFX;
			shield.mesh = Shape(shieldFX.gameObject, "ShieldMesh");
			shield.mesh.transform.localScale = Vector3.one * 3f;
			shield.mesh.SetActive(false);

			GameObject sound = Node(body, "Sound");
			Source(sound, "EngineSoundSource", engineIdle);
			Source(sound, "RoadNoiseSoundSource", roadNoise);

			GameObject steering = Node(body, "SteeringWheelRoot", -0.35f, 0.35f, 0.3f);
			Node(steering, "LeftHandAnchor", -0.18f);
			Node(steering, "RightHandAnchor", 0.18f);
			Node(body, "DriverPosition", -0.35f, -0.1f, -0.2f);
			Node(body, "CamTarget", 0f, 1f, 0f);
			Node(body, "CockpitCameraPosition", -0.35f, 0.6f, -0.2f);

			GameObject wheels = Node(body, "Wheels");
			for (int i = 0; i < 4; ++i)
			{
				bool front = i < 2, left = i % 2 == 0;
				GameObject go = Node(wheels, (front ? "Front" : "Rear") + (left ? "Left" : "Right"), left ? -0.8f : 0.8f, -0.3f, front ? 1.3f : -1.3f);
				go.AddComponent<WheelCollider>().radius = 0.35f;
				Wheel wheel = go.AddComponent<Wheel>();
				wheel.steeringWheel = front;
				wheel.driveWheel = !front;
				Shape(go, "Mesh");
				Particles(go, "DustFX");
			}

			vehicle.driverPrefab = DriverPrefab;
			vehicle.idleClip = engineIdle;
			vehicle.runningClip = engineRunning;
			vehicle.flipRoll = flipRoll;
			vehicle.maxYawRange = flipRoll ? 20f : 15f;
			vehicle.UIDisplayScale = uiScale;
			vehicle.startVelocity = startSpeed;
			vehicle.maxVelocityCutoff = topSpeed;
			vehicle.crashVelocityMin = crashSpeed;
			vehicle.crashVelocityLossMin = crashSpeed;
			vehicle.maxSteeringAngle = 20f;
			vehicle.motorTorque = 1500f;
			vehicle.currentTorque = 0f;
			vehicle.currentBreakTorque = 0f;
			vehicle.steerTorque = 1500f;
			// Nothing to press the wheels onto here: a down force would only sink the car.
			vehicle.downForce = 0f;
			vehicle.airborneDownForce = 0f;
			SetLayer(root, "Vehicle");
			return root;
		});
	}

	/// <summary>
	/// The driver: one body (the hips) carries the head, face and arms; Driver keeps it kinematic
	/// while seated, and its drag brings the thrown body to rest.
	/// </summary>
	static GameObject BuildDriver()
	{
		GameObject root = Node(null, "Driver");
		root.AddComponent<Animator>();
		Driver driver = root.AddComponent<Driver>();
		GameObject hips = Node(root, "Hips", 0f, 0.3f, 0f);
		Rigidbody body = hips.AddComponent<Rigidbody>();
		body.mass = 70f;
		body.drag = 1f;
		hips.AddComponent<CapsuleCollider>().radius = 0.25f;
		ImpactEffect impact = hips.AddComponent<ImpactEffect>();
		impact.fxType = FXManager.FXType.Spark;
		impact.soundType = AudioManager.SoundType.NONE;
		impact.impactMagnitude = 3f;
		impact.inheritVelocity = true;
		impact.inheritVelocityScale = 0.5f;
		GameObject head = Node(hips, "Head", 0f, 0.7f, 0f);
		head.AddComponent<SphereCollider>().radius = 0.15f;
		driver.faces = new[] { Shape(head, "FaceNormal"), Shape(head, "FaceShock"), Shape(head, "FaceWince") };
		driver.leftArmIK = Shape(hips, "LeftArm", -0.2f, 0.55f, 0f).AddComponent<Lookat>();
		driver.rightArmIK = Shape(hips, "RightArm", 0.2f, 0.55f, 0f).AddComponent<Lookat>();
		driver.mainBody = body;
		driver.driversHead = head.transform;
		driver.dizzyStarsPrefab = dizzyStarsPrefab;
		SetLayer(root, "Driver");
		return root;
	}

	/// <summary>
	/// The camera rig that GameManager makes at the start: the driving camera first (CameraManager
	/// takes the first Camera below it), the crash camera (it hides itself on Awake) and the cockpit
	/// camera, hidden until the cockpit view is chosen.
	/// </summary>
	static GameObject BuildCameraRig()
	{
		GameObject root = Node(null, "CameraRig");
		CameraManager manager = root.AddComponent<CameraManager>();
		GameObject main = Node(root, "MainCamera");
		main.tag = "MainCamera";
		main.AddComponent<Camera>();
		CameraNoise noise = main.AddComponent<CameraNoise>();
		noise.heightScale = 0.15f;
		noise.widthScale = 0.1f;
		noise.yfrequency = 0.6f;
		noise.xfrequency = 0.4f;
		noise.horizontalNoise = true;

		GameObject crash = Node(root, "CrashCam");
		crash.AddComponent<Camera>();
		CrashCam crashCam = crash.AddComponent<CrashCam>();
		crashCam.myManager = manager;
		crashCam.groundMask = LayerMask.GetMask("Ground");
		crashCam.lineOfSightmask = LayerMask.GetMask("Ground", "Destructible");

		GameObject cockpit = Node(root, "CockpitCam");
		cockpit.AddComponent<Camera>().fieldOfView = 70f;
		cockpit.AddComponent<Lookat>();
		cockpit.AddComponent<DynamicFOV>();
		cockpit.SetActive(false);

		manager.crashCam = crash;
		manager.cockpitCam = cockpit;
		manager.stateSettings = new[]
		{
			View(CameraManager.CameraState.Grounded, 60f, 50f, 9f, 7f, 3.5f, 2.5f, true),
			View(CameraManager.CameraState.Airborne, 65f, 55f, 11f, 9f, 4.5f, 3.5f, true),
			View(CameraManager.CameraState.Crashed, 60f, 50f, 12f, 10f, 5f, 4f, true),
			View(CameraManager.CameraState.CliffZone, 55f, 45f, 14f, 12f, 6f, 5f, false),
		};
		return root;
	}

	static CameraSettings View(CameraManager.CameraState state, float portraitFOV, float landscapeFOV, float portraitDistance,
		float landscapeDistance, float portraitHeight, float landscapeHeight, bool track)
	{
		return new CameraSettings
		{
			state = state,
			portraitFOV = portraitFOV,
			landscapeFOV = landscapeFOV,
			portraitDistance = portraitDistance,
			landscapeDistance = landscapeDistance,
			portraitHeight = portraitHeight,
			landscapeHeight = landscapeHeight,
			doTrack = track,
		};
	}

	/// <summary>
	/// A traffic car: all four wheels push it with the force that holds its start speed against
	/// the body's drag.
	/// </summary>
	static GameObject BuildTraffic(string name, float length, float mass, float speed)
	{
		return Host.Prefab(() =>
		{
			GameObject root = Node(null, name);
			VehicleTraffic traffic = root.AddComponent<VehicleTraffic>();
			traffic.hornSound = horn;
			traffic.startVelocity = speed;
			traffic.brakeTorque = 500f;
			GameObject body = Node(root, "Body", 0f, 0.7f, 0f);
			Rigidbody rBody = body.AddComponent<Rigidbody>();
			rBody.mass = mass;
			rBody.drag = 0.1f;
			traffic.motorTorque = speed * rBody.drag * mass / 4f;
			body.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, length);
			Node(body, "COM", 0f, -0.4f, 0f);
			Shape(body, "Mesh");
			Source(body, "EngineSound", trafficEngine);
			GameObject wheels = Node(body, "Wheels");
			for (int i = 0; i < 4; ++i)
			{
				GameObject go = Node(wheels, "Wheel" + i, i % 2 == 0 ? -0.9f : 0.9f, -0.35f, (i < 2 ? 0.35f : -0.35f) * length);
				go.AddComponent<WheelCollider>().radius = 0.4f;
				go.AddComponent<WheelTraffic>();
				Shape(go, "Mesh");
			}
			SetLayer(root, "Vehicle_Traffic");
			return root;
		});
	}

	/// <summary>A prop that breaks when hit (trees only in god mode), with sparks where it stood.</summary>
	static GameObject Breakable(string name, string layer, bool tree, float scale)
	{
		return Host.Prefab(() =>
		{
			GameObject root = Node(null, name);
			root.transform.localScale = Vector3.one * scale;
			root.AddComponent<CapsuleCollider>().isTrigger = true;
			DestructibleProp prop = root.AddComponent<DestructibleProp>();
			prop.isTree = tree;
			prop.requiresGodeMode = layer == "Destructible";
			GameObject at = Node(root, "FXPoint", 0f, 1f, 0f);
			prop.effects = new[]
			{
				new EffectsSet { effect = FXManager.FXType.Spark, sound = tree ? AudioManager.SoundType.NONE : AudioManager.SoundType.Crash, location = at.transform },
			};
			SetLayer(root, layer);
			return root;
		});
	}

	/// <summary>A solid prop; a loose one has a sleeping body that the player passes through after a first knock.</summary>
	static GameObject Solid(string name, string layer, bool loose)
	{
		return Host.Prefab(() =>
		{
			GameObject root = Node(null, name);
			root.AddComponent<BoxCollider>();
			if (loose)
			{
				root.AddComponent<Rigidbody>().mass = 50f;
				root.AddComponent<DisableCollisionWithOther>();
			}
			SetLayer(root, layer);
			return root;
		});
	}

	/// <summary>A section with nothing beside the road: its points and the Road, 12 wide, on the Ground layer.</summary>
	public static GameObject BareSection(string name, float length)
	{
		GameObject root = Node(null, name);
		Node(root, "StartPoint");
		Node(root, "EndPoint", 0f, 0f, length);
		GameObject road = Shape(root, "Road", 0f, -0.5f, length / 2f);
		road.transform.localScale = new Vector3(12f, 1f, length);
		road.AddComponent<BoxCollider>();
		SetLayer(road, "Ground");
		// Last, so that in a scene its Awake finds the points.
		root.AddComponent<WorldSection>();
		return root;
	}

	static GameObject Section(string name, float length, System.Action<GameObject> fill)
	{
		return Host.Prefab(() =>
		{
			GameObject root = BareSection(name, length);
			fill(root);
			return root;
		});
	}

	/// <summary>A prop field laid from its own position, one row every 2 along the section.</summary>
	static void Field(GameObject section, string axiom, float x, float z, int min, int max)
	{
		RandomPropField field = Node(section, axiom + "Field", x, 0f, z).AddComponent<RandomPropField>();
		field.axiom = axiom;
		field.min = min;
		field.max = max;
	}

	/// <summary>A prop field over a box 12 wide beside the road, centred on the section (so it stays in place when reversed).</summary>
	static void BoxField(GameObject section, string axiom, float x, float length)
	{
		// The area is the box's bounds, which follow the object's scale.
		GameObject go = Trigger(section, axiom + "Area", x, length / 2f, Vector3.one);
		go.transform.localScale = new Vector3(12f, 4f, length - 4f);
		RandomPropField field = go.AddComponent<RandomPropField>();
		field.axiom = axiom;
		field.max = 1;
	}

	static RandomProp Spot(GameObject section, string axiom, float x, float z)
	{
		RandomProp spot = Node(section, axiom + "Spot", x, 0f, z).AddComponent<RandomProp>();
		spot.axiom = axiom;
		spot.snapToGround = true;
		spot.LayerGround = LayerMask.GetMask("Ground");
		return spot;
	}

	static void Coins(GameObject section, float x, float z, int count, float spacing)
	{
		for (int i = 0; i < count; ++i)
		{
			GameObject spawner = Shape(section, "CoinSpawner" + i, x, 1f, z + i * spacing);
			DraranorCoinSpawner coins = spawner.AddComponent<DraranorCoinSpawner>();
			coins.draranorCoin = coinPrefab;
			coins.shield = shieldPrefab;
		}
	}

	/// <summary>Lights hidden on each enable and shown once the player reaches the trigger.</summary>
	static void Show(GameObject section, string name, float triggerZ, float z)
	{
		GameObject lights = Node(section, name, 0f, 5f, z);
		TriggerEnable trigger = Trigger(section, name + "Trigger", 0f, triggerZ, new Vector3(12f, 6f, 2f)).AddComponent<TriggerEnable>();
		trigger.disableOnStart = true;
		trigger.objectsToEnable = new[] { lights };
	}

	/// <summary>Cross traffic from either side; a trigger past the crossing stops the spawner.</summary>
	static void BuildCrossing(GameObject root)
	{
		GameObject spawnerGo = Node(root, "TrafficSpawner", 0f, 0f, 25f);
		GameObject left = Node(spawnerGo, "LeftSideStartPosition", -40f, 0f, -2f);
		left.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
		GameObject right = Node(spawnerGo, "RightSideStartPosition", 40f, 0f, 2f);
		right.transform.localRotation = Quaternion.Euler(0f, -90f, 0f);
		// Each end trigger lies just behind a start, where the cars from the other side end.
		foreach (GameObject side in new[] { left, right })
		{
			Trigger(side, "EndTrigger", 0f, -6f, new Vector3(10f, 4f, 2f)).AddComponent<TrafficEndTrigger>();
		}
		Node(spawnerGo, "Vehicles");
		TrafficSpawner spawner = spawnerGo.AddComponent<TrafficSpawner>();
		spawner.vehiclePrefabs = trafficPrefabs;
		spawner.maxActiveVehicles = 2;
		spawner.minSpawnDelay = 1.5f;
		spawner.maxSpawnDelay = 3f;
		MessageTrigger stop = Trigger(root, "StopTraffic", 0f, 45f, new Vector3(12f, 6f, 2f)).AddComponent<MessageTrigger>();
		stop.message = "StopSpawning";
		stop.targets = new[] { spawnerGo };
		Field(root, "Trees", -24f, 0f, 0, 1);
		Coins(root, 0f, 10f, 1, 0f);
	}

	/// <summary>A crow on the left that flies up when passed, and a pair on the right that fly together.</summary>
	static void BuildCrows(GameObject root)
	{
		for (int i = 0; i < 2; ++i)
		{
			GameObject go = Trigger(root, "CrowTrigger" + i, i == 0 ? -6f : 6f, 12f + 16f * i, new Vector3(10f, 4f, 4f));
			Shape(go, "Mesh");
			CrowTrigger trigger = go.AddComponent<CrowTrigger>();
			trigger.spawnPoints = new Transform[i + 1];
			for (int k = 0; k <= i; ++k)
			{
				trigger.spawnPoints[k] = Node(root, "CrowSpawn" + i + k, (i == 0 ? -6f : 6f) + k * 2f, 1f, 12f + 16f * i).transform;
			}
		}
		Field(root, "Trees", -24f, 0f, 0, 1);
		Field(root, "Roadside", 14f, 0f, 0, 1);
		Coins(root, 0f, 20f, 2, 8f);
	}
}
