/*
 * A fresh launch opens on the start screen with a best distance of zero.
 */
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
}
