/*
 * A side-scrolling jump minigame. NewGame sets up a run and Update advances it each frame. Update
 * moves the camera to follow the character and retunes spawn odds from difficulty. It fills
 * columns of platforms and collectables ahead of the view into fixed-size ring buffers. Picked-up
 * power-ups sit in per-type slots of currentUpgrades until their timers lapse, and those slots
 * drive the jump, magnet, XP and life-save rules. Platform keeps a world position and holds a
 * sprite only while it is on screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Priralin;

/// <summary>
/// NewGame must run before Update, because theGuy, progress and finishPos are only set there.
/// OnFadedOut tears everything down and then either restarts or leaves.
/// </summary>
public class JumpScreen : CompetitionScreen {
	/// <summary>
	/// backgrounds holds two sprites per layer, so four in all, and UpdateBackgrounds places each
	/// pair side by side.
	/// </summary>
	public const int NUM_LAYERS = 2; //not including base
	public const int NUM_PLATFORMS = 40;
	
	/// <summary>
	/// These are slot indices into currentUpgrades. A power-up's collectable type is its slot plus
	/// COLLECTABLE_TYPE_XP_MAX + 1; for example, magnet is 13 - 9 - 1 = 3.
	/// </summary>
	public const int UPGRADE_TYPE_SPECIAL = 0;
	public const int UPGRADE_TYPE_HEART = 1;
	public const int UPGRADE_TYPE_TRIPPLE = 2;
	public const int UPGRADE_TYPE_MAGNET = 3;
	public const int UPGRADE_TYPE_MULT = 4;
	public const int UPGRADE_TYPE_SPRING = 5;
	public const int UPGRADE_TYPE_PRESENT = 6;	
	
	public const int NUM_COLLECTABLES = 15;
	/// <summary>
	/// Types up to COLLECTABLE_TYPE_XP_MAX give XP when picked up. Types from
	/// COLLECTABLE_TYPE_SPECIAL upward are power-ups.
	/// </summary>
	public const int COLLECTABLE_TYPE_CARROT = 1;
	public const int COLLECTABLE_TYPE_BONE = 2;
	public const int COLLECTABLE_TYPE_FISH = 3;
	public const int COLLECTABLE_TYPE_XP_MAX = 9;
	public const int COLLECTABLE_TYPE_SPECIAL = 10;
	public const int COLLECTABLE_TYPE_HEART = 11;
	public const int COLLECTABLE_TYPE_TRIPPLE = 12;
	public const int COLLECTABLE_TYPE_MAGNET = 13;
	public const int COLLECTABLE_TYPE_MULT = 14;
	public const int COLLECTABLE_TYPE_SPRING = 15;
	public const int COLLECTABLE_TYPE_PRESENT = 16;
	
	public const int NUM_UPGRADES = 7;
	
	
	public CharacterControl_Jump theGuy;	
	public Priralin.UIControl jumpHUD;	
	
	public UISpriteHelper fixedBackground = new UISpriteHelper();
	public UISpriteHelper[] backgrounds = new UISpriteHelper[4];
	public UISpriteHelper starline = new UISpriteHelper();
	/// <summary>
	/// This is the world x of the finish. It stays at -10000 until NewGame sets it from FindFinish.
	/// </summary>
	public float finishPos = -10000.0f;
	
	/// <summary>
	/// The platform and collectable arrays are rings. nextPlatform and nextCollect are the write
	/// cursors, and once a ring is full the oldest entry is overwritten.
	/// </summary>
	public Platform[] platforms = new Platform[NUM_PLATFORMS];
	public Collectable[] collectables = new Collectable[NUM_COLLECTABLES];
	public Collectable[] currentUpgrades = new Collectable[NUM_UPGRADES];
	public int nextPlatform = 0;
	public int nextCollect = 0;
	/// <summary>
	/// This is the world x up to which columns have been generated. It grows by PLATFORM_WIDTH per
	/// column.
	/// </summary>
	public float platformsAddedTo = 0;
	public float presentChance = 0;
	public int NUM_JUMP_GRAPHICS = 3;
	
	public const float PLATFORM_ADD_AHEAD = 1.1f;
	public const float PLATFORM_WIDTH = 0.13f;
	public const float COLLECT_WIDTH = 0.07f;
	public const float SCORE_MULT = 4.0f;
	/// <summary>
	/// There are three rows, with platform tops at y 0.1, 0.35 and 0.6.
	/// </summary>
	public const int PLATFORM_LEVELS = 3;
	public const float levelHeight = 0.25f;	
	public float[] platformChance = new float[PLATFORM_LEVELS];
	public float collectChance = 0.3f;
	public float upgradeChance = 0.05f;
	
	/// <summary>
	/// Seconds left on the power-up label; any value of zero or below means the label is idle.
	/// </summary>
	public float upgradeTextTimer = -1.0f;
	public const int NUM_RANDS = 4;	
	
	private UIControl_Label textControl;
	private UIControl_Label xpControl;
	private UIControl_Label upgradeText;
	
	private string soundName;
	
	/// <summary>
	/// Entries 0 and 1 fall in 0.5 to 1, and entry 2 makes the three sum to 2; for example, 0.7 and
	/// 0.9 give 0.4. All three scale the row odds. Entry 3 scales speed growth in GetSpeed.
	/// </summary>
	public float[] layerRands = new float[NUM_RANDS];
	
	/// <summary>
	/// This flips on every upgrade roll, so special and regular power-ups alternate.
	/// </summary>
	public bool special = true; //alternate
	
	/// <summary>
	/// These fields shape holes in the bottom row; CheckPlatformAdd shows the counting.
	/// </summary>
	public int holeDist = 0;
	public int holeSkip = 0;
	public int holeSize = 0;
	
	/// <summary>
	/// A run starts with only the bottom row enabled, and UpdateChances keeps it that way early on.
	/// </summary>
	public JumpScreen() {
		backgrounds[0] = null;
		backgrounds[1] = null;
		
		platformChance[0] = 1.0f;
		platformChance[1] = 0.0f;
		platformChance[2] = 0.0f;

		screenIdx = StateID.JUMP_SCREEN_ID;
	}
	
	/// <summary>
	/// The camera x is the character x minus 0.2, which keeps the character 0.2 in from the left
	/// edge. Since the character starts at x 0.2, the offset starts at 0, and it is also 0 when
	/// there is no character.
	/// </summary>
	public float PosOffset() {
		float off = 0;
		if (theGuy != null) {
			off = theGuy.position.x-0.2f;
		}
		return off;
	}
	
	/// <summary>
	/// All XP types share one name. Types not listed, such as 9, give an empty string.
	/// </summary>
	public static string GetCollectableNameFromIdx(int idx) {
		string name = string.Empty;
		
		switch(idx) {
			case COLLECTABLE_TYPE_CARROT:
				name = "Star";
				break;
			case COLLECTABLE_TYPE_BONE:
				name = "Star";
				break;
			case COLLECTABLE_TYPE_FISH:
				name = "Star";
				break;
			case COLLECTABLE_TYPE_SPECIAL:
				name = "Special";
				break;
			case COLLECTABLE_TYPE_HEART:
				name = "Heart";
				break;
			case COLLECTABLE_TYPE_TRIPPLE:
				name = "Tripple";
				break;
			case COLLECTABLE_TYPE_MAGNET:
				name = "Magnet";
				break;
			case COLLECTABLE_TYPE_MULT:
				name = "Mult";
				break;
			case COLLECTABLE_TYPE_SPRING:
				name = "Spring";
				break;
			case COLLECTABLE_TYPE_PRESENT:
				name = "Present";
				break;
		}
		return name;
	}		
	
	/// <summary>
	/// The sprite paths use game.jumpGraphics, so NewGame sets that value before calling this.
	/// </summary>
	public void AddStartControls() {
		//Add the main HUD next
		jumpHUD = UISystem.CreateControl<UIControl>("jumpHUD");
		game.The.ui.Add<UIControl>(jumpHUD, true);


		//Add the texts last
		textControl = game.The.ui.FindControl<UIControl_Label>("textControl", true);

		xpControl = game.The.ui.FindControl<UIControl_Label>("xpControl", true);

		upgradeText = game.The.ui.FindControl<UIControl_Label>("upgradeText", true);			
		
		fixedBackground.RemoveSprite();
		fixedBackground.AddSpriteCustom("Graphics/Games/SkatePogo/Skate_Levels/Level_"+game.jumpGraphics+"/Background_0", 50.0f);
		fixedBackground.width = "200%sh";
		fixedBackground.height = "100%sh";
		
		starline.AddSpriteCustom("Graphics/Games/SkatePogo/PowerUps/star_line", 0.0f);
		starline.width = ""+12.5f+"%sh";
		starline.height = "100%sh";
		
		// Each layer gets two copies, so one can fill the gap left as the other scrolls out.
		for(int i=0; i<NUM_LAYERS*2; i++) {
			if (backgrounds[i] == null) {
				backgrounds[i] = new UISpriteHelper();
			}
			backgrounds[i].width = "200%sh";
			backgrounds[i].height = "100%sh";
		}
		
		for(int i=0; i<NUM_LAYERS; i++) {
			// Both copies of layer i use image Background_(i+1), because Background_0 is the fixed
			// backdrop.
			backgrounds[i*2].AddSpriteCustom("Graphics/Games/SkatePogo/Skate_Levels/Level_"+game.jumpGraphics+"/Background_"+(i+1), 45.0f-(5*i));
			backgrounds[i*2+1].AddSpriteCustom("Graphics/Games/SkatePogo/Skate_Levels/Level_"+game.jumpGraphics+"/Background_"+(i+1), 45.0f-(5*i));
		}		
		
		// Calling this once with zero elapsed time places the sprites before the first frame.
		UpdateBackgrounds(0);
	}

	/// <summary>
	/// The distance label shows SCORE_MULT * finishPos - goScore, clamped at 0. For example,
	/// finishPos 30 and goScore 40 give "80m".
	/// </summary>
	public void UpdateText() {
		if (textControl == null) {
			return;
		}		
		
		string s = string.Empty;
		
		int score = (int)(SCORE_MULT*finishPos - goScore);
		if (score < 0) {
			score = 0;
		}
		
		s += score;
		s += "m";
		
		textControl.text = s;
		
		string xps = string.Empty;

		xps += xp;
		xps += " XP";
		
		xpControl.text = xps;
	}		
	
	/// <summary>
	/// The HUD removal takes its labels with it, so the label fields are nulled here as well.
	/// base.Cleanup runs last.
	/// </summary>
	public override void Cleanup() {
		if (theGuy != null) {
			theGuy.Cleanup();
		}
		ClearPlatforms();
		ClearUpgrades();
		for(int i=0; i<NUM_LAYERS*2; i++) {
			if (backgrounds[i] != null) {
				backgrounds[i].RemoveSprite();
			}
		}
		
		starline.RemoveSprite();
		fixedBackground.RemoveSprite();	
		
		if (jumpHUD != null) {
			game.The.ui.Remove(jumpHUD);
			jumpHUD = null;
			
			textControl = null;
			xpControl = null;
			upgradeText = null;
		}
		
		base.Cleanup();
	}
	
	
	/// <summary>
	/// dpc converts game.DistPerStar into world units. The method returns the first of dpc, 2dpc or
	/// 3dpc that is still ahead of the camera. For example, dpc 10 and offset 12 give 20. Past 3dpc
	/// it returns -10000.
	/// </summary>
	public float FindNextStarPos() {
		//progress from the base starting pos, seeing if theres any in range
		float posOff = PosOffset();
		
		float dpc = game.DistPerStar(typeIdx) / SCORE_MULT;
		for(int i=1; i<4; i++) {
			if (posOff < i*dpc) {
				return i*dpc;
			}
		}
		
		return -10000.0f;
	}
	
	/// <summary>
	/// The camera offset is divided by the background width to count widths travelled. Each layer
	/// then keeps the fractional part of that count times its speed, 0.1 for the near-fixed layer
	/// and 0.3 for the other. For example, 25 widths gives 2.5, so f is 0.5, and the layer-1 value
	/// 7.5 also leaves 0.5.
	/// </summary>
	public void UpdateBackgrounds(float elapsed) {
		if (backgrounds[0] == null) {
			return;
		}
		
		float swoh = game.ScreenWidOverH();
		
		float backWid = 2 / swoh;
		
		float posOff = PosOffset();
		posOff /= backWid; //seeing how far these should move in 1 full length

		float moveSpeed = 0.1f;
		float moveSpeedR = 0.3f;
		// These are speeds per graphics set; any other value keeps the defaults above.
		switch(game.jumpGraphics) {
			case 1:
				moveSpeed = 0.1f;
				moveSpeedR = 0.3f;
				break;
			case 2:
				moveSpeed = 0.1f;
				moveSpeedR = 0.3f;
				break;
			case 3:
				moveSpeed = 0.1f;
				moveSpeedR = 0.3f;
				break;
		}
		
		float f = posOff*moveSpeed;		
		while(f > 1) {
			f--;
		}

		float f2 = posOff*moveSpeedR;		
		while(f2 > 1) {
			f2--;
		}		
		
		// The second copy of each layer sits one width to the right of the first, at f - 1, so
		// together the two cover the screen.
		backgrounds[0].position = new Vector2((backWid-swoh)/2 - (backWid*f), 0.0f);
		backgrounds[1].position = new Vector2((backWid-swoh)/2 - (backWid*(f-1)), 0.0f);
		backgrounds[2].position = new Vector2((backWid-swoh)/2 - (backWid*f2), 0.0f);
		backgrounds[3].position = new Vector2((backWid-swoh)/2 - (backWid*(f2-1)), 0.0f);
		
		// The star line is drawn at the finish, converted to screen x.
		float rhPos = this.finishPos;
		
		rhPos -= PosOffset();
		
		starline.position = new Vector2(rhPos, 0.0f);		
		
		fixedBackground.UpdateSprite(elapsed);
		
		starline.UpdateSprite(elapsed);
		
		for(int i=0; i<NUM_LAYERS*2; i++) {
			backgrounds[i].UpdateSprite(elapsed);
		}
	}

	public void ClearUpgrades() {
		for(int i=0; i<NUM_UPGRADES; i++) {
			if (currentUpgrades[i] != null) {
				currentUpgrades[i].RemoveControl();
				currentUpgrades[i] = null;
			}
		}		
	}
	
	/// <summary>
	/// This also rewinds generation to x 0. nextCollect is left as it is; because every slot is
	/// emptied, writing simply resumes wherever it points.
	/// </summary>
	public void ClearPlatforms() {
		for(int i=0; i<NUM_PLATFORMS; i++) {
			if (platforms[i] != null) {
				platforms[i].RemoveControl();
				platforms[i] = null;
			}
		}
		for(int i=0; i<NUM_COLLECTABLES; i++) {
			if (collectables[i] != null) {
				collectables[i].RemoveControl();
				collectables[i] = null;
			}
		}		
		nextPlatform = 0;
		platformsAddedTo = 0;
	}
	
	/// <summary>
	/// A filled slot keeps its Platform object: only the sprite is dropped, and the object is
	/// moved. A reused platform therefore keeps the image path it was created with.
	/// </summary>
	public void AddPlatform(Vector2 pos) {
		if (platforms[nextPlatform] != null) {
			platforms[nextPlatform].RemoveControl();
		}
		else {
			platforms[nextPlatform] = new Platform("Graphics/Games/SkatePogo/Skate_Levels/Level_"+game.jumpGraphics+"/Platform");
		}
		
		platforms[nextPlatform].position = pos;
		platforms[nextPlatform].width = PLATFORM_WIDTH;
		platforms[nextPlatform].depthPerc = 0.5f;
		
		nextPlatform++;
		if (nextPlatform >= NUM_PLATFORMS) {
			nextPlatform = 0;
		}
	}
	
	/// <summary>
	/// Unlike platforms, a collectable is always rebuilt, because its type can differ.
	/// </summary>
	public void AddCollectable(Vector2 pos, int idx) {
		if (collectables[nextCollect] != null) {
			collectables[nextCollect].RemoveControl();
			collectables[nextCollect] = null;
		}
		
		collectables[nextCollect] = new Collectable(idx, this);
		
		collectables[nextCollect].position = pos;
		collectables[nextCollect].width = COLLECT_WIDTH;
		collectables[nextCollect].depthPerc = 1;
		
		
		nextCollect++;
		if (nextCollect >= NUM_COLLECTABLES) {
			nextCollect = 0;
		}
	}
	
	/// <summary>
	/// The XP pickup depends on the character group, with carrot as the fallback.
	/// </summary>
	public int GetBaseCollectable() {
		int baseC = COLLECTABLE_TYPE_CARROT;
		if (IsDog() || IsLion()) {
			baseC = COLLECTABLE_TYPE_BONE;
		}
		else if (IsCat()) {
			baseC = COLLECTABLE_TYPE_FISH;
		}
		return baseC;
	}
	
	/// <summary>
	/// This generates columns PLATFORM_WIDTH apart until it is PLATFORM_ADD_AHEAD past the camera.
	/// At offset 0 that gives columns at 0, 0.13, ..., 1.04, nine in all.
	/// </summary>
	public void CheckPlatformAdd() {
		//filling in the gaps as we go along
		
		float posOff = PosOffset();
		
		while(platformsAddedTo < posOff+PLATFORM_ADD_AHEAD) {
			for(int i=0; i<PLATFORM_LEVELS; i++) {
				// Bottom-row holes work like this. A failed roll sets holeDist to holeSkip, and
				// the next holeSkip columns are then forced. Only columns whose counted-down value
				// is at most holeSkip - holeSize get platforms. With holeSkip 8 and holeSize 3,
				// the counts 7 and 6 are gaps and 5 down to 0 are platforms. That makes a
				// three-column hole followed by six guaranteed platforms.
				if (progress.NextFloat() < platformChance[i] || (i == 0 && holeDist > 0)) {
					
					if (i == 0 && holeDist > 0) {
						//doing a hole thing
						holeDist--;
						if (holeDist <= holeSkip-holeSize) {
							AddPlatform(new Vector2(platformsAddedTo, 0.1f+(i*levelHeight)));
						}
					}
					else {
						AddPlatform(new Vector2(platformsAddedTo, 0.1f+(i*levelHeight)));
					}
				}
				else {
					if (i==0) {
						holeDist = holeSkip;
					}
				}
			}
			
			// At most one collectable is added per column, in a randomly chosen row.
			if (progress.NextFloat() < collectChance) {
				int w = progress.NextInt(0, PLATFORM_LEVELS);
				
				int c = GetBaseCollectable();
				
				// Presents use UnityEngine.Random, so this roll takes no draw from progress.
				if (UnityEngine.Random.value < presentChance) {
					c = COLLECTABLE_TYPE_PRESENT;
				}
				else {
					
					if (progress.NextFloat() < upgradeChance) {
						
						//alternate special and non-special
						if (special) {
							c = COLLECTABLE_TYPE_SPECIAL;
						}
						else {
							// An offset from NextInt(1, 6) past COLLECTABLE_TYPE_SPECIAL picks a
							// regular power-up type.
							c = COLLECTABLE_TYPE_SPECIAL+progress.NextInt(1, 6);
						}
						
						special = !special;
					}
				}
				
				
				
				// The collectable sits 0.03 into the column and 0.105 above the row's platform;
				// row 1, for example, gives y 0.455.
				AddCollectable(new Vector2(platformsAddedTo+(PLATFORM_WIDTH-0.1f), 0.1f+(w*levelHeight)+0.105f), c);
			}
			
			platformsAddedTo += PLATFORM_WIDTH;
		}
	}
	
	

	/// <summary>
	/// For example, difficulty 1 with layerRands[3] at 0.5 gives 0.55. This value sets aimSpeed at
	/// high difficulty and also scales the finish distance.
	/// </summary>
	public float GetSpeed() {
		float difficulty = progress.GetDifficulty();
		
		return 0.5f+(0.1f*difficulty*layerRands[3]);
	}
	
	/// <summary>
	/// This runs every frame. It resets the defaults, then picks a tier. Until the score-scaled
	/// offset reaches minDist (4 below difficulty 0.25, otherwise 1), only the bottom row spawns
	/// and there are no upgrades. In that tier holeSize is 0, so the forced hole columns all get
	/// platforms.
	/// </summary>
	public void UpdateChances() {
		float posOff = SCORE_MULT*PosOffset();
		
		holeSkip = 0;
		holeSize = 0;
		collectChance = 0.3f;
		upgradeChance = 0.05f;
		
		if (game.QUICKSKATE) {
			presentChance = 1;
		}
		else {
			presentChance = 0.04f * (float)RemoteConfig.data.presentModSkate;
		}
		
		// Presents are capped per run at MAX_PRESENTS.
		if (presentsCollected >= MAX_PRESENTS) {
			presentChance = 0;
		}
		
		float diff = progress.GetDifficulty();
		
		float minDist = 1;
		
		if (diff < 0.25f) {
			minDist = 4;	
		}
		
		if (posOff < minDist) {
			platformChance[0] = 1.0f;
			platformChance[1] = 0.0f;
			platformChance[2] = 0.0f;
			
			theGuy.aimSpeed = 0.4f;
			upgradeChance = 0;
			holeSkip = 10;
		}
		else if (diff < 0.15f) {
			platformChance[0] = 0.8f;
			platformChance[1] = 0.2f;
			platformChance[2] = 0.2f;
			
			theGuy.aimSpeed = 0.5f;
			holeSkip = 8;
			holeSize = 3;
		}
		else if (diff < 0.35f) {
			platformChance[0] = 0.7f;
			platformChance[1] = 0.3f;
			platformChance[2] = 0.1f;
			
			theGuy.aimSpeed = 0.5f;			
			holeSkip = 5;
			holeSize = 3;			
		}
		else {
			// For example, difficulty 0.5 gives 0.7 before the layerRands scale. The 0.1 floor
			// only applies once difficulty exceeds 3.5.
			platformChance[0] = 0.8f - (0.2f*diff);
			if (platformChance[0] < 0.1f) {
				platformChance[0] = 0.1f;
			}
			platformChance[0] *= layerRands[0];
			
			platformChance[1] = 0.8f - (0.2f*diff);
			if (platformChance[1] < 0.1f) {
				platformChance[1] = 0.1f;
			}
			platformChance[1] *= layerRands[1];		
			
			platformChance[2] = 0.8f - (0.2f*diff);
			if (platformChance[2] < 0.1f) {
				platformChance[2] = 0.1f;
			}
			platformChance[2] *= layerRands[2];
			
			// In this tier holeSkip stays 0, so no columns are forced.
			theGuy.aimSpeed = GetSpeed();
		}
	}
	
	/// <summary>
	/// This takes a random 120 to 160 score units, scaled by speed, and converts the result to
	/// world x. For example, 140 * 0.55 = 77, which gives 19.25.
	/// </summary>
	public float FindFinish() {
		float dist = progress.NextFloat(120.0f, 160.0f);
					
		dist *= GetSpeed();
		
		return dist/SCORE_MULT;
	}	
	
	/// <summary>
	/// The order matters here. progress must be set before layerRands, layerRands[3] before
	/// FindFinish, and jumpGraphics before AddStartControls. theGuy must exist before UpdateChances
	/// writes its aimSpeed.
	/// </summary>
	public override void NewGame(Character cha) {
		base.NewGame(cha);
		
		Analytics.LogEvent("Played Jump Game", null, false);
		
		xp = 0;
		presentsCollected = 0;
		sellShown = false;
		
		this.charIdx = cha.charId;
		this.typeIdx = cha.type.typeId;
		
		//use last level
		progress = cha.levelProg[MINIGAMES_SKATE];		
		progress.StartLastLevel();
		
		layerRands[0] = progress.NextFloat(0.5f, 1);
		layerRands[1] = progress.NextFloat(0.5f, 1);
		layerRands[2] = 2-(layerRands[0]+layerRands[1]);
		
		layerRands[3] = progress.NextFloat(0.0f, 1.0f);
		
		finishPos = FindFinish();
		
		// The graphics set cycles 1 to 3 by level; for example, level 4 uses set 1 and level 5
		// uses set 2.
		game.jumpGraphics = ((progress.currentLevel-1) % NUM_JUMP_GRAPHICS)+1;

		SlideText text = new SlideText(this, "LEVEL "+progress.currentLevel+"\nAgility: "+cha.finalAgility);
		text.inTime = 0.4f;
		text.outTime = 0.4f;
		text.stayTime = 1.2f;
		
		infoPop = text;

		game.PlayNextBackground(game.JUMP_MUSIC_VOLUME);
		
		charName = cha.name;
		
		holeDist = 0;
		holeSkip = 0;

		// Clearing first rewinds platformsAddedTo, so the new run builds its columns from x 0.
		ClearPlatforms();
		ClearUpgrades();
		
		theGuy = new CharacterControl_Jump(cha, this);
		theGuy.position = new Vector2(0.2f, 0.4f);
		theGuy.Going = true;
		theGuy.Initialise();
			
		cha.AddCreateAccessory(Accessory.REGION_RIDE, 0, 0, "255,255,255,255");	
		
		AddStartControls();

		UpdateChances();
		
		FadeIn(PLATFORM_ADD_AHEAD);

		if(progress.currentLevel < 2) {
			SoundManager.The().PlayVoice(3);	
			SoundManager.The().ChangeVolume(0.1f, 0.5f);
		}
	}
	
	/// <summary>
	/// Triple or spring adds one jump, and the fluffy or lion special adds two more. A lion holding
	/// both its special and triple therefore gets 3.
	/// </summary>
	public int ExtraJumps() {
		int xj = 0;
		if (currentUpgrades[UPGRADE_TYPE_TRIPPLE] != null || CheckSpring()) {
			xj++;
		}
		
		if (currentUpgrades[UPGRADE_TYPE_SPECIAL] != null ) {
			if (IsFluffy() || IsLion()) {
				xj += 2;
			}
		}			
		
		return xj;
	}
	
	public bool CheckSpring() {
		bool sp = false;
		if (currentUpgrades[UPGRADE_TYPE_SPECIAL] != null && IsRabbit()) {
			sp = true;
		}
		else if (currentUpgrades[UPGRADE_TYPE_SPRING] != null) {
			sp = true;
		}
		return sp;
	}
	
	/// <summary>
	/// The two ranges do not stack. The horse or lion special gives 1.0, and otherwise a held
	/// magnet gives 0.5.
	/// </summary>
	public float CheckMagnetRange() {
		float mag = 0;
		if (currentUpgrades[UPGRADE_TYPE_SPECIAL] != null ) {
			if (IsHorse() || IsLion()) {
				mag += 1.0f;
			}
			else if (currentUpgrades[UPGRADE_TYPE_MAGNET] != null) {
				mag += 0.5f;
			}
		}
		else if (currentUpgrades[UPGRADE_TYPE_MAGNET] != null) {
			mag += 0.5f;
		}
		return mag;
	}	
	
	/// <summary>
	/// The two bonuses multiply: the dog or lion special with the Mult power-up gives 6.
	/// </summary>
	public int GetXPMult() {
		int m = 1;
		if (currentUpgrades[UPGRADE_TYPE_SPECIAL] != null ) {
			if (IsDog() || IsLion()) {
				m *= 3;
			}
		}		
		if (currentUpgrades[UPGRADE_TYPE_MULT] != null ) {
			m *= 2;
		}

		return m;
	}	
	
	/// <summary>
	/// Saves are checked in order: CANT_DIE, then a heart, which is used up, then the cat or lion
	/// special, which stays until its timer ends. A save puts the character just above y 0 and
	/// starts a jump.
	/// </summary>
	public bool CheckLifeSave() {
		if (game.CANT_DIE) {
			theGuy.position.y = 0.000001f;
			theGuy.StartJump();			
			return true;
		}
		else if (currentUpgrades[UPGRADE_TYPE_HEART] != null) {			
			theGuy.position.y = 0.000001f;
			theGuy.StartJump();
			
			currentUpgrades[UPGRADE_TYPE_HEART].RemoveControl();
			currentUpgrades[UPGRADE_TYPE_HEART] = null;
			
			return true;
		}
		else if (currentUpgrades[UPGRADE_TYPE_SPECIAL] != null) {
			if (IsCat() || IsLion()) {
				theGuy.position.y = 0.000001f;
				theGuy.StartJump();
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The character restarts from y 0.8. It is granted a heart and a triple jump unless it already
	/// holds them, and the triple lasts half its usual 30 seconds.
	/// </summary>
	public override void ContinuePressed() {
		Analytics.LogEvent("Skate_Comtinue", null, false);
		
		theGuy.position.y = 0.8f;
		theGuy.StartJump();
		
		if (currentUpgrades[UPGRADE_TYPE_HEART] == null) {			
			currentUpgrades[UPGRADE_TYPE_HEART] = new Collectable(COLLECTABLE_TYPE_HEART, this);
			
			currentUpgrades[UPGRADE_TYPE_HEART].StartMoving(UPGRADE_TYPE_HEART);
			
			currentUpgrades[UPGRADE_TYPE_HEART].position = new Vector2(0, 0);
			currentUpgrades[UPGRADE_TYPE_HEART].width = COLLECT_WIDTH;						
			currentUpgrades[UPGRADE_TYPE_HEART].depthPerc = 1;
		}
		
		if (currentUpgrades[UPGRADE_TYPE_TRIPPLE] == null) {			
			currentUpgrades[UPGRADE_TYPE_TRIPPLE] = new Collectable(COLLECTABLE_TYPE_TRIPPLE, this);
			
			currentUpgrades[UPGRADE_TYPE_TRIPPLE].StartMoving(UPGRADE_TYPE_TRIPPLE);
			currentUpgrades[UPGRADE_TYPE_TRIPPLE].position = new Vector2(0, 0);
			currentUpgrades[UPGRADE_TYPE_TRIPPLE].width = COLLECT_WIDTH;						
			currentUpgrades[UPGRADE_TYPE_TRIPPLE].depthPerc = 1;
			currentUpgrades[UPGRADE_TYPE_TRIPPLE].time = 0.5f * GetCollectableTime(currentUpgrades[UPGRADE_TYPE_TRIPPLE].typeIdx);
		}
		
		game.PlaySameBackground(game.JUMP_MUSIC_VOLUME);
	}

	/// <summary>
	/// Setting infoPop moves Update into its paused branch, so Dead and Won fire only once per
	/// popup.
	/// </summary>
	public void Dead() {
		if (fadeOutTime > 0) {
			return;
		}

		if (CheckLifeSave()) {
			return;
		}
		
		infoPop = new ContinuePopup(this, "Continue?");
	}

	public void Won() {		
		if (fadeOutTime > 0) {
			return;
		}
		
		infoPop = new WinPopup(this);

		if(progress.LevelCompleted() == true) {
			Analytics.LogEvent("Skate_Complete_Level"+progress.LevelComplete, null, false);
		}

		theGuy.Going = false;
	}
	
	/// <summary>
	/// These groups are tested against theGuy.CurrentType, and a type can match none of them.
	/// IsLion is tested alongside the others, so that group gains several special effects.
	/// </summary>
	public bool IsDog() {
		if (theGuy.CurrentType == CharacterType.type_cattle || theGuy.CurrentType == CharacterType.type_fluffy_gold || theGuy.CurrentType == CharacterType.type_kat) {
			return true;
		}
		return false;
	}
	public bool IsFluffy() {
		if (theGuy.CurrentType == CharacterType.type_fluffy || theGuy.CurrentType == CharacterType.type_panda) {
			return true;
		}
		return false;		
	}
	public bool IsCat() {
		if (theGuy.CurrentType == CharacterType.type_pony || theGuy.CurrentType == CharacterType.type_zebra) {
			return true;
		}
		return false;		
	}
	public bool IsRabbit() {
		if (theGuy.CurrentType == CharacterType.type_rabbit || theGuy.CurrentType == CharacterType.type_rabbit_gold) {
			return true;
		}
		return false;		
	}
	public bool IsHorse() {
		if (theGuy.CurrentType == CharacterType.type_unicorn || theGuy.CurrentType == CharacterType.type_pegasus) {
			return true;
		}
		return false;		
	}
	public bool IsLion() {
		if (theGuy.CurrentType == CharacterType.type_lion || theGuy.CurrentType == CharacterType.type_white_tiger) {
			return true;
		}
		return false;		
	}	
	
	/// <summary>
	/// For the special, the order of the checks decides the label. Anything unmatched gets
	/// "Powerup!".
	/// </summary>
	public string GetCollectableString(int type) {
		string s = "Powerup!";
		
		if (type == COLLECTABLE_TYPE_SPECIAL) {
			if (IsCat()) {
				s = "Special:\n 9 Lives";
			}
			else if (IsDog()) {
				s = "Special:\nx3 XP Multiplier!";
			}
			else if (IsHorse()) {
				s = "Special:\nSuper Magnet!";
			}
			else if (IsFluffy()) {
				s = "Special:\nDouble Triple Jump!";
			}
			else if (IsRabbit()) {
				s = "Special:\nJumpy!";
			}
			else if (IsLion()) {
				s = "Special:\nAwesome-O!";
			}
		}
		else if (type == COLLECTABLE_TYPE_HEART) {
			s = "Life Saver!";
		}
		else if (type == COLLECTABLE_TYPE_TRIPPLE) {
			s = "Triple Jump!";
		}		
		else if (type == COLLECTABLE_TYPE_MAGNET) {
			s = "Magnet!";
		}
		else if (type == COLLECTABLE_TYPE_MULT) {
			s = "XP Multiplier!";
		}
		else if (type == COLLECTABLE_TYPE_SPRING) {
			s = "Spring!";
		}
		else if (type == COLLECTABLE_TYPE_PRESENT) {
			s = "Bonus Present!";
		}
		
		return s;
	}
	
	/// <summary>
	/// Durations are in seconds. Types with no duration, such as heart, present and XP, get -10000.
	/// </summary>
	public float GetCollectableTime(int type) {
		
		float timeUp = -10000;
		
		if (type == COLLECTABLE_TYPE_SPECIAL) {
			if (IsCat()) {
				timeUp = 9.0f;
			}
			else if (IsDog()) {
				timeUp = 20.0f;
			}
			else if (IsHorse()) {
				
				timeUp = 60.0f;
				
			}
			else if (IsFluffy()) {
				timeUp = 25.0f;
			}
			else if (IsRabbit()) {
				timeUp = 25.0f;
			}
			else if (IsLion()) {
				timeUp = 20.0f;
			}
		}		
		else if (type == COLLECTABLE_TYPE_TRIPPLE) {
			timeUp = 30.0f;
		}		
		else if (type == COLLECTABLE_TYPE_MAGNET) {
			timeUp = 30.0f;
		}
		else if (type == COLLECTABLE_TYPE_MULT) {
			timeUp = 30.0f;
		}
		else if (type == COLLECTABLE_TYPE_SPRING) {
			timeUp = 25.0f;
		}
		
		return timeUp;
	}
	
	/// <summary>
	/// The &gt; 0 guard makes the label clear only once, on the frame the timer crosses zero.
	/// </summary>
	public void UpdateUpgradeText(float dt) {
		if (upgradeTextTimer > 0) {			
			upgradeTextTimer -= dt;
			if (upgradeTextTimer <= 0) {
				upgradeText.text = string.Empty;
			}
		}
	}
	
	public void AddCollectableText(int typeIdx) {
		string s = GetCollectableString(typeIdx);
		upgradeText.text = s;
		
		upgradeTextTimer = 2.0f;
	}
	
	/// <summary>
	/// A moveType below 0 means the collectable is still in place. A hit is a box test on both axes
	/// within 0.8 * (halfSize + COLLECT_WIDTH), with x scaled by the screen aspect ratio.
	/// </summary>
	public void CheckHitCollectables(float elapsed) {
		float magRange = CheckMagnetRange();
		
		for(int i=0; i<NUM_COLLECTABLES; i++) {
			if (collectables[i] != null) {
				if (collectables[i].moveType < 0) {
					
					//see if we hit it
					Vector2 pos = collectables[i].CentrePos();
					
					float difY = Mathf.Abs(pos.y-theGuy.position.y);
					
					float difX = Mathf.Abs(pos.x - theGuy.position.x) * Screen.width/Screen.height;
					
					if (difY < 0.8f*(theGuy.halfSize + COLLECT_WIDTH) && difX < 0.8f*(theGuy.halfSize + COLLECT_WIDTH)) {	
						if (collectables[i].typeIdx <= COLLECTABLE_TYPE_XP_MAX) {
							// The XP is not added here. It is added once the fly-off ends, in the
							// removal branch below.
							collectables[i].StartMoving(1000);
							
							SoundManager.The().PlaySFX(SoundId.COIN_01);
						}
						else {
							// For example, magnet 13 - 9 - 1 gives slot 3. An empty slot takes
							// over the collectable. When the slot is filled, the pickup just
							// animates and the held power-up's timer is reset.
							int type = collectables[i].typeIdx - COLLECTABLE_TYPE_XP_MAX - 1;
						
							//add power up
							if (currentUpgrades[type] == null) {
								currentUpgrades[type] = collectables[i];
								collectables[i] = null;
								currentUpgrades[type].StartMoving(type);
							}
							else {
								collectables[i].StartMoving(type);
							}
						
							currentUpgrades[type].time = GetCollectableTime(currentUpgrades[type].typeIdx);
							
							AddCollectableText(currentUpgrades[type].typeIdx);

							if(type == UPGRADE_TYPE_PRESENT)//Present Idx 
							{
								if(presentsCollected < MAX_PRESENTS) { 
									presentsCollected++;
								}
							}

							SoundManager.The().PlaySFX(SoundId.POWERUP_01, 1.0f, true);

						}
					}
					else if (magRange > 0 && difY < magRange && difX < magRange) {
						Vector2 movement = theGuy.position - pos;
						movement.Normalize();
						
						collectables[i].position += 0.7f * elapsed * movement;
					}
				}
				else if (collectables[i].finishedMoving || collectables[i].TimeRemove()) {
					if (collectables[i].typeIdx < COLLECTABLE_TYPE_XP_MAX) {
						xp += GetXPMult();
					}
					
					collectables[i].RemoveControl();
					collectables[i] = null;
				}
			}
		}		
	}

	public void UpdatePlatformsCollectables(float elapsed) {
		for(int i=0; i<NUM_PLATFORMS; i++) {
			if (platforms[i] != null) {
				platforms[i].Update(elapsed, Color.white);
			}
		}
		
		for(int i=0; i<NUM_COLLECTABLES; i++) {
			if (collectables[i] != null) {
				collectables[i].Update(elapsed, Color.white);
			}
		}		
	}
	
	/// <summary>
	/// While a popup is up, the character is frozen, but columns keep generating and sprites keep
	/// updating. Backgrounds, hits, upgrade expiry, and the death and finish checks run only in
	/// play.
	/// </summary>
	public override bool Update(float elapsed) {
		if (mainPop != null) {
			theGuy.PausedUpdate();
			mainPop.Update(elapsed);
			
			goScore = SCORE_MULT*PosOffset();
			UpdateChances();
			
			CheckPlatformAdd();
			UpdatePlatformsCollectables(elapsed);
		}
		else if (infoPop != null) {
			theGuy.PausedUpdate();
			infoPop.Update(elapsed);
			
			goScore = SCORE_MULT*PosOffset();
			UpdateChances();
			
			CheckPlatformAdd();
			UpdatePlatformsCollectables(elapsed);
		}
		else {
			theGuy.Update(elapsed);
			goScore = SCORE_MULT*PosOffset();
			UpdateChances();

			CheckPlatformAdd();			
			
			CheckHitCollectables(elapsed);
			
			UpdatePlatformsCollectables(elapsed);
			

			for(int i=0; i<NUM_UPGRADES; i++) {
				if (currentUpgrades[i] != null) {
					currentUpgrades[i].Update(elapsed, Color.white);
				}
				
				if (currentUpgrades[i] != null && currentUpgrades[i].TimeRemove()) {
					currentUpgrades[i].RemoveControl();
					currentUpgrades[i] = null;
				}
			}
			
			UpdateBackgrounds(elapsed);
			
			// Falling below -0.2 is checked before the finish, so a fall wins that frame.
			if (theGuy.position.y < -0.2f) {
				Dead();
			}
			else if (theGuy.position.x > finishPos) {
				Won();
			}
		}

		UpdateText();
		UpdateUpgradeText(elapsed);
		
		return base.Update(elapsed);
	}

	/// <summary>
	/// Everything is cleared and unloaded before the next step. If bAgain is set, a new game starts
	/// with theChar; otherwise control goes back to the games room.
	/// </summary>
	public override bool OnFadedOut ( int option ) {
		base.OnFadedOut(option);
		Cleanup();
		UISystem.RemoveAllControls();
		Resources.UnloadUnusedAssets();
		GC.Collect();
		
		if (bAgain) {
			NewGame(theChar);
		}
		else {
			game.GoToGamesRoom(StateID.NONE, true);
		}
		
		return false;
	}	
}

/// <summary>
/// A Platform is a world-positioned platform. Its sprite is created only while it is on screen and
/// is removed when it leaves.
/// </summary>
public class Platform {
	public Vector2 position;
	
	public float width;
	public float depthPerc;
	public UISpriteHelper currentControl = new UISpriteHelper();
	
	public Color curTint = Color.white;
	
	string path = string.Empty;
	
	public Platform(string imagePath) {
		path = imagePath;
	}

	/// <summary>
	/// Calling this with a sprite already present does nothing. The size is in screen-width
	/// percent: width 0.13 gives 13%, and with depthPerc 0.5 the height is 6.5%.
	/// </summary>
	public void AddControl() {
		if (currentControl.spriteDraw != null) {
			return;
		}
		
		currentControl.RemoveSprite();
		currentControl.AddSpriteCustom(path, -20);

		float wid = width*100;
		float hei = wid*depthPerc;
	
		currentControl.width = ""+wid+"%sw";
		currentControl.height = ""+hei+"%sw";
	}
	
	public void RemoveControl() {
		if (currentControl == null) {
			return;
		}
		currentControl.RemoveSprite();
	}
	
	/// <summary>
	/// The screen position is the world position minus game's offsets. Anything past either screen
	/// edge, allowing the sprite's size, is culled. y is flipped for drawing, and the colour is
	/// only reassigned when the tint changes.
	/// </summary>
	public void UpdateControl(float elapsed, Color tint) {

		float xo = game.PosOffset();
		float yo = game.PosYOffset();
		
		float xp = position.x-xo;
		float yp = position.y-yo;
		
		if (xp > 1 || xp < -width || yp > 1+(width*depthPerc) || yp < 0) {
			RemoveControl();
			return;
		}
		
		AddControl();
		
		currentControl.position = new Vector2(xp,1-yp);
		if (curTint != tint) {
			currentControl.color = game.GetColorString(tint);
			curTint = tint;
		}
		
		currentControl.UpdateSprite(elapsed);

	}
	
	public void Update(float elapsed, Color tint) {
		UpdateControl(elapsed, tint);
	}
}
