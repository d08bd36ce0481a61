/// <summary>
/// Shows a sliding popup about one home character, with three tabbed views (info, highscores and
/// stats) chosen by the area string. The constructor stores the character controller and screen,
/// builds the controls and starts the slide-in. RootCreated then looks up the shared labels and
/// tabs and fills them for the current area. Update debounces input with pressTimer, dispatches
/// close, rename and tab presses, and repositions any star sprites each frame. A tab switch tears
/// the controls down and rebuilds them under a new root name; the highscores view adds star sprites
/// that are removed again whenever the controls go away.
/// </summary>
public class HomeCharacterPopup : SlideOn
{
	/// <summary>
	/// Sizes of homeText and tabs; RootCreated fills them from controls named homeLine0 to
	/// homeLine8 and tab0 to tab2.
	/// </summary>
	public const int NUM_TEXT = 9;
	public const int NUM_TABS = 3;
	/// <summary>
	/// One star sprite array per minigame, created together in AddStars and released together in
	/// RemoveStars; they are null while no stars are shown, and only newStarsSkate is ever tested
	/// for that.
	/// </summary>
	private UISpriteHelper[] newStarsSkate;
	private UISpriteHelper[] newStarsPogo;
	private UISpriteHelper[] newStarsSimon;
	private UISpriteHelper[] newStarsMusic;
	public string area = "Info";
	public FixedScreen screen;
	public Priralin.UIControl_Label[] homeText = new Priralin.UIControl_Label[NUM_TEXT];
	public Priralin.UIControl_Button[] tabs = new Priralin.UIControl_Button[NUM_TABS];
	/// <summary>
	/// Seconds left before button presses are read again; Update counts it down and calls
	/// CheckButtonPresses only once it is zero or below.
	/// </summary>
	public float pressTimer;
	public Priralin.UIControl_Button closeButton;
	public Priralin.UIControl_Button renameButton;
	public CharacterControl_Home theCharCtrl;
	/// <summary>
	/// Star edge length as a fraction of screen height, used both for the sprite size and for the
	/// spacing between stars in a row.
	/// </summary>
	float newStarSize = 0.07f;
	public HomeCharacterPopup(CharacterControl_Home ch, FixedScreen sc, string area = "Info")
	{
		this.area = area;
		this.screen = sc;
		this.theCharCtrl = ch;
		// The root name is the fixed prefix plus the area, e.g. homeCharacterPop_Info; ChangeArea
		// rebuilds it the same way before calling AddControls again.
		this.rootName = ("homeCharacterPop_" + this.area);
		// Buttons are ignored for roughly the first 0.1 seconds, until Update has counted this
		// down.
		this.pressTimer = 0.1f;
		this.inTime = 0.4f;
		this.outTime = 0.4f;
		this.offDirection = UnityEngine.Vector2.up;
		this.renameButton = null;
		// area and rootName are assigned before AddControls so the controls are created under this
		// view's name.
		this.AddControls();
		base.StartSlideIn();
		// HomeScreen.CheckHelp only tests whether this key exists; once any character popup has
		// opened, its corner hint is no longer offered.
		UnityEngine.PlayerPrefs.SetInt("CharacterPopAdded", 1);
	}
	public override void RootCreated()
	{
		base.RootCreated();
		this.closeButton = this.root.FindControl<Priralin.UIControl_Button>("closeButton", true);
		for (int i = 0; i < NUM_TEXT; i++)
		{
			this.homeText[i] = this.root.FindControl<Priralin.UIControl_Label>("homeLine" + i, true);
		}
		for (int i = 0; i < NUM_TABS; i++)
		{
			this.tabs[i] = this.root.FindControl<Priralin.UIControl_Button>("tab" + i, true);
		}
		// Any area other than Info or Highscores falls through to the stats view, so Stats is the
		// default for an unknown name.
		if (this.area == "Info")
		{
			this.UpdateText_Info();
		}
		else
		{
			if (this.area == "Highscores")
			{
				this.UpdateText_Highscores();
			}
			else
			{
				this.UpdateText_Stats();
			}
		}
	}
	/// <summary>
	/// Fills the stats view: four attribute rows, hat and glasses previews when worn, and a grid of
	/// base value, hat bonus, glasses bonus and final value per attribute.
	/// </summary>
	public void UpdateText_Stats()
	{
		Character ch = this.theCharCtrl.theChar;
		this.homeText[0].text = ch.name;
		this.homeText[1].text = "Agility............";
		this.homeText[2].text = "Improves skate game performance";
		this.homeText[3].text = "Strength.......";
		this.homeText[4].text = "Improves pogo game performance";
		this.homeText[5].text = "Intelligence..";
		this.homeText[6].text = "Improves memory game performance";
		this.homeText[7].text = "Confidence...";
		this.homeText[8].text = "Improves music game performance";
		// Accessory slots are optional; with no hat worn, the hat preview controls are left as
		// they are.
		if (ch.accessories[Accessory.REGION_HAT] != null)
		{
			Priralin.UIControl_DrawCall dc = this.root.FindControl<Priralin.UIControl_DrawCall>("hat_texture", true);
			dc.MakeInfoUnique();
			dc.info.customTexture = ch.accessories[Accessory.REGION_HAT].GetPath();
			dc.info.color = ch.accessories[Accessory.REGION_HAT].color;
			Priralin.UIControl_Sprite spriteCTRL = this.root.FindControl<Priralin.UIControl_Sprite>("hat_sprite", true);
			spriteCTRL.MakeInfoUnique();
			spriteCTRL.info.color = ch.accessories[Accessory.REGION_HAT].color;
		}
		if (ch.accessories[Accessory.REGION_GLASSES] != null)
		{
			Priralin.UIControl_DrawCall dc = this.root.FindControl<Priralin.UIControl_DrawCall>("glasses_texture", true);
			dc.MakeInfoUnique();
			dc.info.customTexture = ch.accessories[Accessory.REGION_GLASSES].GetPath();
			Priralin.UIControl_Sprite spriteCTRL = this.root.FindControl<Priralin.UIControl_Sprite>("glasses_sprite", true);
			spriteCTRL.MakeInfoUnique();
			spriteCTRL.info.color = ch.accessories[Accessory.REGION_GLASSES].color;
		}
		Priralin.UIControl_Label label = this.root.FindControl<Priralin.UIControl_Label>("homeBase1", true);
		label.text = string.Empty + ch.agility;
		label = this.root.FindControl<Priralin.UIControl_Label>("homeBase2", true);
		label.text = string.Empty + ch.strength;
		label = this.root.FindControl<Priralin.UIControl_Label>("homeBase3", true);
		label.text = string.Empty + ch.intelligence;
		label = this.root.FindControl<Priralin.UIControl_Label>("homeBase4", true);
		label.text = string.Empty + ch.confidence;
		// Index 0 of each gearArea array feeds the hat column and index 1 the glasses column;
		// bonuses get a plus sign, so a hat adding 3 agility shows +3.
		label = this.root.FindControl<Priralin.UIControl_Label>("homeHat1", true);
		label.text = "+" + ch.gearAreaAgility[0];
		label = this.root.FindControl<Priralin.UIControl_Label>("homeHat2", true);
		label.text = "+" + ch.gearAreaStrength[0];
		label = this.root.FindControl<Priralin.UIControl_Label>("homeHat3", true);
		label.text = "+" + ch.gearAreaIntelligence[0];
		label = this.root.FindControl<Priralin.UIControl_Label>("homeHat4", true);
		label.text = "+" + ch.gearAreaConfidence[0];
		label = this.root.FindControl<Priralin.UIControl_Label>("homeGlasses1", true);
		label.text = "+" + ch.gearAreaAgility[1];
		label = this.root.FindControl<Priralin.UIControl_Label>("homeGlasses2", true);
		label.text = "+" + ch.gearAreaStrength[1];
		label = this.root.FindControl<Priralin.UIControl_Label>("homeGlasses3", true);
		label.text = "+" + ch.gearAreaIntelligence[1];
		label = this.root.FindControl<Priralin.UIControl_Label>("homeGlasses4", true);
		label.text = "+" + ch.gearAreaConfidence[1];
		label = this.root.FindControl<Priralin.UIControl_Label>("homeTotal1", true);
		label.text = string.Empty + ch.finalAgility;
		label = this.root.FindControl<Priralin.UIControl_Label>("homeTotal2", true);
		label.text = string.Empty + ch.finalStrength;
		label = this.root.FindControl<Priralin.UIControl_Label>("homeTotal3", true);
		label.text = string.Empty + ch.finalIntelligence;
		label = this.root.FindControl<Priralin.UIControl_Label>("homeTotal4", true);
		label.text = string.Empty + ch.finalConfidence;
	}
	public void UpdateText_Highscores()
	{
		Character ch = this.theCharCtrl.theChar;
		this.homeText[0].text = ch.name;
		this.homeText[1].text = "Skate";
		// LevelComplete is shown plus one, so a stored 4 reads Level Reached: 5 and a stored 0
		// reads 1.
		this.homeText[2].text = "Level Reached: " + (ch.levelProg[GameScreen.MINIGAMES_SKATE].LevelComplete + 1);
		this.homeText[3].text = "Pogo";
		this.homeText[4].text = "Level Reached: " + (ch.levelProg[GameScreen.MINIGAMES_POGO].LevelComplete + 1);
		this.homeText[5].text = "Memory";
		this.homeText[6].text = "Level Reached: " + (ch.levelProg[GameScreen.MINIGAMES_MEMORY].LevelComplete + 1);
		this.homeText[7].text = "Music";
		this.homeText[8].text = "Level Reached: " + (ch.levelProg[GameScreen.MINIGAMES_SING].LevelComplete + 1);
	}
	/// <summary>
	/// Builds the star sprite arrays for each minigame from the character type and that game's
	/// completed level; the final argument differs per game and is passed unchanged to
	/// CreateNewStars.
	/// </summary>
	public void AddStars()
	{
		Character ch = this.theCharCtrl.theChar;
		this.newStarsSkate = this.game.CreateNewStars(ch.type.typeId, ch.levelProg[GameScreen.MINIGAMES_SKATE].LevelComplete, 1);
		this.newStarsPogo = this.game.CreateNewStars(ch.type.typeId, ch.levelProg[GameScreen.MINIGAMES_POGO].LevelComplete, 3);
		this.newStarsSimon = this.game.CreateNewStars(ch.type.typeId, ch.levelProg[GameScreen.MINIGAMES_MEMORY].LevelComplete, 2);
		this.newStarsMusic = this.game.CreateNewStars(ch.type.typeId, ch.levelProg[GameScreen.MINIGAMES_SING].LevelComplete, 0);
	}
	/// <summary>
	/// Lays out every star row each frame from the current screen size; returns at once when no
	/// stars exist.
	/// </summary>
	public void UpdateNewStarPositions()
	{
		if (this.newStarsSkate == null)
		{
			return;
		}
		// On a 1920 by 1080 screen wMod is 0.5625 and hMod is 0.07 times that, 0.039375; the three
		// stars of a row then sit at x of about 0.335, 0.374 and 0.413, one star width apart.
		float wMod = (float)UnityEngine.Screen.height / (float)UnityEngine.Screen.width;
		float hMod = this.newStarSize * (float)UnityEngine.Screen.height / (float)UnityEngine.Screen.width;
		// Reads slots 0 to 2 of all four arrays, so each must hold at least three entries; null
		// slots are skipped.
		for (int i = 0; i < 3; i++)
		{
			if (this.newStarsSkate[i] != null)
			{
				// Rows differ only in y: 0.25, 0.43, 0.61 and 0.79, 0.18 apart, for skate, pogo,
				// memory and music.
				this.newStarsSkate[i].position = new UnityEngine.Vector2(wMod * 0.7f + ((float)i - 1.5f) * hMod, 0.25f);
				// Sizes use the %sh unit, so 0.07 gives about 7%sh for both width and height.
				this.newStarsSkate[i].width = string.Empty + this.newStarSize * 100f + "%sh";
				this.newStarsSkate[i].height = string.Empty + this.newStarSize * 100f + "%sh";
				this.newStarsSkate[i].UpdateSprite(0f);
			}
			if (this.newStarsPogo[i] != null)
			{
				this.newStarsPogo[i].position = new UnityEngine.Vector2(wMod * 0.7f + ((float)i - 1.5f) * hMod, 0.43f);
				this.newStarsPogo[i].width = string.Empty + this.newStarSize * 100f + "%sh";
				this.newStarsPogo[i].height = string.Empty + this.newStarSize * 100f + "%sh";
				this.newStarsPogo[i].UpdateSprite(0f);
			}
			if (this.newStarsSimon[i] != null)
			{
				this.newStarsSimon[i].position = new UnityEngine.Vector2(wMod * 0.7f + ((float)i - 1.5f) * hMod, 0.61f);
				this.newStarsSimon[i].width = string.Empty + this.newStarSize * 100f + "%sh";
				this.newStarsSimon[i].height = string.Empty + this.newStarSize * 100f + "%sh";
				this.newStarsSimon[i].UpdateSprite(0f);
			}
			if (this.newStarsMusic[i] != null)
			{
				this.newStarsMusic[i].position = new UnityEngine.Vector2(wMod * 0.7f + ((float)i - 1.5f) * hMod, 0.79f);
				this.newStarsMusic[i].width = string.Empty + this.newStarSize * 100f + "%sh";
				this.newStarsMusic[i].height = string.Empty + this.newStarSize * 100f + "%sh";
				this.newStarsMusic[i].UpdateSprite(0f);
			}
		}
	}
	/// <summary>
	/// Fills the info view with names, type description, a mood phrase, icon, level and a wellbeing
	/// percentage, and picks up the rename button that only this view has.
	/// </summary>
	public void UpdateText_Info()
	{
		Character ch = this.theCharCtrl.theChar;
		this.homeText[0].text = ch.name;
		this.homeText[1].text = ch.options.name;
		this.homeText[2].text = ch.type.options.description;
		float wellbeing = ch.GetWellBeing();
		string wBtext = string.Empty + ch.name + " is feeling ";
		// Thresholds are strict and tested from the top, so 0.75 gives happy, exactly 0.9 gives
		// loved, and anything at or below 0.1, negatives included, gives really sad.
		if (wellbeing > 0.9f)
		{
			wBtext += "awesome";
		}
		else
		{
			if (wellbeing > 0.8f)
			{
				wBtext += "loved";
			}
			else
			{
				if (wellbeing > 0.7f)
				{
					wBtext += "happy";
				}
				else
				{
					if (wellbeing > 0.6f)
					{
						wBtext += "nice";
					}
					else
					{
						if (wellbeing > 0.5f)
						{
							wBtext += "fine";
						}
						else
						{
							if (wellbeing > 0.4f)
							{
								wBtext += "OK";
							}
							else
							{
								if (wellbeing > 0.3f)
								{
									wBtext += "lonely";
								}
								else
								{
									if (wellbeing > 0.2f)
									{
										wBtext += "sad";
									}
									else
									{
										if (wellbeing > 0.1f)
										{
											wBtext += "really lonely";
										}
										else
										{
											wBtext += "really sad";
										}
									}
								}
							}
						}
					}
				}
			}
		}
		this.homeText[3].text = wBtext;
		Priralin.UIControl_DrawCall dC = this.root.FindControl<Priralin.UIControl_DrawCall>("item_texture", true);
		dC.MakeInfoUnique();
		dC.info.customTexture = "Graphics/Characters/" + ch.options.iconPath + "/Character_Icon";
		Priralin.UIControl_Label label = this.root.FindControl<Priralin.UIControl_Label>("levelText", true);
		label.text = string.Empty + ch.level;
		Priralin.UIControl_Sprite spriteCTRL = this.root.FindControl<Priralin.UIControl_Sprite>("currencySprite", true);
		spriteCTRL.MakeInfoUnique();
		spriteCTRL.info.spriteId = "Icon_Heart";
		Priralin.UIControl_Label costLabel = this.root.FindControl<Priralin.UIControl_Label>("itemcost", true);
		// Wellbeing is shown as a truncated percentage, so 0.756 reads 75%.
		costLabel.text = string.Empty + (int)(ch.GetWellBeing() * 100f) + "%";
		Priralin.UIControl_Label costTitle = this.root.FindControl<Priralin.UIControl_Label>("costTitle", true);
		costTitle.text = "Wellbeing";
		// renameButton stays null in the other views, because the constructor and RemoveControls
		// clear it; that keeps the rename branch of CheckButtonPresses from firing there.
		this.renameButton = this.root.FindControl<Priralin.UIControl_Button>("renameButton", true);
	}
	/// <summary>
	/// Removes every star sprite and nulls all four arrays; calling it again does nothing, since
	/// newStarsSkate is then null.
	/// </summary>
	public void RemoveStars()
	{
		if (this.newStarsSkate != null)
		{
			for (int i = 0; i < 3; i++)
			{
				if (this.newStarsSkate[i] != null)
				{
					this.newStarsSkate[i].RemoveSprite();
				}
				if (this.newStarsPogo[i] != null)
				{
					this.newStarsPogo[i].RemoveSprite();
				}
				if (this.newStarsSimon[i] != null)
				{
					this.newStarsSimon[i].RemoveSprite();
				}

				if (this.newStarsMusic[i] != null)
				{
					this.newStarsMusic[i].RemoveSprite();
				}
				this.newStarsSkate[i] = null;
				this.newStarsPogo[i] = null;
				this.newStarsSimon[i] = null;
				this.newStarsMusic[i] = null;
			}
			this.newStarsSkate = null;
			this.newStarsPogo = null;
			this.newStarsSimon = null;
			this.newStarsMusic = null;
		}
	}
	/// <summary>
	/// Runs on every tab switch as well as on teardown, so stars from the previous view go away
	/// along with the controls.
	/// </summary>
	public override void RemoveControls()
	{
		base.RemoveControls();
		this.RemoveStars();
		this.closeButton = null;
		this.renameButton = null;
	}
	public override void Cleanup()
	{
		base.Cleanup();
		this.theCharCtrl = null;
		this.renameButton = null;
	}
	/// <summary>
	/// When the popup opens straight into highscores, stars wait for the slide-in to end;
	/// ChangeArea adds them immediately instead.
	/// </summary>
	public override void FinishedSlideIn()
	{
		base.FinishedSlideIn();
		if (this.area == "Highscores")
		{
			this.AddStars();
		}
	}
	public override void FinishedSlideOut()
	{
		base.FinishedSlideOut();
		// Hands removal of the popup back to the owning screen once it has fully left.
		this.screen.RemoveCharPopup();
	}
	/// <summary>
	/// Rebuilds the popup in place for another tab: RemoveControls also clears the stars, then the
	/// root name and controls are recreated for the new area.
	/// </summary>
	public void ChangeArea(string newArea)
	{
		this.RemoveControls();
		this.area = newArea;
		this.rootName = ("homeCharacterPop_" + this.area);
		this.AddControls();
		if (this.area == "Highscores")
		{
			this.AddStars();
		}
	}
	/// <summary>
	/// Hides the base method. Checks buttons in the priority order close, rename, highscores tab,
	/// info tab, stats tab, and acts on at most one per call; a tab is ignored when it is already
	/// the current area.
	/// </summary>
	new public void CheckButtonPresses()
	{
		if (this.closeButton != null && this.closeButton.IsPressedOnce() && this.pressTimer <= 0f)
		{
			// Stars are cleared first and then the slide-out starts; FinishedSlideOut later
			// removes the popup from the screen.
			this.RemoveStars();
			this.StartSlideOut();
		}
		else
		{
			if (this.renameButton != null && this.renameButton.IsPressedOnce() && this.pressTimer <= 0f)
			{
				// The callback is registered with the character id before the prompt opens, and
				// the prompt is prefilled with the current name.
				game.The.AddPetCallback(this.theCharCtrl.theChar.charId);
				EtceteraWrapper.ShowAlertPrompt("Choose A Name For Your Monster!", string.Empty, string.Empty, string.Empty, "OK", "Cancel", this.theCharCtrl.theChar.options.name);
			}
			else
			{
				if (this.area != "Highscores" && this.tabs[1] != null && this.tabs[1].IsPressedOnce() && this.pressTimer <= 0f)
				{
					this.ChangeArea("Highscores");
					// After a tab switch, presses are ignored for 0.2 seconds.
					this.pressTimer = 0.2f;
				}
				else
				{
					if (this.area != "Info" && this.tabs[0] != null && this.tabs[0].IsPressedOnce() && this.pressTimer <= 0f)
					{
						this.ChangeArea("Info");
						this.pressTimer = 0.2f;
					}
					else
					{
						if (this.area != "Stats" && this.tabs[2] != null && this.tabs[2].IsPressedOnce() && this.pressTimer <= 0f)
						{
							this.ChangeArea("Stats");
							this.pressTimer = 0.2f;
						}
					}
				}
			}
		}
	}
	public override void Update(float elapsed)
	{
		base.Update(elapsed);
		// A timer of 0.05 with 0.06 elapsed drops below zero, but buttons are read only on the
		// following frame.
		if (this.pressTimer > 0f)
		{
			this.pressTimer -= elapsed;
		}
		else
		{
			this.CheckButtonPresses();
		}
		// Star layout runs every frame, whether or not buttons were read.
		this.UpdateNewStarPositions();
	}
}
