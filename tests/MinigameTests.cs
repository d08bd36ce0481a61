/*
 * Drives the minigames end to end through the Play script host, and separately steps their
 * controllers by hand to check the rules. Each game test starts a fresh player with
 * NewUserInGamesRoom and enters a game from the games room. It then loops with PlayUntil, which
 * advances Player.Frame one step at a time and, while no popup is up, asks a per-game helper
 * (SteerPogo, TapAtGaps, TapNextMonster, TapArrivedNote) for the next script line. TapUntilGone
 * clears the popups that end or pause a run. The rule tests instead build a game on a temporary
 * pet from TempPet and call Update with the fixed step DT.
 */
using UnityEngine;
using Priralin;
using Xunit;

public class MinigameTests
{
	// a new user: the daily reward, the welcome, the pet store's first pet bought and named Rex, home, the games room
	static void NewUserInGamesRoom()
	{
		// Clearing saved prefs before Play.Start makes the run begin as a first-time user, which
		// the scripted taps below depend on.
		PlayerPrefs.DeleteAll();
		Play.Start();
		// Script lines are split by newlines: each tapon names a control id, and each wait gives
		// the game time to finish a transition before the next tap.
		Play.Run("wait 5\ntapon rewardButton\nwait 3\ntapon helpButton\nwait 2\ntapon helpButton\nwait 1\n"
			+ "tapon item_press\nwait 1\ntapon buttonPos\nwait 1\nanswer Rex\nwait 3\n"
			+ "tapon moveButton0\nwait 6\ntapon helpButton\nwait 2\ntapon moveButton1\nwait 6");
	}

	static string Label(string id)
	{
		// Gives null rather than failing when no label with that id is found, so a missing label
		// shows up as a mismatch in the caller's assertion.
		UIControl_Label label = game.The.ui.FindControl<UIControl_Label>(id, true);
		return label == null ? null : label.text;
	}

	// taps the popup's button (again while it waits for its presents or an ad) until the popup goes
	static void TapUntilGone(CompetitionScreen screen, string id)
	{
		// The popup is captured once so the loop can tell when the screen has replaced or cleared
		// it; the loop ends as soon as infoPop is no longer this object.
		SlideOn pop = screen.infoPop;
		for (int i = 0; i < 120 && screen.infoPop == pop; i++)
			Play.Run((pop.state == SlideOn.STATE_SHOWN ? "tapon " + id : "") + "\nwait 0.5");
		Assert.NotSame(pop, screen.infoPop);
	}

	// plays frames until the screen shows a popup of type T, tapping Continue on a fall when goOn
	static bool PlayUntil<T>(CompetitionScreen screen, System.Func<string> move, int frames, bool goOn = true)
	{
		// The popup is checked before each frame, so a T already showing returns at once with no
		// frame played.
		for (int i = 0; i < frames; i++)
		{
			if (screen.infoPop is T)
				return true;
			// With goOn, a Continue popup after a fall is tapped away and the run goes on. With
			// goOn false the loop keeps stepping frames under it, so a Continue popup can end the
			// test by running out the frame budget.
			if (goOn && screen.infoPop is ContinuePopup)
				TapUntilGone(screen, "buttonCont");
			else if (screen.infoPop == null && screen.mainPop == null && move != null)
				Play.Run(move());
			Player.Frame();
		}
		// A final check after the last frame lets a popup that appears on the very last step still
		// count.
		return screen.infoPop is T;
	}

	// Pogo: tilts towards the nearest platform a bounce can reach
	float lastLanding;
	/// <summary>
	/// lastLanding is the height of the pet's feet at its most recent bounce. It is kept between
	/// calls because only the frame just after a bounce shows an upward speed close to the full
	/// JumpSpeed.
	/// </summary>
	string SteerPogo(ClimbScreen pogo)
	{
		CharacterControl_Climb guy = pogo.theGuy;
		// A bounce is recognised when vertical speed is within 0.2 of the full jump speed; at that
		// moment the feet height (centre minus halfSize) is taken as the level the pet can jump
		// from.
		if (guy.velocity.y > guy.JumpSpeed() - 0.2f)
			lastLanding = guy.position.y - guy.halfSize;
		Platform best = null;
		float bestScore = 100f;
		foreach (Platform p in pogo.platforms)
		{
			// Only platforms from just below that level to 0.5 above it count as reachable; empty
			// slots in the platform array are skipped.
			if (p == null || p.position.y < lastLanding - 0.01f || p.position.y > lastLanding + 0.5f)
				continue;
			// Score is the horizontal distance from the platform's middle minus twice its rise, so
			// higher platforms are preferred. A platform 0.3 to the side and 0.2 up scores 0.3 -
			// 0.4 = -0.1, which beats one straight under the pet at the same level (0). The
			// starting best of 100 lets any candidate win.
			float score = Mathf.Abs(p.position.x + p.width / 2 - guy.position.x) - 2f * (p.position.y - lastLanding);
			if (score < bestScore)
			{
				bestScore = score;
				best = p;
			}
		}
		// Tilt grows by 8 per unit of horizontal offset and is clamped to [-1, 1]: an offset of
		// 0.05 gives tilt 0.4, and anything past 0.125 gives full tilt. With no target the tilt is
		// 0.
		float tilt = best == null ? 0f : Mathf.Clamp((best.position.x + best.width / 2 - guy.position.x) * 8f, -1f, 1f);
		// Invariant culture keeps a dot as the decimal separator, whatever the machine's locale.
		return "tilt " + tilt.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	// Skate: taps when the platform it runs on ends just ahead
	static string TapAtGaps(JumpScreen skate)
	{
		CharacterControl_Jump guy = skate.theGuy;
		// Jumps are tried only from a platform; in the air the empty line sends nothing.
		if (!guy.onPlatform)
			return "";
		// The look-ahead point is 0.12 in front of the pet's centre.
		float ahead = guy.position.x + 0.12f;
		foreach (Platform p in skate.platforms)
		{
			// A platform is the one under the pet when its top matches the feet height within
			// 0.01. If the look-ahead point still lies over it, with 0.03 of slack past its end,
			// no tap is needed yet.
			if (p != null && Mathf.Abs(p.position.y - (guy.position.y - guy.halfSize)) < 0.01f
			    && ahead > p.position.x && ahead < p.position.x + p.width + 0.03f)
				return "";
		}
		// Otherwise the ground ends within 0.12, so a tap is sent to make the jump.
		return "tap 500 400";
	}

	[Fact]
	public void PogoTiltingClimbsToTheStarLineAndATiltOffFalls()
	{
		NewUserInGamesRoom();
		// In the games room, moveButton1 opens Pogo.
		Play.Run("tapon moveButton1\nwait 6");
		ClimbScreen pogo = game.The.climbScreen;
		Assert.Same(pogo, game.CurrentScreen);
		Play.Run("wait 2");
		// drawn with its middle on the pet (its position is its top-left corner, y up)
		Vector2 atPet = pogo.theGuy.position + new Vector2(-ClimbScreen.COLLECT_WIDTH / 2, ClimbScreen.COLLECT_WIDTH / 2);
		// A magnet placed on the pet is picked up on the next frame, which shows its upgrade text
		// and gives the magnet a range.
		pogo.AddCollectable(atPet, ClimbScreen.COLLECTABLE_TYPE_MAGNET);
		Player.Frame();
		Assert.Equal("Magnet!", Label("upgradeText"));
		Assert.True(pogo.CheckMagnetRange() > 0f);
		// a star over the pet's right side is collected, and its slot, reused after forty more, holds the new one
		int slot = pogo.nextCollect;
		pogo.AddCollectable(pogo.theGuy.position + new Vector2(0.04f, ClimbScreen.COLLECT_WIDTH / 2), ClimbScreen.COLLECTABLE_TYPE_CARROT);
		Player.Frame();
		Assert.Equal(1000, pogo.collectables[slot].moveType);
		// Adding NUM_COLLECTABLES more wraps the ring of slots once, so the same slot ends up
		// holding a fresh heart.
		for (int i = 0; i < ClimbScreen.NUM_COLLECTABLES; i++)
			pogo.AddCollectable(pogo.theGuy.position + new Vector2(0f, 5f), ClimbScreen.COLLECTABLE_TYPE_HEART);
		Assert.Equal(ClimbScreen.COLLECTABLE_TYPE_HEART, pogo.collectables[slot].typeIdx);
		Assert.Equal(-1, pogo.collectables[slot].moveType);

		// Steers with SteerPogo for up to 4000 frames; goOn is left at its default, so falls are
		// continued past.
		Assert.True(PlayUntil<WinPopup>(pogo, () => SteerPogo(pogo), 4000));
		Assert.True(pogo.xp > 0);
		Assert.True(pogo.theGuy.position.y > pogo.finishPos);
		Play.Run("wait 1");
		// The screen dump lists the visible control ids, so this checks that the Next button is
		// shown.
		Assert.Contains("buttonNext", Play.Run("screen"));

		TapUntilGone(pogo, "buttonNext");
		// After Next the game is on level 2, and holding full tilt with no steering makes the pet
		// fall until the Continue popup appears, which is left untapped.
		Play.Run("wait 4\ntilt 1");
		Assert.Equal(2, pogo.progress.currentLevel);
		Assert.True(PlayUntil<ContinuePopup>(pogo, null, 300, false));
	}

	[Fact]
	public void SkateTappingJumpsTheGapsToTheStarLine()
	{
		NewUserInGamesRoom();
		// In the games room, moveButton3 opens Skate.
		Play.Run("tapon moveButton3\nwait 6");
		JumpScreen skate = game.The.jumpScreen;
		Assert.Same(skate, game.CurrentScreen);
		// Sending no taps lets the pet run into the first gap, which brings up the Continue popup;
		// Retry then restarts the level.
		Assert.True(PlayUntil<ContinuePopup>(skate, null, 600, false));
		TapUntilGone(skate, "buttonRetry");
		Play.Run("wait 3");
		Assert.True(PlayUntil<WinPopup>(skate, () => TapAtGaps(skate), 4000));
		Assert.True(skate.theGuy.position.x > skate.finishPos);
	}

	// Memory: taps the monster at its middle
	static string TapMonster(SimonScreen memory, int idx)
	{
		Character monster = memory.characters[idx];
		// Converts the monster's normalised top-left corner to the pixel middle. x adds half of
		// widPerc before scaling by Screen.width. The height is widPerc scaled by ScreenWidOverH
		// into a fraction of screen height, so y adds half of that before scaling by
		// Screen.height.
		float x = (monster.position.x + monster.widPerc / 2) * Screen.width;
		float y = (monster.position.y + monster.widPerc * game.ScreenWidOverH() / 2) * Screen.height;
		return "tap " + (int)x + " " + (int)y;
	}

	static string TapNextMonster(SimonScreen memory)
	{
		// Taps only in the user's turn and while run positions remain; otherwise it sends nothing,
		// so frames keep advancing.
		if (memory.state != SimonScreen.STATE_USERPLAY || memory.currentRunPos >= memory.runLength)
			return "";
		// runChars maps each run position to the index of the monster to tap.
		return TapMonster(memory, memory.runChars[memory.currentRunPos]);
	}

	// Music: a note that has come down to the press buttons
	static bool Arrived(UIControl c)
	{
		// A note has arrived when it is a visible Button_ control whose vertical middle lies
		// between 76% and 88% of the screen height, the band of the press buttons.
		return c.id != null && c.id.StartsWith("Button_") && c.visible
		    && c.rect.y + c.rect.height / 2 > 0.76f * Screen.height && c.rect.y + c.rect.height / 2 < 0.88f * Screen.height;
	}

	// Music: taps the lane of an arrived note (of a chord, a lane not yet tapped)
	static UIControl tappedNote;
	/// <summary>
	/// tappedNote remembers the last note tapped so the same note isn't tapped again on the next
	/// frame; a second arrived note, such as the other note of a chord, is picked on a later call.
	/// </summary>
	static string TapArrivedNote()
	{
		// The fretboard's inner width is split into four equal lanes.
		float laneWidth = game.GetFretboardInnerWidth() / 4;
		foreach (UIControl c in UISystem.controls)
		{
			if (c != tappedNote && Arrived(c))
			{
				tappedNote = c;
				// Lane numbers start at 1: a note whose middle is 1.5 lane widths from the
				// fretboard's start gives (int)1.5 + 1 = 2, so PressButton_2.
				return "tapon PressButton_" + (1 + (int)((c.rect.x + c.rect.width / 2 - game.GetFretboardInnerStartX()) / laneWidth));
			}
		}
		return "";
	}

	// Music: two arrived notes side by side (a chord)
	static bool ChordArrived()
	{
		// Records the y of each arrived note; a y seen twice means two notes side by side in one
		// row.
		System.Collections.Generic.List<float> heights = new System.Collections.Generic.List<float>();
		foreach (UIControl c in UISystem.controls)
		{
			if (Arrived(c))
			{
				if (heights.Contains(c.rect.y))
					return true;
				heights.Add(c.rect.y);
			}
		}
		return false;
	}

	[Fact]
	public void MemoryTappingTheMonstersInOrderGrowsTheRunToAWin()
	{
		NewUserInGamesRoom();
		// In the games room, moveButton2 opens Memory.
		Play.Run("tapon moveButton2\nwait 2");
		SimonScreen memory = game.The.simonScreen;
		Assert.Same(memory, game.CurrentScreen);
		Assert.Contains("WATCH THE ORDER", Play.Run("screen"));
		// The starting run length is kept so the test can show the run grew by the time of the
		// win.
		int runLength = memory.runLength;

		// Steps up to 600 frames until it is the user's turn with no popup up. During playback,
		// the monster at the current run position must be moving.
		for (int i = 0; i < 600 && (memory.state != SimonScreen.STATE_USERPLAY || memory.infoPop != null); i++)
		{
			Player.Frame();
			if (memory.state == SimonScreen.STATE_PLAYBACK && memory.currentRunPos >= 0)
				Assert.True(memory.characters[memory.runChars[memory.currentRunPos]].moving);
		}
		// Takes the monster after the first one of the run, wrapping with the modulo, so the tap
		// differs from the expected one whenever there are at least two monsters.
		int wrong = (memory.runChars[0] + 1) % memory.numCharacters;
		Play.Run(TapMonster(memory, wrong) + "\nwait 0.5");
		Assert.Contains("WHOOPS WRONG MOVE!", Play.Run("screen"));
		// The wrong move leads to a Continue popup, and buttonCont carries on from it.
		Assert.True(PlayUntil<ContinuePopup>(memory, null, 300, false));

		TapUntilGone(memory, "buttonCont");
		// With goOn false, any further Continue popup stalls the loop until its 6000 frames run
		// out, which fails the test.
		Assert.True(PlayUntil<WinPopup>(memory, () => TapNextMonster(memory), 6000, false));
		Assert.True(memory.runLength > runLength);
	}

	[Fact]
	public void MusicTapsInTimeTickAndRaiseTheBarMissesEmptyIt()
	{
		NewUserInGamesRoom();
		// In the games room, moveButton4 opens Music.
		Play.Run("tapon moveButton4\nwait 1.5");
		SingScreen music = game.The.singScreen;
		Assert.Same(music, game.CurrentScreen);
		// a lane tapped while the level's banner shows is no miss
		Assert.NotNull(music.infoPop);
		Assert.DoesNotContain("Cross_Image", Play.Run("tapon PressButton_2\nscreen"));
		// Sending no taps lets the notes pass unplayed until the Continue popup appears. The miss
		// cross is then on screen, and it goes once the particles are removed.
		Play.Run("wait 2.5");
		Assert.True(PlayUntil<ContinuePopup>(music, null, 1200, false));
		Assert.Contains("Cross_Image", Play.Run("screen"));
		game.ParticleManager.RemoveAllParticles();
		Assert.DoesNotContain("Cross_Image", Play.Run("screen"));

		// Retry restarts the level, and the wait lets it begin again.
		TapUntilGone(music, "buttonRetry");
		Play.Run("wait 3");
		// one lane of a chord pressed twice counts once
		for (int i = 0; i < 2000 && !ChordArrived(); i++)
		{
			// Plays single notes as they arrive, for at most 2000 frames, until two notes reach
			// the buttons in the same row.
			Play.Run(TapArrivedNote());
			Player.Frame();
		}
		int xp = music.xp;
		string tap = TapArrivedNote();
		Play.Run(tap + "\n" + tap);
		Assert.Equal(xp + 1, music.xp);
		// TapArrivedNote is passed directly as the move source; with goOn false, a miss that ends
		// the run fails the test.
		Assert.True(PlayUntil<WinPopup>(music, TapArrivedNote, 4000, false));
		Assert.True(music.xp > 20);
		Assert.True(music.goScore > music.aimTime);
	}

	[Fact]
	public void WinPopupFillsTheXPBarOpensPresentsLevelsUpAndGoesHome()
	{
		NewUserInGamesRoom();
		Play.Run("tapon moveButton2\nwait 2");
		SimonScreen memory = game.The.simonScreen;
		Character rex = memory.theChar;
		// XP is set one short of the target for Rex's level, so the XP from the win takes Rex to
		// level 2.
		rex.xp = game.CalcXPTargetFromLevel(rex.level) - 1;
		// The sum of the four stats, to compare once the level-up has added statsPerLevel.
		int stats = rex.strength + rex.intelligence + rex.agility + rex.confidence;
		int marbles = game.The.Marbles;
		int piggies = game.Piggies;
		Assert.True(PlayUntil<WinPopup>(memory, () => TapNextMonster(memory), 6000, false));
		// Two presents are set after the win shows, so the popup has presents to open while it
		// plays out.
		memory.presentsCollected = 2;

		string seen = "";
		WinPopup win = (WinPopup)memory.infoPop;
		// Gathers every screen dump while the popup plays out, 0.2 seconds at a time for up to 900
		// rounds, so controls that show only briefly, like the XP bar's side and the level text,
		// are still caught.
		for (int i = 0; i < 900 && !win.displaying; i++)
		{
			Play.Run("wait 0.2");
			seen += Play.Run("screen");
		}
		Assert.Contains("progressBarSide", seen);
		Assert.Contains("\"Level 2\"", seen);
		Assert.Contains("winLevel", seen);
		Assert.Equal(2, rex.level);
		Assert.Equal(stats + RemoteConfig.data.statsPerLevel, rex.strength + rex.intelligence + rex.agility + rex.confidence);
		Assert.True(game.The.Marbles > marbles);
		// At least one present's reward control must appear in the gathered dumps.
		Assert.Matches("win(Marbles|Piggies|Item)", seen);

		TapUntilGone(memory, "buttonHome");
		Play.Run("wait 3");
		Assert.Contains("gamesRoot", Play.Run("screen"));
		// buttonCorner opens the character popup, and its tab1 page shows the level reached.
		Play.Run("tapon buttonCorner\nwait 1\ntapon tab1\nwait 1");
		Assert.Contains("Level Reached: 2", Play.Run("screen"));
	}

	[Fact]
	public void ContinueSpendsAPiggyOrOpensTheBankRetryAndHome()
	{
		NewUserInGamesRoom();
		Play.Run("tapon moveButton3\nwait 6");
		JumpScreen skate = game.The.jumpScreen;
		int piggies = game.Piggies;
		// Sending no taps ends in a Continue popup at the first gap. Continuing costs one piggy,
		// and the pet then keeps moving forward.
		Assert.True(PlayUntil<ContinuePopup>(skate, null, 600, false));
		TapUntilGone(skate, "buttonCont");
		Assert.Equal(piggies - 1, game.Piggies);
		float x = skate.theGuy.position.x;
		Play.Run("wait 1");
		Assert.Null(skate.infoPop);
		Assert.True(skate.theGuy.position.x > x);

		// With no piggies, Continue opens the bank instead and spends nothing; closing the bank
		// leaves the Continue popup up for Retry.
		game.Piggies = 0;
		Assert.True(PlayUntil<ContinuePopup>(skate, null, 900, false));
		Play.Run("wait 2\ntapon buttonCont\nwait 1");
		Assert.IsType<MoneyStore>(skate.mainPop);
		Assert.Equal(0, game.Piggies);
		Play.Run("tapon closeButton\nwait 1");
		Assert.Null(skate.mainPop);

		// Retry restarts level 1 with the pet back near the start, and Home goes back to the games
		// room.
		TapUntilGone(skate, "buttonRetry");
		Play.Run("wait 3");
		Assert.Equal(1, skate.progress.currentLevel);
		Assert.True(skate.theGuy.position.x < 2f);
		Assert.True(PlayUntil<ContinuePopup>(skate, null, 900, false));
		TapUntilGone(skate, "buttonHome");
		Play.Run("wait 3");
		Assert.Contains("gamesRoot", Play.Run("screen"));
	}

	// rules: a game started on a temporary pet (as Memory makes them), its controller stepped by hand
	const float DT = 1f / 30f;

	/// <summary>
	/// Starts the game with fresh prefs and makes a Character of the first type with id -1 and the
	/// name "temp", so the rule tests don't use a saved pet.
	/// </summary>
	static Character TempPet()
	{
		PlayerPrefs.DeleteAll();
		Play.Start();
		Play.Run("wait 5");
		return new Character(Characters.The().types[0], -1, "temp");
	}

	static ClimbScreen NewPogo()
	{
		Character pet = TempPet();
		ClimbScreen pogo = game.The.climbScreen;
		pogo.NewGame(pet);
		pogo.ClearPlatforms();
		pogo.AddPlatform(new Vector2(0.4f, 1f));
		return pogo;
	}

	static JumpScreen NewSkate()
	{
		Character pet = TempPet();
		JumpScreen skate = game.The.jumpScreen;
		skate.NewGame(pet);
		skate.ClearPlatforms();
		skate.AddPlatform(new Vector2(0.1f, 0.1f));
		skate.AddPlatform(new Vector2(0.1f + JumpScreen.PLATFORM_WIDTH, 0.1f));
		return skate;
	}

	[Fact]
	public void PogoLandsOnlyFallingOntoAPlatformTopAndBouncesBack()
	{
		ClimbScreen pogo = NewPogo();
		CharacterControl_Climb guy = pogo.theGuy;
		// top is the height of the pet's centre when its feet rest on the platform at y = 1.
		float top = 1f + guy.halfSize;

		// Falling at speed 1 from 0.02 above covers 1/30 ≈ 0.033 in one step, which passes the
		// top. The pet is snapped to the top and bounces with the full jump speed.
		guy.position = new Vector2(0.45f, top + 0.02f);
		guy.velocity = new Vector2(0f, -1f);
		guy.Update(DT);
		Assert.Equal(top, guy.position.y, 4);
		Assert.Equal(guy.JumpSpeed(), guy.velocity.y, 4);

		// Moving up through the top from below is no landing: gravity only slows the pet, and it
		// keeps rising.
		guy.position = new Vector2(0.45f, top - 0.02f);
		guy.velocity = new Vector2(0f, 1f);
		guy.Update(DT);
		Assert.True(guy.velocity.y < 1f);
		Assert.True(guy.position.y > top - 0.02f);

		// At x 0.9 the pet is beside the platform, so it falls past the top and keeps falling.
		guy.position = new Vector2(0.9f, top + 0.02f);
		guy.velocity = new Vector2(0f, -1f);
		guy.Update(DT);
		Assert.True(guy.position.y < top);
		Assert.True(guy.velocity.y < 0f);
	}

	[Fact]
	public void PogoTiltMovesItSidewaysAndTheBounceGrowsWithStrengthSpringRocketAndJumpMod()
	{
		ClimbScreen pogo = NewPogo();
		CharacterControl_Climb guy = pogo.theGuy;
		// Far above the platform, so nothing is hit during this step.
		guy.position = new Vector2(0.5f, 2f);
		guy.velocity = Vector2.zero;
		// Full tilt for one step moves x by exactly TILT_SPEED * DT. The tilt is reset straight
		// after so later steps aren't pushed sideways.
		Player.Tilt(1f);
		guy.Update(DT);
		Player.Tilt(0f);
		Assert.Equal(0.5f + CharacterControl_Climb.TILT_SPEED * DT, guy.position.x, 4);
		Assert.Equal(guy.position.y, guy.checkHeight);

		float jump = guy.JumpSpeed();
		// Strength raises the jump speed.
		pogo.theChar.strength += 10;
		Assert.True(guy.JumpSpeed() > jump);
		jump = guy.JumpSpeed();
		pogo.currentUpgrades[ClimbScreen.UPGRADE_TYPE_SPRING] = new Collectable(ClimbScreen.COLLECTABLE_TYPE_SPRING, pogo);
		// The spring scales the jump speed by the square root of SPRING_MOD, so under constant
		// gravity the bounce height scales by SPRING_MOD.
		Assert.Equal(jump * Mathf.Sqrt(CharacterControl_Climb.SPRING_MOD), guy.JumpSpeed(), 3);

		// A jumpMod of 4 on a fresh jump gives twice the jump speed less one step of gravity.
		// jumpMod then drops back to 1, so it applies to one jump only.
		guy.StartJump();
		guy.jumpMod = 4f;
		guy.Update(DT);
		Assert.Equal(2f * guy.JumpSpeed() - CharacterControl_Climb.GRAVITY * DT, guy.velocity.y, 3);
		Assert.Equal(1f, guy.jumpMod);

		// With the HIGH upgrade held, vertical speed becomes ROCKET_SPEED even while the pet is
		// falling.
		pogo.currentUpgrades[ClimbScreen.UPGRADE_TYPE_HIGH] = new Collectable(ClimbScreen.COLLECTABLE_TYPE_HIGH, pogo);
		guy.velocity = new Vector2(0f, -1f);
		guy.Update(DT);
		Assert.Equal(CharacterControl_Climb.ROCKET_SPEED, guy.velocity.y);
	}

	[Fact]
	public void SkateRunsToItsAimSpeedLandsOnPlatformsAndJumpsOnlyFromThemOrWithExtraJumps()
	{
		JumpScreen skate = NewSkate();
		CharacterControl_Jump guy = skate.theGuy;
		// With aimSpeed 0.5, dropping 0.02 onto the first platform lands the pet with its centre
		// at 0.1 + halfSize.
		guy.aimSpeed = 0.5f;
		guy.position = new Vector2(0.2f, 0.1f + guy.halfSize + 0.02f);
		guy.velocity = new Vector2(0f, -1f);
		guy.Update(DT);
		Assert.True(guy.onPlatform);
		Assert.Equal(0.1f + guy.halfSize, guy.position.y, 4);
		// 60 steps of DT are two seconds. Horizontal speed reaches aimSpeed and the pet runs off
		// the end of the platforms into the air.
		for (int i = 0; i < 60; i++)
			guy.Update(DT);
		Assert.Equal(0.5f, guy.velocity.x, 4);
		Assert.False(guy.onPlatform);

		// In the air there is no jump until the triple-jump upgrade adds one extra, and that extra
		// is spent after one use.
		Assert.False(guy.TryJump());
		skate.currentUpgrades[JumpScreen.UPGRADE_TYPE_TRIPPLE] = new Collectable(JumpScreen.COLLECTABLE_TYPE_TRIPPLE, skate);
		Assert.Equal(1, skate.ExtraJumps());
		Assert.True(guy.TryJump());
		Assert.Equal(guy.JumpSpeed(), guy.velocity.y);
		Assert.False(guy.TryJump());

		// Landing on a platform again makes a jump possible, and the jump leaves the platform.
		guy.position = new Vector2(0.2f, 0.1f + guy.halfSize + 0.02f);
		guy.velocity = new Vector2(0.5f, -1f);
		guy.Update(DT);
		Assert.True(guy.TryJump());
		Assert.False(guy.onPlatform);

		float jump = guy.JumpSpeed();
		skate.currentUpgrades[JumpScreen.UPGRADE_TYPE_SPRING] = new Collectable(JumpScreen.COLLECTABLE_TYPE_SPRING, skate);
		// The spring scales the jump by the square root of SPRING_MOD, and agility adds to the
		// jump speed on top of that.
		Assert.Equal(jump * Mathf.Sqrt(CharacterControl_Jump.SPRING_MOD), guy.JumpSpeed(), 3);
		skate.theChar.agility += 10;
		Assert.True(guy.JumpSpeed() > jump * Mathf.Sqrt(CharacterControl_Jump.SPRING_MOD));
	}

	[Fact]
	public void StarCountsGrowWithTheBestScoresUpToThree()
	{
		// Star thresholds for game 0. A third of the per-star height (scaled by SCORE_MULT) plus
		// 0.1 earns one star, and twice the per-star height earns the maximum of three.
		float height = game.HeightPerStar(0) * ClimbScreen.SCORE_MULT;
		Assert.Equal(0, game.CalcStarCountHeight(0f, 0));
		Assert.Equal(1, game.CalcStarCountHeight(height / 3f + 0.1f, 0));
		Assert.Equal(3, game.CalcStarCountHeight(height * 2f, 0));
		Assert.Equal(2, game.CalcStarCountDist(game.DistPerStar(0) * 0.7f, 0));
		// Time-based stars: 29 earns none and 95 earns three.
		Assert.Equal(0, game.CalcStarCountTime(29f, 0));
		Assert.Equal(3, game.CalcStarCountTime(95f, 0));
		Assert.Equal(1, game.CalcStarCountSimon(5f, 0));
	}

	[Fact]
	public void EveryTuneLoadsWithItsButtonsInTimeAndANoteForEachPressedButton()
	{
		// Tune files 0 to 10 are each loaded by the game, then parsed here line by line to check
		// their layout.
		TempPet();
		for (int t = 0; t <= 10; t++)
		{
			game.The.singScreen.LoadButtons("Tunes/TuneButtons" + t, 0f);
			using (System.IO.StreamReader r = TextAssetStreamReader.Create("Tunes/TuneButtons" + t))
			{
				// The layout read here is a skipped line, then the total length, another skipped
				// line, then the button count (8 to 40). Each button then has a skipped line, its
				// time, a skipped line, a four-character mask of 0s and 1s, a skipped line, and
				// one number per pressed lane.
				r.ReadLine();
				float total = float.Parse(r.ReadLine(), System.Globalization.CultureInfo.InvariantCulture);
				r.ReadLine();
				int count = int.Parse(r.ReadLine());
				Assert.InRange(count, 8, 40);
				float last = -1f;
				for (int b = 0; b < count; b++)
				{
					r.ReadLine();
					float time = float.Parse(r.ReadLine(), System.Globalization.CultureInfo.InvariantCulture);
					// Button times must rise by at least 0.01 each and stay at least 0.01 short of
					// the total.
					Assert.InRange(time, last + 0.01f, total - 0.01f);
					last = time;
					r.ReadLine();
					string pressed = r.ReadLine();
					Assert.Matches("^[01]{4}$", pressed);
					Assert.Contains("1", pressed);
					r.ReadLine();
					foreach (char c in pressed)
						if (c == '1')
							Assert.InRange(int.Parse(r.ReadLine()), -12, 24);
				}
				// Nothing may follow the last button.
				Assert.Null(r.ReadLine());
			}
		}
		// Finally all 11 files are loaded in one call to LoadAllButtons.
		game.The.singScreen.LoadAllButtons("Tunes/TuneButtons", 11, 0f);
	}
}
