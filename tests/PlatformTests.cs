using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using StandIns.Java;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using File = System.IO.File;

public class PlatformTests
{
	/// <summary>The Play Store's billing service with a purchase screen that answers as told, an owned purchase and a record of consumed tokens.</summary>
	class Store : PlayBilling
	{
		public Func<Intent> pay;
		/// <summary>
		/// Purchase JSON appended to every getPurchases answer together with a fixed signature;
		/// null appends nothing.
		/// </summary>
		public string owned;
		/// <summary>
		/// Raised with Interlocked only after each answer is built, so a test waiting on a count
		/// knows that answer already exists, even when a worker thread made the call.
		/// </summary>
		public int skuQueries, purchaseQueries;
		/// <summary>
		/// Purchase tokens in the order consumePurchase received them, each added under a lock.
		/// </summary>
		public readonly List<string> consumed = new List<string>();

		public override Bundle getSkuDetails(int apiVersion, string packageName, string type, Bundle skusBundle)
		{
			Bundle details = base.getSkuDetails(apiVersion, packageName, type, skusBundle);
			Interlocked.Increment(ref skuQueries);
			return details;
		}

		public override int Pay(Intent buyIntent, out Intent data)
		{
			if (pay == null)
				return base.Pay(buyIntent, out data);
			data = pay();
			return Activity.RESULT_OK;
		}

		public override Bundle getPurchases(int apiVersion, string packageName, string type, string continuationToken)
		{
			Bundle owns = base.getPurchases(apiVersion, packageName, type, continuationToken);
			if (owned != null)
			{
				// The two lists pair by index: a purchase's data and its signature must sit at the
				// same position.
				owns.getStringArrayList("INAPP_PURCHASE_DATA_LIST").add(owned);
				owns.getStringArrayList("INAPP_DATA_SIGNATURE_LIST").add("c2lnbmVk");
			}
			Interlocked.Increment(ref purchaseQueries);
			return owns;
		}

		public override int consumePurchase(int apiVersion, string packageName, string purchaseToken)
		{
			lock (consumed)
				consumed.Add(purchaseToken);
			return base.consumePurchase(apiVersion, packageName, purchaseToken);
		}
	}

	/// <summary>
	/// xUnit builds a new instance for each test, so these recordings and the store start empty
	/// every time.
	/// </summary>
	List<string> log = new List<string>();
	List<string> events = new List<string>();
	Store store = new Store();

	/// <summary>A launch whose stand-in output and store transaction updates are recorded, on the recording store.
	/// The billing worker that the launch queued is done before the test goes on.</summary>
	void Launch()
	{
		Harness.Launch();
		Host.Settle();
		// Hooked in after Host.Settle, so only lines written from here on are recorded; the lock
		// covers lines arriving from other threads.
		Host.Log = line => { lock (log) log.Add(line); };
		// Each update is kept as product and state, e.g. "vehicle_van Failed", and tests compare
		// the list in order.
		Global.TransactionUpdateEvent += (product, state) => events.Add(product + " " + state);
		PlayBilling.Current = store;
	}

	bool Logged(string line)
	{
		// Lines can arrive from other threads, so reads take the same lock as the writer.
		lock (log)
			return log.Any(l => l.StartsWith(line));
	}

	/// <summary>Runs frames while the Android side and the worker threads answer, until done.</summary>
	static void Settle(Func<bool> done)
	{
		// At most 200 frames of 1/30 s, about 6.7 s of game time; the assert then fails the test
		// if the condition never held.
		for (int i = 0; i < 200 && !done(); ++i)
			Host.Frame(1f / 30f);
		Assert.True(done());
	}

	static int Connections()
	{
		// Reads the activity's private connections dictionary; its size is the number of services
		// bound at that moment.
		var field = typeof(Activity).GetField("connections", BindingFlags.NonPublic | BindingFlags.Instance);
		return ((IDictionary)field.GetValue(UnityPlayer.currentActivity)).Count;
	}

	static string Purchase(string product, int state)
	{
		// E.g. Purchase("vehicle_van", 0) gives
		// {"productId":"vehicle_van","purchaseToken":"token-vehicle_van","purchaseState":0}; the
		// transaction test shows state 0 applying and state 1 not.
		return "{\"productId\":\"" + product + "\",\"purchaseToken\":\"token-" + product + "\",\"purchaseState\":" + state + "}";
	}

	[Fact]
	public void BillingAndLicensingCallsRunAgainstThePlayStore()
	{
		Launch();
		Dictionary<string, StoreProduct> products = null;
		// Only vehicle_van comes back, so vehicle_hatchback is left out of the dictionary rather
		// than mapped to null.
		Global.GetStoreProducts(new[] { "vehicle_van", "vehicle_hatchback" }, found => products = found);
		Settle(() => products != null);
		// Prices arrive as text and in millionths: $1.99 is 1990000 micros.
		Assert.Equal(("$1.99", 1990000L, "USD"), (products["vehicle_van"].price, products["vehicle_van"].priceAmountMicros, products["vehicle_van"].priceCurrencyCode));
		Assert.False(products.ContainsKey("vehicle_hatchback"));

		// store.pay is null, so the base purchase screen declines and the payment ends Failed.
		Global.RequestProductPayment("vehicle_van");
		Settle(() => events.Count > 0);
		Assert.Equal(new[] { "vehicle_van Failed" }, events);
		Assert.True(Logged("Play Store: payment for vehicle_van declined"));

		// An owned purchase counts only with a signature that the app's key verifies.
		store.owned = Purchase("vehicle_van", 0);
		// Both calls run on worker threads; Settle waits until the store has seen each, then
		// Host.Step lets their results reach the game.
		IAB.GetPurchases();
		IAB.ConsumePurchase("token-1");
		Settle(() => store.purchaseQueries > 0 && store.consumed.Count > 0);
		Host.Step(0.1f);
		// The owned purchase's fixed signature does not verify, so vehicle 3 stays unpurchased.
		Assert.False(GameData.GetVehiclePurchased(3));
		// The token consumed is the one passed in, not the owned purchase's token.
		Assert.Equal("token-1", store.consumed[0]);

		// The licence check binds the licensing service, hears the refusal and unbinds; Deinit unbinds billing.
		int bound = Connections();
		// Blocking the UI thread keeps the licensing service bound long enough to count it; Set
		// releases it and WaitIdle lets the refusal and the unbind run.
		var hold = new ManualResetEventSlim();
		UiThread.Post(hold.Wait);
		IAB.CheckLicense();
		Assert.Equal(bound + 1, Connections());
		hold.Set();
		UiThread.WaitIdle();
		Assert.Equal(bound, Connections());
		// After Deinit there is one connection fewer than before the licence check: the billing
		// binding.
		IAB.Deinit();
		Assert.Equal(bound - 1, Connections());
		// No thread may have logged an uncaught exception during any of these calls.
		Assert.DoesNotContain(log, l => l.StartsWith("Uncaught"));
	}

	[Fact]
	public void PlatformHelpersReachTheDeviceAndPlayGames()
	{
		Launch();
		// The toast is shown on the UI thread, so WaitIdle comes before the log is read.
		android.widget.Toast.showText("Saved");
		UiThread.WaitIdle();
		Assert.True(Logged("Toast: Saved"));

		string card = Directory.CreateTempSubdirectory("sdcard").FullName;
		// Environment variables are process-wide and Harness does not restore this one, so it is
		// cleared again below.
		Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", card);
		Assert.Equal("mounted", android.os.Environment.getExternalStorageState());
		Assert.Equal(card, android.os.Environment.getExternalStorageDirectory().Call<string>("getAbsolutePath"));
		Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", null);

		// The SDK level is read from the device once.
		Assert.Equal(23, android.os.Build.GetSdkVersion());
		BuildVersion.SDK_INT = 30;
		Assert.Equal(23, android.os.Build.GetSdkVersion());

		AppLovinConfig.Instance.setSdkKey("applovin-key");
		ChartboostConfig.Instance.setAppId("cb-id");
		ChartboostConfig.Instance.setAppSignature("cb-signature");
		AdBridge bridge = AdBridge.getInstance();
		// The three config singletons hand their keys over to the ad bridge instance.
		Assert.Equal(("applovin-key", "cb-id", "cb-signature"), (bridge.appLovinSdkKey, bridge.chartboostAppId, bridge.chartboostAppSignature));

		bool? signedIn = null;
		Global.SignedInEvent += state => signedIn = state;
		Global.SignIn();
		// SignIn raises SignedInEvent before it returns, so no frame is needed.
		Assert.True(signedIn);
		Achievements.SetProgress(AchievementId.runbronze, 0.5f);
		// Reporting sends the 0.5 progress; Show logs each achievement with its percentage.
		Achievements.ReportAll();
		Achievements.Show();
		Assert.True(Logged("  ACHIEVEMENT_ID_01 50%"));
		Achievements.Reset();
		// Reset clears only the local progress; Refresh reads the reported 0.5 back.
		Assert.Equal(0f, Achievements.GetProgress(AchievementId.runbronze));
		Achievements.Refresh();
		Assert.Equal(0.5f, Achievements.GetProgress(AchievementId.runbronze));

		bool? reported = null;
		// The callback runs before ReportTime returns; Show below lists 12.5 s as 12500, the time
		// times 1000.
		Leaderboards.ReportTime("board", 12.5f, true, ok => reported = ok);
		Assert.True(reported);
		Leaderboards.Show("board");
		Assert.True(Logged("  1. Player 12500"));
		LeaderboardScore[] page = null;
		Leaderboards.GetScores("board", false, GKLeaderboardTimeScope.AllTime, 1, 25, scores => page = scores);
		// The scores arrive during this wait; an empty array rather than null shows the callback
		// ran with no scores.
		Harness.Run("wait 0.1");
		Assert.Empty(page);

		Global.SignOut();
		Assert.False(signedIn);
		Assert.False(Global.UserSignedIn);
		log.Clear();
		Leaderboards.Show("board");
		// Signed out, Show writes nothing to the log.
		Assert.Empty(log);
	}

	[Fact]
	public void GameEventsReachTheAnalyticsTracker()
	{
		Launch();
		// A fixed Unity seed makes the present's prize and the later trial vehicle the same on
		// every run.
		UnityEngine.Random.InitState(3);
		Harness.Run("click StartButton", "wait 5");
		// Crashing by hand ends the run without needing traffic.
		GameManager.instance.playerVehicle.Crash(Vector3.zero, Quaternion.identity);
		// End, then the present, the prize and Use, which selects the prize vehicle, so the
		// selection gives back the prize's id.
		Harness.Run("wait 1", "click EndButton", "click PresentBanner/Button", "click PrizeBanner/Button", "click Use", "wait 1");
		string prize = VehicleInfoSet.instance.data[GameData.GetVehicle()].id;

		// Eight runs more make the next game over the 10th, which offers a trial.
		for (int i = 0; i < 8; ++i)
			GameData.ApplySessionStats();
		Harness.Run("click StartButton", "wait 0.5");
		GameManager.instance.playerVehicle.Crash(Vector3.zero, Quaternion.identity);
		// Accepting the trial selects it, so the selected vehicle's id is the trial's.
		Harness.Run("wait 1", "click EndButton", "click TrialBanner/Button", "wait 1");
		string trial = VehicleInfoSet.instance.data[GameData.GetVehicle()].id;

		// The third start of the main scene loaded an interstitial (none loads): the next restart reports it.
		Harness.Run("click StartButton", "wait 0.5", "click Pause", "click Restart", "wait 1");
		// store.pay is still null, so this payment fails and its analytics line closes the
		// sequence.
		Global.RequestProductPayment("vehicle_kart");
		Settle(() => Logged("analytics: event IAP/Failed/vehicle_kart/0"));

		string[] expected =
		{
			"Game/GameOver/0000m", "Present/Collected/Coins_100", "Prize/New/" + prize, "Vehicle/Selected/" + prize,
			"Game/GameOver/0000m", "Trial/Accepted/" + trial, "Game/Quit/", "Ad/Interstitial/FailedToLoad", "IAP/Failed/vehicle_kart",
		};
		// Only analytics lines are compared, in order, each with its /0 suffix.
		Assert.Equal(expected.Select(e => "analytics: event " + e + "/0"), log.Where(l => l.StartsWith("analytics: event")));
	}

	[Fact]
	public void SceneBehavioursDoTheirFrameWork()
	{
		Launch();
		Transform hud = HUDManager.instance.transform;

		// Start screen: frame rate line, blinking start glow, sky faces, SDF coin.
		GameObject glow = hud.Find("StartScreen/StartButton/Glow").gameObject;
		// The glow's state is read now and must have flipped within 0.6 s.
		bool glowing = glow.activeSelf;
		Harness.Run("wait 0.6");
		Assert.NotEqual(glowing, glow.activeSelf);
		// Host frames last 1/30 s, so the first line reads 30.00.
		Assert.Equal("FPS 30.00", Harness.Label("Line1"));
		// Every capture face renders into a 1024-wide texture and stays inactive.
		Assert.All(GameObject.Find("SkyboxCapture").GetComponentsInChildren<Camera>(true), face =>
			Assert.True(face.targetTexture.width == 1024 && !face.gameObject.activeSelf));
		SdfImage coin = hud.Find("Common/Coin").GetComponent<SdfImage>();
		Harness.Run("wait 0.1");
		// Reflection reaches the coin's private mesh and its vertex helper's uv1 list, which must
		// hold four entries.
		object mesh = typeof(Graphic).GetField("mesh", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(coin);
		var band = (List<Vector2>)typeof(VertexHelper).GetField("uv1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mesh);
		Assert.Equal(4, band.Count);
		// The first uv1 pair lies below half and sums to 1, e.g. (0.3, 0.7).
		Assert.True(band[0].x > 0f && band[0].x < 0.5f && Mathf.Abs(band[0].x + band[0].y - 1f) < 1e-5f);

		// Shop: the stand turns, a drag orbits the camera, the light follows it.
		Harness.Run("click ShopButton", "wait 1");
		Transform stand = GameObject.Find("CarSelection").transform, yaw = GameObject.Find("CameraPivot").transform, tilt = GameObject.Find("Tilt").transform;
		// Entering the shop puts the pivot yaw at 30 and the tilt at 10 degrees.
		Assert.Equal(30f, yaw.localEulerAngles.y, 3);
		Assert.Equal(10f, tilt.localEulerAngles.x, 3);
		float turned = stand.eulerAngles.y;
		// A drag from (500, 900) to (700, 800), then release; over these steps the stand's turn is
		// 10.5 degrees, with DeltaAngle folding any wrap past 360.
		Harness.Run("touch 500 900", "wait 0.2", "touch 700 800", "wait 0.5", "untouch");
		Assert.Equal(10.5f, Mathf.DeltaAngle(turned, stand.eulerAngles.y), 2);
		// The drag has raised the yaw past 50 and moved the tilt between 1 and 30 degrees from
		// where it was.
		Assert.True(yaw.localEulerAngles.y > 50f);
		Assert.InRange(Mathf.DeltaAngle(10f, tilt.localEulerAngles.x), 1f, 30f);
		Transform view = GameObject.Find("Main Camera").transform, light = GameObject.Find("CameraLight").transform;
		// The light copies the main camera's position and rotation exactly.
		Assert.Equal((view.position, view.rotation), (light.position, light.rotation));
		Harness.Run("click Back", "wait 1");

		// A run: camera shake, arms on the wheel, sun over the car, speedo, steering hint, shield bob.
		Harness.Run("click StartButton", "wait 5");
		hud = HUDManager.instance.transform;
		Vehicle car = GameManager.instance.playerVehicle;
		CameraNoise noise = CameraManager.instance.GetComponentInChildren<CameraNoise>();
		// Each axis offset is its scale times Perlin noise at time × frequency, checked to 5
		// decimals.
		Assert.Equal(noise.heightScale * Mathf.PerlinNoise(Time.time * noise.yfrequency, 0f), noise.transform.localPosition.y, 5);
		Assert.Equal(noise.widthScale * Mathf.PerlinNoise(Time.time * noise.xfrequency, 0f), noise.transform.localPosition.x, 5);
		// Each arm faces its target to within one degree.
		foreach (Lookat arm in new[] { car.myDriver.leftArmIK, car.myDriver.rightArmIK })
			Assert.True(Vector3.Angle(arm.transform.forward, arm.target.position - arm.transform.position) < 1f);
		OffsetFromOtherTransform sun = GameObject.Find("Sun").GetComponent<OffsetFromOtherTransform>();
		// The sun keeps its offset from the car's camera target to within 0.001 units.
		Assert.True(Vector3.Distance(car.transform.Find("Body/CamTarget").position + sun.offset, sun.transform.position) < 1e-3f);
		SpeedoNeedle needle = hud.GetComponentInChildren<SpeedoNeedle>();
		// Speed maps linearly onto the dial: with base 10, peak 50, min 0 and max 200, a speed of
		// 30 gives 100 degrees; DeltaAngle turns the z angle into the -180 to 180 range.
		float angle = needle.needleMin + (car.rBody.velocity.magnitude - needle.baseVelocity) * (needle.needleMax - needle.needleMin) / (needle.peakVelocity - needle.baseVelocity);
		Assert.Equal(angle, Mathf.DeltaAngle(0f, needle.transform.localEulerAngles.z), 1);
		GameObject hint = hud.Find("GameScreen/Root/Hint").gameObject;
		Assert.True(hint.activeSelf);
		GameObject shield = UnityEngine.Object.FindObjectOfType<DraranorCoinSpawner>().myShield;
		// The shield is switched on by hand so its bob can be measured.
		shield.SetActive(true);
		Harness.Run("wait 0.1");
		OscillatingMover bob = shield.GetComponentInChildren<OscillatingMover>();
		// The bob uses unscaled time, so slow motion does not alter it: sin((t·speed +
		// phase)·π)·height/2 plus the offset.
		Assert.Equal(Mathf.Sin((Time.unscaledTime * bob.speed + bob.phase) * Mathf.PI) * bob.height / 2f + bob.posOffset.y, bob.transform.localPosition.y, 4);

		// Photo mode's roll dial turns with the line between two fingers.
		Harness.Run("click Screenshot", "wait 0.1");
		Transform dial = hud.Find("ScreenshotScreen/RollDial");
		dial.gameObject.SetActive(true);
		// Finger 0 at (100, 100) and finger 1 at (200, 300); the dial follows the line from finger
		// 1 to finger 0.
		Harness.Run("touch 100 100", "touch 200 300 1", "wait 0.04");
		// With fewer than two fingers it keeps its angle.
		TextWriter stderr = Console.Error;
		// Standard error is captured while the fingers lift, restored before asserting, and must
		// stay empty.
		var errors = new StringWriter();
		Console.SetError(errors);
		Harness.Run("untouch 1", "wait 0.04", "untouch", "wait 0.04");
		Console.SetError(stderr);
		dial.gameObject.SetActive(false);
		Assert.Empty(errors.ToString());
		// atan2(-200, -100) is about -116.57 degrees, the angle of (-100, -200), and the dial
		// keeps it once the fingers are gone.
		Assert.Equal(Mathf.Atan2(-200f, -100f) * Mathf.Rad2Deg, Mathf.DeltaAngle(0f, dial.localEulerAngles.z), 3);
		Harness.Run("click Back", "wait 3");
		// Three seconds after returning, the steering hint has been hidden.
		Assert.False(hint.activeSelf);

		// Cockpit view: the cockpit camera's field of view follows the driver's head, within its limits.
		Harness.Run("click Pause", "click Camera", "click Resume", "wait 0.1");
		// The pause menu's camera button has switched to the cockpit camera.
		Camera cockpit = CameraManager.instance.cockpitCam.GetComponent<Camera>();
		Assert.True(cockpit.isActiveAndEnabled);
		// Here the field of view equals the component's maxFov.
		Assert.Equal(cockpit.GetComponent<DynamicFOV>().maxFov, cockpit.fieldOfView);

		// Crash: the road noise pitch follows slow motion, the white flash fades out fully.
		car.Crash(Vector3.zero, Quaternion.identity);
		Harness.Run("wait 2");
		// Two seconds after the crash, slow motion runs below half speed and the road noise pitch
		// equals the time scale.
		Assert.True(Time.timeScale < 0.5f);
		Assert.Equal(Time.timeScale, car.transform.Find("Body/Sound/RoadNoiseSoundSource").GetComponent<AudioSource>().pitch, 4);
		Image flash = hud.Find("CrashScreen/Flash").GetComponent<Image>();
		// The flash has faded out fully and its fader is disabled.
		Assert.Equal(0f, flash.color.a);
		Assert.False(flash.GetComponent<FadeImageOverTime>().enabled);
	}

	[Fact]
	public void ProductRequestsQueueAndAreAnsweredFromTheCacheUntilItExpires()
	{
		Launch();
		var answers = new List<Dictionary<string, StoreProduct>>();
		// Both requests queue; neither is answered synchronously.
		Global.GetStoreProducts(new[] { "vehicle_van", "vehicle_kart" }, answers.Add);
		Global.GetStoreProducts(new[] { "vehicle_van" }, answers.Add);
		Assert.Empty(answers);
		// Both are answered from the store's replies; vehicle_kart costs 2990000 micros, $2.99.
		Settle(() => answers.Count == 2);
		Assert.Equal(2990000L, answers[0]["vehicle_kart"].priceAmountMicros);
		// The second answer holds the very same object as the first, not a copy.
		Assert.Same(answers[0]["vehicle_van"], answers[1]["vehicle_van"]);

		// Cached products are answered at once, for 15 minutes.
		Global.GetStoreProducts(new[] { "vehicle_kart" }, answers.Add);
		// vehicle_kart is cached, so the callback ran at once.
		Assert.Equal(3, answers.Count);
		// A cached entry lasts 15 minutes: valid 14 minutes on, expired at 16.
		Assert.NotNull(Global.GetCachedProductInfo("vehicle_kart", DateTime.UtcNow.AddMinutes(14)));
		Assert.Null(Global.GetCachedProductInfo("vehicle_kart", DateTime.UtcNow.AddMinutes(16)));
		Assert.Null(Global.GetCachedProductInfo("vehicle_rally", DateTime.UtcNow));

		// A request unanswered for a minute is answered empty when the next one comes; its late answer is dropped.
		Global.GetStoreProducts(new[] { "vehicle_rally" }, answers.Add);
		// The private queue is read by reflection; its one waiting request gets a timeout a second
		// in the past, as if its minute had run out.
		var queue = (IEnumerable)typeof(Global).GetField("productRequestQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		object waiting = queue.Cast<object>().Single();
		waiting.GetType().GetField("timeout").SetValue(waiting, DateTime.UtcNow.AddSeconds(-1));
		// The next request answers the stale one empty, then answers itself from the cache, both
		// at once.
		Global.GetStoreProducts(new[] { "vehicle_van" }, answers.Add);
		Assert.Equal(5, answers.Count);
		Assert.Empty(answers[3]);
		Assert.Equal(new[] { "vehicle_van" }, answers[4].Keys);
		// After the store's second SKU query, a step would deliver any late reply; none reaches a
		// callback or the cache.
		Settle(() => store.skuQueries == 2);
		Host.Step(0.1f);
		Assert.Equal(5, answers.Count);
		Assert.Null(Global.GetCachedProductInfo("vehicle_rally", DateTime.UtcNow));
	}

	[Fact]
	public void TransactionUpdatesTrackDeferredPurchasesAndApplyCompletedOnes()
	{
		Launch();
		Global global = Global.instance;
		// Updates read "product,state[,id]"; the events below map state 4 to Deferred, 2 to
		// Failed, 0 to Purchasing, 1 to Purchased and 3 to Restored.
		global.TransactionUpdate("vehicle_van,4");
		global.TransactionUpdate("vehicle_kart,4");
		Assert.True(Global.IsTransactionDeferred("vehicle_van") && Global.IsTransactionDeferred("vehicle_kart"));
		global.TransactionUpdate("vehicle_van,2");
		Assert.False(Global.IsTransactionDeferred("vehicle_van"));
		// Purchasing leaves vehicle_kart marked deferred and unlocks nothing yet.
		global.TransactionUpdate("vehicle_kart,0");
		Assert.True(Global.IsAnyTransactionDeferred());
		Assert.False(GameData.HasInAppPurchasedAnyVehicle());
		// Purchased clears the mark and unlocks vehicle 4.
		global.TransactionUpdate("vehicle_kart,1,GPA.1");
		Assert.False(Global.IsAnyTransactionDeferred());
		Assert.True(GameData.GetVehiclePurchased(4) && GameData.GetVehicleAvailable(4));
		// A restore unlocks its vehicle as well.
		global.TransactionUpdate("vehicle_pickup,3,GPA.2");
		Assert.True(GameData.GetVehiclePurchased(2));
		Assert.Equal(new[] { "vehicle_van Deferred", "vehicle_kart Deferred", "vehicle_van Failed", "vehicle_kart Purchasing", "vehicle_kart Purchased", "vehicle_pickup Restored" }, events);
		// Purchasing sends no analytics event; every other state does, in order.
		Assert.Equal(new[] { "Deferred/vehicle_van", "Deferred/vehicle_kart", "Failed/vehicle_van", "Purchased/vehicle_kart", "Restored/vehicle_pickup" }.Select(e => "analytics: event IAP/" + e + "/0"), log.Where(l => l.StartsWith("analytics: event")));

		// The store's purchase records: only the purchased state applies.
		global.PurchaseInfo(Purchase("vehicle_rally", 1));
		// Store purchase JSON with state 1 leaves vehicle 1 locked; state 0 unlocks it.
		Assert.False(GameData.GetVehiclePurchased(1));
		global.PurchaseInfo(Purchase("vehicle_rally", 0));
		Assert.True(GameData.GetVehiclePurchased(1));
	}

	[Fact]
	public void ActivityResultSettlesThePendingPaymentByItsResponse()
	{
		Launch();
		// Sets the purchase screen's answer, requests the payment, runs one frame for the result
		// and returns the events it raised.
		string Pay(string product, Func<Intent> screen)
		{
			events.Clear();
			store.pay = screen;
			Global.RequestProductPayment(product);
			Host.Frame(1f / 30f);
			return string.Join(",", events);
		}
		// No result intent fails; code 1 cancels; code 7, and code 0 without purchase data, fail.
		Assert.Equal("vehicle_van Failed", Pay("vehicle_van", () => null));
		Assert.Equal("vehicle_van Canceled", Pay("vehicle_van", () => new Intent().putExtra("RESPONSE_CODE", 1)));
		Assert.Equal("vehicle_van Failed", Pay("vehicle_van", () => new Intent().putExtra("RESPONSE_CODE", 7)));
		Assert.Equal("vehicle_van Failed", Pay("vehicle_van", () => new Intent().putExtra("RESPONSE_CODE", 0)));
		Assert.True(Logged("analytics: event IAP/Canceled/vehicle_van/0"));
		// A product the store does not sell gets no buy intent.
		Assert.Equal("vehicle_bus Failed", Pay("vehicle_bus", null));

		// A paid purchase whose signature the app's key cannot verify is not applied.
		Assert.DoesNotContain("Purchased", Pay("vehicle_van", () => new Intent().putExtra("RESPONSE_CODE", 0)
			.putExtra("INAPP_PURCHASE_DATA", Purchase("vehicle_van", 0)).putExtra("INAPP_DATA_SIGNATURE", "c2lnbmVk")));
		Assert.False(GameData.GetVehiclePurchased(3));

		// Results of other requests, and a result that comes again, change nothing.
		store.pay = () => new Intent().putExtra("RESPONSE_CODE", 1);
		events.Clear();
		// WaitIdle lets the UI thread run the purchase screen; its result raises no event until
		// the next frame.
		Global.RequestProductPayment("vehicle_kart");
		UiThread.WaitIdle();
		// A result for a different request changes nothing.
		Global.instance.OnActivityResult("{\"request\":7,\"result\":-1,\"data\":{\"RESPONSE_CODE\":0}}");
		Assert.Empty(events);
		Host.Frame(1f / 30f);
		// Repeating a result that has already settled adds no second event.
		Global.instance.OnActivityResult("{\"request\":1337,\"result\":0,\"data\":{\"RESPONSE_CODE\":1}}");
		Assert.Equal(new[] { "vehicle_kart Canceled" }, events);
	}

	/// <summary>
	/// Definite-length BER: a body under 128 bytes takes one length byte, a longer one 0x82 and two
	/// big-endian bytes, e.g. a 200-byte body gets 82 00 C8; bodies past 65535 bytes do not fit.
	/// </summary>
	static byte[] Ber(int tag, params byte[][] parts)
	{
		byte[] body = parts.SelectMany(p => p).ToArray();
		byte[] length = body.Length < 128 ? new[] { (byte)body.Length } : new byte[] { 0x82, (byte)(body.Length >> 8), (byte)body.Length };
		return new[] { (byte)tag }.Concat(length).Concat(body).ToArray();
	}

	/// <summary>
	/// Always two content bytes, big-endian: Int(1701) is 02 02 06 A5.
	/// </summary>
	static byte[] Int(int value) => Ber(0x02, new[] { (byte)(value >> 8), (byte)value });
	static byte[] Utf8(string text) => Ber(0x0C, Encoding.UTF8.GetBytes(text));
	static byte[] Ia5(string text) => Ber(0x16, Encoding.ASCII.GetBytes(text));
	/// <summary>
	/// A receipt attribute: a SEQUENCE of its type, a version of 1, and the value inside an OCTET
	/// STRING.
	/// </summary>
	static byte[] Attr(int type, byte[] value) => Ber(0x30, Int(type), Int(1), Ber(0x04, value));
	/// <summary>
	/// An object identifier whose last arc is the argument; the parser reads Pkcs7(2) back as
	/// 1.2.840.113549.1.7.2.
	/// </summary>
	static byte[] Pkcs7(byte last) => new byte[] { 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, last };

	/// <summary>An App Store receipt: PKCS#7 signed data (no certificates or signers) around the receipt's attribute set.</summary>
	static byte[] Receipt(byte[] content)
	{
		// An outer ContentInfo of type 2 whose [0] holds SignedData: version 1, an empty algorithm
		// SET, and an inner ContentInfo of type 1 carrying the content.
		return Ber(0x30, Pkcs7(2), Ber(0xA0, Ber(0x30, Int(1), Ber(0x31), Ber(0x30, Pkcs7(1), Ber(0xA0, content)))));
	}

	static IAP.AppReceipt Parse(byte[] data)
	{
		try
		{
			// ParseReceipt is private; it takes the buffer, a start offset of 0 and the number of
			// bytes to read.
			return (IAP.AppReceipt)typeof(IAP).GetMethod("ParseReceipt", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { data, 0u, (uint)data.Length });
		}
		catch (TargetInvocationException e)
		{
			// Unwrapped so callers see the parser's own exception and message.
			throw e.InnerException;
		}
	}

	[Fact]
	public void IapReadsTheReceiptsBerAndRefusesMalformedOnes()
	{
		// The parser needs no launch, only clean statics.
		Harness.Clean();
		byte[] hash = Enumerable.Range(1, 20).Select(i => (byte)i).ToArray();
		// Types 2, 3 and 19 carry the bundle id and the two versions, 4 and 5 the opaque value and
		// the hash, and each type 17 holds one in-app purchase whose 1701 to 1706 fields fill its
		// record; an unknown type 1000 must not stop the parse.
		byte[] attributes = Ber(0x31, Attr(2, Utf8("com.example.downhill")), Attr(3, Utf8("1.4")), Attr(19, Utf8("1.0")),
			Attr(4, new byte[200]), Attr(5, hash), Attr(1000, Utf8("other")),
			Attr(17, Ber(0x31, Attr(1701, Int(2)), Attr(1702, Utf8("vehicle_van")), Attr(1703, Ia5("1000")),
				Attr(1704, Ia5("2016-05-01T10:00:00Z")), Attr(1705, Ia5("999")), Attr(1706, Ia5("2016-04-01T10:00:00Z")))),
			Attr(17, Ber(0x31, Attr(1702, Utf8("vehicle_kart")))));
		byte[] receipt = Receipt(Ber(0x04, attributes));
		IAP.AppReceipt parsed = Parse(receipt);
		Assert.Equal(("com.example.downhill", "1.4", "1.0"), (parsed.bundle_id, parsed.application_version, parsed.original_application_version));
		Assert.Equal(200, parsed.opaque.Length);
		Assert.Equal(hash, parsed.hash);
		// raw is the very array passed in.
		Assert.Same(receipt, parsed.raw);
		// Purchase records keep receipt order; the second has only its product id.
		Assert.Equal(new[] { "vehicle_van", "vehicle_kart" }, parsed.in_app.Select(p => p.product_id));
		IAP.InAppPurchaseReceipt van = parsed.in_app[0];
		Assert.Equal((2L, "1000", "2016-05-01T10:00:00Z", "999", "2016-04-01T10:00:00Z"),
			(van.quantity, van.transaction_id, van.purchase_date, van.original_transaction_id, van.original_purchase_date));

		// A length byte of 0x80 is BER's indefinite form, which is refused.
		Assert.Equal("can't handle indefinite length", Assert.ThrowsAny<Exception>(() => Parse(new byte[] { 0x30, 0x80, 0, 0 })).Message);
		// Dropping the last byte leaves every enclosing length longer than the data.
		Assert.Equal("bad object length", Assert.ThrowsAny<Exception>(() => Parse(receipt[..^1])).Message);
		// Refused: attributes in a SEQUENCE instead of an OCTET STRING, a trailing byte after the
		// set, and a bundle id that is an INTEGER.
		Assert.ThrowsAny<Exception>(() => Parse(Receipt(Ber(0x30, attributes))));
		Assert.ThrowsAny<Exception>(() => Parse(Receipt(Ber(0x04, attributes, new byte[] { 0 }))));
		Assert.ThrowsAny<Exception>(() => Parse(Receipt(Ber(0x04, Ber(0x31, Attr(2, Int(5)))))));

		// High tag numbers, object ids and the bit string's unused-bits byte.
		var node = new IAP.BerNode();
		// 0x9F is context class 2 with a high tag; 0x81 0x01 in base 128 is 129; length 1 and
		// value 0xFF read as 255; all 5 bytes are used.
		Assert.Equal(5u, node.Parse(new byte[] { 0x9F, 0x81, 0x01, 0x01, 0xFF }, 0, 5));
		Assert.Equal((2u, 129u, 255L), (node.typeClass, node.typeTag, node.ReadInt()));
		node.Parse(Pkcs7(2), 0, 11);
		Assert.Equal("1.2.840.113549.1.7.2", node.ReadOID());
		var bits = new IAP.BerNode();
		// A 4-byte BIT STRING: the unused-bits byte 00, then an INTEGER 5 that node.Parse(bits)
		// reads from the string's content.
		bits.Parse(new byte[] { 0x03, 0x04, 0x00, 0x02, 0x01, 0x05 }, 0, 6);
		node.Parse(bits);
		Assert.Equal(5L, node.ReadInt());

		// Loading from a file needs the platform's genuine check, which this host lacks.
		string file = Path.Combine(Directory.CreateTempSubdirectory("receipt").FullName, "receipt");
		File.WriteAllBytes(file, receipt);
		// A null path and a missing file give null; an existing file gives null as well while the
		// genuine check is unavailable.
		Assert.Null(IAP.LoadReceiptFile(null));
		Assert.Null(IAP.LoadReceiptFile(file + ".missing"));
		Assert.False(Application.genuineCheckAvailable);
		Assert.Null(IAP.LoadReceiptFile(file));
	}
}
