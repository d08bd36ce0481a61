using System;
using UnityEngine;
using Priralin;

public class game : MonoBehaviour
{
	public static game The { get { return _the; } }
	static game _the;

	public UIControl_Container ui;

	// developer switches
	public bool QUICKPOGO = false;
	public bool QUICKSHOP = false;
	public bool QUICKSIMON = false;
	public bool QUICKSING = false;
	public bool QUICKSKATE = false;
	public static bool DEV_SETUP = false;
	public static bool SCROLL_TEST = false;
	public static bool CANT_DIE = false;

	public const float MUSIC_VOLUME = 0.5f;
	public const float JUMP_MUSIC_VOLUME = 0.4f;

	public static int jumpGraphics = 1;
	public static System.Random GeneralRandom = new System.Random();
	public static ParticleManager2D ParticleManager = new ParticleManager2D(2);
	public static SingScreen mainScreen;

	// screens
	public static GameScreen CurrentScreen;
	public LoadingScreen loadingScreen;
	public HomeScreen homeScreen;
	public MallScreen mallScreen;
	public GamesRoomScreen gamesRoomScreen;
	public ClimbScreen climbScreen;
	public SimonScreen simonScreen;
	public JumpScreen jumpScreen;
	public SingScreen singScreen;

	// music: the background tracks the game cycles through (the others are the minigames' and popups')
	static int[] musicTracks = { 0, 1, 4, 5 };
	static int musicIdx = -1;

	// ads
	static bool returnPending = false;
	static int returnCount = 0;
	static int homeCount = 0;

	// the pet the name prompt renames
	int namingCharId = -1;

	void Start()
	{
		// Set before anything below runs, so the code called next can reach game.The.
		_the = this;
		// Static state outlives this object, so it is reset on every Start.
		Middleware.Reset();
		DailyReward.popUp = null;
		returnPending = false;
		returnCount = 0;
		homeCount = 0;
		CurrentScreen = null;

		UISystem.Initialise();
		ui = new UIControl_Container();
		RemoteConfig.Init();
		// Starting balances are written only on the first run; existing ones are kept.
		if (!PlayerPrefs.HasKey("Total_Marbles"))
			PlayerPrefs.SetInt("Total_Marbles", RemoteConfig.data.startMarbles);
		if (!PlayerPrefs.HasKey("Total_Piggies"))
			PlayerPrefs.SetInt("Total_Piggies", RemoteConfig.data.startPiggies);

		Characters.The();
		// Removing before adding keeps one subscription even if Start runs again.
		EtceteraWrapper.alertPromptAnswered -= PromptAnswered;
		EtceteraWrapper.alertPromptAnswered += PromptAnswered;

		loadingScreen = new LoadingScreen();
		homeScreen = new HomeScreen();
		mallScreen = new MallScreen();
		gamesRoomScreen = new GamesRoomScreen();
		climbScreen = new ClimbScreen();
		simonScreen = new SimonScreen();
		jumpScreen = new JumpScreen();
		singScreen = new SingScreen();
		mainScreen = singScreen;

		// Every screen exists before the first change, since screens can reach each other through
		// this object.
		ChangeScreen(loadingScreen, false);
	}

	void Update()
	{
		Middleware.Update();
		if (CurrentScreen != null)
			CurrentScreen.Update(Time.deltaTime);
		SoundManager.The().Update(Time.deltaTime);
		UISystem.Update();
	}

	void OnGUI()
	{
		if (CurrentScreen != null)
			CurrentScreen.OnGUI();
	}

	void OnApplicationPause(bool pause)
	{
		if (CurrentScreen != null)
			CurrentScreen.OnApplicationPause(pause);
	}

	void OnApplicationFocus(bool focus)
	{
		if (CurrentScreen != null)
			CurrentScreen.OnApplicationFocus(focus);
	}

	void ChangeScreen(GameScreen next, bool fadeIn)
	{
		// The old screen is deactivated before the next one's Init. Init runs on every visit, not
		// just the first.
		if (CurrentScreen != null)
			CurrentScreen.OnDeactivate();
		CurrentScreen = next;
		next.Init();
		next.OnActivate();
		if (fadeIn)
			next.FadeIn(1.0f);
	}

	// screen changes
	public void GoToHome(bool fadeIn = false)
	{
		// Home always shows all pets.
		homeScreen.forceChar = -1;
		ChangeScreen(homeScreen, fadeIn);
	}

	// charId >= 0: only that pet; -1: all pets; StateID.NONE: the pets shown before
	public void GoToMall(int charId, bool fadeIn = false)
	{
		if (charId != StateID.NONE)
			mallScreen.forceChar = charId;
		ChangeScreen(mallScreen, fadeIn);
	}

	public void GoToGamesRoom(int charId = StateID.NONE, bool fadeIn = true)
	{
		if (charId != StateID.NONE)
			gamesRoomScreen.forceChar = charId;
		ChangeScreen(gamesRoomScreen, fadeIn);
	}

	void StartGame(CompetitionScreen screen, Character cha)
	{
		ChangeScreen(screen, false);
		screen.NewGame(cha);
	}

	public void StartClimbGame(Character cha)
	{
		StartGame(climbScreen, cha);
	}

	public void StartSimonGame(Character cha)
	{
		StartGame(simonScreen, cha);
	}

	public void StartJumpGame(Character cha)
	{
		StartGame(jumpScreen, cha);
	}

	public void StartMusicGame(Character cha)
	{
		StartGame(singScreen, cha);
	}

	// money
	public int Marbles
	{
		get { return PlayerPrefs.GetInt("Total_Marbles"); }
		set { PlayerPrefs.SetInt("Total_Marbles", value); }
	}

	public static int Piggies
	{
		get { return PlayerPrefs.GetInt("Total_Piggies"); }
		set { PlayerPrefs.SetInt("Total_Piggies", value); }
	}

	// piggies, traded ten at a time at marbleExchange marbles each, cover what the marbles lack
	public static bool CanTrade(int cost)
	{
		int missing = cost - The.Marbles;
		if (missing <= 0)
			return true;
		int perTen = 10 * RemoteConfig.data.marbleExchange;
		// This also guards the division below against a zero rate.
		if (perTen <= 0)
			return false;
		// Rounds up to whole tens. Cost 250, 100 marbles, marbleExchange 5: 150 missing, perTen
		// 50, 3 tens, so 30 piggies are needed.
		int tens = (missing + perTen - 1) / perTen;
		return Piggies >= tens * 10;
	}

	// piggies a product gives: its price rounded up, times iapPiggiesMult
	public static int GetCoinsForIAP(int id)
	{
		InAppPurchaseItemData item = InAppPurchaseManager.Get().GetAvailableItemData(id);
		double price;
		// An unknown product or an unparsable price gives 0 piggies.
		if (item == null || !double.TryParse(item.price, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out price))
			return 0;
		// The price is rounded up before multiplying: "2.99" gives 3 × iapPiggiesMult.
		return (int)Math.Ceiling(price) * RemoteConfig.data.iapPiggiesMult;
	}

	// the local calendar day, counted from year 1
	public static int GetDaysFromTick()
	{
		// Days since 1 January of year 1, local time, so the value changes at local midnight.
		return (int)(DateTime.Now.Date.Ticks / TimeSpan.TicksPerDay);
	}

	public static int CalcXPTargetFromLevel(int level)
	{
		// Level 1 needs levelXPBase; each level multiplies by levelXPIncrease, truncated to int.
		return (int)(RemoteConfig.data.levelXPBase * Math.Pow(RemoteConfig.data.levelXPIncrease, level - 1));
	}

	// ads: an interval of 0 shows none, N > 0 every Nth time, N < 0 every time from the Nth on
	static bool AdDue(ref int count, int interval, int offset)
	{
		if (interval == 0)
			return false;
		bool repeat = interval > 0;
		if (!repeat)
			interval = -interval;
		// With interval 3 and offset 0: true on calls 3, 6, 9. With offset 2 the first is on call
		// 5, then every 3rd, since count restarts at 2. With -3: every call from the 3rd on, as
		// count is never reset.
		count++;
		if (count >= interval + offset)
		{
			if (repeat)
				count = offset;
			return true;
		}
		return false;
	}

	static bool OnApple()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer;
	}

	// set when a minigame starts; read (once per return) when a fixed screen comes back
	public static bool showReturnAd
	{
		get
		{
			if (!returnPending)
				return false;
			// Cleared before the check, so each return is counted once whether or not an ad is
			// due.
			returnPending = false;
			int interval = OnApple() ? RemoteConfig.data.returnAdsApple : RemoteConfig.data.returnAdsGoogle;
			return AdDue(ref returnCount, interval, 0);
		}
		set { returnPending = value; }
	}

	// read each time a fixed screen comes up
	public static bool showHomeAd
	{
		get
		{
			int interval = OnApple() ? RemoteConfig.data.homeAdsApple : RemoteConfig.data.homeAdsGoogle;
			int offset = OnApple() ? RemoteConfig.data.homeAdsOffsetApple : RemoteConfig.data.homeAdsOffsetGoogle;
			return AdDue(ref homeCount, interval, offset);
		}
	}

	// services
	public void showEmailComposer(string toAddress, string subject, string body, bool isHTML)
	{
		EtceteraWrapper.ShowMailComposer(toAddress, subject, body, isHTML);
	}

	// the name prompt that follows renames this pet
	public void AddPetCallback(int charId)
	{
		namingCharId = charId;
	}

	static void PromptAnswered(string text)
	{
		// An empty answer, or no pending pet, changes nothing.
		if (The == null || The.namingCharId < 0 || string.IsNullOrEmpty(text))
			return;
		Character ch = Characters.The().GetCharacterFromArray(The.namingCharId);
		if (ch != null)
		{
			ch.name = text;
			ch.Save();
		}
		// Cleared so a later prompt answer renames no one.
		The.namingCharId = -1;
		if (CurrentScreen != null)
			CurrentScreen.StatsChanged();
	}

	// one local notification per pet, for when it will be hungry
	public static void ReScheduleNotifications()
	{
		for (Character ch = Characters.The().ownedHead; ch != null; ch = ch.nextCharacter)
		{
			DateTime when = DateTime.Now.AddSeconds(ch.SecondsUntilHungry());
			Debug.Log("[notification] " + when.ToString("yyyy-MM-dd HH:mm") + " " + ch.name + " is hungry!");
		}
	}

	// music
	public static void PlayNextBackground(float volume)
	{
		// From -1 the first call plays musicTracks[0], then wraps around the list.
		musicIdx = (musicIdx + 1) % musicTracks.Length;
		SoundManager.The().PlayBackground(musicTracks[musicIdx], 0.5f, volume, true);
	}

	public static void PlaySameBackground(float volume)
	{
		if (musicIdx < 0)
			musicIdx = 0;
		// If the track is already playing, only the volume changes and the track is not restarted.
		if (SoundManager.The().playingBackIdx != musicTracks[musicIdx])
			SoundManager.The().PlayBackground(musicTracks[musicIdx], 0.5f, volume, true);
		else
			SoundManager.The().ChangeVolume(volume, 0.5f);
	}

	// back on a fixed screen: the game's music at this volume
	public static void CheckPlayingMusic(float volume)
	{
		// Music that is not the game's (a minigame's or a popup's) is replaced by the next
		// background track.
		if (musicIdx < 0 || SoundManager.The().playingBackIdx != musicTracks[musicIdx])
			PlayNextBackground(volume);
		else
			SoundManager.The().ChangeVolume(volume, 0.5f);
	}

	// screen and pointer helpers
	public static float ScreenWidOverH()
	{
		return (float)Screen.width / (float)Screen.height;
	}

	public static float ScreenHOverWid()
	{
		return (float)Screen.height / (float)Screen.width;
	}

	// pixels, top-left origin
	public static Vector2 GetMouseOrTouchPosition()
	{
		Vector3 p = Input.mousePosition;
		// Unity's input origin is bottom-left. It is flipped to the top-left that UI rects use.
		return new Vector2(p.x, Screen.height - p.y);
	}

	public static bool GetMouseOrTouchDown()
	{
		return Input.GetMouseButtonDown(0);
	}

	// "r,g,b,a" in 0..255, as the UI templates' colours
	public static string GetColorString(Color c)
	{
		return Byte(c.r) + "," + Byte(c.g) + "," + Byte(c.b) + "," + Byte(c.a);
	}

	static int Byte(float v)
	{
		// Adding 0.5 rounds to the nearest byte: 0.5 gives 128. Out-of-range values are clamped
		// first.
		return (int)(Mathf.Clamp01(v) * 255f + 0.5f);
	}

	// a stat bar's colour: red when empty, through yellow, to green when full
	public static string GetGradientColour(float progress)
	{
		Color empty = new Color(0.94f, 0.2f, 0f, 1f);
		Color half = new Color(0.94f, 0.85f, 0f, 1f);
		Color full = new Color(0.2f, 0.94f, 0f, 1f);
		progress = Mathf.Clamp01(progress);
		// Progress 0.25 lands halfway between the empty and half colours.
		if (progress < 0.5f)
			return GetColorString(Color.Lerp(empty, half, progress * 2f));
		return GetColorString(Color.Lerp(half, full, (progress - 0.5f) * 2f));
	}

	// pets
	public static int NumCharacters
	{
		get { return Characters.The().numberOwned; }
	}

	public static void CreateNewCharacter(int typeIdx, string name)
	{
		Characters.The().AddCharacter(typeIdx, name);
	}

	// minigame helpers
	// the current minigame's scroll: how far its pet has moved the view
	public static float PosOffset()
	{
		if (CurrentScreen is ClimbScreen)
			return ((ClimbScreen)CurrentScreen).PosOffset();
		if (CurrentScreen is JumpScreen)
			return ((JumpScreen)CurrentScreen).PosOffset();
		return 0f;
	}

	public static float PosYOffset()
	{
		if (CurrentScreen is ClimbScreen)
			return ((ClimbScreen)CurrentScreen).PosYOffset();
		return 0f;
	}

	public static float HeightPerStar(int typeIdx)
	{
		// the Pogo height (in screen heights) of all three stars: 100m at ClimbScreen.SCORE_MULT m a screen
		return 100.0f / ClimbScreen.SCORE_MULT;
	}

	public static float DistPerStar(int typeIdx)
	{
		// the Skate distance (in metres) of all three stars
		return 150.0f;
	}

	public static int CalcStarCountTime(float best, int typeIdx)
	{
		// Music: a star for every 30 seconds lasted (0..3)
		return Mathf.Clamp((int)(best / 30.0f), 0, 3);
	}

	public static int CalcStarCountDist(float best, int typeIdx)
	{
		// Distance 100 of 150 gives 2 stars; 150 or more gives 3.
		return Mathf.Clamp((int)(3.0f * best / DistPerStar(typeIdx)), 0, 3);
	}

	public static int CalcStarCountHeight(float best, int typeIdx)
	{
		// HeightPerStar times SCORE_MULT is 100, so a best of 50 gives 1 star (1.5 truncated).
		return Mathf.Clamp((int)(3.0f * best / (HeightPerStar(typeIdx) * ClimbScreen.SCORE_MULT)), 0, 3);
	}

	public static int CalcStarCountSimon(float best, int typeIdx)
	{
		// Memory: a star for every 4 monsters in the run
		return Mathf.Clamp((int)(best / 4.0f), 0, 3);
	}

	// the three stars of a game in a pet's highscores: one lit per level completed, up to three
	public UISpriteHelper[] CreateNewStars(int typeIdx, int levelComplete, int gameIdx)
	{
		UISpriteHelper[] stars = new UISpriteHelper[3];
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i] = new UISpriteHelper();
			// levelComplete 0 shows every star off; 3 or more lights all three.
			stars[i].AddSprite("Atlas_Stars", i < levelComplete ? "Star_" + gameIdx : "Star_Off", -55f);
		}
		return stars;
	}

	public static float GetFretboardStartX()
	{
		// the fretboard fills the right 60% of the screen; the score and life bar are left of it
		return 0.4f * Screen.width;
	}

	public static float GetFretboardStartY()
	{
		return 0.1f * Screen.height;
	}

	public static float GetFretboardHeight()
	{
		// down to the press buttons, whose centres are on the hit line (84% down, where the notes arrive)
		return 0.84f * Screen.height - GetFretboardStartY() + 0.65f * 0.25f * GetFretboardInnerWidth();
	}

	public static float GetFretboardInnerStartX()
	{
		// The lanes start 10% into the fretboard and take 80% of it. On a 1000-pixel-wide screen
		// they run from 460 to 940.
		return GetFretboardStartX() + 0.1f * (Screen.width - GetFretboardStartX());
	}

	public static float GetFretboardInnerWidth()
	{
		// the four lanes
		return 0.8f * (Screen.width - GetFretboardStartX());
	}

	public static float ConvertNoteToPitch(int note)
	{
		// a note in semitones as a pitch in octaves
		return note / 12.0f;
	}

	public static void SetNoStretchUVs(UIControl_TextureRegion control, float texWidth, float texHeight, float screenWidth, float screenHeight)
	{
		// the texture keeps its shape: it covers the screen, centred, and what overhangs is cut off
		float scale = Mathf.Max(screenWidth / texWidth, screenHeight / texHeight);
		float w = texWidth * scale;
		float h = texHeight * scale;
		control.SetDimensions(new Rect((screenWidth - w) / 2.0f, (screenHeight - h) / 2.0f, w, h));
	}
}
