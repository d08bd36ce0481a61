/*
 * A slide-in popup shown after a won competition. It displays the character icon, an XP bar, stat
 * bars and a row of collected presents, then opens each present in turn with a timed animation and
 * awards its contents. A pending level-up opens first, as slot 5, and awards marbles, a level and
 * stat points. Update works in stages: a one-second wait, the openings, then the Next and Home
 * buttons, which may be held back after a full-screen ad. A press notifies the CompetitionScreen
 * and slides the popup out, and FinishedSlideOut reports the end of the slide.
 */
using UnityEngine;
using Fungus.Mobile;
using System.Collections.Generic;

public class WinPopup : SlideOn
{
	/// <summary>
	/// Present being opened: 5 is the level-up slot, -1 none.
	/// </summary>
	public int openingPresent = -1;
	/// <summary>
	/// Phase ends in seconds of openTimer: move to centre, grow, hold, reveal the reward, shrink
	/// back.
	/// </summary>
	public const float TIME_MOVE_END = 0.7f;
	public const float TIME_GROW_END = 1.8f;
	public const float TIME_OPEN = 2.2f;
	public const float TIME_SHRINK = 4.5f;
	public const float TIME_END = 4.8f;
	public Priralin.UIControl_DrawCall presentOpenDraw;
	public Priralin.UIControl_DrawCall winTextDraw;
	public Priralin.UIControl_Prefab presentOpen;
	
	public CompetitionScreen callback;
	public Priralin.UIControl_Prefab prefab;
	
	
	
	public string text = "";
	private Priralin.UIControl_Label textLabel;
	private Priralin.UIControl_Button buttonNext;
	private Priralin.UIControl_Button buttonHome;
	
	/// <summary>
	/// Slots from 0 hold collected presents; slot 5 is the level-up entry.
	/// </summary>
	UISpriteHelper[] presents = new UISpriteHelper[6];
	public ProgressBarSide levelBar;
	public StatBars statsBars;
	
	public bool displaying = false;
	public bool levelUp =false;
	/// <summary>
	/// Positive before opening as a countdown, counts up during an opening, and -1 once all are
	/// done.
	/// </summary>
	public float openTimer = 0;
	
	public Vector2 startPos;
	protected bool switchedPresent = false;
	/// <summary>
	/// Button checks are skipped while this is positive.
	/// </summary>
	protected float pressTimer = 0;
	
	public WinPopup(CompetitionScreen pass):base()
	{
		inTime = 0.4f;
		outTime = 0.4f;
		
		// The popup slides out in the same direction it came in.
		offDirection = onDirection;
		rootName = "winPop";		
		callback = pass;
		text = "Level " + pass.theChar.level; 		
		StartSlideIn();
	}
	
	public override void AddControls ()
	{
		
		base.AddControls ();
		
		
		textLabel = game.The.ui.FindControl<Priralin.UIControl_Label>("message_text", true);			
		textLabel.text = text;
		
		buttonNext = game.The.ui.FindControl<Priralin.UIControl_Button>("buttonNext", true);					
		buttonHome = game.The.ui.FindControl<Priralin.UIControl_Button>("buttonHome", true);	

		SoundManager.The().PlayBackground(6, 0.5f, game.MUSIC_VOLUME, true);
		
	}
	
	public void AddPresents()
	{		
		float barWidth = game.ScreenHOverWid();
		
		float rowWidth = barWidth*0.55f;
		
		float leftSide = 0.5f - 0.5f*rowWidth;
		
		// e.g. 3 presents give itemOffset rowWidth/4, spacing them at quarters of the row; each x
		// is then shifted left by 0.05*game.ScreenHOverWid().
		float itemOffset = rowWidth/(callback.presentsCollected+1);
		
		
		for (int i = 0; i < callback.presentsCollected; i++) {
			presents[i] = new UISpriteHelper();
			// Each present gets its own z offset: -65, -66 and so on.
			presents[i].AddSpriteCustom("Graphics/Games/Items/Present",-65-i);
			
			
			presents[i].width = "10%sh";
			presents[i].height = "10%sh";
			presents[i].position = new Vector2(leftSide + (i+1)*itemOffset-0.05f*game.ScreenHOverWid(),0.75f);
			presents[i].UpdateSprite(0);
		}
		
		// Slot 5 gets a helper without a sprite as the level-up target.
		presents[5] = new UISpriteHelper();
	}
	
	public override void RootCreated ()
	{
		Priralin.UIControl_DrawCall charTex = root.FindControl<Priralin.UIControl_DrawCall>("charTex", true);
		
		charTex.MakeInfoUnique();
		charTex.info.customTexture = "Graphics/Characters/" + callback.theChar.options.iconPath + "/Character_Icon";
		charTex.DrawCallChanged();	
		
		
		//stat bars
		//level bar
		levelBar = new ProgressBarSide();
		levelBar.offset = "0%sh,15%sh";				
		// e.g. target 100, xp 80 and 30 gained give 1.1, clamped to 1 with levelUp set.
		int levelTarget =  game.CalcXPTargetFromLevel(callback.theChar.level);
		int startXP = callback.theChar.xp;
		int newXP = startXP + callback.xp;
		float newProgress = ((float)newXP/(float)levelTarget);
		
		//level up check
		if (newProgress >= 1) {
			newProgress = 1;	
			levelUp = true;
		}
		else{
			//update level in memory
			callback.theChar.xp = newXP;
			levelUp = false;
		}
		
		// The front shows the old XP and the back the new, e.g. 0.8 and 1.
		levelBar.progressFront = (float)startXP/(float)levelTarget;
		levelBar.progressBack = newProgress;
		levelBar.parent = root;
		levelBar.AddControls();
		
		//statsbars		
		statsBars = new StatBars(callback.theChar);
		statsBars.parent = root;
		statsBars.offset = "5%sh,-5%sh";				
		statsBars.AddControls();
		
		base.RootCreated();
	}
	public override void RemoveControls ()
	{
		if (levelBar != null)
			levelBar.RemoveControls();
		
		if (statsBars != null)
			statsBars.RemoveControls();
		//do presents
		RemovePresents();
		
		base.RemoveControls ();
	}
	
	
	public void RemovePresents(){
		for (int i = 0; i < CompetitionScreen.MAX_PRESENTS; i++) {
			if (presents[i] != null)
				presents[i].RemoveSprite();	
			
			presents[i]=null;
		}
	}
	
	
	public override void FinishedSlideIn ()
	{
		base.FinishedSlideIn ();
		AddPresents();
		
		// With something to open, Update waits one second before StartOpen; otherwise buttons are
		// enabled at once.
		if (callback.presentsCollected > 0 || levelUp) {
			openTimer = 1;
		}
		else{
			displaying = true;
			openTimer = -1;	
			CheckAds();
		}
	}
	
	public override void FinishedSlideOut ()
	{
		base.FinishedSlideOut ();
		callback.SlideFinished();
	}
	
	
	public override void StartSlideOut ()
	{
		RemovePresents();
		base.StartSlideOut();	
	}
	
	public void CheckButtonPresses(){
		
		if (buttonNext != null && buttonNext.IsPressed())
		{
			callback.RetryPressed();
			StartSlideOut();
		}
		
		if (buttonHome != null && buttonHome.IsPressed())
		{
			callback.HomePressed();
			StartSlideOut();
		}
	}
	
	public void StartOpen(){
		if (levelUp) {
			// The level-up opens before any present.
			openingPresent = 5;
		}
		else {
			openingPresent = 0;
		}
		openTimer = 0;
		// Brings the present forward and saves its place so it can return there.
		presents[openingPresent].zOffset = -85;
		startPos =  presents[openingPresent].position;
	}
	
	public void CheckAds()
	{
		// Only when the screen asks for an ad and nothing was purchased; the buttons then stay
		// blocked for 6 seconds.
		if (callback.showRetryAd && InAppPurchaseManager.Get().GetTotalNumberOfPurchasedItems() == 0)
		{
			Adverts.ShowFullscreen();
			
			pressTimer = 6.0f;
		}
	}
	
	public string GetUpStringAndIncreaseStats(int idx,int amount)
	{
		string upText = "";
		// 0 to 3 select confidence, agility, intelligence and strength; any other idx changes
		// nothing and returns "".
		switch (idx)
		{
		case 0:
			upText = "Confidence + " + amount;
			callback.theChar.confidence += amount;
			break;		
		case 1:
			upText = "Agility + " + amount;
			callback.theChar.agility += amount;
			break;
		case 2:
			upText = "Intelligence + " + amount;
			callback.theChar.intelligence += amount;
			break;
		case 3:
			upText = "Strength + " + amount;
			callback.theChar.strength += amount;
			break;
		}
		
		return upText;
	}
	
	public void UpdateOpen(float elapsed){
		openTimer += elapsed;
		
		
		if (openTimer < TIME_MOVE_END)
		{
			Vector2 destPos = new Vector2(0.5f,0.5f) - new Vector2(0.05f*game.ScreenHOverWid()	,0.05f) ;
			float progress = (openTimer)/TIME_MOVE_END;
			// Quadratic ease: at 0.35 s progress is 0.5, squared to 0.25 of the way.
			progress *= progress;
			
			presents[openingPresent].position =	progress*destPos + (1 - progress)*startPos;	
		}
		else if (openTimer < TIME_GROW_END)
		{
			// The opening prefab is created once, on the first grow frame.
			if (presentOpenDraw == null) {
				presentOpenDraw = Priralin.UISystem.CreateControl<Priralin.UIControl_DrawCall>("presentOpenDraw");	
				presentOpenDraw.MakeInfoUnique();
				game.The.ui.Add(presentOpenDraw);
				
				presentOpen = presentOpenDraw.FindControl<Priralin.UIControl_Prefab>("presentOpen", true);
				presentOpen.MakeInfoUnique();
				
			}
			
			float progress = (openTimer - TIME_MOVE_END)/(TIME_GROW_END-TIME_MOVE_END);
			progress *= progress;	
			// e.g. openTimer 1.25 gives progress 0.25, prefab 25%sh and present 12.5%sh; the
			// present never drops below 10%sh.
			float size = 100*(progress);
			
			if (presentOpen != null) {
				presentOpen.info.size = "" + size + "%sh," + size + "%sh";
				presentOpen.DrawCallChanged();
				presentOpen.Realign();
			}
			size /= 2;
			if (size < 10) size = 10;
			
			presents[openingPresent].width = "" + size + "%sh";
			presents[openingPresent].height = "" + size + "%sh";	
			
			// Centres the present by subtracting half its size.
			Vector2 destPos = new Vector2(0.5f,0.5f) - new Vector2(0.005f*size*game.ScreenHOverWid()	,0.005f*size) ;			
			presents[openingPresent].position =	destPos;	
		}
		else if (openTimer < TIME_OPEN)
		{
			presents[openingPresent].width = "50%sh";
			presents[openingPresent].height = "50%sh";
			Vector2 destPos = new Vector2(0.5f,0.5f) - new Vector2(0.25f*game.ScreenHOverWid()	,0.25f) ;			
			presents[openingPresent].position =	destPos;		
			
			// Cleared so the reveal step runs once.
			switchedPresent = false;
		}
		else if (openTimer < TIME_SHRINK)
		{
			
			if (!switchedPresent)
			{
				SoundManager.The().PlaySFX(6, 1.0f);
				//switch texture
				if (openingPresent != 5) {
					presents[openingPresent].RemoveSprite();
					presents[openingPresent].AddSpriteCustom("Graphics/Games/Items/Present_Open",-85);	
				}
				
				//get result
				int code = callback.theChar.GetPresentContent();
				
				//award presents
				if (openingPresent == 5) {
					winTextDraw = Priralin.UISystem.CreateControl<Priralin.UIControl_DrawCall>("winLevel");
					winTextDraw.MakeInfoUnique();
					game.The.ui.Add(winTextDraw);
					//marble count held
					int count = RemoteConfig.data.levelMarblesBase + RemoteConfig.data.levelMarblesIncrease*callback.theChar.level;				
					game.Marbles += count;				
					
					//amount gained
					Priralin.UIControl_Label marblesLabel = winTextDraw.FindControl<Priralin.UIControl_Label>("marbles",true);

					if (marblesLabel != null) marblesLabel.text = "" + count;					
					callback.theChar.level += 1;
					callback.theChar.xp = 0;
					
					this.text = "Level " + callback.theChar.level; 				
					if (textLabel != null)			
						textLabel.text = this.text;
					
					Priralin.UIControl_Label upList = winTextDraw.FindControl<Priralin.UIControl_Label>("upgradeText",true);
					
					// Random.Range with ints excludes the upper bound, so this picks a stat 0 to 3
					// and gives it 1 to statsPerLevel points, e.g. 5 points with a roll of 3 give
					// +3 here and +2 to a different stat.
					int destIdx = Random.Range (0,4);
					
					int leftOverStats = RemoteConfig.data.statsPerLevel;
					int level1Ups = Random.Range(1,leftOverStats+1);					
					string levelUps = GetUpStringAndIncreaseStats(destIdx,level1Ups)+"\n";
					if (level1Ups < leftOverStats)
					{
						int otherDestIdx=destIdx;
						while (otherDestIdx == destIdx)
						{
							otherDestIdx = Random.Range (0,4);
						}
						
						int level2Ups = leftOverStats - level1Ups;
						levelUps += GetUpStringAndIncreaseStats(otherDestIdx,level2Ups);
					}
					
					if (upList != null)
						upList.text = levelUps;		
							
				}
				else if (code < 0) 
				{
					winTextDraw = Priralin.UISystem.CreateControl<Priralin.UIControl_DrawCall>("winPiggies");
					winTextDraw.MakeInfoUnique();
					winTextDraw.SetTextInChildLabels(""+(-code));
					game.The.ui.Add(winTextDraw);
					// A negative code is a piggy count: code -3 shows "3" and adds 3 piggies.
					game.Piggies -= code;
				}
				else if (code < 10000) 
				{
					winTextDraw = Priralin.UISystem.CreateControl<Priralin.UIControl_DrawCall>("winMarbles");
					winTextDraw.MakeInfoUnique();
					winTextDraw.SetTextInChildLabels(""+code);
					game.The.ui.Add(winTextDraw);
					game.Marbles += code;
				}
				else{
					
					
					Accessory newItem = callback.theChar.CreateFoundAccessory();
					
					
					winTextDraw = Priralin.UISystem.CreateControl<Priralin.UIControl_DrawCall>("winItem");
					winTextDraw.MakeInfoUnique();
					
					string texName = newItem.GetPath();
					
					winTextDraw.info.customTexture = texName;
					
					Priralin.UIControl_Sprite child = winTextDraw.FindControl<Priralin.UIControl_Sprite>("item_sprite",true);
					child.MakeInfoUnique();
					child.info.color = newItem.color;
					

					game.The.ui.Add(winTextDraw);
				}
				switchedPresent = true;
			}
		}
		else if (openTimer < TIME_END)
		{
			
			// progress falls from 1 to 0, e.g. 4.65 s gives 0.5, prefab 50%sh and present 25%sh,
			// halfway back to startPos.
			float progress =(TIME_END - openTimer)/(TIME_END-TIME_SHRINK);	
			float size = 100*(progress);
			
			if (winTextDraw != null){
				// The reward display is removed on the first shrink frame.
				game.The.ui.Remove(winTextDraw);
				winTextDraw = null;
			}
			
			if (presentOpen != null) {
				presentOpen.info.size = "" + size + "%sh," + size + "%sh";
				presentOpen.DrawCallChanged();
				presentOpen.Realign();
			}
			size /= 2;
			if (size < 10) size = 10;
			
			presents[openingPresent].width = "" + size + "%sh";
			presents[openingPresent].height = "" + size + "%sh";	
			
			Vector2 destPos = new Vector2(0.5f,0.5f) - new Vector2(0.005f*size*game.ScreenHOverWid()	,0.005f*size) ;			
			presents[openingPresent].position =	progress*destPos + (1 - progress)*startPos;		
		}
		else
		{
			presents[openingPresent].position =	startPos;
			presents[openingPresent].zOffset = -65;
			if (presentOpenDraw != null) {
				game.The.ui.Remove(presentOpenDraw);
				presentOpenDraw = null;
			}
			
			// After the level-up slot, presents start at 0.
			if (openingPresent == 5) openingPresent = 0;
			else openingPresent += 1;
			
			// Opening ends once the index reaches presentsCollected, e.g. a level-up with no
			// presents goes from 5 to 0 and stops.
			if (openingPresent >= callback.presentsCollected)
			{
				openingPresent = -1;	
				openTimer = -1;
				displaying = true;
				
				
				CheckAds();
				
			}
			else{
				openTimer = 0;
				presents[openingPresent].zOffset = -85;
				startPos =  presents[openingPresent].position;
			}
		}
	}
	
	public override void Update (float elapsed)
	{
		// Only one stage runs per frame: opening, then countdown, then buttons.
		if (openingPresent >= 0)
		{
			UpdateOpen(elapsed);
		}
		else if (openTimer > 0)
		{
			openTimer -= elapsed;
			if (openTimer <= 0) {
				StartOpen();
			}
		}
		else if (displaying)
		{
			if (pressTimer > 0)
			{
				pressTimer -= elapsed;
			}
			else{		
				CheckButtonPresses();
			}
		}
		//update stat bars
		if (levelBar!=null) 
			levelBar.Update(elapsed);
		
		for (int i = 0; i < CompetitionScreen.MAX_PRESENTS; i++) {
			if (presents[i] != null)
				presents[i].UpdateSprite(elapsed);	
		}
		base.Update (elapsed);
	}
	
	
	
}
