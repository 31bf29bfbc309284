using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests
{
	const uint Magic = 0xd0d0fa17;

	/// <summary>A new game in a new, empty save folder (no scenes); returns the save path without extension.</summary>
	static string NewGame()
	{
		Harness.Clean();
		string dir = Directory.CreateTempSubdirectory("game-test").FullName;
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		Assert.False(GameData.Load());
		return Path.Combine(dir, "savegame");
	}

	/// <summary>A save record as GameData writes it: 600 coins earned and 100 spent, vehicle 2 chosen, vehicles 0 and 2 unlocked, best run 321 m.</summary>
	static byte[] Record(uint magic = Magic, ushort major = 0, ushort minor = 2, uint end = Magic)
	{
		var m = new MemoryStream();
		var w = new BinaryWriter(m);
		w.Write(magic);
		w.Write(major);
		w.Write(minor);
		w.Write(0u);
		w.Write(1);
		w.Write(1);
		w.Write(DateTime.UtcNow.AddHours(-2).Ticks);
		if (minor >= 2)
		{
			w.Write(1);
			w.Write(4);
			w.Write(2);
		}
		w.Write(100);
		w.Write(500);
		w.Write(60);
		w.Write(40);
		w.Write(2);
		w.Write(new byte[] { 5, 0, 0, 0, 0, 0, 0, 0 });
		foreach (float f in new[] { 321f, 900f, 40f, 80f, 12f })
			w.Write(f);
		w.Write(3);
		w.Write(7);
		w.Write(4);
		w.Write(end);
		return m.ToArray();
	}

	/// <summary>Writes a file in the game's encrypted format.</summary>
	static void Put(string file, byte[] data)
	{
		Assert.True(Persist.SaveDataWithBackup(file, file + "~", file + "~~", s => s.Write(data, 0, data.Length), true));
	}

	[Fact]
	public void ProgressSavedInPlayLoadsAtLaunchAndFallsBackToTheBackup()
	{
		string dir = Harness.Launch();
		Harness.Run("click StartButton", "wait 5");
		GameManager.instance.playerVehicle.Crash(Vector3.zero, Quaternion.identity);
		Harness.Run("wait 1", "click EndButton", "click PresentBanner/Button");
		float best = GameData.GetTravelledDistanceMax();
		Assert.True(best > 0f);
		Assert.True(File.Exists(dir + "/savegame.old"));

		Harness.Launch(dir);
		Assert.Equal(best, GameData.GetTravelledDistanceMax());
		Assert.Equal(100, GameData.GetTotalCoinCount());
		Assert.Contains("Coin/Text: 100", Harness.Run("show"));

		// A damaged main file: the backup holds the save before the present.
		File.WriteAllBytes(dir + "/savegame.dat", new byte[40]);
		Harness.Launch(dir);
		Assert.Equal(best, GameData.GetTravelledDistanceMax());
		Assert.Equal(0, GameData.GetTotalCoinCount());
	}

	[Fact]
	public void DamagedMainFileLoadsTheTempAndPutsItBackAsMain()
	{
		string path = NewGame();
		GameData.AddPresentCoins(10);
		Assert.True(GameData.Save());
		GameData.AddPresentCoins(20);
		Assert.True(GameData.Save());
		Assert.False(File.Exists(path + ".tmp"));

		// A save that stopped after writing the temp file and breaking the main one.
		File.Move(path + ".dat", path + ".tmp");
		File.WriteAllBytes(path + ".dat", new byte[] { 1, 2, 3 });
		Assert.True(GameData.Load());
		Assert.Equal(30, GameData.GetTotalCoinCount());
		Assert.False(File.Exists(path + ".tmp"));
		Assert.True(GameData.Load());
		Assert.Equal(30, GameData.GetTotalCoinCount());

		// With no main file at all the temp file becomes the main one.
		File.Move(path + ".dat", path + ".tmp");
		Assert.True(GameData.Load());
		Assert.True(File.Exists(path + ".dat"));
		Assert.False(File.Exists(path + ".tmp"));
		Assert.Equal(30, GameData.GetTotalCoinCount());

		// A longer temp file left by a failed save is written over in full.
		long length = new FileInfo(path + ".dat").Length;
		File.WriteAllBytes(path + ".tmp", new byte[4096]);
		Assert.True(GameData.Save());
		Assert.Equal(length, new FileInfo(path + ".dat").Length);
	}

	[Fact]
	public void DamagedOrForeignSavesAreRefusedAndStartANewGame()
	{
		string path = NewGame();
		byte[] good = Record();
		byte[][] bad =
		{
			Record(magic: 0x12345678),
			Record(minor: 3),
			Record(major: 1, minor: 0),
			Record(end: 0),
			good[..(good.Length - 6)],
		};
		foreach (byte[] data in bad)
		{
			File.Delete(path + ".dat");
			Put(path + ".dat", data);
			Assert.False(GameData.Load());
			Assert.Equal(0, GameData.GetTotalCoinCount());
			Assert.False(GameData.GetVehicleUnlocked(2));
		}

		// Not in the encrypted format at all.
		File.WriteAllBytes(path + ".dat", good);
		Assert.False(GameData.Load());
	}

	[Fact]
	public void VersionZeroOneSaveLoadsWithTheTrialCountersAtTheirStart()
	{
		string path = NewGame();
		Put(path + ".dat", Record(minor: 1));
		Assert.True(GameData.Load());

		Assert.Equal(500, GameData.GetTotalCoinCount());
		Assert.Equal(600, GameData.GetCoinEarnTotal());
		Assert.Equal(2, GameData.GetVehicle());
		Assert.True(GameData.GetVehicleUnlocked(0) && GameData.GetVehicleUnlocked(2) && !GameData.GetVehicleUnlocked(1));
		Assert.Equal(321f, GameData.GetTravelledDistanceMax());
		Assert.Equal(80f, GameData.GetThrownDistanceTotal());
		Assert.Equal(4, GameData.GetTreesHitTotal());
		Assert.Equal(1, GameData.GetPresentsCollected());
		Assert.InRange(GameData.TimeToNextPresent().TotalHours, 3.9, 4.0);
		Assert.False(GameData.IsTrial());
		for (int run = 1; run < 10; ++run)
			GameData.ApplySessionStats();
		Assert.False(GameData.IsTrialAvailable());
		GameData.ApplySessionStats();
		Assert.True(GameData.IsTrialAvailable());

		// The 0.2 fields are read where 0.2 writes them.
		File.Delete(path + ".dat");
		Put(path + ".dat", Record());
		Assert.True(GameData.Load());
		Assert.True(GameData.IsTrial());
		Assert.Equal(500, GameData.GetTotalCoinCount());
	}

	[Fact]
	public void RunsCountTowardsTheTrialOfferAndTrialRunsDoNot()
	{
		NewGame();
		static void Runs(int n)
		{
			for (int i = 0; i < n; ++i)
				GameData.ApplySessionStats();
		}

		// The session's stats go into the totals once.
		GameData.travelledDistance = 120f;
		GameData.coinsCollected = 7;
		Runs(1);
		GameData.travelledDistance = 80f;
		Runs(1);
		Assert.Equal(120f, GameData.GetTravelledDistanceMax());
		Assert.Equal(200f, GameData.GetTravelledDistanceTotal());
		Assert.Equal(7, GameData.GetTotalCoinCount());

		// The 10th run offers a trial; one run more without taking it starts the count of 25 again.
		Runs(7);
		Assert.False(GameData.IsTrialAvailable());
		Runs(1);
		Assert.True(GameData.IsTrialAvailable());
		Runs(1);
		Assert.False(GameData.IsTrialAvailable());
		Runs(24);
		Assert.False(GameData.IsTrialAvailable());
		Runs(1);
		Assert.True(GameData.IsTrialAvailable());

		// Taking it gives three trial runs with the vehicle, which leave the count alone; 25 regular runs later it comes back.
		GameData.ActivateTrial();
		GameData.SetVehicle(3);
		Assert.False(GameData.IsTrialAvailable());
		Runs(2);
		Assert.True(GameData.IsTrial());
		Assert.Equal(3, GameData.GetVehicle());
		Runs(1);
		Assert.False(GameData.IsTrial());
		Assert.Equal(GameData.DEFAULT_VEHICLE, GameData.GetVehicle());
		Runs(24);
		Assert.False(GameData.IsTrialAvailable());
		Runs(1);
		Assert.True(GameData.IsTrialAvailable());
	}
}
