/*
 * Drives whole runs in the host with typed commands and fixed 1/30 s frames, and checks the
 * cutscene, distance, crashes, pickups, traffic, crows and tunnels, road building, props, slow
 * motion and steering; the rule parser, sequence producer and object pool are also tested on their
 * own. Drive relaunches, points the world builder's private random source and road sequence at one
 * seeded System.Random and seeds Unity's Random too, so objects found by name appear in the same
 * places every time. Contacts are faked with the host's hit and contact commands between named
 * objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RunTests
{
	/// <summary>
	/// One host frame at 30 frames per second.
	/// </summary>
	const float Frame = 1f / 30f;

	/// <summary>
	/// Read on each use, so it follows the current game manager's vehicle.
	/// </summary>
	static Vehicle Car { get { return GameManager.instance.playerVehicle; } }

	/// <summary>A launch whose road and dice follow the seed, driven past the first run's cutscene.</summary>
	static string Drive(int seed)
	{
		string dir = Harness.Launch();
		const BindingFlags f = BindingFlags.NonPublic | BindingFlags.Instance;
		var rng = new System.Random(seed);
		// The world builder and the sequence share this one instance, so the road depends on the
		// seed and on the order in which their draws take from it.
		typeof(WorldBuilder).GetField("rng", f).SetValue(WorldBuilder.instance, rng);
		((SequenceProducer)typeof(WorldBuilder).GetField("sequence", f).GetValue(WorldBuilder.instance)).Reset("Level", rng);
		UnityEngine.Random.InitState(seed);
		// 4.5 s carries a first run past its cutscene and into driving.
		Harness.Run("click StartButton", "wait 4.5");
		return dir;
	}

	static bool Playing(string clip)
	{
		// Only sources playing right now with a clip of that name count.
		return Object.FindObjectsOfType<AudioSource>().Any(s => s.clip && s.clip.name == clip && s.isPlaying);
	}

	[Fact]
	public void FirstRunPlaysTheCutsceneThenDrivesOffAndLaterRunsStartAtOnceWithMusic()
	{
		Harness.Launch();
		Harness.Run("click StartButton", "wait 1");
		// One second into the first run the cutscene is on: no game, distance label or camera rig
		// yet.
		Assert.False(GameManager.gameStarted);
		Assert.Null(GameObject.Find("Distance"));
		Assert.Null(GameObject.Find("CameraRig(Clone)"));
		Harness.Run("wait 3.5");
		Assert.True(GameManager.gameStarted);
		Assert.Equal(HUDManager.Screen.Game, Harness.Screen);
		Assert.NotNull(GameObject.Find("Distance"));
		Assert.NotNull(GameObject.Find("CameraRig(Clone)"));
		Assert.True(WorldBuilder.instance.enabled);
		// The car drives off forward: faster than 20 along z and already past -2000.
		Assert.True(Car.rBody.velocity.z > 20f && Car.rBody.position.z > -2000f);

		// After a restart the start button begins the game at once, with music.
		Harness.Run("click Pause", "click Restart", "wait 1", "click StartButton");
		Assert.True(GameManager.gameStarted);
		Assert.Equal(HUDManager.Screen.Game, Harness.Screen);
		Assert.NotNull(GameObject.Find("CameraRig(Clone)"));
		Assert.True(Playing("Music"));
	}

	[Fact]
	public void DistanceLabelShowsTheDistanceTravelled()
	{
		Drive(1);
		Harness.Run("wait 1");
		float d1 = GameData.travelledDistance;
		Harness.Run("wait 1");
		float d2 = GameData.travelledDistance;
		// One second covers 20 to 35 units.
		Assert.InRange(d2 - d1, 20f, 35f);
		// The label shows whole units and may trail the value by up to 2 or lead it by 0.5.
		Assert.InRange(int.Parse(Harness.Label("Distance")), d2 - 2f, d2 + 0.5f);
	}

	[Fact]
	public void TrafficHitCrashesWithSoundFxSlowMotionAndThrowsTheDriver()
	{
		Drive(15);
		VehicleTraffic traffic = GameObject.Find("TrafficCar(Clone)").GetComponent<VehicleTraffic>();
		// hit fakes a contact between the car's body collider and the named object.
		Harness.Run("hit COL_Body TrafficCar(Clone)");
		Assert.Equal(HUDManager.Screen.Crashed, Harness.Screen);
		Assert.True(Car.crashed && traffic.crashed);
		Assert.True(Playing("Crash"));
		Assert.True(Car.transform.Find("Body/FX/CrashFX").GetComponent<ParticleSystem>().isPlaying);
		Assert.NotNull(GameObject.Find("SparkFX(Clone)"));
		// An unparented driver has been thrown from the car.
		Assert.Null(Car.myDriver.transform.parent);
		Harness.Run("wait 1");
		Assert.True(Time.timeScale < 1f);
		Assert.True(GameData.thrownDistance > 1f);
		string label = Harness.Label("DriverDistance");
		Assert.StartsWith("+", label);
		// The label is a plus sign and the thrown distance in whole units.
		Assert.InRange(int.Parse(label.Substring(1)), GameData.thrownDistance - 2f, GameData.thrownDistance + 0.5f);
	}

	[Fact]
	public void CliffShowsCrashedThenTheVehicleExplodesAndThrowsTheDriver()
	{
		Drive(13);
		Transform camXForm = GameObject.Find("CrashCamZone").transform.Find("CamXForm");
		// Entering the zone stores its CamXForm position for the crash camera before the car goes
		// over the edge.
		Harness.Run("hit COL_Body CrashCamZone", "hit COL_Body CliffEdge");
		Assert.True(CrashCamZone.inCrashCamZone);
		Assert.Equal(camXForm.position, CrashCamZone.crashCamPos);
		Assert.True(Car.cliffed);
		Assert.Equal(HUDManager.Screen.Crashed, Harness.Screen);
		Harness.Run("wait 6.5");
		// 6.5 s after the cliff the driver still sits in the car; one second later the car has
		// exploded, turned kinematic and thrown the driver.
		Assert.NotNull(Car.myDriver.transform.parent);
		Harness.Run("wait 1");
		Assert.True(Car.transform.Find("Body/FX/Explosion").gameObject.activeSelf);
		Assert.True(Car.rBody.isKinematic);
		Assert.Null(Car.myDriver.transform.parent);
		Harness.Run("click EndButton");
		Assert.Equal(HUDManager.Screen.GameOver, Harness.Screen);
	}

	[Fact]
	public void ThrownDriverAtRestGetsStarsThenGameOverSavesTheBest()
	{
		string dir = Drive(15);
		Harness.Run("hit COL_Body TrafficCar(Clone)");
		// The travelled distance at the crash is what game over should save as best.
		float best = GameData.travelledDistance;
		GameObject[] faces = Car.myDriver.faces;
		GameObject face = faces.Single(f => f.activeSelf);
		Harness.Run("wait 0.5");
		// The body's velocity just before landing, used for the spark check.
		Vector3 flying = Car.myDriver.mainBody.velocity;
		Harness.Run("hit Hips Road");
		Assert.True(faces[(int)Driver.FaceExpression.Wince].activeSelf);
		// The sparks carry half the body's speed, axis by axis.
		Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), fx =>
		{
			ParticleSystem.VelocityOverLifetimeModule v = fx.velocityOverLifetime;
			return Vector3.Distance(new Vector3(v.x.constantMax, v.y.constantMax, v.z.constantMax), flying * 0.5f) < 1e-4f;
		});
		// The dizzy stars appear one frame after the landing.
		Assert.Null(GameObject.Find("DizzyStars(Clone)"));
		Host.Frame(Frame);
		Assert.NotNull(GameObject.Find("DizzyStars(Clone)"));
		Assert.Equal(HUDManager.Screen.Crashed, Harness.Screen);
		// Frames run until game over, capped at 5 s; it must come 3 to 3.1 s after the landing.
		float rest = Time.time;
		while (Harness.Screen != HUDManager.Screen.GameOver && Time.time - rest < 5f)
			Host.Frame(Frame);
		Assert.InRange(Time.time - rest, 3f, 3.1f);
		// The face shown before the crash is back.
		Assert.True(face.activeSelf);
		Assert.Equal("Best: " + best.ToString("F0"), Harness.Label("BestDistance"));
		// Relaunching on the same save folder reads the saved best back.
		Harness.Launch(dir);
		Assert.Equal(best, GameData.GetTravelledDistanceMax(), 2);
	}

	[Fact]
	public void CoinHitCollectsItAndRaisesTheCoinLabel()
	{
		Drive(1);
		GameObject coin = GameObject.Find("Coin(Clone)");
		Harness.Run("hit COL_Body Coin(Clone)");
		// The coin is hidden and counted, the label shows 1, and the effect and sound play.
		Assert.False(coin.activeSelf);
		Assert.Equal(1, GameData.coinsCollected);
		Assert.Equal("1", Harness.Label("Coin/Text"));
		Assert.NotNull(GameObject.Find("CoinCollectFX(Clone)"));
		Assert.True(Playing("CoinPickup"));
	}

	[Fact]
	public void ShieldGivesGodModeThatBreaksTreesAndNoNewShieldWithin1000m()
	{
		Drive(15);
		// Two more seconds with seed 15 put a tree and a shield on the road.
		Harness.Run("wait 2");
		GameObject tree = GameObject.Find("Tree");
		Harness.Run("hit COL_Body Tree");
		// Without the shield the tree stands.
		Assert.True(tree.activeSelf);
		Harness.Run("hit COL_Body Shield(Clone)");
		Assert.True(GameManager.instance.godMode);
		// The next shield is allowed only 1000 units past the distance at pickup.
		Assert.Equal(GameData.travelledDistance + 1000f, GameManager.nextShieldDistanceAllowed);
		Assert.NotNull(GameObject.Find("HUD/GameScreen/Root/Shield"));
		// The tree is turned so the check below shows its sparks ignore its rotation.
		tree.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		Harness.Run("hit COL_Body Tree");
		Assert.False(tree.activeSelf);
		// Its sparks stand upright where it stood, however it was turned.
		Vector3 fxPoint = tree.transform.Find("FXPoint").position;
		Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), fx => fx.transform.position == fxPoint && Vector3.Angle(fx.transform.forward, Vector3.forward) < 0.01f);
		Assert.Equal(1, GameData.treesHit);
		Harness.Run("wait 5");
		// Five seconds in, the meter is near half full; after 10.1 s in all the shield has ended
		// and left no Shield object.
		Assert.InRange(GameObject.Find("Shield/Image").GetComponent<UnityEngine.UI.Image>().fillAmount, 0.4f, 0.6f);
		Harness.Run("wait 5.1");
		Assert.False(GameManager.instance.godMode);
		Assert.Null(GameObject.Find("HUD/GameScreen/Root/Shield"));
		Assert.Empty(Object.FindObjectsOfType<Shield>());
	}

	[Fact]
	public void TrafficSpawnsPooledCarsFromEitherSideUpToItsMaximumAndEndTriggersReturnThem()
	{
		Drive(15);
		TrafficSpawner spawner = Object.FindObjectOfType<TrafficSpawner>();
		Vector3 left = spawner.transform.Find("LeftSideStartPosition").position, right = spawner.transform.Find("RightSideStartPosition").position;
		// Over 150 frames (5 s) the counter matches the cars under the spawner, one or two of
		// them, each exactly on a start point.
		for (int i = 0; i < 150; ++i)
		{
			VehicleTraffic[] cars = spawner.GetComponentsInChildren<VehicleTraffic>();
			Assert.Equal(spawner.activeVehicles, cars.Length);
			Assert.InRange(cars.Length, 1, 2);
			Assert.All(cars, c => Assert.True(c.transform.position == left || c.transform.position == right));
			Host.Frame(Frame);
		}
		// Hitting StopTraffic halts spawning, as the count staying 0 below shows.
		Harness.Run("hit COL_Body StopTraffic", "wait 3.1");
		GameObject end = spawner.transform.Find("LeftSideStartPosition/EndTrigger").gameObject;
		foreach (VehicleTraffic car in spawner.GetComponentsInChildren<VehicleTraffic>())
			Host.Contact(car.gameObject, end);
		Assert.Equal(0, spawner.activeVehicles);
		Assert.Empty(spawner.GetComponentsInChildren<VehicleTraffic>());
		Harness.Run("wait 4");
		Assert.Equal(0, spawner.activeVehicles);
	}

	[Fact]
	public void CrowsFlyAndReturnTeleportsMoveTheCarAndTriggersShowLights()
	{
		Drive(22);
		Harness.Run("hit COL_Body CrowTrigger0", "hit COL_Body CrowTrigger1");
		// The trigger hides its mesh once hit.
		Assert.False(GameObject.Find("CrowTrigger0").transform.Find("Mesh").gameObject.activeSelf);
		Crow[] crows = Object.FindObjectsOfType<Crow>();
		Assert.Equal(3, crows.Length);
		float z = crows[0].transform.position.z;
		Harness.Run("wait 1");
		// The crows fly forward, over 2 units in one second.
		Assert.True(crows[0].transform.position.z > z + 2f);
		Harness.Run("wait 4.2");
		// After 5.2 s the crows are inactive, which FindObjectsOfType skips, and back under their
		// spawner.
		Assert.Empty(Object.FindObjectsOfType<Crow>());
		Assert.All(crows, c => Assert.Equal("CrowSpawner", c.transform.parent.name));

		Assert.Null(GameObject.Find("TunnelLights"));
		Harness.Run("hit COL_Body TunnelLightsTrigger");
		// The lights exist only after their trigger is hit.
		Assert.NotNull(GameObject.Find("TunnelLights"));
		Vector3 exit = GameObject.Find("TunnelExit").transform.position;
		Harness.Run("hit COL_Body TunnelEnd");
		// TunnelEnd moves the car's rigidbody onto the exit's position.
		Assert.Equal(exit, Car.rBody.position);
	}

	[Fact]
	public void CrashSlowMotionRampsDownHoldsAndRampsBackUp()
	{
		Drive(15);
		Harness.Run("hit COL_Body TrafficCar(Clone)", "wait 0.75");
		// Ramping down, then a hold at 0.25, then ramping up, then 1 with timescaling off; the
		// waits add up from the hit.
		Assert.InRange(Time.timeScale, 0.58f, 0.67f);
		Harness.Run("wait 1");
		Assert.Equal(0.25f, Time.timeScale);
		Harness.Run("wait 2.6");
		Assert.Equal(0.25f, Time.timeScale);
		Harness.Run("wait 0.9");
		Assert.InRange(Time.timeScale, 0.58f, 0.67f);
		Harness.Run("wait 1");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(TimeScaleController.instance.timescaling);
	}

	[Fact]
	public void RulesParseSkipsCommentsAndReadsWeightsRangesAndReversedNames()
	{
		Harness.Clean();
		var rules = new GenerationRules();
		// Rule names start a line, productions are tab-indented, # starts a comment even after a
		// tab, %w sets a weight (default 1), :n or :a-b a count, and a leading dash stays part of
		// the symbol; CRLF endings are read.
		rules.Parse("# roads\r\nRoad\r\n\t# inner\r\n\t%3 A:2-4 -B\r\n#\tout\r\n\t%0.5 -C:3\r\n\tD\r\n\r\nB\r\n\tE\r\n", "test");
		Assert.True(rules.TryGetRule("Road", out ProductionRule road));
		// Comment lines make no rule.
		Assert.False(rules.TryGetRule("# roads", out _));
		Assert.Equal(new[] { 3f, 0.5f, 1f }, road.probabilities);
		Assert.Equal(4.5f, road.probabilityTotal);
		var first = road.productions[0].Select(s => (s.symbol, s.min, s.max));
		// A symbol without a count is used exactly once.
		Assert.Equal(new[] { ("A", 2, 4), ("-B", 1, 1) }, first);
		Assert.Equal(("-C", 3, 3), (road.productions[1][0].symbol, road.productions[1][0].min, road.productions[1][0].max));
		// Terminals are symbols that name no rule: -B is one even though B has a rule.
		Assert.Equal(new[] { "-B", "-C", "A", "D", "E" }, rules.GetTerminalSymbols().OrderBy(s => s, System.StringComparer.Ordinal));
		// GetProduction picks by weight share: 3/4.5 ≈ 0.667 and 3.5/4.5 ≈ 0.778 split the range,
		// so 0.66 picks the first, 0.67 and 0.77 the second, 0.78 and 0.999 the third.
		int[] picks = new[] { 0f, 0.66f, 0.67f, 0.77f, 0.78f, 0.999f }.Select(v => System.Array.IndexOf(road.productions, road.GetProduction(v))).ToArray();
		Assert.Equal(new[] { 0, 0, 1, 1, 2, 2 }, picks);
	}

	[Fact]
	public void SequenceProducerExpandsNestedRulesWithEveryCountOfARange()
	{
		Harness.Clean();
		var rules = new GenerationRules();
		// Top gives two x, two Mid and a y; each Mid gives zero to two z, then w.
		rules.Parse("Top\n\tx:2 Mid:2 y\n\nMid\n\tz:0-2 w\n", "test");
		var runs = new HashSet<int>();
		for (int seed = 0; seed < 30; ++seed)
		{
			var producer = new SequenceProducer(rules, "Top", new System.Random(seed));
			string s, text = "";
			while ((s = producer.GetNextSymbol()) != null)
				text += s;
			Assert.Matches("^xx(z{0,2})w(z{0,2})wy$", text);
			// The z count before each w; over 30 seeds each of 0, 1 and 2 must occur.
			foreach (string run in text.Split('w').Take(2))
				runs.Add(run.Count(c => c == 'z'));
			// Once exhausted it keeps answering null; Reset starts over from the start symbol.
			Assert.Null(producer.GetNextSymbol());
			producer.Reset("Top", new System.Random(seed));
			Assert.Equal("x", producer.GetNextSymbol());
		}
		Assert.Equal(new[] { 0, 1, 2 }, runs.OrderBy(n => n));
		// An unknown start symbol yields nothing.
		Assert.Null(new SequenceProducer(rules, "Nowhere", new System.Random(1)).GetNextSymbol());
	}

	[Fact]
	public void RoadFromTheRulesIsLaidEndToEndAheadAndRecycledBehindOnePerFrameWithItsProps()
	{
		Drive(1);
		Transform sectionPool = GameObject.Find("Section_Pool").transform, propPool = GameObject.Find("Prop_Pool").transform;
		int recycled = 0, reversed = 0;
		// 360 frames, 12 s of driving.
		for (int frame = 0; frame < 360; ++frame)
		{
			var live = new List<WorldSection>();
			WorldBuilder.instance.ForEachActiveSection(live.Add);
			for (int i = 1; i < live.Count; ++i)
			{
				WorldSection s = live[i];
				// Each section starts within 1 cm of where the previous one ends, faces 0 or 180
				// degrees as its reversed flag says, and still runs forward in z.
				Assert.True((s.GetStartPoint().position - live[i - 1].GetEndPoint().position).magnitude < 0.01f);
				Assert.Equal(s.reversed ? 180f : 0f, s.transform.eulerAngles.y, 2);
				Assert.True(s.GetEndPoint().position.z > s.GetStartPoint().position.z);
				reversed += s.reversed ? 1 : 0;
			}
			WorldSection head = live[0];
			// The head's props are taken before the frame so they can be checked once it is
			// recycled.
			Transform[] props = head.GetComponentsInChildren<RandomPropField>().SelectMany(f => f.transform.Cast<Transform>()).ToArray();
			Host.Frame(Frame);
			WorldSection next = null;
			// next is the first active section after the frame.
			WorldBuilder.instance.ForEachActiveSection(s => next = next ?? s);
			if (next == head)
				continue;
			++recycled;
			// At most one section is recycled per frame: the second becomes the head, links are
			// cut both ways, and the old head goes inactive into the pool once the driver is past
			// minDistanceFromStart beyond its end.
			Assert.Same(live[1], next);
			Assert.Null(next.previous);
			Assert.Null(head.next);
			Assert.False(head.gameObject.activeSelf);
			Assert.Same(sectionPool, head.transform.parent);
			Assert.True(Car.myDriver.mainBody.position.z - head.GetEndPoint().position.z > WorldBuilder.instance.minDistanceFromStart);
			// Its props return to the prop pool, inactive.
			Assert.All(props, p => Assert.True(p.parent == propPool && !p.gameObject.activeSelf));
		}
		Assert.True(recycled >= 3 && reversed > 0);

		string[] names = GenerationRules.FromResource("rules").GetTerminalSymbols();
		var sections = new List<WorldSection>();
		WorldBuilder.instance.ForEachActiveSection(sections.Add);
		float z = Car.myDriver.mainBody.position.z;
		// Each live section is a terminal of the rules, its name prefixed with a dash when
		// reversed.
		Assert.All(sections, s => Assert.Contains((s.reversed ? "-" : "") + s.name, names));
		// The road reaches at least 139 units ahead of the driver, and the first section ends no
		// more than 122 behind.
		Assert.True(sections.Last().GetEndPoint().position.z - z >= 139f);
		Assert.True(z - sections[0].GetEndPoint().position.z <= 122f);
		Assert.Contains(sections, s => s.GetComponentsInChildren<RandomPropField>().Any(p => p.transform.childCount > 0));
		// A spot that scales its prop at random leaves its own scale alone.
		RandomProp[] scaling = sections.SelectMany(s => s.GetComponentsInChildren<RandomProp>()).Where(p => p.randomScale).ToArray();
		Assert.NotEmpty(scaling);
		// A random-scale spot scales its prop within its range and keeps its own scale at one.
		Assert.All(scaling, spot =>
		{
			Assert.Equal(Vector3.one, spot.transform.localScale);
			Assert.All(spot.transform.Cast<Transform>(), prop => Assert.InRange(prop.localScale.x, spot.minScale, spot.maxScale));
		});
	}

	[Fact]
	public void PropFieldsKeepPropsOfOneKindOffNeighbouringCellsAcrossRowsAndSections()
	{
		Drive(3);
		int pairs = 0;
		for (int check = 0; check < 5; ++check)
		{
			var props = new List<(string axiom, Vector3 at)>();
			WorldBuilder.instance.ForEachActiveSection(s =>
			{
				foreach (RandomPropField field in s.GetComponentsInChildren<RandomPropField>())
					props.AddRange(field.transform.Cast<Transform>().Select(p => (field.axiom, p.position)));
			});
			// Props of one kind closer than 2.5 in z and 10 in x must be over 3.9 apart in x; each
			// pair is counted from both ends.
			foreach (var a in props)
				foreach (var b in props)
					if (a.at != b.at && a.axiom == b.axiom && Mathf.Abs(a.at.z - b.at.z) < 2.5f && Mathf.Abs(a.at.x - b.at.x) < 10f)
					{
						++pairs;
						Assert.True(Mathf.Abs(a.at.x - b.at.x) > 3.9f, a.axiom + " props at " + a.at + " and " + b.at);
					}
			// Five checks 3 s apart; more than 10 pairs proves the rule was really exercised.
			Harness.Run("wait 3");
		}
		Assert.True(pairs > 10);

		// Fields on a grid of 4 keep their props on that grid, inside their areas.
		Harness.Launch();
		// Set on the prefabs and on the pooled sections before starting, so every section built
		// uses a grid of 4.
		foreach (RandomPropField field in Resources.LoadAll<GameObject>("Sections").Append(GameObject.Find("Section_Pool")).SelectMany(s => s.GetComponentsInChildren<RandomPropField>(true)))
			field.gridSize = 4;
		Harness.Run("click StartButton", "wait 4.5");
		int placed = 0;
		WorldBuilder.instance.ForEachActiveSection(s =>
		{
			foreach (BoxCollider area in s.GetComponentsInChildren<RandomPropField>().Select(f => f.GetComponent<BoxCollider>()).Where(a => a != null))
				foreach (Transform prop in area.transform)
				{
					// Props sit 1 unit in from the area's corner and then every 4: with min.x at
					// 10, a prop at 19 gives cell 2.
					Vector3 cell = (prop.position - area.bounds.min - new Vector3(1f, 0f, 1f)) / 4f;
					Assert.Equal(Mathf.Round(cell.x), cell.x, 3);
					Assert.Equal(Mathf.Round(cell.z), cell.z, 3);
					Assert.True(cell.x * 4f < area.bounds.size.x && cell.z * 4f < area.bounds.size.z);
					++placed;
				}
		});
		Assert.True(placed > 3);
	}

	[Fact]
	public void ObjectPoolHandsOutPrewarmedAndReleasedCopiesByName()
	{
		Harness.Clean();
		// Host.Prefab makes prefabs named A and B.
		GameObject a = Host.Prefab(() => new GameObject("A")), b = Host.Prefab(() => new GameObject("B"));
		ObjectPool pool = new GameObject("Pool").AddComponent<ObjectPool>();
		// Prewarming makes one copy of each, kept under the pool.
		pool.Init(new[] { a, b }, true);
		Assert.Equal(2, pool.transform.childCount);
		// Two distinct A copies come out inactive, unparented and named like the prefab.
		GameObject a1 = pool.GetObject("A"), a2 = pool.GetObject("A");
		Assert.Equal("A", a2.name);
		Assert.NotSame(a1, a2);
		Assert.False(a1.activeSelf || a2.activeSelf);
		Assert.Null(a1.transform.parent);
		a2.SetActive(true);
		// Releasing deactivates the copy and moves it under the pool, and the next request returns
		// it.
		pool.ReleaseObject(a2);
		Assert.False(a2.activeSelf);
		Assert.Same(pool.transform, a2.transform.parent);
		Assert.Same(a2, pool.GetObject("A"));
		// Indexes follow the order given to Init; an unknown name gives null.
		Assert.Equal(1, pool.GetObjectIndex("B"));
		Assert.Null(pool.GetObject("C"));
	}

	[Fact]
	public void SlowMotionClockStopsInPhotoModeAndTheSlowButtonTakesOver()
	{
		Drive(15);
		// After Slow is pressed twice in photo mode and photo mode is left, time runs at 1 and the
		// controller is idle.
		Harness.Run("hit COL_Body TrafficCar(Clone)", "wait 0.5", "click Screenshot", "click Slow", "wait 0.3", "click Slow", "click ScreenshotScreen/Back", "wait 0.1");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(TimeScaleController.instance.timescaling);

		// Slow motion is started directly; photo mode two seconds later stops time, and leaving it
		// resumes the 0.25 hold.
		TimeScaleController.instance.TimeScale();
		Harness.Run("wait 2", "click Screenshot", "wait 1");
		Assert.Equal(0f, Time.timeScale);
		Harness.Run("click ScreenshotScreen/Back", "wait 0.1");
		Assert.Equal(0.25f, Time.timeScale);
		// The hold's clock paused during photo mode, so 0.25 lasts 2.3 s more and normal speed is
		// back within 1.7 s after that.
		Harness.Run("wait 2.3");
		Assert.Equal(0.25f, Time.timeScale);
		Harness.Run("wait 1.7");
		Assert.Equal(1f, Time.timeScale);
	}

	static int FixedSteps(float seconds)
	{
		// fixedTime advances one fixedDeltaTime per step, and rounding absorbs the float error.
		float start = Time.fixedTime;
		Host.Step(seconds);
		return Mathf.RoundToInt((Time.fixedTime - start) / Time.fixedDeltaTime);
	}

	[Fact]
	public void SteeringRampsBySensitivityEachFixedStepTurnsTheWheelsAndStraightensToZero()
	{
		Harness.Launch();
		Harness.Run("touch 100 900", "wait 0.2", "untouch");
		// Touching on the start screen steers nothing.
		Assert.Equal(0f, InputManager.steeringInputValue);
		Harness.Run("click StartButton", "wait 4.5", "touch 100 900");
		// Each fixed step moves the input by sensitivity × fixedDeltaTime, e.g. 0.1 with a
		// sensitivity of 5 and steps of 0.02.
		float ramp = InputManager.instance.steeringSensitivity * Time.fixedDeltaTime;
		int n = FixedSteps(0.1f);
		Assert.Equal(-n * ramp, InputManager.steeringInputValue, 4);
		FixedSteps(0.5f);
		// The input is clamped at -1 and the wheels sit at the full negative angle.
		Assert.Equal(-1f, InputManager.steeringInputValue);
		Assert.Equal(-Car.maxSteeringAngle, Car.steeringAngle);
		Harness.Run("touch 540 900");
		n = FixedSteps(0.1f);
		// Touching at x 540 steers the other way, rising from -1 by the same ramp.
		Assert.Equal(n * ramp - 1f, InputManager.steeringInputValue, 4);
		FixedSteps(1f);
		Assert.Equal(1f, InputManager.steeringInputValue);
		Harness.Run("untouch", "wait 0.03");
		// 0.03 s after release the value is still 1.
		Assert.Equal(1f, InputManager.steeringInputValue);
		n = FixedSteps(0.1f);
		// Released, it returns by straightenRate × fixedDeltaTime per step and settles at exactly
		// 0 with no direction.
		Assert.Equal(1f - n * InputManager.instance.straightenRate * Time.fixedDeltaTime, InputManager.steeringInputValue, 4);
		FixedSteps(0.3f);
		Assert.Equal(0f, InputManager.steeringInputValue);
		Assert.Equal(InputManager.SteeringDirection.None, InputManager.instance.steerDirection);
		Assert.Equal(0f, Car.steeringAngle);
		// steer 1 sets the wheels to the full positive angle.
		Harness.Run("steer 1", "wait 0.1");
		Assert.Equal(Car.maxSteeringAngle, Car.steeringAngle);
	}
}
