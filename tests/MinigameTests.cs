using UnityEngine;
using Priralin;
using Xunit;

public class MinigameTests
{
	// a new user: the daily reward, the welcome, the pet store's first pet bought and named Rex, home, the games room
	static void NewUserInGamesRoom()
	{
		PlayerPrefs.DeleteAll();
		Program.Start();
		Run("wait 5", "tapon rewardButton", "wait 3", "tapon helpButton", "wait 2", "tapon helpButton", "wait 1",
			"tapon item_press", "wait 1", "tapon buttonPos", "wait 1", "answer Rex", "wait 3",
			"tapon moveButton0", "wait 6", "tapon helpButton", "wait 2", "tapon moveButton1", "wait 6");
	}

	static string Run(params string[] lines)
	{
		string output = "";
		foreach (string line in lines)
			output = Program.Command(line);
		return output;
	}

	static string Label(string id)
	{
		UIControl_Label label = game.The.ui.FindControl<UIControl_Label>(id, true);
		return label == null ? null : label.text;
	}

	// taps the popup's button (again while it waits for its presents or an ad) until the popup goes
	static void TapUntilGone(CompetitionScreen screen, string id)
	{
		SlideOn pop = screen.infoPop;
		for (int i = 0; i < 120 && screen.infoPop == pop; i++)
			Run(pop.state == SlideOn.STATE_SHOWN ? "tapon " + id : "", "wait 0.5");
		Assert.NotSame(pop, screen.infoPop);
	}

	// plays frames until the screen shows a popup of type T, tapping Continue on a fall when goOn
	static bool PlayUntil<T>(CompetitionScreen screen, System.Func<string> move, int frames, bool goOn = true)
	{
		for (int i = 0; i < frames; i++)
		{
			if (screen.infoPop is T)
				return true;
			if (goOn && screen.infoPop is ContinuePopup)
				TapUntilGone(screen, "buttonCont");
			else if (screen.infoPop == null && screen.mainPop == null && move != null)
				Program.Command(move());
			Player.Frame();
		}
		return screen.infoPop is T;
	}

	// Pogo: tilts towards the nearest platform a bounce can reach
	float lastLanding;
	string SteerPogo(ClimbScreen pogo)
	{
		CharacterControl_Climb guy = pogo.theGuy;
		if (guy.velocity.y > guy.JumpSpeed() - 0.2f)
			lastLanding = guy.position.y - guy.halfSize;
		Platform best = null;
		float bestScore = 100f;
		foreach (Platform p in pogo.platforms)
		{
			if (p == null || p.position.y < lastLanding - 0.01f || p.position.y > lastLanding + 0.5f)
				continue;
			float score = Mathf.Abs(p.position.x + p.width / 2 - guy.position.x) - 2f * (p.position.y - lastLanding);
			if (score < bestScore)
			{
				bestScore = score;
				best = p;
			}
		}
		float tilt = best == null ? 0f : Mathf.Clamp((best.position.x + best.width / 2 - guy.position.x) * 8f, -1f, 1f);
		return "tilt " + tilt.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	// Skate: taps when the platform it runs on ends just ahead
	static string TapAtGaps(JumpScreen skate)
	{
		CharacterControl_Jump guy = skate.theGuy;
		if (!guy.onPlatform)
			return "";
		float ahead = guy.position.x + 0.12f;
		foreach (Platform p in skate.platforms)
		{
			if (p != null && Mathf.Abs(p.position.y - (guy.position.y - guy.halfSize)) < 0.01f
			    && ahead > p.position.x && ahead < p.position.x + p.width + 0.03f)
				return "";
		}
		return "tap 500 400";
	}

	[Fact]
	public void PogoTiltingClimbsToTheStarLineAndATiltOffFalls()
	{
		NewUserInGamesRoom();
		Run("tapon moveButton1", "wait 6");
		ClimbScreen pogo = game.The.climbScreen;
		Assert.Same(pogo, game.CurrentScreen);
		Run("wait 2");
		Vector2 atPet = pogo.theGuy.position - new Vector2(ClimbScreen.COLLECT_WIDTH, ClimbScreen.COLLECT_WIDTH);
		pogo.AddCollectable(atPet, ClimbScreen.COLLECTABLE_TYPE_MAGNET);
		Player.Frame();
		Assert.Equal("Magnet!", Label("upgradeText"));
		Assert.True(pogo.CheckMagnetRange() > 0f);

		Assert.True(PlayUntil<WinPopup>(pogo, () => SteerPogo(pogo), 4000));
		Assert.True(pogo.xp > 0);
		Assert.True(pogo.theGuy.position.y > pogo.finishPos);
		Assert.Contains("buttonNext", Run("wait 1", "screen"));

		TapUntilGone(pogo, "buttonNext");
		Run("wait 4", "tilt 1");
		Assert.Equal(2, pogo.progress.currentLevel);
		Assert.True(PlayUntil<ContinuePopup>(pogo, null, 300, false));
	}

	[Fact]
	public void SkateTappingJumpsTheGapsToTheStarLine()
	{
		NewUserInGamesRoom();
		Run("tapon moveButton3", "wait 6");
		JumpScreen skate = game.The.jumpScreen;
		Assert.Same(skate, game.CurrentScreen);
		Assert.True(PlayUntil<ContinuePopup>(skate, null, 600, false));
		TapUntilGone(skate, "buttonRetry");
		Run("wait 3");
		Assert.True(PlayUntil<WinPopup>(skate, () => TapAtGaps(skate), 4000));
		Assert.True(skate.theGuy.position.x > skate.finishPos);
	}

	// Memory: taps the monster at its middle
	static string TapMonster(SimonScreen memory, int idx)
	{
		Character monster = memory.characters[idx];
		float x = (monster.position.x + monster.widPerc / 2) * Screen.width;
		float y = (monster.position.y + monster.widPerc * game.ScreenWidOverH() / 2) * Screen.height;
		return "tap " + (int)x + " " + (int)y;
	}

	static string TapNextMonster(SimonScreen memory)
	{
		if (memory.state != SimonScreen.STATE_USERPLAY || memory.currentRunPos >= memory.runLength)
			return "";
		return TapMonster(memory, memory.runChars[memory.currentRunPos]);
	}

	// Music: taps the lane of a note that has come down to the press buttons
	static string TapArrivedNote()
	{
		float laneWidth = game.GetFretboardInnerWidth() / 4;
		foreach (UIControl c in UISystem.controls)
		{
			if (c.id != null && c.id.StartsWith("Button_") && c.visible
			    && c.rect.y + c.rect.height / 2 > 0.76f * Screen.height && c.rect.y + c.rect.height / 2 < 0.88f * Screen.height)
				return "tapon PressButton_" + (1 + (int)((c.rect.x + c.rect.width / 2 - game.GetFretboardInnerStartX()) / laneWidth));
		}
		return "";
	}

	[Fact]
	public void MemoryTappingTheMonstersInOrderGrowsTheRunToAWin()
	{
		NewUserInGamesRoom();
		Run("tapon moveButton2", "wait 2");
		SimonScreen memory = game.The.simonScreen;
		Assert.Same(memory, game.CurrentScreen);
		Assert.Contains("WATCH THE ORDER", Run("screen"));
		int runLength = memory.runLength;

		for (int i = 0; i < 600 && (memory.state != SimonScreen.STATE_USERPLAY || memory.infoPop != null); i++)
			Player.Frame();
		int wrong = (memory.runChars[0] + 1) % memory.numCharacters;
		Assert.Contains("WHOOPS WRONG MOVE!", Run(TapMonster(memory, wrong), "wait 0.5", "screen"));
		Assert.True(PlayUntil<ContinuePopup>(memory, null, 300, false));

		TapUntilGone(memory, "buttonCont");
		Assert.True(PlayUntil<WinPopup>(memory, () => TapNextMonster(memory), 6000, false));
		Assert.True(memory.runLength > runLength);
	}

	[Fact]
	public void MusicTapsInTimeTickAndRaiseTheBarMissesEmptyIt()
	{
		NewUserInGamesRoom();
		Run("tapon moveButton4", "wait 4");
		SingScreen music = game.The.singScreen;
		Assert.Same(music, game.CurrentScreen);
		Assert.True(PlayUntil<ContinuePopup>(music, null, 1200, false));
		Assert.Contains("Cross_Image", Run("screen"));

		TapUntilGone(music, "buttonRetry");
		Run("wait 3");
		Assert.True(PlayUntil<WinPopup>(music, TapArrivedNote, 4000, false));
		Assert.True(music.xp > 20);
		Assert.True(music.goScore > music.aimTime);
	}

	[Fact]
	public void WinPopupFillsTheXPBarOpensPresentsLevelsUpAndGoesHome()
	{
		NewUserInGamesRoom();
		Run("tapon moveButton2", "wait 2");
		SimonScreen memory = game.The.simonScreen;
		Character rex = memory.theChar;
		rex.xp = game.CalcXPTargetFromLevel(rex.level) - 1;
		int stats = rex.strength + rex.intelligence + rex.agility + rex.confidence;
		int marbles = game.The.Marbles;
		int piggies = game.Piggies;
		Assert.True(PlayUntil<WinPopup>(memory, () => TapNextMonster(memory), 6000, false));
		memory.presentsCollected = 2;

		string seen = "";
		WinPopup win = (WinPopup)memory.infoPop;
		for (int i = 0; i < 900 && !win.displaying; i++)
			seen += Run("wait 0.2", "screen");
		Assert.Contains("progressBarSide", seen);
		Assert.Contains("\"Level 2\"", seen);
		Assert.Contains("winLevel", seen);
		Assert.Equal(2, rex.level);
		Assert.Equal(stats + RemoteConfig.data.statsPerLevel, rex.strength + rex.intelligence + rex.agility + rex.confidence);
		Assert.True(game.The.Marbles > marbles);
		Assert.Matches("win(Marbles|Piggies|Item)", seen);

		TapUntilGone(memory, "buttonHome");
		Assert.Contains("gamesRoot", Run("wait 3", "screen"));
		Assert.Contains("Level Reached: 2", Run("tapon buttonCorner", "wait 1", "tapon tab1", "wait 1", "screen"));
	}

	[Fact]
	public void ContinueSpendsAPiggyOrOpensTheBankRetryAndHome()
	{
		NewUserInGamesRoom();
		Run("tapon moveButton3", "wait 6");
		JumpScreen skate = game.The.jumpScreen;
		int piggies = game.Piggies;
		Assert.True(PlayUntil<ContinuePopup>(skate, null, 600, false));
		TapUntilGone(skate, "buttonCont");
		Assert.Equal(piggies - 1, game.Piggies);
		float x = skate.theGuy.position.x;
		Run("wait 1");
		Assert.Null(skate.infoPop);
		Assert.True(skate.theGuy.position.x > x);

		game.Piggies = 0;
		Assert.True(PlayUntil<ContinuePopup>(skate, null, 900, false));
		Run("wait 2", "tapon buttonCont", "wait 1");
		Assert.IsType<MoneyStore>(skate.mainPop);
		Assert.Equal(0, game.Piggies);
		Run("tapon closeButton", "wait 1");
		Assert.Null(skate.mainPop);

		TapUntilGone(skate, "buttonRetry");
		Run("wait 3");
		Assert.Equal(1, skate.progress.currentLevel);
		Assert.True(skate.theGuy.position.x < 2f);
		Assert.True(PlayUntil<ContinuePopup>(skate, null, 900, false));
		TapUntilGone(skate, "buttonHome");
		Assert.Contains("gamesRoot", Run("wait 3", "screen"));
	}
}
