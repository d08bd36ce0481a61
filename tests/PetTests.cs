/*
 * Checks the pet side of the game. Buying and naming pets, the home screen, help popups, the
 * doors, fridge, mall, wardrobe, bank, character popup and games room are driven through the Play
 * script host, and the rules for stats, presents, wardrobe space, accessories and level progress
 * are called directly. Most tests begin with AtHome, which saves a rabbit named Rex, marks the
 * day's reward and first help as done, and restarts to the home screen. TapNth and Text read the
 * screen dump, where a line holds a control id, its rectangle in parentheses, then its text; Buy
 * pairs a tap on a store item with Yes on its panel. Later calls to Play.Start reload from saved
 * prefs to show what persists.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class PetTests
{
	/// <summary>
	/// The pet the tests act on: the ownedHead of Characters.
	/// </summary>
	static Character Pet { get { return Characters.The().ownedHead; } }

	// a player who has Rex (a Bunny), past the day's reward and the first help, at home
	static void AtHome(params string[] args)
	{
		// The first Start gives CreateNewCharacter a running game to save Rex into. The reward day
		// is set to today and the congrats help marked as shown. The second Start reloads from
		// those prefs and ends on the home screen.
		PlayerPrefs.DeleteAll();
		Play.Start(args);
		game.CreateNewCharacter(CharacterType.type_rabbit, "Rex");
		PlayerPrefs.SetInt("DailyRewards_LastDay", game.GetDaysFromTick());
		PlayerPrefs.SetInt("ShownHelpCongrats", 1);
		Play.Start(args);
		Play.Run("wait 5");
		Assert.IsType<HomeScreen>(game.CurrentScreen);
	}

	// taps the middle of the n-th visible control with that id
	static void TapNth(string id, int n)
	{
		foreach (string line in Play.Run("screen").Split('\n'))
		{
			// Lines for other ids are skipped, and n-- > 0 skips the first n matches, so n = 0
			// taps the first match.
			if (!line.Contains(" " + id + " (") || n-- > 0)
				continue;
			// The rectangle reads (x,y,w,h) in pixels and the tap goes to its middle:
			// (82,31,778,614) gives a tap at 471, 338.
			int a = line.IndexOf('(');
			string[] r = line.Substring(a + 1, line.IndexOf(')') - a - 1).Split(',');
			Play.Run("tap " + (int.Parse(r[0]) + int.Parse(r[2]) / 2) + " " + (int.Parse(r[1]) + int.Parse(r[3]) / 2));
			return;
		}
		Assert.Fail("no visible " + id);
	}

	// the text of the visible control with that id
	static string Text(string screen, string id)
	{
		foreach (string line in screen.Split('\n'))
			if (line.Contains(" " + id + " ("))
				return line.Substring(line.IndexOf(") ") + 2);
		return null;
	}

	// opens item n of the open store and presses Yes on its panel; returns the panel's screen
	static string Buy(int n)
	{
		// The panel is captured before Yes is pressed, so callers can check its wording; the
		// half-second waits let each popup appear.
		TapNth("item_press", n);
		string panel = Play.Run("wait 0.5\nscreen");
		Play.Run("tapon buttonPos\nwait 0.5");
		return panel;
	}

	// ---- the jobs, played through the host ----

	[Fact]
	public void BuyAMonsterAndNameIt()
	{
		PlayerPrefs.DeleteAll();
		Play.Start();
		// A fresh user: after the reward and two helps, the pet store is open on its Crazys tab.
		Play.Run("wait 4\ntapon rewardButton\nwait 3\ntapon helpButton\nwait 3\ntapon helpButton\nwait 1");
		string crazys = Play.Run("screen");
		Assert.Contains("\"Crazys\"", crazys);
		Assert.Contains("itembutton_4", crazys);	// Bunny, Lion, Panda, Moo, Golden Bunny
		int marbles = game.The.Marbles;
		// Buying the first pet costs 100 marbles and leaves a naming prompt, which is answered
		// next.
		string panel = Buy(0);
		Assert.Contains("\"Bunny\"", panel);
		Assert.Contains("\"A crazy bunny", panel);
		Assert.Contains("\"Buy now?\"", panel);
		Assert.Equal(marbles - 100, game.The.Marbles);
		Assert.Equal(1, game.NumCharacters);
		Play.Run("answer Rex\nwait 1");
		Assert.Equal("Rex", Pet.name);
		Assert.Equal(CharacterType.type_rabbit, Pet.type.typeId);

		// too dear: piggies for marbles, which then buys it; or more piggies
		game.The.Marbles = 5;
		game.Piggies = 100;
		Play.Run("wait 3\ntapon moveButton2\nwait 2");
		Assert.IsType<PetStore>(game.CurrentScreen.mainPop);
		Play.Run("tapon tab2\nwait 1");
		// With only 5 marbles, the piggy trade buys the Panda and spends 40 of the 100 piggies.
		Assert.Contains("\"Trade Piggies for Marbles?\"", Buy(2));	// Panda, 200 marbles
		Assert.Equal(2, game.NumCharacters);
		Assert.Equal(60, game.Piggies);
		Play.Run("answer Bo\nwait 2\ntapon moveButton2\nwait 2\ntapon tab2\nwait 1");
		game.Piggies = 10;
		// With 10 piggies, the 50-piggy pet can't be bought, so the panel offers more piggies and
		// then opens the bank.
		Assert.Contains("\"Get More Piggies?\"", Buy(4));	// Golden Bunny, 50 piggies
		Play.Run("wait 1");
		Assert.IsType<MoneyStore>(game.CurrentScreen.mainPop);
		Assert.Contains("homeStorePop (82,31,778,614)", Play.Run("screen"));	// on the screen, where the store stood
		Play.Run("tapon closeButton\nwait 1");
		Assert.Null(game.CurrentScreen.mainPop);
		// Once the bank is closed, the pet store still opens from home.
		Play.Run("tapon moveButton2\nwait 2");
		Assert.IsType<PetStore>(game.CurrentScreen.mainPop);
	}

	[Fact]
	public void HomeShowsThePetCornerAndHudAndTheBankAtTopRight()
	{
		AtHome();
		game.Piggies = 7;
		string home = Play.Run("wait 1\nscreen");
		Assert.Contains("UIControl_DrawCall pet0 ", home);
		Assert.Contains("cornerName (", home);
		Assert.Contains("\"Rex\"", home);
		// Three progress bars are shown, and the hud shows the piggy and marble counts.
		Assert.Equal(3, home.Split("progressBarUp").Length - 1);
		Assert.Equal("\"7\"", Text(home, "hudPocket"));
		Assert.Equal("\"" + game.The.Marbles + "\"", Text(home, "hudMarbles"));

		// somewhere away from the pet (a tap on the pet selects it)
		CharacterControl_Home ctrl = game.The.homeScreen.charControllers[0];
		// Taps on the side away from the pet. Pixels map to positions over 1024 x 768, so the pet
		// walks to (x/1024, 600/768) within 0.01.
		int x = ctrl.charPos.x < 0.5f ? 800 : 200;
		Play.Run("tap " + x + " 600\nwait 3");
		Assert.True(Mathf.Abs(ctrl.charPos.x - x / 1024f) < 0.01f);
		Assert.True(Mathf.Abs(ctrl.charPos.y - 600f / 768f) < 0.01f);

		// A tap near the top-right corner opens the bank.
		Play.Run("tap 950 50\nwait 1");
		Assert.IsType<MoneyStore>(game.CurrentScreen.mainPop);
	}

	[Fact]
	public void HelpPopupsComeOnceWhenTheirConditionHolds()
	{
		AtHome();
		// Clearing the congrats flag and restarting shows that help again.
		PlayerPrefs.SetInt("ShownHelpCongrats", 0);
		Play.Start();
		Assert.Contains("Congratualtions!", Play.Run("wait 5\nscreen"));
		Play.Run("wait 1\ntapon helpButton\nwait 1");
		// Low fed brings the feed help on the next start.
		Pet.fed = 0.1f;
		Play.Start();
		Assert.Contains("Please Feed Me!", Play.Run("wait 5\nscreen"));
		Play.Run("wait 1\ntapon helpButton\nwait 1");
		// Fed is full, fun and energy are low, and LastPlayedDay_0 is set, so the play help shows
		// and the next helps follow after it, 17 seconds apart.
		Pet.fed = 1f;
		Pet.fun = 0.1f;
		Pet.energy = 0.05f;
		PlayerPrefs.SetInt("LastPlayedDay_0", 1);
		Play.Start();
		Assert.Contains("Play With Me!", Play.Run("wait 5\nscreen"));
		Play.Run("wait 1\ntapon helpButton");
		Assert.Contains("Find Out About Me!", Play.Run("wait 17\nscreen"));
		Play.Run("wait 1\ntapon helpButton");
		Assert.Contains("I'm Tired!", Play.Run("wait 17\nscreen"));
		Play.Run("wait 1\ntapon helpButton\nwait 1\ntapon buttonCorner\nwait 1");
		// Once each help has been shown, a restart shows none.
		Play.Start();
		Assert.DoesNotContain("helpPop", Play.Run("wait 5\nscreen"));
	}

	[Fact]
	public void FacebookAndEmailDoorsGiveFiveMarblesOnceADay()
	{
		AtHome();
		int marbles = game.The.Marbles;
		// the pet walks there from wherever it stood, in under 4 seconds
		Assert.Contains("[url] https://www.facebook.com/", Play.Run("tapon moveButton2\nwait 4"));
		Assert.Equal(marbles + 5, game.The.Marbles);
		// pressed again in the same visit, at its corner beside the pet now standing there: opens, pays nothing
		Assert.Contains("[url] https://www.facebook.com/", Play.Run("tap 468 172\nwait 1"));
		Assert.Equal(marbles + 5, game.The.Marbles);
		// The mail door does the same: 5 marbles the first time, then nothing.
		Assert.Contains("[mail]", Play.Run("tapon moveButton3\nwait 1"));
		Assert.Equal(marbles + 10, game.The.Marbles);
		Assert.Contains("[mail]", Play.Run("tap 632 172\nwait 1"));
		Assert.Equal(marbles + 10, game.The.Marbles);
		// A restart on the same day pays nothing for either door.
		Play.Start();
		Play.Run("wait 5\ntapon moveButton2\nwait 1\ntapon moveButton3\nwait 1");
		Assert.Equal(marbles + 10, game.The.Marbles);
	}

	[Fact]
	public void FridgeFeedsRefreshesAndSellsMarbles()
	{
		AtHome();
		Pet.energy = 0.3f;
		Pet.fed = 0.3f;
		float fed = Pet.fed;
		int marbles = game.The.Marbles;
		Play.Run("tapon moveButton5\nwait 1");
		Assert.IsType<FoodStore>(game.CurrentScreen.mainPop);
		Assert.Contains("\"Eat now?\"", Buy(1));	// Sandwich: 12 marbles, +50%
		Assert.Equal(marbles - 12, game.The.Marbles);
		// The sandwich raises fed by 0.5, from 0.3 to 0.8.
		Assert.InRange(Pet.fed - fed, 0.49f, 0.51f);
		Play.Run("tapon tab1\nwait 1");
		Assert.Contains("\"Drink now?\"", Buy(0));	// Juice: 5 marbles, +25%
		// The juice raises energy by 0.25, from 0.3 to 0.55.
		Assert.InRange(Pet.energy, 0.54f, 0.56f);
		Play.Run("tapon tab2\nwait 1");
		Assert.Contains("\"Marbles\"", Play.Run("screen"));
		int piggies = game.Piggies;
		marbles = game.The.Marbles;
		// On the marbles tab, 10 piggies buy 50 marbles.
		Buy(0);
		Assert.Equal(piggies - 10, game.Piggies);
		Assert.Equal(marbles + 50, game.The.Marbles);
	}

	[Fact]
	public void MallAccessoryShopDressesThePetAndHasAPetShop()
	{
		AtHome();
		game.The.Marbles = 1000;
		Play.Run("tapon moveButton0\nwait 3");
		Assert.IsType<MallScreen>(game.CurrentScreen);
		// In the mall, moveButton1 opens the accessory shop.
		Play.Run("tapon moveButton1\nwait 1");
		Assert.IsType<AccessoryStore>(game.CurrentScreen.mainPop);
		// The cap's panel lists its stat bonus and game; once bought it is worn and drawn in the
		// hats layer.
		string cap = Buy(0);
		Assert.Contains("\"+1 Strength \"", cap);
		Assert.Contains("\"Will help with the Pogo game!\"", cap);
		Assert.Equal("Baseball Cap", Pet.accessories[0].name);
		Assert.Contains("pet0_Hats", Play.Run("wait 0.5\nscreen"));
		// A second hat replaces the cap, which moves to the wardrobe as arrived.
		Buy(1);
		Assert.Equal("Wizard Hat", Pet.accessories[0].name);
		Assert.Equal(1, Characters.The().WardrobeContents());
		Assert.Equal(Accessory.STATUS_ARRIVED, Characters.The().accessories[0].status);
		Play.Run("tapon closeButton\nwait 1\ntapon moveButton2\nwait 2");
		Assert.IsType<PetStore>(game.CurrentScreen.mainPop);
	}

	[Fact]
	public void WardrobeWearsRemovesUpgradesAndLoses()
	{
		AtHome();
		Characters.The().PurchaseAccessory("Top Hat", 1, 0, 3, 2, "255,255,255,255", Pet);
		Characters.The().PurchaseAccessory("Crown", 1111, 0, 4, 3, "255,255,255,255", Pet);
		Play.Run("tapon moveButton4\nwait 1");
		// After the two purchases, the wardrobe holds one item.
		Assert.Contains("\"Wardrobe : 1/4\"", Play.Run("screen"));
		// Item 0 is worn and item 1 removed, which leaves the head empty and two items in the
		// wardrobe.
		Assert.Contains("\"Wear Now?\"", Buy(0));
		Assert.Equal("Top Hat", Pet.accessories[0].name);
		Assert.Contains("\"Remove Item?\"", Buy(1));
		Assert.Null(Pet.accessories[0]);
		Assert.Equal(2, Characters.The().WardrobeContents());

		game.Piggies = 10;
		Play.Run("tapon tab2\nwait 1");
		// The wardrobe upgrade on tab2 raises capacity to 8.
		Buy(0);
		Assert.Equal(8, Wardrobe.capacity);
		Assert.Equal(7, game.Piggies);	// 0.5 * 8 - 1

		// Capacity is forced to 2 so the next two purchases overflow it. buttonNeg loses an item,
		// which is marked lost and frees the space.
		Wardrobe.capacity = 2;
		Play.Run("tapon closeButton\nwait 1");
		Characters.The().PurchaseAccessory("Sunglasses", 10, 1, 0, 1, "255,255,255,255", Pet);
		Characters.The().PurchaseAccessory("Goggles", 1000, 1, 2, 2, "255,255,255,255", Pet);
		string over = Play.Run("wait 1\nscreen");
		Assert.Contains("\"Upgrade Wardrobe or lose item?\"", over);
		Assert.Contains("\"Not Enough Room!\"", over);
		Play.Run("tapon buttonNeg\nwait 0.5");
		Assert.Equal(Accessory.STATUS_LOST, Characters.The().accessories[2].status);
		Assert.False(Wardrobe.OverFull());
	}

	[Fact]
	public void BankSellsPiggiesUnpaidAndMarblesAndRestoresOnIPhone()
	{
		// Started as the iPhone platform, where the bank shows prices and a Restore tab.
		AtHome("--platform", "IPhonePlayer");
		int piggies = game.Piggies;
		Play.Run("tap 950 50\nwait 1");
		string bank = Play.Run("screen");
		Assert.Contains("\"Bank\"", bank);
		Assert.Contains("\"USD 0.99\"", bank);
		Assert.Contains("\"Restore\"", bank);
		TapNth("item_press", 0);
		// Buying piggies starts a purchase and shows the waiting text; no piggies are added here.
		string paid = Play.Run("wait 0.5\ntapon buttonPos\nwait 0.5\nscreen");
		Assert.Contains("\"Processing IAP - Please Wait..\"", paid);
		Assert.Equal(piggies, game.Piggies);
		Play.Run("wait 1\ntapon tab1\nwait 1");
		int marbles = game.The.Marbles;
		Buy(0);
		Assert.Equal(marbles + 50, game.The.Marbles);
		Assert.Equal(piggies - 10, game.Piggies);
		Play.Run("tapon tab2\nwait 1");
		TapNth("item_press", 0);
		// Restore on tab2 sends a billing restore, which Play's output records.
		Assert.Contains("[billing] restore", Play.Run("wait 0.5\ntapon buttonPos\nwait 0.5"));
	}

	[Fact]
	public void CharacterPopupShowsInfoHighscoresStatsAndRenames()
	{
		AtHome();
		Characters.The().PurchaseAccessory("Top Hat", 1, 0, 3, 2, "255,255,255,255", Pet);
		Play.Run("tapon buttonCorner\nwait 1");
		string info = Play.Run("screen");
		Assert.Contains("\"Bunny\"", info);
		Assert.Contains("\"A crazy bunny", info);
		Assert.Contains("\"Rex is feeling ", info);
		Assert.Contains("\"Wellbeing\"", info);
		Assert.Contains("\"Level Reached: 1\"", Play.Run("tapon tab1\nwait 1\nscreen"));
		string stats = Play.Run("tapon tab2\nwait 1\nscreen");
		int conf = Pet.confidence;
		Assert.Equal("\"" + conf + "\"", Text(stats, "homeBase4"));
		// The hat adds +2 to confidence, glasses add nothing, and the total is the base plus 2.
		Assert.Equal("\"+2\"", Text(stats, "homeHat4"));
		Assert.Equal("\"+0\"", Text(stats, "homeGlasses4"));
		Assert.Equal("\"" + (conf + 2) + "\"", Text(stats, "homeTotal4"));
		// Renaming from the info tab changes the pet's name and the name shown.
		Play.Run("tapon tab0\nwait 1\ntapon renameButton\nanswer Max\nwait 1");
		Assert.Equal("Max", Pet.name);
		Assert.Contains("\"Max\"", Play.Run("screen"));
	}

	[Fact]
	public void GamesRoomStartsAGameOrOffersTheFridge()
	{
		AtHome();
		// These flags mark the helps as shown, so no help popup covers the games room buttons.
		PlayerPrefs.SetInt("ShownHelpHunger", 1);
		PlayerPrefs.SetInt("ShownHelpTired", 1);
		PlayerPrefs.SetInt("CharacterPopAdded", 1);
		Play.Run("tapon moveButton1\nwait 3");
		Assert.IsType<GamesRoomScreen>(game.CurrentScreen);
		// moveButton5 in the games room opens the more-apps ad.
		Assert.Contains("[ad] more apps", Play.Run("tapon moveButton5\nwait 1"));
		Play.Run("tapon moveButton2\nwait 3");
		Assert.IsType<SimonScreen>(game.CurrentScreen);

		// A hungry pet refuses to play, and button1 opens the fridge on area 0, the food.
		Pet.fed = 0f;
		Play.Start();
		Play.Run("wait 5\ntapon moveButton1\nwait 3\ntapon moveButton1\nwait 1");
		Assert.Contains("I'm Too Hungry To Play", Play.Run("screen"));
		Play.Run("wait 2\ntapon button1\nwait 2");
		Assert.Equal(0, Assert.IsType<FoodStore>(game.CurrentScreen.mainPop).area);

		// A tired pet refuses too, and button1 opens the fridge on area 1, the drinks.
		Pet.fed = 1f;
		Pet.energy = 0f;
		Play.Start();
		Play.Run("wait 5\ntapon moveButton1\nwait 3\ntapon moveButton3\nwait 1");
		Assert.Contains("I'm Too Tired To Play", Play.Run("screen"));
		Play.Run("wait 2\ntapon button1\nwait 2");
		Assert.Equal(1, Assert.IsType<FoodStore>(game.CurrentScreen.mainPop).area);
	}

	[Fact]
	public void ARestartFindsPetsStatsAccessoriesAndMoney()
	{
		// A unique temp prefs file means the restart reads back what was written. The finally
		// block clears PlayerPrefs.file and deletes the file.
		string file = Path.Combine(Path.GetTempPath(), "pettests_" + Guid.NewGuid() + ".prefs");
		try
		{
			AtHome("--prefs", file);
			Characters.The().PurchaseAccessory("Star Glasses", 1, 1, 3, 3, "120,200,255,255", Pet);
			Pet.fed = 0.9f;
			Pet.energy = 0.1f;
			game.The.Marbles = 321;
			// six hours away
			PlayerPrefs.SetString("CharacterTime_0", "" + DateTime.UtcNow.AddHours(-6).Ticks);
			Play.Start("--prefs", file);
			Play.Run("wait 5");
			Assert.Equal("Rex", Pet.name);
			Assert.Equal("Star Glasses", Pet.accessories[1].name);
			Assert.Equal("120,200,255,255", Pet.accessories[1].color);
			Assert.Equal(321, game.The.Marbles);
			// Six hours away drops fed from 0.9 to 0.65 and refills energy to about 1.
			Assert.InRange(Pet.fed, 0.64f, 0.66f);
			Assert.InRange(Pet.energy, 0.99f, 1f);
			Assert.Contains("pet0_Glasses", Play.Run("screen"));
		}
		finally
		{
			PlayerPrefs.file = null;
			File.Delete(file);
		}
	}

	// ---- rules ----

	[Fact]
	public void StatsChangeWithTimeAndFood()
	{
		AtHome();
		Pet.fed = 0.8f;
		Pet.fun = 0.8f;
		Pet.energy = 0.2f;
		// Three hours away takes 0.125 off fed and fun (0.8 to 0.675) and adds 0.5 to energy (0.2
		// to 0.7).
		PlayerPrefs.SetString("CharacterTime_0", "" + DateTime.UtcNow.AddHours(-3).Ticks);
		Play.Start();
		Assert.InRange(Pet.fed, 0.67f, 0.68f);
		Assert.InRange(Pet.fun, 0.67f, 0.68f);
		Assert.InRange(Pet.energy, 0.69f, 0.71f);
		Assert.InRange(Pet.SecondsUntilHungry(), 11.3f * 3600f, 11.5f * 3600f);

		// Food of level 50 adds 0.5, capped at 1; energy of level 25 lifts 0.7 to 0.95.
		Pet.EatFood(new StoreItemInfo { type = "Food", level = 50 });
		Assert.InRange(Pet.fed, 0.999f, 1f);
		Pet.EatFood(new StoreItemInfo { type = "Energy", level = 25 });
		Assert.InRange(Pet.energy, 0.94f, 0.96f);
		// Wellbeing is the mean of fed, fun and energy.
		Assert.InRange(Pet.GetWellBeing(), (1f + 0.675f + 0.95f) / 3f - 0.01f, (1f + 0.675f + 0.95f) / 3f + 0.01f);
	}

	[Fact]
	public void PresentsHoldPiggiesMarblesOrAnAccessory()
	{
		AtHome();
		ConfigData d = RemoteConfig.data;
		bool pigs = false, marbles = false, acc = false;
		for (int i = 0; i < 500; i++)
		{
			// A negative code is that many piggies, a code under 10000 is marbles, and any other
			// code is an accessory; 500 draws must produce all three.
			int code = Pet.GetPresentContent();
			if (code < 0)
			{
				pigs = true;
				Assert.InRange(-code, d.minPresentPigs, d.maxPresentPigs);
			}
			else if (code < 10000)
			{
				marbles = true;
				Assert.InRange(code, d.minPresentMarbles, d.maxPresentMarbles);
			}
			else
				acc = true;
		}
		Assert.True(pigs && marbles && acc);

		// A found accessory is worn in its region. A later one for the same region doesn't replace
		// it and arrives unworn, with CharID -1.
		Accessory first = Pet.CreateFoundAccessory();
		Assert.Same(first, Pet.accessories[first.regionId]);
		Accessory second;
		do
			second = Pet.CreateFoundAccessory();
		while (second.regionId != first.regionId);
		Assert.Equal(-1, second.CharID);
		Assert.Equal(Accessory.STATUS_ARRIVED, second.status);
	}

	[Fact]
	public void WardrobeCountsUnwornKeptItemsAgainstItsCapacity()
	{
		AtHome();
		Characters ch = Characters.The();
		// The wardrobe starts at one wardrobeSpaceGain of capacity.
		Assert.Equal(RemoteConfig.data.wardrobeSpaceGain, Wardrobe.capacity);
		for (int i = 0; i < 5; i++)
			ch.AddAccessory("Cap", 1000, i % 2, 0, 1, "255,255,255,255");
		// Five kept items with one of them worn leaves four counted, which isn't over full; a
		// sixth makes it over full.
		Pet.AddListAccessory(ch.accessories[0]);
		Assert.Equal(4, ch.WardrobeContents());
		Assert.False(Wardrobe.OverFull());
		ch.AddAccessory("Cap", 1000, 0, 0, 1, "255,255,255,255");
		Assert.True(Wardrobe.OverFull());
		// A lost item and a worn ride don't count, so the count stays at four.
		ch.accessories[5].status = Accessory.STATUS_LOST;
		Assert.Equal(4, ch.WardrobeContents());
		Pet.AddCreateAccessory(Accessory.REGION_RIDE, 0, 0, "255,255,255,255");
		Assert.Equal(4, ch.WardrobeContents());
	}

	[Fact]
	public void BoughtAccessoryIsWornAndAddsToTheStats()
	{
		AtHome();
		int strength = Pet.strength;
		Characters.The().PurchaseAccessory("Cap", 1100, 0, 0, 2, "255,255,255,255", Pet);
		// The bought cap is worn by pet 0 and adds 2 strength to its final stats.
		Assert.Equal(0, Characters.The().accessories[0].CharID);
		Assert.Equal(2, Pet.gearAreaStrength[0]);
		Assert.Equal(2, Pet.gearAreaIntelligence[0]);
		Assert.Equal(0, Pet.gearAreaAgility[0]);
		Assert.Equal(strength + 2, Pet.finalStrength);
		Pet.level = 5;
		// At level 5, the final strength gains (int)(4 * levelEffect) on top.
		Assert.Equal(strength + 2 + (int)(4 * RemoteConfig.data.levelEffect), Pet.finalStrength);
		// A second head item replaces the cap: its bonus is gone, and the cap goes to the wardrobe
		// with CharID -1.
		Characters.The().PurchaseAccessory("Hat", 1, 0, 1, 1, "255,255,255,255", Pet);
		Assert.Equal(strength + (int)(4 * RemoteConfig.data.levelEffect), Pet.finalStrength);
		Assert.Equal(-1, Characters.The().accessories[0].CharID);
		Assert.Equal(1, Characters.The().WardrobeContents());
	}

	[Fact]
	public void LevelProgressRepeatsALevelAndRecordsTheFirstWin()
	{
		AtHome();
		LevelProgress p = Pet.levelProg[GameScreen.MINIGAMES_SKATE];
		// Starting level 1 twice replays the same random numbers.
		p.StartLastLevel();
		Assert.Equal(1, p.currentLevel);
		float[] first = { p.NextFloat(), p.NextFloat(10, 20), p.NextInt(0, 100) };
		p.StartLastLevel();
		Assert.Equal(first, new float[] { p.NextFloat(), p.NextFloat(10, 20), p.NextInt(0, 100) });
		float easy = p.GetDifficulty();
		// The first LevelCompleted reports the win and a repeat does not. The next level starts at
		// 2 and is harder.
		Assert.True(p.LevelCompleted());
		Assert.False(p.LevelCompleted());
		p.StartLastLevel();
		Assert.Equal(2, p.currentLevel);
		Assert.True(p.GetDifficulty() > easy);
		// After a restart, the skate win is still recorded and pogo still has none.
		Play.Start();
		Assert.Equal(1, Pet.levelProg[GameScreen.MINIGAMES_SKATE].LevelComplete);
		Assert.Equal(0, Pet.levelProg[GameScreen.MINIGAMES_POGO].LevelComplete);
	}

	[Fact]
	public void UpgradeGamesAreTheDigitsOfAreas()
	{
		// Each decimal digit of the code, thousands first, marks one game: 1010 gives games 0 and
		// 2.
		Assert.Equal(new[] { true, false, true, false }, Accessory.GetUpgradeGames(1010));
		Assert.Equal(new[] { false, false, false, true }, Accessory.GetUpgradeGames(1));
		Assert.Equal(new[] { false, true, false, false }, Accessory.GetUpgradeGames(100));
		Assert.Equal(new[] { true, true, true, true }, Accessory.GetUpgradeGames(1111));
	}
}
