/*
 * Runs a vertical climbing minigame. NewGame resets state, picks a graphics set and a finish
 * height, builds the HUD and parallax backgrounds, and spawns the first platform rows. Each Update
 * moves the character unless a popup is up, eases cameraY after it, then refreshes spawn chances,
 * adds rows ahead of the camera and handles pickups. Platforms and collectables sit in fixed ring
 * buffers that overwrite their oldest slot. A power-up that is picked up moves into
 * currentUpgrades at its upgrade index, where the Check* queries read it until its timer runs out.
 * Falling below -0.2 leads to Dead, passing finishPos leads to Won, and OnFadedOut tears
 * everything down and then restarts or leaves.
 */
using UnityEngine;

public class ClimbScreen : CompetitionScreen
{
	//member data
	public CharacterControl_Climb theGuy;
	
	public Priralin.UIControl jumpHUD;

	/// <summary>
	/// Eight tiles: indexes 0-3 use the 0.1 parallax factor and indexes 4-7 use 0.3, each group as
	/// a 2x2 grid so the view stays covered while the offset wraps.
	/// </summary>
	public UISpriteHelper[] backgrounds = new UISpriteHelper[8];
	public UISpriteHelper fixedBackground = new UISpriteHelper();

	public const int NUM_LAYERS = 2;

	public const int NUM_PLATFORMS = 100;
	/// <summary>
	/// Ring cursor into platforms; after slot 99 it returns to 0, so the 101st platform reuses slot
	/// 0.
	/// </summary>
	public int nextPlatform = 0;
	public Platform[] platforms = new Platform[NUM_PLATFORMS];
	
	/// <summary>
	/// Indexes into currentUpgrades; each is its collectable type minus COLLECTABLE_TYPE_XP_MAX
	/// minus 1, e.g. heart 11-9-1 = 1.
	/// </summary>
	public const int UPGRADE_TYPE_SPECIAL = 0;
	public const int UPGRADE_TYPE_HEART = 1;
	public const int UPGRADE_TYPE_HIGH = 2;
	public const int UPGRADE_TYPE_MAGNET = 3;
	public const int UPGRADE_TYPE_MULT = 4;
	public const int UPGRADE_TYPE_SPRING = 5;
	public const int UPGRADE_TYPE_PRESENT = 6;

	public UISpriteHelper starline = new UISpriteHelper();

	public const int NUM_COLLECTABLES = 40;

	/// <summary>
	/// Types up to COLLECTABLE_TYPE_XP_MAX are XP pickups; types 10-16 map onto the upgrade slots
	/// above.
	/// </summary>
	public const int COLLECTABLE_TYPE_CARROT = 1;
	public const int COLLECTABLE_TYPE_BONE = 2;
	public const int COLLECTABLE_TYPE_FISH = 3;
	public const int COLLECTABLE_TYPE_XP_MAX = 9;
	public const int COLLECTABLE_TYPE_SPECIAL = 10;
	public const int COLLECTABLE_TYPE_HEART = 11;
	public const int COLLECTABLE_TYPE_HIGH = 12;
	public const int COLLECTABLE_TYPE_MAGNET = 13;
	public const int COLLECTABLE_TYPE_MULT = 14;
	public const int COLLECTABLE_TYPE_SPRING = 15;
	public const int COLLECTABLE_TYPE_PRESENT = 16;

	/// <summary>
	/// Character type ids compared against theGuy.CurrentType by the Is* helpers.
	/// </summary>
	private const int TYPE_DOG_SWITCHED = 0;
	private const int TYPE_CAT = 1;
	private const int TYPE_CAT_SWITCHED = 2;
	private const int TYPE_RABBIT = 3;
	private const int TYPE_OLD_DOG_SWITCHED = 4;
	private const int TYPE_CAT_INTELLIGENT = 5;
	private const int TYPE_DOG = 6;
	private const int TYPE_OLD_CAT_SWITCHED = 7;
	private const int TYPE_HORSE = 8;
	private const int TYPE_HORSE_SWITCHED = 9;
	private const int TYPE_FAST_HORSE = 10;
	private const int TYPE_LION_1 = 11;
	private const int TYPE_LION_2 = 12;

	private const int SFX_JUMP_COLLECT_XP = 0;
	private const int SFX_JUMP_POWERUP = 4;
	
	public int nextCollect = 0;
	public Collectable[] collectables = new Collectable[NUM_COLLECTABLES];
	public const int NUM_UPGRADES = 7;
	public Collectable[] currentUpgrades = new Collectable[NUM_UPGRADES];
	public int NUM_JUMP_GRAPHICS = 3;

	public const float PLATFORM_ADD_AHEAD = 1.1f;
	public const float PLATFORM_WIDTH = 0.13f;
	public const float COLLECT_WIDTH = 0.07f;
	public const float SCORE_MULT = 3.0f;
	/// <summary>
	/// World height up to which platform rows exist; CheckPlatformAdd advances it by levelHeight
	/// per row.
	/// </summary>
	public float platformsAddedTo = 0.0f;
	/// <summary>
	/// These spawn chances are overwritten by UpdateChances on every gameplay frame.
	/// </summary>
	public float platformChance = 1.0f;
	public float presentChance = 0.0f;
	public float collectChance = 0.3f;
	public float upgradeChance = 0.05f;


	private Priralin.UIControl_Label textControl;
	private Priralin.UIControl_Label xpControl;
	private Priralin.UIControl_Label upgradeText;
	/// <summary>
	/// Seconds until upgradeText is blanked; a value of zero or below means no countdown.
	/// </summary>
	public float upgradeTextTimer = -1.0f;


	/// <summary>
	/// Flipped on each upgrade roll, so upgrade spawns alternate between the character's special
	/// and a random ordinary upgrade.
	/// </summary>
	public bool special = true;
	private string soundName;

	/// <summary>
	/// Vertical gap between platform rows; each collectable sits half this gap above its row.
	/// </summary>
	public const float levelHeight = 0.35f;

	/// <summary>
	/// World height that triggers Won; it stays at the -10000 sentinel until NewGame sets it.
	/// </summary>
	public float finishPos = -10000.0f;
	public float nextStarPos = -10000.0f;
	
	/// <summary>
	/// Lower bound for the camera target; if the character drops more than 0.1 below it without a
	/// life save, it is moved down to 0.1 above the character.
	/// </summary>
	public float heightLocked = 0.0f;
	/// <summary>
	/// Camera height in world units, returned by PosYOffset and subtracted from every sprite's y.
	/// </summary>
	public float cameraY = 0.0f;
	//member functions
	
	public ClimbScreen()
		: base()
	{
		platformChance = 1.0f;
		screenIdx = 3;
		heightLocked = 0.0f;
	}

	/// <summary>
	/// Keeps the character at screen x 0.5: a character at x 0.8 gives an offset of 0.3; the offset
	/// is 0 before theGuy exists.
	/// </summary>
	public float PosOffset()
	{
		float offset = 0.0f;
		if (theGuy != null)
		{
			offset = theGuy.position.x - 0.5f;
		}
		return offset;
	}

	public float PosYOffset()
	{
		return cameraY;
	}

	/// <summary>
	/// Every sprite path embeds game.jumpGraphics, so this must run after NewGame has chosen the
	/// graphics set.
	/// </summary>
	public void AddStartControls()
	{
		jumpHUD = Priralin.UISystem.CreateControl<Priralin.UIControl>("jumpHUD");
		game.The.ui.Add<Priralin.UIControl>(jumpHUD, true, -1);
		textControl = game.The.ui.FindControl<Priralin.UIControl_Label>("textControl", true);
		xpControl = game.The.ui.FindControl<Priralin.UIControl_Label>("xpControl", true);
		upgradeText = game.The.ui.FindControl<Priralin.UIControl_Label>("upgradeText", true);

		fixedBackground.RemoveSprite();
		fixedBackground.AddSpriteCustom("Graphics/Games/SkatePogo/Pogo_Levels/Level_" + game.jumpGraphics + "/Background_0", 50.0f);
		fixedBackground.width = "200%sh";
		fixedBackground.height = "100%sh";
		
		for(int i=0; i<8; i++)
		{
			if (backgrounds[i] == null)
			{
				backgrounds[i] = new UISpriteHelper();
			}
			backgrounds[i].width = "200%sh";
			backgrounds[i].height = "100%sh";
		}
		
		// Both layers load their image into four tiles, at depth 45 for layer 0 and 40 for layer
		// 1.
		for(int i=0; i<NUM_LAYERS; i++)
		{
			backgrounds[i*4+0].AddSpriteCustom("Graphics/Games/SkatePogo/Pogo_Levels/Level_" + game.jumpGraphics + "/Background_" + (i+1), 45.0f - (5.0f*i));
			backgrounds[i*4+1].AddSpriteCustom("Graphics/Games/SkatePogo/Pogo_Levels/Level_" + game.jumpGraphics + "/Background_" + (i+1), 45.0f - (5.0f*i));
			backgrounds[i*4+2].AddSpriteCustom("Graphics/Games/SkatePogo/Pogo_Levels/Level_" + game.jumpGraphics + "/Background_" + (i+1), 45.0f - (5.0f*i));
			backgrounds[i*4+3].AddSpriteCustom("Graphics/Games/SkatePogo/Pogo_Levels/Level_" + game.jumpGraphics + "/Background_" + (i+1), 45.0f - (5.0f*i));
		}
		starline.AddSpriteCustom("Graphics/Games/SkatePogo/PowerUps/star_line_side", 0.0f);
		starline.width = "100%sw";
		starline.height = (140.0f / 22.4f)+"%sw";

		// Places the sprites at once so the first drawn frame is already positioned.
		UpdateBackgrounds(0.0f);
	}

	/// <summary>
	/// Shows the height left to climb: SCORE_MULT*finishPos minus the best scaled height so far,
	/// e.g. finishPos 30 and goScore 40 show "50m".
	/// </summary>
	public void UpdateText()
	{
		if (textControl == null)
		{
			return;
		}
		string text = "";
		int height =(int)( (SCORE_MULT * finishPos) - goScore );
		
		text = text + height + "m";
		textControl.text = text;

		string xpText = "";
		xpText = xpText + xp + " XP";
		xpControl.text = xpText;
	}

	/// <summary>
	/// Drops the label references together with the HUD, so UpdateText's null check stops it
	/// writing to removed controls.
	/// </summary>
	public override void Cleanup()
	{
		if ( theGuy != null )
		{
			theGuy.Cleanup();
		}
		ClearPlatforms();
		ClearUpgrades();
		for(int i=0; i<8; i++)
		{
			if (backgrounds[i] != null)
			{
				backgrounds[i].RemoveSprite();
			}
		}
		fixedBackground.RemoveSprite();
		starline.RemoveSprite();
		if (jumpHUD != null)
		{
			game.The.ui.Remove(jumpHUD);
			jumpHUD = null;
			textControl = null;
			xpControl = null;
			upgradeText = null;
		}
		base.Cleanup();
	}
	
	/// <summary>
	/// Returns the next of three evenly spaced heights above the camera; with a separation of 1, a
	/// camera at 1.5 gets 2, and past the third height it returns the -10000 sentinel.
	/// </summary>
	public float FindNextStarPos()
	{
		float curPos = PosYOffset();
		float starSep = game.HeightPerStar(typeIdx) / 3.0f;
		
		for(int i=1; i<4; i++)
		{
			if (curPos < starSep * i)
			{
				return (starSep * i);
			}
		}
		return -10000.0f;
	}

	/// <summary>
	/// Converts the camera offsets into tile units, scales them by each layer's factor, wraps them,
	/// and places each 2x2 tile group around that fraction.
	/// </summary>
	public void UpdateBackgrounds(float elapsed)
	{
		if (backgrounds[0] == null)
		{
			return;
		}
		
		float scale = game.ScreenWidOverH();
		
		float viewWid = 1.0f;
		
		float tileWid = 2.0f / scale;
		float tileHei = 1.0f / viewWid;
		
		float off = PosOffset();
		float offY = PosYOffset();
		
		off /= tileWid;
		offY /= tileHei;

		float layer1 = 0.1f;
		float layer2 = 0.3f;
		// Every case sets the same 0.1 and 0.3 as the defaults.
		switch (game.jumpGraphics )
		{
			case 1:
				layer1 = 0.1f;
				layer2 = 0.3f;
				break;
			case 2:
				layer1 = 0.1f;
				layer2 = 0.3f;
				break;
			case 3:
				layer1 = 0.1f;
				layer2 = 0.3f;
				break;
		}
		
		// Wrapping example: off 12 times 0.1 is 1.2, which reduces to 0.2, so the tiles at
		// offset-0.5 and offset+0.5 straddle the view.
		float offset0 = off * layer1;
		while (offset0 > 0.5f) offset0--;
		while (offset0 < -0.5f) offset0++;
		float offset1 = off * layer2;
		while (offset1 > 0.5f) offset1--;
		while (offset1 < -0.5f) offset1++;
		
		float offYset0 = offY * layer1;
		while (offYset0 > 0.5f) offYset0--;
		float offYset1 = offY * layer2;
		while (offYset1 > 0.5f) offYset1--;
		
		backgrounds[0].position = new Vector2(( (tileWid-scale)/ 2) - (tileWid * (offset0-0.5f)), ((tileHei-viewWid)/2) + (tileHei * (offYset0-0.5f)));
		backgrounds[1].position = new Vector2( ( (tileWid-scale)/ 2) - (tileWid *(offset0+0.5f)) , ((tileHei-viewWid)/ 2) + (tileHei * (offYset0-0.5f)));
		backgrounds[2].position = new Vector2( ( (tileWid-scale)/ 2) - (tileWid *(offset0-0.5f)) , ((tileHei-viewWid)/ 2) + (tileHei * (offYset0+0.5f)));
		backgrounds[3].position = new Vector2( ( (tileWid-scale)/ 2) - (tileWid *(offset0+0.5f)) , ((tileHei-viewWid)/ 2) + (tileHei *(offYset0+0.5f)));
		backgrounds[4].position = new Vector2( ( (tileWid-scale)/ 2) - (tileWid *(offset1-0.5f)) , ((tileHei-viewWid)/ 2) + (tileHei *(offYset1-0.5f)));
		backgrounds[5].position = new Vector2( ( (tileWid-scale)/ 2) - (tileWid *(offset1+0.5f)) , ((tileHei-viewWid)/ 2) + (tileHei *(offYset1-0.5f)));
		backgrounds[6].position = new Vector2( ( (tileWid-scale)/ 2) - (tileWid *(offset1-0.5f)) , ((tileHei-viewWid)/ 2) + (tileHei *(offYset1+0.5f)));
		backgrounds[7].position = new Vector2( ( (tileWid-scale)/ 2) - (tileWid *(offset1+0.5f)) , ((tileHei-viewWid)/ 2) + (tileHei *(offYset1+0.5f)));
		
		// The star line sits at finishPos relative to the camera; y is flipped so greater heights
		// draw higher on screen.
		float starPos = finishPos;
		starPos -=  PosYOffset();
		starline.position = new Vector2(0.0f, 1.0f - starPos);
		
		fixedBackground.UpdateSprite(elapsed);
		starline.UpdateSprite(elapsed);
		for(int i=0; i<8; i++)
		{
			backgrounds[i].UpdateSprite(elapsed);
		}
	}

	public void ClearUpgrades()
	{
		for(int i=0; i<NUM_UPGRADES; i++)
		{
			if (currentUpgrades[i] != null )
			{
				currentUpgrades[i].RemoveControl();
				currentUpgrades[i] = null;
			}
		}
	}
	/// <summary>
	/// Also empties the collectables. Setting platformsAddedTo to 0.2 makes the first spawned row
	/// sit just above the start position.
	/// </summary>
	public void ClearPlatforms()
	{
		for(int i=0; i<NUM_PLATFORMS; i++)
		{
			if (platforms[i] != null )
			{
				platforms[i].RemoveControl();
				platforms[i] = null;
			}
		}
		for(int i=0; i<NUM_COLLECTABLES; i++)
		{
			if (collectables[i] != null )
			{
				collectables[i].RemoveControl();
				collectables[i] = null;
			}
		}
		nextPlatform = 0;
		platformsAddedTo = 0.2f;
	}

	/// <summary>
	/// An occupied slot keeps its Platform object and only loses its control before being moved; an
	/// empty slot gets a new one.
	/// </summary>
	public void AddPlatform(Vector2 pos)
	{
		if (platforms[nextPlatform] != null )
		{
			platforms[nextPlatform].RemoveControl();
		}
		else
		{
			platforms[nextPlatform] = new Platform("Graphics/Games/SkatePogo/Pogo_Levels/Level_" + game.jumpGraphics + "/Platform");
		}
			
		platforms[nextPlatform].position = pos;
		platforms[nextPlatform].width = PLATFORM_WIDTH;
		platforms[nextPlatform].depthPerc = 0.5f;

		nextPlatform++;
		if (nextPlatform >= NUM_PLATFORMS)
		{
			nextPlatform = 0;
		}
	}
	
	/// <summary>
	/// Always builds a new Collectable, because each spawn can be a different type; the old sprite
	/// in the slot is removed first.
	/// </summary>
	public void AddCollectable(Vector2 pos, int idx)
	{
		if (collectables[nextCollect] != null )
		{
			collectables[nextCollect].RemoveControl();
		}
		collectables[nextCollect] = new Collectable(idx, this);
		collectables[nextCollect].position = pos;
		collectables[nextCollect].width = COLLECT_WIDTH;
		collectables[nextCollect].depthPerc = 1.0f;
		nextCollect++;
		if (nextCollect >= NUM_COLLECTABLES)
		{
			nextCollect = 0;
		}
	}
	
	/// <summary>
	/// The XP pickup depends on the character: bones for dogs and lions, fish for switched cats,
	/// carrots for the rest.
	/// </summary>
	public int GetBaseCollectable()
	{
		int baseCollectable = COLLECTABLE_TYPE_CARROT;
		if (IsDog() || IsLion() )
		{
			baseCollectable = COLLECTABLE_TYPE_BONE;
		}
		else if (IsCat() )
		{
			baseCollectable = COLLECTABLE_TYPE_FISH;
		}
		return baseCollectable;
	}
	
	/// <summary>
	/// Adds rows until platformsAddedTo reaches 1.6 above the camera. Each row runs from 0.4 left
	/// of the camera offset to under 1.4 right of it in PLATFORM_WIDTH steps, which gives 14
	/// columns. Each column rolls separately for a platform and for a pickup.
	/// </summary>
	public void CheckPlatformAdd()
	{
		float curPosY = PosYOffset() + 1.6f;
		float curPos = PosOffset();
		while (platformsAddedTo < curPosY)
		{
			for(float x = curPos - 0.4f; x < curPos+ 1.4f; x+=PLATFORM_WIDTH)
			{
				if (UnityEngine.Random.value < platformChance)
				{
					AddPlatform( new Vector2 ( x, platformsAddedTo ) );
				}
					
				if (progress.NextFloat() < collectChance)
				{
					int idx = progress.NextInt(0, 3);
					int baseCollectable = GetBaseCollectable();

					// The present roll comes first, then the upgrade roll; if both fail, the
					// pickup is the base XP type.
					if (UnityEngine.Random.value < presentChance)
					{
						baseCollectable = COLLECTABLE_TYPE_PRESENT;
					}
					else if (UnityEngine.Random.value < upgradeChance)
					{
						if (special)
						{
							baseCollectable = COLLECTABLE_TYPE_SPECIAL;
						}
						else
						{
							// An ordinary upgrade is 10 plus progress.NextInt(1, 6), so it lands
							// in the heart-to-spring range.
							baseCollectable = COLLECTABLE_TYPE_SPECIAL + progress.NextInt(1, 6);
						}
						special = !special;
					}
					
					AddCollectable( new Vector2 ( x + (PLATFORM_WIDTH / 2.0f)- (PLATFORM_WIDTH/ 2.0f), platformsAddedTo + (levelHeight / 2.0f)), baseCollectable);
				}
			}
			platformsAddedTo += levelHeight;
		}
	}
	
	/// <summary>
	/// Near the start (scaled height below 1, or below 2 when difficulty is under 0.25), every
	/// column gets a platform and no upgrades spawn. Past that, difficulty 0.5 gives 0.7-0.1 = 0.6,
	/// while difficulty 3 gives 0.1, which is clamped to 0.15.
	/// </summary>
	public void UpdateChances()
	{
		float curPos = SCORE_MULT * PosYOffset();
		collectChance = 0.15f;
		upgradeChance = 0.08f;
		if (game.QUICKPOGO)
		{
			presentChance = 1.0f;
		}
		else
		{
			presentChance = 0.02f * (float)RemoteConfig.data.presentModPogo;
		}
		
		// MAX_PRESENTS caps presents per game; once the cap is reached, no more spawn.
		if (presentsCollected >= MAX_PRESENTS)
		{
			presentChance = 0.0f;
		}
		
		float diff = progress.GetDifficulty();
		float diffCutOff = 1.0f;
		if (diff < 0.25f)
		{
			diffCutOff = 2.0f;
		}
		
		if (curPos < diffCutOff)
		{
			platformChance = 1.0f;
			upgradeChance = 0.0f;
		}
		else if (diff < 0.15f)
		{
			platformChance = 0.8f;
		}
		else if (diff < 0.35f)
		{
			platformChance = 0.7f;
		}
		else
		{
			platformChance = 0.7f - (0.2f * diff);
			if ( platformChance < 0.15f)
			{
				platformChance = 0.15f;
			}
		}
	}
	
	/// <summary>
	/// Draws 50-110 scaled metres and converts the result to world units, e.g. 90/3 = 30. QUICKPOGO
	/// uses a fixed 2, but the draw still advances progress's generator.
	/// </summary>
	public float FindFinish()
	{
		float finish = progress.NextFloat(50, 110f);
		if (game.QUICKPOGO)
		{
			return (2.0f);
		}
		
		return (finish / SCORE_MULT);
	}
	
	/// <summary>
	/// Puts the character 2 units below the spawn frontier, snaps the camera there, starts a jump
	/// with jumpMod 5, and grants a heart if none is held.
	/// </summary>
	public override void ContinuePressed()
	{
		Analytics.LogEvent("Pogo_Comtinue");
		theGuy.position.y = platformsAddedTo - 2.0f;
		cameraY = theGuy.position.y;
		theGuy.StartJump();
		theGuy.jumpMod = 5.0f;
		if (currentUpgrades[UPGRADE_TYPE_HEART] == null)
		{
			currentUpgrades[UPGRADE_TYPE_HEART] = new Collectable(COLLECTABLE_TYPE_HEART, this);
			currentUpgrades[UPGRADE_TYPE_HEART].StartMoving(UPGRADE_TYPE_HEART);
			currentUpgrades[UPGRADE_TYPE_HEART].position = new Vector2(0.0f, 0.0f);
			currentUpgrades[UPGRADE_TYPE_HEART].width = COLLECT_WIDTH;
			currentUpgrades[UPGRADE_TYPE_HEART].depthPerc = 1.0f;
		}
		game.PlaySameBackground(game.JUMP_MUSIC_VOLUME);
	}

	public override void NewGame(Character cha)
	{
		base.NewGame(cha);
		Analytics.LogEvent("Played Pogo Game");
		xp = 0;
		game.jumpGraphics++;
		sellShown = false;
		presentsCollected = 0;
		goScore = 0.0f;
		heightLocked = 0.0f;
		cameraY = 0.0f;
		charIdx = cha.charId;
		typeIdx = cha.type.typeId;
		progress = cha.levelProg[MINIGAMES_POGO];

		progress.StartLastLevel();
		finishPos = FindFinish();
		// Cycles the graphics set by level: level 0 gives 2, level 1 gives 3, level 2 gives 1.
		game.jumpGraphics = (progress.currentLevel + 1) % NUM_JUMP_GRAPHICS + 1;
		game.PlayNextBackground(game.JUMP_MUSIC_VOLUME);

		SlideText text = new SlideText(this, "         LEVEL "+ progress.currentLevel + "\n      Strength: " + cha.finalStrength + "\nTILT THE SCREEN\nAND CLIMB HIGH!");
		text.inTime = 0.4f;
		text.outTime = 0.4f;
		infoPop = text;
		charName = cha.name;


		// The pools are emptied before the new character and the first rows are created, so no
		// platforms from the previous run remain.
		ClearPlatforms();
		ClearUpgrades();
		theGuy = new CharacterControl_Climb(cha, this);
		theGuy.position = new Vector2(0.5f, 0.4f);
		theGuy.Going = true;
		theGuy.Initialise();
		cha.AddCreateAccessory(Accessory.REGION_RIDE, 1, 0, "255,255,255,255");
		
		// AddStartControls needs the jumpGraphics chosen above, and CheckPlatformAdd needs the
		// chances set by UpdateChances.
		AddStartControls();
		UpdateChances();

		FadeIn(PLATFORM_ADD_AHEAD);
		CheckPlatformAdd();
		UpdateBackgrounds(0.0f);
	}

	/// <summary>
	/// Active with a held rocket upgrade, or with the special when the character is a rabbit.
	/// </summary>
	public bool CheckRocketJump()
	{
		if (currentUpgrades[UPGRADE_TYPE_HIGH] != null )
		{
			return true;
		}
		if (currentUpgrades[UPGRADE_TYPE_SPECIAL] != null && IsRabbit())
		{
			return true;
		}
		return false;
	}

	
	public bool CheckSpring()
	{
		if (currentUpgrades[UPGRADE_TYPE_SPECIAL] != null )
		{
			if (IsFluffy() || IsLion())
			{
				return true;
			}
		}
		if (currentUpgrades[UPGRADE_TYPE_SPRING] != null)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The horse or lion special returns 1.0 at once, so a magnet held at the same time adds
	/// nothing; the magnet alone gives 0.5.
	/// </summary>
	public float CheckMagnetRange()
	{
		float range = 0;
		if (currentUpgrades[UPGRADE_TYPE_SPECIAL] != null )
		{
			if (IsHorse() || IsLion())
			{
				range += 1.0f;
				return range;
			}
		}
		if (currentUpgrades[UPGRADE_TYPE_MAGNET] != null )
		{
			range += 0.5f;
		}
		return range;
	}
	
	/// <summary>
	/// The multipliers stack: a dog or lion special (x3) together with the XP multiplier (x2) gives
	/// 6 XP per pickup.
	/// </summary>
	public int GetXPMult()
	{
		int mult = 1;
		if (currentUpgrades[UPGRADE_TYPE_SPECIAL] != null )
		{
			if (IsDog() || IsLion())
			{
				mult *= 3;
			}
		}
		if (currentUpgrades[UPGRADE_TYPE_MULT] != null )
		{
			mult *= 2;
		}
		return mult;
	}	

	/// <summary>
	/// A heart is used first and is consumed. A cat or lion special saves without being consumed,
	/// so it keeps saving until its timer ends. Either save lifts the character 0.05 and restarts
	/// the jump.
	/// </summary>
	public bool CheckLifeSave()
	{
		if (currentUpgrades[UPGRADE_TYPE_HEART] != null )
		{
			theGuy.position.y += 0.05f;
			theGuy.StartJump();
			currentUpgrades[UPGRADE_TYPE_HEART].RemoveControl();
			currentUpgrades[UPGRADE_TYPE_HEART] = null;
			return true;
		}
		
		if (currentUpgrades[UPGRADE_TYPE_SPECIAL] != null )
		{
			if (IsCat() || IsLion())
			{
				theGuy.position.y += 0.05f;
				theGuy.StartJump();
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Ignored during a fade-out; shows the continue popup only when no life save applies.
	/// </summary>
	public void Dead()
	{
		if (fadeOutTime > 0.0f)
		{
			return;
		}
		
		int charID = theGuy.CurrentCharID;
		if (CheckLifeSave())
		{
			return;
		}
				
		infoPop = new ContinuePopup(this, "Continue?");
	}
	
	public void Won()
	{
		if (fadeOutTime > 0.0f)
		{
			return;
		}
		infoPop = new WinPopup(this);
		if ( progress.LevelCompleted() )
		{
			Analytics.LogEvent("Pogo_Complete_Level"+progress.LevelComplete);
		}

		theGuy.Going = false;
	}
	
	/// <summary>
	/// Dogs are the plain, switched and old switched dog types; IsFluffy covers the unswitched cat
	/// types and IsCat the switched ones.
	/// </summary>
	public bool IsDog()
	{
		if (theGuy.CurrentType == TYPE_DOG_SWITCHED
		    || theGuy.CurrentType == TYPE_OLD_DOG_SWITCHED
		    || theGuy.CurrentType == TYPE_DOG)
		{
			return true;
		}
		return false;
	}
	
	public bool IsFluffy()
	{
		if (theGuy.CurrentType == TYPE_CAT
		    || theGuy.CurrentType == TYPE_CAT_INTELLIGENT)
		{
			return true;
		}
		return false;
	}
	
	public bool IsCat()
	{
		if (theGuy.CurrentType == TYPE_CAT_SWITCHED
		    || theGuy.CurrentType == TYPE_OLD_CAT_SWITCHED)
		{
			return true;
		}
		return false;
	}
	
	public bool IsRabbit()
	{
		if (theGuy.CurrentType == TYPE_RABBIT)
		{
			return true;
		}
		return false;
	}
	
	public bool IsHorse()
	{
		if (theGuy.CurrentType == TYPE_HORSE_SWITCHED
		    || theGuy.CurrentType == TYPE_FAST_HORSE 
		    || theGuy.CurrentType == TYPE_HORSE)
		{
			return true;
		}
		return false;
	}
	
	public bool IsLion()
	{
		if (theGuy.CurrentType == TYPE_LION_1 
		    || theGuy.CurrentType == TYPE_LION_2)
		{
			return true;
		}
		return false;
	}
	
	public string GetCollectableString(int type)
	{
		string text = "Powerup!";
		if (type == COLLECTABLE_TYPE_SPECIAL)
		{
			if (IsCat())
			{
				text = "Special:\n 9 Lives";
			}
			else if (IsDog())
			{
				text = "Special:\nx3 XP Multiplier!";
			}
			else if (IsHorse())
			{
				text = "Special:\nSuper Magnet!";
			}
			else if (IsFluffy())
			{
				text = "Special:\nSuper High Jump!";
			}
			else if (IsRabbit())
			{
				text = "Special:\nRocket Jump!";
			}
			else if (IsLion())
			{
				text = "Special:\nAwesome-O!";
			}
		}
		
		if (type == COLLECTABLE_TYPE_HEART)
		{
			text = "Life Saver!";
		}
		if (type == COLLECTABLE_TYPE_HIGH)
		{
			text = "Rocket Jump!";
		}
		if (type == COLLECTABLE_TYPE_MAGNET)
		{
			text = "Magnet!";
		}
		if (type == COLLECTABLE_TYPE_MULT)
		{
			text = "XP Multiplier!";
		}
		if (type == COLLECTABLE_TYPE_SPRING)
		{
			text = "Spring!";
		}
		if (type == COLLECTABLE_TYPE_PRESENT)
		{
			text = "Bonus Present!";
		}
		return text;
	}

	/// <summary>
	/// Heart and present get -10000, which Collectable.Update never counts down and TimeRemove
	/// never reports, so they stay until used or cleared.
	/// </summary>
	public float GetCollectableTime(int type)
	{
		float time = -10000.0f;
		if (type == COLLECTABLE_TYPE_SPECIAL)
		{
			if (IsCat())
			{
				time = 9.0f;
			}
			else if (IsDog())
			{
				time = 20.0f;
			}
			else if (IsHorse())
			{
				time = 30.0f;
			}
			else if (IsFluffy())
			{
				time = 10.0f;
			}
			else if (IsRabbit())
			{
				time = 1.0f;
			}
			else if (IsLion())
			{
				time = 20.0f;
			}
		}
		if (type == COLLECTABLE_TYPE_HIGH)
		{
			time = 1.0f;
		}
		if (type == COLLECTABLE_TYPE_MAGNET)
		{
			time = 15.0f;
		}
		if (type == COLLECTABLE_TYPE_MULT)
		{
			time = 30.0f;
		}
		if (type == COLLECTABLE_TYPE_SPRING)
		{
			time = 25.0f;
		}

		return time;
	}	
	
	/// <summary>
	/// The label is blanked once, when the timer crosses zero; it stays blank until
	/// AddCollectableText sets a new one.
	/// </summary>
	public void UpdateUpgradeText(float dt)
	{
		if (upgradeTextTimer > 0.0f)
		{
			upgradeTextTimer -= dt;
			if (upgradeTextTimer <= 0.0f)
			{
				upgradeText.text = "";
			}
		}
	}

	public void AddCollectableText(int typeIdx)
	{
		string text = GetCollectableString(typeIdx);
		upgradeText.text = text;
		upgradeTextTimer = 2.0f;
	}

	/// <summary>
	/// Only collectables still in the world (moveType below 0) are tested. A hit needs both axis
	/// distances under 80% of the character's halfSize plus COLLECT_WIDTH, with the x distance
	/// scaled by the screen aspect. Collectables already flying are removed here when they arrive
	/// or their timer expires.
	/// </summary>
	public void CheckHitCollectables(float elapsed)
	{
		float magnetRange = CheckMagnetRange();
		for(int i=0; i<NUM_COLLECTABLES; i++)
		{
			if (collectables[i] != null )
			{
				if (collectables[i].moveType < 0)
				{
					Vector2 cPos  = collectables[i].CentrePos();
					float hei = Mathf.Abs(cPos.y - theGuy.position.y);
					float wid = Mathf.Abs(cPos.x - theGuy.position.x) * Screen.width / Screen.height;
					if (hei < (0.8f * ( theGuy.halfSize + COLLECT_WIDTH) )
					    && wid < (0.8f * ( theGuy.halfSize + COLLECT_WIDTH) )
					    )
					{
						if (collectables[i].typeIdx <= COLLECTABLE_TYPE_XP_MAX)
						{
							// Target 1000 sends XP pickups to the counter; the XP is credited only
							// when they arrive, further down.
							collectables[i].StartMoving(1000);
							
							SoundManager.The().PlaySFX(SFX_JUMP_COLLECT_XP,1.0f,false);
						}
						else
						{
							// Maps the collectable type to its slot, e.g. magnet 13-9-1 = 3.
							int type = collectables[i].typeIdx - COLLECTABLE_TYPE_XP_MAX -1;
							if (currentUpgrades[type] == null)
							{
								currentUpgrades[type] = collectables[i];
								collectables[i] = null;
								currentUpgrades[type].StartMoving(type);
							}
							else
							{
								// The slot is already held, so this copy only flies to the HUD,
								// and the held upgrade's timer is reset below to the full
								// duration.
								collectables[i].StartMoving(type);
							}
							currentUpgrades[type].time = GetCollectableTime(currentUpgrades[type].typeIdx);
							AddCollectableText(currentUpgrades[type].typeIdx);
							if (type == UPGRADE_TYPE_PRESENT)
							{
								if (presentsCollected < MAX_PRESENTS)
								{
									presentsCollected++;
								}
							}
							
							SoundManager.The().PlaySFX(SFX_JUMP_POWERUP,1.0f,true);
						}
					}
					else if (magnetRange > 0.0f
					         && hei < magnetRange
					         && wid < magnetRange)
					{
						// The magnet pulls pickups toward the character at 0.7 world units per
						// second.
						Vector2 aimDir = theGuy.position - cPos;
						aimDir.Normalize();
						collectables[i].position += (0.7f * elapsed) * aimDir;
					}
				}
				else
				{
					if (collectables[i].finishedMoving || collectables[i].TimeRemove())
					{
						if (collectables[i].typeIdx < COLLECTABLE_TYPE_XP_MAX)
						{
							// Adds GetXPMult per XP pickup, so a pickup that lands after a
							// multiplier runs out earns only 1.
							xp += GetXPMult();
						}
						collectables[i].RemoveControl();
						collectables[i] = null;
					}
				}
			}
		}
	}

	public override void SlideFinished()
	{
		infoPop = null;
		
	}

	/// <summary>
	/// While a popup is showing, the character runs PausedUpdate and gameplay stops, but platforms
	/// and collectables are still updated and drawn.
	/// </summary>
	public override bool Update(float elapsed)
	{
		if (mainPop != null)
		{
			theGuy.PausedUpdate();
			mainPop.Update(elapsed);
		}
		else if (infoPop != null)
		{
			theGuy.PausedUpdate();
			infoPop.Update(elapsed);
		}
		else
		{
			theGuy.Update(elapsed);
			
			// The camera aims 0.6 below the character's checkHeight and never below heightLocked.
			// SmoothStep with t 0.2 gives 0.2²(3-0.4) = 0.104, so the camera closes about 10.4% of
			// the gap each frame.
			float targetCameraY = heightLocked;
			if (theGuy.checkHeight - 0.6f > heightLocked)
			{
				targetCameraY = theGuy.checkHeight - 0.6f;
			}
			cameraY = Mathf.SmoothStep(cameraY, targetCameraY, 0.2f);
			
			// goScore keeps the highest scaled camera height, so the remaining-height text never
			// goes back up.
			float curPos = SCORE_MULT * PosYOffset();
			if (curPos > goScore)
			{
				goScore = curPos;
			}
			UpdateChances();
			CheckPlatformAdd();
			CheckHitCollectables(elapsed);
			
			// Each held upgrade updates first, then any whose timer has just expired is removed.
			for( int i=0; i<NUM_UPGRADES; i++)
			{
				if (currentUpgrades[i] != null )
				{
					currentUpgrades[i].Update(elapsed, Color.white);
				}
				if (currentUpgrades[i] != null
				    && currentUpgrades[i].TimeRemove() )
				{
					currentUpgrades[i].RemoveControl();
					currentUpgrades[i] = null;
				}
			}
			
			UpdateBackgrounds(elapsed);
			if (theGuy.position.y < heightLocked - 0.1f)
			{
				if (!CheckLifeSave())
				{
					heightLocked = theGuy.position.y + 0.1f;
				}
			}
			// The death check comes first, so a frame that meets both conditions counts as a
			// death.
			if (theGuy.position.y < -0.2f)
			{
				Dead();
			}
			else if (theGuy.position.y > finishPos)
			{
				Won();
			}
		}
		for(int i=0; i<NUM_PLATFORMS; i++)
		{
			if (platforms[i] != null )
			{
				platforms[i].Update(elapsed, Color.white);
			}
		}
		for(int i=0; i<NUM_COLLECTABLES; i++)
		{
			if (collectables[i] != null )
			{
				collectables[i].Update(elapsed, Color.white);
			}
		}
		
		UpdateText();
		UpdateUpgradeText(elapsed);
		return base.Update(elapsed);
	}

	/// <summary>
	/// Frees all controls and unused assets before starting again with the same character or
	/// leaving for the games room.
	/// </summary>
	public override bool OnFadedOut(int option)
	{
		base.OnFadedOut(option);
		
		Cleanup();
		
		Priralin.UISystem.RemoveAllControls();
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		if (bAgain)
		{
			NewGame(theGuy.theChar);
		}
		else
		{
			game.GoToGamesRoom(StateID.NONE, true);
		}
		return false;
	}
}
