/*
 * Clears saved preferences, starts the game through the host, waits one second and expects the
 * loading screen's text.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	[Fact]
	public void GameStartsOnTheLoadingScreen()
	{
		PlayerPrefs.DeleteAll();
		Play.Start("--start", "game");
		Play.Run("wait 1");
		string screen = Play.Run("screen");
		Assert.Contains("Loading_Content", screen);
		Assert.Contains("\"Loading ..\"", screen);
	}
}
