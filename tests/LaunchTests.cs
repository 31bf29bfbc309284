using UnityEngine;
using Xunit;

public class LaunchTests
{
	[Fact]
	public void LaunchShowsStartScreenWithBestAndCoins()
	{
		Harness.Launch();
		Assert.Equal(HUDManager.Screen.Start, Harness.Screen);
		Assert.Contains("Best: 0", Harness.Run("show"));
	}

	[Fact]
	public void SaveRoundTripsThroughTheDataFolder()
	{
		string dir = Harness.Launch();
		GameData.AddPresentCoins(42);
		GameData.Save();
		Harness.Launch(dir);
		Assert.Equal(42, GameData.GetTotalCoinCount());
	}
}
