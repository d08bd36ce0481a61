/// <summary>
/// Drives the home room: when the selected character reaches a command spot, ProcessDestination
/// acts on it by opening a social page or the email composer, opening the wardrobe or fridge popup,
/// or fading out toward the mall or games room. OnFadedOut performs that navigation and then frees
/// assets. RecreateUI shows a reward badge for the social and email commands until each is used on
/// the current day of the year, and using one pays 5 marbles. Update handles quick-start flags that
/// jump straight into a minigame or store, and otherwise paces one-time help popups through
/// CheckHelp with a 15 second helpTimer.
/// </summary>
public class HomeScreen : FixedScreen
{
	/// <summary>
	/// Per-visit flags for the four help checks; OnActivate clears them so each check runs again on
	/// every activation.
	/// </summary>
	public bool checkedHungerHelp;
	public bool checkedBoredHelp;
	public bool checkedCornerHelp;
	public bool checkedTiredHelp;
	/// <summary>
	/// Command ids double as the option that FadeOut carries through to OnFadedOut.
	/// </summary>
	public const int COMMAND_SHOP = 0;
	public const int COMMAND_GAMES = 1;
	public const int COMMAND_FACEBOOK = 2;
	public const int COMMAND_EMAIL = 3;
	public const int COMMAND_WARDROBE = 4;
	public const int COMMAND_FRIDGE = 5;
	public const int NUM_COMMANDS = 6;
	/// <summary>
	/// Reward badge controls; they are non-null only while the badge is on screen, and their
	/// removal is what pays the marbles.
	/// </summary>
	Priralin.UIControl fbReward = null;
	Priralin.UIControl eReward = null;
	public HomeScreen()
		: base(NUM_COMMANDS)
	{
		// Two positions mirrored about the horizontal centre (0.776 and 0.224 sum to 1) at the
		// same height.
		this.overridePositions = new UnityEngine.Vector2[2];
		this.overridePositions[0] = new UnityEngine.Vector2(0.776f, 0.224f);
		this.overridePositions[1] = new UnityEngine.Vector2(0.224f, 0.224f);
	}
	public override void CharacterMoveFinished(CharacterControl_Home ctrl)
	{
		base.CharacterMoveFinished(ctrl);
	}
	public override void ProcessDestination(CharacterControl_Home ctrl)
	{
		// Acts only when a command is pending and the character that arrived is the selected one;
		// other characters finishing a move are ignored.
		if (this.destination < 0 || ctrl.theChar.charId != this.charControllers[this.selectedChar].theChar.charId)
		{
			return;
		}
		switch (this.destination)
		{
			case COMMAND_FACEBOOK:
				UnityEngine.Application.OpenURL("https://www.facebook.com/pages/Mini-Monster-Pets/100000000000000");
				this.pressTimer = 0.1f;
				// Stores today's day of year; RecreateUI hides the badge while the stored value
				// matches.
				UnityEngine.PlayerPrefs.SetInt("FBLiked", System.DateTime.Now.DayOfYear);
				// The 5 marble reward is paid only while the badge is showing, so using the
				// command again on the same day pays nothing.
				if (this.fbReward != null && this.fixedRoot != null)
				{
					this.fixedRoot.Remove(this.fbReward);
					this.fbReward = null;
					this.game.Marbles += 5;
				}
				return;
			case COMMAND_EMAIL:
			{
				// The body is HTML; the quote characters are appended separately around the link
				// target.
				string body = "Hey! Check out this great game I'm playing.<br><br><a href=";
				body += '\"';
				body += "http://www.petgame.example/mini-monster-pets.php";
				body += '\"';
				body += ">www.petgame.example/mini-monster-pets</a><br><br>Its SO CUTE!";
				this.game.showEmailComposer(string.Empty, "Mini Monster Pets!", body, true);
				this.pressTimer = 0.1f;
				UnityEngine.PlayerPrefs.SetInt("EMailClicked", System.DateTime.Now.DayOfYear);
				if (this.eReward != null && this.fixedRoot != null)
				{
					this.fixedRoot.Remove(this.eReward);
					this.eReward = null;
					this.game.Marbles += 5;
				}
				break;
			}
			case COMMAND_WARDROBE:
				this.AddWardrobePopup(0);
				this.pressTimer = 0.1f;
				break;
			case COMMAND_FRIDGE:
				this.AddFoodStorePopup(0);
				this.pressTimer = 0.1f;
				break;
			// Shop, games and any other id fade out over one second and carry the id on to
			// OnFadedOut.
			default:
				this.FadeOut(1f, this.destination);
				break;
		}
		// Clearing destination stops the same command from firing again on the next arrival.
		this.destination = -1;
	}
	public override void OnActivate()
	{
		this.checkedHungerHelp = false;
		this.checkedBoredHelp = false;
		this.checkedCornerHelp = false;
		this.checkedTiredHelp = false;
		base.OnActivate();
	}
	public override bool OnFadedOut(int option)
	{
		// A true from the base class means it handled the fade itself, and nothing here runs.
		if (base.OnFadedOut(option))
		{
			return true;
		}
		// Without a selected character only the mall can open, with -1 as the character id; this
		// also keeps the games case from indexing with a negative value.
		if (this.selectedChar < 0)
		{
			option = COMMAND_SHOP;
		}
		this.RemoveControls();
		bool goToScreen = false;
		switch (option)
		{
			case COMMAND_SHOP:
				if (this.selectedChar >= 0)
				{
					Character theCharacter = this.charControllers[this.selectedChar].theChar;
					this.game.GoToMall(theCharacter.charId, true);
				}
				else
				{
					this.game.GoToMall(-1, true);
				}
				break;
			case COMMAND_GAMES:
			{
				Character theCharacter = this.charControllers[this.selectedChar].theChar;
				this.game.GoToGamesRoom(theCharacter.charId, true);
				break;
			}
			// Any other option reloads the home screen.
			default:
				this.game.GoToHome(true);
				break;
		}
		// After navigating, this screen is cleaned up and unused assets and garbage are released;
		// the method then returns false.
		this.Cleanup();
		UnityEngine.Resources.UnloadUnusedAssets();
		System.GC.Collect();
		return goToScreen;
	}
	public override void RecreateUI()
	{
		base.RecreateUI();
		this.fbReward = null;
		this.eReward = null;
		// The default of -1 never equals a day of year, so each badge shows until its command is
		// first used; used on day 45, it is hidden for the rest of day 45 and returns on day 46.
		if (System.DateTime.Now.DayOfYear != UnityEngine.PlayerPrefs.GetInt("FBLiked", -1) && this.fixedRoot != null)
		{
			this.fbReward = Priralin.UISystem.CreateControl<Priralin.UIControl>("rewardPop");
			this.fbReward.MakeInfoUnique();
			this.fbReward.info.offset = "39%sw,2.6%sw";
			this.fixedRoot.Add(this.fbReward, true, -1);
		}
		if (System.DateTime.Now.DayOfYear != UnityEngine.PlayerPrefs.GetInt("EMailClicked", -1) && this.fixedRoot != null)
		{
			this.eReward = Priralin.UISystem.CreateControl<Priralin.UIControl>("rewardPop");
			this.eReward.MakeInfoUnique();
			this.eReward.info.offset = "55%sw,0%sw";
			this.fixedRoot.Add(this.eReward, true, -1);
		}
	}
	/// <summary>
	/// Shows at most one help popup per call, in this order: first-character congratulations,
	/// hunger, boredom, the character popup hint, then tiredness. Each is skipped while another
	/// popup is open, and none after the first runs until checkedHelp is set.
	/// </summary>
	public void CheckHelp(Character cha)
	{
		if (this.selectedChar >= 0 && this.numChars > 0 && !this.checkedHelp && this.mainPop == null && this.fadeOutTime <= 0f)
		{
			// The persistent ShownHelp keys make each message appear only once ever, while the
			// per-visit flags only stop repeated checks within one activation.
			int shownHelp = UnityEngine.PlayerPrefs.GetInt("ShownHelpCongrats", 0);
			if (shownHelp < 1)
			{
				string newText = "You've got you're very first Monster!!\n\n\nNow you can Interact and Play\nwith them. All you need to do is\nselect your monster and press\nwherever you'd like them to go\nand they'll obey your command!";
				this.mainPop = new HelpPop(this, "       Congratualtions!", newText);
				UnityEngine.PlayerPrefs.SetInt("ShownHelpCongrats", 1);
			}
			this.checkedHelp = true;
		}
		if (!this.checkedHelp)
		{
			return;
		}
		if (!this.checkedHungerHelp && this.mainPop == null)
		{
			if (cha.fed < 0.2f)
			{
				int shownHelp = UnityEngine.PlayerPrefs.GetInt("ShownHelpHunger", 0);
				if (shownHelp < 1)
				{
					string newText = "Your monster is hungry!\n\nTo feed them click on the\nfridge and choose some food.\n\nKeep an eye on the bar on\nthe bottom right to see\nif they get hungry again later";
					this.mainPop = new HelpPop(this, "        Please Feed Me!", newText);
					UnityEngine.PlayerPrefs.SetInt("ShownHelpHunger", 1);
					this.helpTimer = 15f;
				}
				// The hunger flag is set only once the character is below 0.2 fed, so until then
				// the check repeats on every call.
				this.checkedHungerHelp = true;
			}
		}
		if (!this.checkedBoredHelp && this.mainPop == null)
		{
			// Boredom is raised only for a character that is not also hungry, with fed above 0.3.
			if (cha.fed > 0.3f && cha.fun < 0.2f)
			{
				int shownHelp = UnityEngine.PlayerPrefs.GetInt("ShownHelpBored", 0);
				if (shownHelp < 1)
				{
					string newText = "Your monster is bored!\n\nVisit the games room\nto find fun ways to keep\nyour monster entertained\n\nKeep an eye on the bar on\nthe bottom right to see\nif they get bored again later";
					this.mainPop = new HelpPop(this, "       Play With Me!", newText);
					UnityEngine.PlayerPrefs.SetInt("ShownHelpBored", 1);
					this.helpTimer = 15f;
				}
			}
			this.checkedBoredHelp = true;
		}
		if (!this.checkedCornerHelp && this.mainPop == null)
		{
			// This hint has no ShownHelp key; it is offered each activation until the character
			// popup has opened once, and only for a character with a recorded LastPlayedDay.
			if (!UnityEngine.PlayerPrefs.HasKey("CharacterPopAdded"))
			{
				if (UnityEngine.PlayerPrefs.HasKey("LastPlayedDay_" + cha.charId))
				{
					string newText = "Press your monsters name in the\nbottom right of the screen\nto find out more about\nhow they are doing";
					this.mainPop = new HelpPop(this, "  Find Out About Me!", newText);
					this.helpTimer = 15f;
				}
			}
			this.checkedCornerHelp = true;
		}
		if (!this.checkedTiredHelp && this.mainPop == null)
		{
			if (cha.energy < 0.1f)
			{
				int shownHelp = UnityEngine.PlayerPrefs.GetInt("ShownHelpTired", 0);
				if (shownHelp < 1)
				{
					string newText = "Your monster is tired from playing!\n\nYou can either leave them\nfor a few hours to rest\nor get them a drink from the\nfridge to refresh them now.\nKeep an eye on the bar on\nthe bottom right to see\nhow tired your monsters are.";
					this.mainPop = new HelpPop(this, "     Phew .. I'm Tired!", newText);
					UnityEngine.PlayerPrefs.SetInt("ShownHelpTired", 1);
					this.helpTimer = 15f;
				}
			}
			this.checkedTiredHelp = true;
		}
	}
	public override bool Update(float elapsed)
	{
		// Quick-start flags skip the home room: the screen is cleaned up, the owned head
		// character, when present, goes straight into the matching minigame, and the method
		// returns false without calling base.Update.
		if (this.game.QUICKSKATE)
		{
			this.Cleanup();
			UnityEngine.Resources.UnloadUnusedAssets();
			System.GC.Collect();
			Character theChar = Characters.The().ownedHead;
			if (theChar != null)
			{
				this.game.StartJumpGame(theChar);
			}
			return false;
		}
		if (this.game.QUICKPOGO)
		{
			this.Cleanup();
			UnityEngine.Resources.UnloadUnusedAssets();
			System.GC.Collect();
			Character theChar = Characters.The().ownedHead;
			if (theChar != null)
			{
				this.game.StartClimbGame(theChar);
			}
			return false;
		}
		if (this.game.QUICKSIMON)
		{
			this.Cleanup();
			UnityEngine.Resources.UnloadUnusedAssets();
			System.GC.Collect();
			Character theChar = Characters.The().ownedHead;
			if (theChar != null)
			{
				this.game.StartSimonGame(theChar);
			}
			return false;
		}
		if (this.game.QUICKSING)
		{
			this.Cleanup();
			UnityEngine.Resources.UnloadUnusedAssets();
			System.GC.Collect();
			Character theChar = Characters.The().ownedHead;
			if (theChar != null)
			{
				this.game.StartMusicGame(theChar);
			}
			return false;
		}
		// The quick shop flag opens the pet store popup instead, and likewise returns before
		// base.Update.
		if (this.game.QUICKSHOP)
		{
			this.AddPetStorePopup(0);
			return false;
		}
		// The help timer counts down only while a character is selected and no fade is in
		// progress; CheckHelp runs once it has run out, and a hunger, boredom, hint or tiredness
		// popup resets it to 15 seconds.
		if (this.selectedChar >= 0 && this.fadeOutTime <= 0f)
		{
			if (this.helpTimer > 0f)
			{
				this.helpTimer -= elapsed;
			}
			else
			{
				this.CheckHelp(this.charControllers[this.selectedChar].theChar);
			}
		}
		return base.Update(elapsed);
	}
}
