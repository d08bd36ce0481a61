/*
 * Plays the game through the Play host, which runs scripts of commands (wait seconds, tapon a
 * named button, key, screen to dump the current screen), and checks the returned log, the current
 * screen and saved values. PlayerPrefs, the billing singleton and Application.platform are static
 * and outlive a test. So each test clears the prefs first and resets or restores the others it
 * changes. Play.Start restarts the game on whatever is saved, which is how tests set up a
 * returning player.
 */
using UnityEngine;
using Xunit;

public class GameTests
{
	/// <summary>
	/// Tests write DailyRewards_LastDay relative to this, so Today - 1 means the reward was last
	/// claimed yesterday.
	/// </summary>
	static int Today { get { return game.GetDaysFromTick(); } }

	// a player with one pet, started again: the loading screen is over (past the daily reward) and the game is at home
	static void StartAtHomeWithAPet()
	{
		Play.Start();
		game.CreateNewCharacter(0, "Bob");
		PlayerPrefs.SetInt("DailyRewards_LastDay", Today);
		// The second start is the one that finds the pet just created.
		Play.Start();
		Play.Run("wait 5");
		Assert.IsType<HomeScreen>(game.CurrentScreen);
	}

	// ---- the jobs, played through the host ----

	[Fact]
	public void NewPlayerGetsDayOneRewardThenTheMallAndPetStore()
	{
		PlayerPrefs.DeleteAll();
		Play.Start();
		Assert.Contains("\"Loading ..\"", Play.Run("wait 1\nscreen"));
		string reward = Play.Run("wait 3\nscreen");
		Assert.Contains("\"Day 1\"", reward);
		Assert.Contains("\"5 x 1 = 5\"", reward);
		int before = game.The.Marbles;
		Play.Run("tapon rewardButton");
		Assert.Equal(before + 5, game.The.Marbles);
		// So a new player starts with startMarbles, and the claim adds exactly day one's 5 on top.
		Assert.Equal(RemoteConfig.data.startMarbles + 5, game.The.Marbles);
		string mall = Play.Run("wait 3\nscreen");
		Assert.IsType<MallScreen>(game.CurrentScreen);
		Assert.Contains("Welcome To", mall);
		Play.Run("tapon helpButton\nwait 3");
		Assert.IsType<PetStore>(game.CurrentScreen.mainPop);
	}

	[Fact]
	public void DailyRewardOncePerDayAndCountsConsecutiveDays()
	{
		PlayerPrefs.DeleteAll();
		Play.Start();
		// Claim today's reward, then restart on the same day: no reward button may appear.
		Play.Run("wait 4\ntapon rewardButton\nwait 1");
		Play.Start();
		Assert.DoesNotContain("rewardButton", Play.Run("wait 4\nscreen"));

		// Claimed yesterday: the streak goes on to day 2, worth 10 marbles, twice day one's 5.
		PlayerPrefs.SetInt("DailyRewards_LastDay", Today - 1);
		Play.Start();
		string second = Play.Run("wait 4\nscreen");
		Assert.Contains("\"Day 2\"", second);
		int before = game.The.Marbles;
		Play.Run("tapon rewardButton");
		Assert.Equal(before + 10, game.The.Marbles);

		// A missed day breaks the streak and the offer drops back to day 1.
		PlayerPrefs.SetInt("DailyRewards_LastDay", Today - 2);
		Play.Start();
		Assert.Contains("\"Day 1\"", Play.Run("wait 4\nscreen"));
	}

	[Fact]
	public void RemoteConfigUnreachableRunsOnLocalDataAndStoredConfigWins()
	{
		PlayerPrefs.DeleteAll();
		Play.Start();
		// With nothing stored, the config comes from local data, where startMarbles is 100.
		Assert.Equal(100, RemoteConfig.data.startMarbles);
		string log = "";
		// the request runs in real time
		for (int i = 0; i < 150 && !log.Contains("Unable to retrieve remote config"); i++)
		{
			// Up to 150 rounds of 100 ms of real time, about 15 s, which leaves room for the
			// stubbed request's 10 s HTTP timeout; each round also plays 0.1 s of game time.
			System.Threading.Thread.Sleep(100);
			log += Play.Run("wait 0.1");
		}
		Assert.Contains("Unable to retrieve remote config", log);
		Assert.False(PlayerPrefs.HasKey("RemoteConfigPlayerKey"));

		PlayerPrefs.DeleteAll();
		// Replace matches the data file's exact text, spacing included; if that layout changes,
		// nothing is replaced and the asserts below fail.
		string json = Content.LoadText("AppEngineProject/content/data").Replace("\"startMarbles\": 100", "\"startMarbles\": 321");
		PlayerPrefs.SetString("RemoteConfigPlayerKey", json);
		Play.Start();
		// A stored config is used at start instead of local data, and the new player begins with
		// its 321 marbles.
		Assert.Equal(321, RemoteConfig.data.startMarbles);
		Assert.Equal(321, game.The.Marbles);
	}

	[Fact]
	public void EscapeAtHomeQuitsAndInAMinigameGoesHome()
	{
		PlayerPrefs.DeleteAll();
		InAppPurchaseManager.Reset();
		StartAtHomeWithAPet();
		string log = Play.Run("key escape");
		// Escape at home both shuts billing down and quits.
		Assert.Contains("[billing] shut down", log);
		Assert.Contains("[quit]", log);

		Play.Start();
		Play.Run("wait 5\ntapon helpButton\nwait 1\ntapon moveButton1\nwait 5\ntapon moveButton3\nwait 5");
		Assert.IsType<JumpScreen>(game.CurrentScreen);
		Play.Run("key escape\nwait 1");
		// Escape inside a minigame goes home instead of quitting.
		Assert.IsType<HomeScreen>(game.CurrentScreen);
		InAppPurchaseManager.Reset();
	}

	[Fact]
	public void AdsShowAtTheConfiguredIntervalsOnlyWithoutPurchases()
	{
		PlayerPrefs.DeleteAll();
		InAppPurchaseManager.Reset();
		// homeAdsGoogle 1 with offset 0 puts an ad on the very first home screen (first ad at
		// offset + interval); the editor platform uses the Google values.
		string json = Content.LoadText("AppEngineProject/content/data").Replace("\"homeAdsGoogle\": 4", "\"homeAdsGoogle\": 1").Replace("\"homeAdsOffsetGoogle\": 2", "\"homeAdsOffsetGoogle\": 0");
		PlayerPrefs.SetString("RemoteConfigPlayerKey", json);
		Play.Start();
		Assert.Contains("[ad] fullscreen", Play.Run("wait 4\ntapon rewardButton\nwait 2"));

		// One recorded purchase must turn fullscreen ads off even at these intervals; marking the
		// reward claimed lets the 6 seconds run from loading to home.
		InAppPurchaseManager.Get().RecordPurchase("com.priralin.minimonsters.iap0");
		PlayerPrefs.SetInt("DailyRewards_LastDay", Today);
		Play.Start();
		Assert.DoesNotContain("[ad] fullscreen", Play.Run("wait 6"));
		InAppPurchaseManager.Reset();
	}

	[Fact]
	public void NotificationsAreRescheduledWhenLoadingEnds()
	{
		PlayerPrefs.DeleteAll();
		Play.Start();
		game.CreateNewCharacter(0, "Bob");
		game.CreateNewCharacter(1, "Ann");
		PlayerPrefs.SetInt("DailyRewards_LastDay", Today);
		Play.Start();
		string loading = Play.Run("wait 3");
		// Nothing is logged as a notification during the 3 s of loading; by 5 s each pet has its
		// own hunger notification.
		Assert.DoesNotContain("[notification]", loading);
		string log = Play.Run("wait 2");
		Assert.Contains("Bob is hungry", log);
		Assert.Contains("Ann is hungry", log);
	}

	// ---- rules ----

	[Fact]
	public void DailyRewardDayCountsConsecutiveDaysAndRestartsAfterAGap()
	{
		PlayerPrefs.DeleteAll();
		int given = -1;
		// StartCheck calls back with the zero-based streak day only when a reward is due: 0 on a
		// first launch, and no call at all a second time on the same day.
		DailyRewards.StartCheck(d => given = d);
		Assert.Equal(0, given);
		given = -1;
		DailyRewards.StartCheck(d => given = d);
		Assert.Equal(-1, given);

		PlayerPrefs.SetInt("DailyRewards_LastDay", Today - 1);
		DailyRewards.StartCheck(d => given = d);
		// The same LastDay gives 1 and then 2, so the streak is a stored count raised on each
		// consecutive day, not derived from the date alone.
		Assert.Equal(1, given);
		PlayerPrefs.SetInt("DailyRewards_LastDay", Today - 1);
		DailyRewards.StartCheck(d => given = d);
		Assert.Equal(2, given);

		PlayerPrefs.SetInt("DailyRewards_LastDay", Today - 2);
		DailyRewards.StartCheck(d => given = d);
		Assert.Equal(0, given);
	}

	[Fact]
	public void CanTradeWhenPiggiesInTensCoverTheShortfall()
	{
		PlayerPrefs.DeleteAll();
		Play.Start();
		int perTen = 10 * RemoteConfig.data.marbleExchange;
		game.The.Marbles = 10;
		game.Piggies = 10;
		// Only whole tens of piggies count, each covering perTen marbles. With 10 marbles and 10
		// piggies, a cost of 10 needs no piggies and 10 + perTen uses the one ten, but one marble
		// more needs a second ten. 20 piggies give it, while 9 make no ten, so even a shortfall of
		// 1 fails.
		Assert.True(game.CanTrade(10));
		Assert.True(game.CanTrade(10 + perTen));
		Assert.False(game.CanTrade(10 + perTen + 1));
		game.Piggies = 20;
		Assert.True(game.CanTrade(10 + perTen + 1));
		game.Piggies = 9;
		Assert.False(game.CanTrade(11));
	}

	[Fact]
	public void AdIntervalsFollowRemoteConfig()
	{
		PlayerPrefs.DeleteAll();
		Play.Start();
		ConfigData data = RemoteConfig.data;

		// the return ad: every returnAdsGoogle-th return from a game
		for (int round = 0; round < 2; round++)
		{
			// Setting showReturnAd records one return. Reading it is true only on the
			// returnAdsGoogle-th return and consumes it, so the next read is false; two rounds
			// check that the count starts over.
			for (int i = 1; i < data.returnAdsGoogle; i++)
			{
				game.showReturnAd = true;
				Assert.False(game.showReturnAd);
			}
			game.showReturnAd = true;
			Assert.True(game.showReturnAd);
			Assert.False(game.showReturnAd);
		}

		// the home ad: first after homeAdsOffset + homeAds screens, then every homeAds
		int shown = 0, first = -1;
		// Each read of showHomeAd counts one home screen. With offset 2 and interval 4, reads 6,
		// 10 and 14 are true, 14 being offset + 3 × 4, so exactly 3 ads.
		for (int i = 1; i <= data.homeAdsOffsetGoogle + 3 * data.homeAdsGoogle; i++)
		{
			if (game.showHomeAd)
			{
				shown++;
				if (first < 0)
					first = i;
			}
		}
		Assert.Equal(data.homeAdsOffsetGoogle + data.homeAdsGoogle, first);
		Assert.Equal(3, shown);

		// Apple's intervals on the iPhone
		Application.platform = RuntimePlatform.IPhonePlayer;
		// Application.platform is a static field seen by every test, so finally puts the editor
		// value back even when the assert fails.
		try
		{
			int returns = 0;
			while (true)
			{
				// Counts returns from the count left by the second round's ad until an ad shows,
				// which must take exactly returnAdsApple.
				returns++;
				game.showReturnAd = true;
				if (game.showReturnAd)
					break;
			}
			Assert.Equal(data.returnAdsApple, returns);
		}
		finally
		{
			Application.platform = RuntimePlatform.OSXEditor;
		}
	}
}
