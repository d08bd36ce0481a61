using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	[Fact]
	public void GameStartsOnTheLoadingScreen()
	{
		PlayerPrefs.DeleteAll();
		Program.Start("--start", "game");
		Program.Command("wait 1");
		string screen = Program.Command("screen");
		Assert.Contains("Loading_Content", screen);
		Assert.Contains("\"Loading ..\"", screen);
	}
}
