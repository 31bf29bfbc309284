using UnityEngine;
using System;
using System.IO;

public class GameData
{
	public const int DEFAULT_VEHICLE = 0;

	//////////////////////////////////////////////////
	// Constants

	// Flags in this implementation.
	[Flags]
	public enum GameFlag : uint
	{
		// Reserved for use by game logic generally (e.g. tutorial stages).
		None = 0,
	}

	// Size of vehicle availibility field in bytes.
	private const int VEHICLE_BYTES = 8;


	// A present can be collected once per this duration.
	private const double PRESENT_INTERVAL_HOURS = 6;

	// Determines how many runs until the trial is available.
	private const int TRIAL_OFFER_INTERVAL_INITIAL = 10;
	
	// Determines how many runs until the trial is available after it's been had.
	private const int TRIAL_OFFER_INTERVAL = 25;

	// Number of trial runs you get when you activate the trial.
	private const int TRIAL_RUNS = 3;

	// Constants affecing format for save/load.
	private const uint MAGIC_NONCE = 0xd0d0fa17;
	private const ushort VERSION_MAJOR = 0;
	private const ushort VERSION_MINOR = 2;

	//////////////////////////////////////////////////

	// Persistent game data.

	// Flags e.g. what struggles are seen tracking.
	uint flags = 0;

	// Number of cosmetic prizes collected.
	int prizesCollected = 0;

	// Number of times presents have been collected.
	int presentsCollected = 0;
	// Time at which a present was last taken.
	DateTime presentLastAwardedTime = DateTime.UtcNow;

	// How many times has the "free trial" been used this install?
	int trialsUsed = 0;
	
	// How many runs until a trial becomes available?
	int trialOfferRunsTilNext = TRIAL_OFFER_INTERVAL_INITIAL;

	// How many trial runs remain until the game gets back to normal.
	int trialRunsRemaining = 0;

	// Currency count for coins, spent and used.
	int coinsSpent = 0;
	int coinsCollectedTotal = 0;
	int coinsByAd = 0;
	int coinsByPresent = 0;

	// Vehicle selection and availability.
	int vehicleIndex = DEFAULT_VEHICLE;
	byte[] vehiclesUnlocked = new byte[VEHICLE_BYTES];

	// Stats tracked for display.
	float travelledDistanceMax = 0f;
	float travelledDistanceTotal = 0f;

	float thrownDistanceMax = 0f;
	float thrownDistanceTotal = 0f;

	float thrownHeightMax = 0f;

	int carFlipsMax = 0;
	int carFlipsTotal = 0;

	int treesHitTotal = 0;

	//////////////////////////////////////////////////

	// Run-time-only accumulators.

	// For the current game session.
	public static float travelledDistance = 0f;
	public static float thrownDistance = 0f;
	public static float thrownHeight = 0f;
	public static int carFlips = 0;
	public static int treesHit = 0;
	public static int coinsCollected = 0;

	// Cached directory for save files.
	internal static string androidSavePath;

	//////////////////////////////////////////////////

	// Single instance.
	static GameData current = null;

	// Purchased state is NOT saved - this is loaded at start up and always syncs with the platform store.
	static byte[] vehiclesIAP = new byte[VEHICLE_BYTES];
	
	//////////////////////////////////////////////////

	// Simple constructor handles new game.
	GameData()
	{
		// Start out with default vehicle unlocked.
		vehiclesUnlocked = new byte[VEHICLE_BYTES];

		for (int i = 0; i < VEHICLE_BYTES; ++i)
		{
			vehiclesUnlocked[i] = 0;
		}

		// Start with default car available.
		vehiclesUnlocked[0] = (byte) (((int) vehiclesUnlocked[0]) | 0x01);
	}

	//////////////////////////////////////////////////

	// Public-facing interface for accessing persistent data.
	
	public static bool GetFlag(GameFlag flag)
	{
		return (current.flags & (uint) flag) == (uint) flag;
	}

	public static void SetFlag(GameFlag flag)
	{
		current.flags |= (uint) flag;
	}
	
	public static void ClearFlag(GameFlag flag)
	{
		current.flags &= ~ ((uint) flag);
	}

	public static void SetFlag(GameFlag flag, bool state)
	{
		if (state)
		{
			SetFlag(flag);
		}
		else
		{
			ClearFlag(flag);
		}
	}

	public static void SetVehicleUnlocked(int index)
	{
		current.vehiclesUnlocked[index >> 3] = (byte) (((int) current.vehiclesUnlocked[index >> 3]) | (1 << (index & 0x07)));
	}

	public static bool GetVehicleUnlocked(int index)
	{
		return ((current.vehiclesUnlocked[index >> 3] >> (index & 0x07)) & 1) != 0;
	}

	public static bool GetVehiclePurchased(int index)
	{
		return ((vehiclesIAP[index >> 3] >> (index & 0x07)) & 1) != 0;
	}

	public static bool GetVehicleAvailable(int index)
	{
		return GetVehicleUnlocked(index) || GetVehiclePurchased(index);
	}

	public static void SetVehicle(int index)
	{
		current.vehicleIndex = index;
	}

	public static int GetVehicle()
	{
		if (!GetVehicleAvailable(current.vehicleIndex) && !GameData.IsTrial())
		{
			// Should never happen in normal gameplay, but the only guaranteed-included vehicle is the *default* vehicle.
			SetVehicle(DEFAULT_VEHICLE);
		}

		return current.vehicleIndex;
	}

	public static bool HasInAppPurchasedAnyVehicle()
	{
		byte check = 0;

		foreach (byte b in vehiclesIAP)
		{
			check |= b;
		}

		return check != 0;
	}

	public static void AddPrizeCollected()
	{
		current.prizesCollected++;
	}
	
	// Call when present is awarded to update history.
	public static void SetPresentCollected()
	{
		current.presentLastAwardedTime = DateTime.UtcNow;
		current.presentsCollected++;
	}
	
	public static TimeSpan TimeToNextPresent()
	{
		// Player can always get a "free" present.
		if (GameData.current.presentsCollected == 0)
		{
			return TimeSpan.Zero;
		}
		else
		{
			DateTime availTime = GameData.current.presentLastAwardedTime;
			availTime = availTime.AddHours(PRESENT_INTERVAL_HOURS);
			DateTime nowTime = DateTime.UtcNow;
			return availTime.Subtract(nowTime);
		}
	}
	
	public static int GetPresentsCollected()
	{
		return current.presentsCollected;
	}

	public static bool IsTrialAvailable()
	{
		return current.trialOfferRunsTilNext == 0;
	}

	public static void ActivateTrial()
	{
		++current.trialsUsed;
		current.trialOfferRunsTilNext = TRIAL_OFFER_INTERVAL;
		current.trialRunsRemaining = TRIAL_RUNS;
	}

	public static void CancelTrial()
	{
		current.trialRunsRemaining = 0;
	}

	public static bool IsTrial()
	{
		return current.trialRunsRemaining > 0;
	}

	public static void SpendCoins(int count)
	{
		current.coinsSpent += count;
	}

	public static void AddCollectedCoin()
	{
		GameData.coinsCollected++;
	}

	public static void AddCoinsByAd(int count)
	{
		current.coinsByAd += count;
	}

	public static void AddPresentCoins(int count)
	{
		current.coinsByPresent += count;
	}

	public static int GetTotalCoinCount()
	{
		return -current.coinsSpent + coinsCollected + current.coinsCollectedTotal + current.coinsByAd + current.coinsByPresent;
	}

	public static int GetCoinEarnTotal()
	{
		return current.coinsCollectedTotal + current.coinsByAd + current.coinsByPresent;
	}

	public static void ApplySessionStats()
	{
		current.travelledDistanceMax = Mathf.Max(GameData.travelledDistance, current.travelledDistanceMax);
		current.travelledDistanceTotal += GameData.travelledDistance;

		current.thrownDistanceMax = Mathf.Max(GameData.thrownDistance, current.thrownDistanceMax);
		current.thrownDistanceTotal += GameData.thrownDistance;

		current.thrownHeightMax = Mathf.Max(GameData.thrownHeight, current.thrownHeightMax);

		current.carFlipsMax = Mathf.Max(GameData.carFlips, current.carFlipsMax);
		current.carFlipsTotal += GameData.carFlips;

		current.treesHitTotal += GameData.treesHit;

		current.coinsCollectedTotal += GameData.coinsCollected;
		GameData.coinsCollected = 0;

		// If it's a trial run...
		if (GameData.IsTrial())
		{
			// ... one trial run has been burned.
			--current.trialRunsRemaining;
		}
		else
		{
			// ... otherwise it's a regular run, which decrements the global trial availibility counter.
			--current.trialOfferRunsTilNext;

			if (current.trialOfferRunsTilNext < 0)
			{
				current.trialOfferRunsTilNext = TRIAL_OFFER_INTERVAL;
			}
		}
	}

	public static void ResetSessionStats()
	{
		GameData.travelledDistance = 0f;
		GameData.thrownDistance = 0f;
		GameData.thrownHeight = 0f;
		GameData.carFlips = 0;
		GameData.treesHit = 0;
		GameData.coinsCollected = 0;
	}

	public static float GetTravelledDistanceMax()
	{
		return current.travelledDistanceMax;
	}

	public static float GetTravelledDistanceTotal()
	{
		return current.travelledDistanceTotal;
	}

	public static float GetThrownDistanceMax()
	{
		return current.thrownDistanceMax;
	}

	public static float GetThrownDistanceTotal()
	{
		return current.thrownDistanceTotal;
	}

	public static float GetThrownHeightMax()
	{
		return current.thrownHeightMax;
	}

	public static int GetCarFlipsMax()
	{
		return current.carFlipsMax;
	}

	public static int GetCarFlipsTotal()
	{
		return current.carFlipsTotal;
	}

	public static int GetTreesHitTotal()
	{
		return current.treesHitTotal;
	}

	public static void ApplyAchievements()
	{
		// Run distance: % to 500/1500/3000m
		// NOTE: Game over if you reverse past starting line so negatives aren't possible here.

		Achievements.SetProgress(AchievementId.runbronze,	Mathf.Clamp01(current.travelledDistanceMax / 500f));
		Achievements.SetProgress(AchievementId.runsilver,	Mathf.Clamp01(current.travelledDistanceMax / 1500f));
		Achievements.SetProgress(AchievementId.rungold,		Mathf.Clamp01(current.travelledDistanceMax / 3000f));

		// Total distance travelled: % to 500/5000/50000m
		Achievements.SetProgress(AchievementId.distancebronze,	Mathf.Clamp01(current.travelledDistanceTotal / 500f));
		Achievements.SetProgress(AchievementId.distancesilver,	Mathf.Clamp01(current.travelledDistanceTotal / 5000f));
		Achievements.SetProgress(AchievementId.distancegold,	Mathf.Clamp01(current.travelledDistanceTotal / 50000f));

		// Total flight distance: % to 100/1000/10000m
		Achievements.SetProgress(AchievementId.flybronze,	Mathf.Clamp01(current.thrownDistanceTotal / 100f));
		Achievements.SetProgress(AchievementId.flysilver,	Mathf.Clamp01(current.thrownDistanceTotal / 1000f));
		Achievements.SetProgress(AchievementId.flygold,	Mathf.Clamp01(current.thrownDistanceTotal / 10000f));

		// Coins: 500/1500/5000
		int coinTotal = GetCoinEarnTotal();
		Achievements.SetProgress(AchievementId.coinbronze,	coinTotal, 500);
		Achievements.SetProgress(AchievementId.coinsilver,	coinTotal, 1500);
		Achievements.SetProgress(AchievementId.coingold,	coinTotal, 5000);

		// Trees: 10/100/1000
		Achievements.SetProgress(AchievementId.treebronze,	current.treesHitTotal, 10);
		Achievements.SetProgress(AchievementId.treesilver,	current.treesHitTotal, 100);
		Achievements.SetProgress(AchievementId.treegold,	current.treesHitTotal, 1000);

		// Flips: 1/10/100
		Achievements.SetProgress(AchievementId.flipbronze,	current.carFlipsTotal, 1);
		Achievements.SetProgress(AchievementId.flipsilver,	current.carFlipsTotal, 10);
		Achievements.SetProgress(AchievementId.flipgold,	current.carFlipsTotal, 100);

		Achievements.ReportAll();
	}

	//////////////////////////////////////////////////

	public static bool IsConsumable(string product_id)
	{
		return false;
	}

	public static void ApplyConsumable(string product_id, long quantity)
	{
	}

	public static void ApplyNonConsumable(string product_id)
	{
		int vehicle = VehicleInfoSet.instance.GetIndex(product_id);

		if (vehicle >= 0 && vehicle < vehiclesIAP.Length * 8)
		{
			vehiclesIAP[vehicle >> 3] |= (byte)(1 << (vehicle & 0x07));
		}
	}

	//////////////////////////////////////////////////

	// External entry points for save/load.

	static string GetSaveGamePath()
	{
		if (androidSavePath == null)
		{
			using(AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using(AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					using(AndroidJavaObject dir_Files = obj_Activity.Call<AndroidJavaObject>("getFilesDir"))
					{
						androidSavePath = dir_Files.Call<string>("getAbsolutePath");
					}
				}
			}
		}

		return androidSavePath;
	}

	public static bool Save()
	{
		string path = GetSaveGamePath() + "/" + "savegame";

		// We can save as often as we wish.
		// We save with backups assuming this writes STRAIGHT to the disk, which may or may not be the case.
		// There are fancier techniques to hint the OS to flush the write cache.
		bool saved = Persist.SaveDataWithBackup(path + ".dat", path + ".tmp", path + ".old", current.SaveData, true);

		return saved;
	}
	
	public static bool Load()
	{
		string path = GetSaveGamePath() + "/" + "savegame";

		// Temporarily clear the current game in case the old one half-loaded.
		current = null;

		// Construct the candidate new game state.
		GameData loadGame = new GameData();

		// Attempt to load it from disk.
		bool loaded = Persist.LoadDataOrBackup(path + ".dat", path + ".tmp", path + ".old", loadGame.LoadData, true);

		// If successful, great; otherwise initialize to new game.
		current = loaded ? loadGame : new GameData();

		return loaded;
	}

	//////////////////////////////////////////////////

	// Internal entry points for save/load.
	
	void SaveData(Stream output)
	{
		BinaryWriter bout = new BinaryWriter(output);
		
		// Write the overall magic nonce and version.
		bout.Write(MAGIC_NONCE);
		bout.Write(VERSION_MAJOR);
		bout.Write(VERSION_MINOR);
		
		// Write out the real data.
		bout.Write(flags);
		bout.Write(prizesCollected);
		bout.Write(presentsCollected);
		bout.Write(presentLastAwardedTime.Ticks);
		bout.Write(trialsUsed);
		bout.Write(trialOfferRunsTilNext);
		bout.Write(trialRunsRemaining);
		bout.Write(coinsSpent);
		bout.Write(coinsCollectedTotal);
		bout.Write(coinsByAd);
		bout.Write(coinsByPresent);
		bout.Write(vehicleIndex);
		bout.Write(vehiclesUnlocked);
		bout.Write(travelledDistanceMax);
		bout.Write(travelledDistanceTotal);
		bout.Write(thrownDistanceMax);
		bout.Write(thrownDistanceTotal);
		bout.Write(thrownHeightMax);
		bout.Write(carFlipsMax);
		bout.Write(carFlipsTotal);
		bout.Write(treesHitTotal);
		
		// Write a sentinel to help check.
		bout.Write(MAGIC_NONCE);
	}
	
	bool LoadData(Stream input)
	{
		BinaryReader bin = new BinaryReader(input);
		
		uint magicNonce = bin.ReadUInt32();
		
		if (magicNonce != MAGIC_NONCE)
		{
			Debug.Log("BAD MAGIC_NONCE: 0x" + magicNonce.ToString("X8"));
			return false;
		}
		
		ushort versionMajor = bin.ReadUInt16();
		ushort versionMinor = bin.ReadUInt16();
		
		if (versionMajor == 0 && versionMinor <= 2)
		{
			return Load_v_0_X(bin, versionMajor, versionMinor);
		}
		else
		{
			Debug.Log("BAD SAVEGAME VERSION: " + versionMajor + "." + versionMinor);
			return false;
		}
	}

	void BufferRead(BinaryReader bin, byte[] buffer, int count)
	{
		int read = bin.BaseStream.ReadAtLeast(buffer.AsSpan(0, count), count, false);

		if (read < count)
		{
			throw new IOException();
		}
	}

	bool Load_v_0_X(BinaryReader bin, ushort versionMajor, ushort versionMinor)
	{
		// Diagnostic for current version.
		Debug.Assert(versionMajor == 0);
		Debug.Assert(versionMinor <= 2);

		// Read the real data.
		flags = bin.ReadUInt32();
		prizesCollected = bin.ReadInt32();
		presentsCollected = bin.ReadInt32();
		presentLastAwardedTime = new DateTime(bin.ReadInt64(), DateTimeKind.Utc);

		// Version 0.2+
		if (versionMinor >= 2)
		{
			trialsUsed = bin.ReadInt32();
			trialOfferRunsTilNext = bin.ReadInt32();
			trialRunsRemaining = bin.ReadInt32();
		}

		coinsSpent = bin.ReadInt32();
		coinsCollectedTotal = bin.ReadInt32();
		coinsByAd = bin.ReadInt32();
		coinsByPresent = bin.ReadInt32();
		vehicleIndex = bin.ReadInt32();
		BufferRead(bin, vehiclesUnlocked, VEHICLE_BYTES);
		travelledDistanceMax = bin.ReadSingle();
		travelledDistanceTotal = bin.ReadSingle();
		thrownDistanceMax = bin.ReadSingle();
		thrownDistanceTotal = bin.ReadSingle();
		thrownHeightMax = bin.ReadSingle();
		carFlipsMax = bin.ReadInt32();
		carFlipsTotal = bin.ReadInt32();
		treesHitTotal = bin.ReadInt32();

		// Check sentinel.
		uint endNonce = bin.ReadUInt32();

		return endNonce == MAGIC_NONCE;
	}
}
