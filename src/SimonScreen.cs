/*
 * A memory-sequence minigame: eight characters are laid out in rows, a random sequence of their
 * indices is built, played back one entry per timer tick, and the player then taps the characters
 * in the same order. Each frame Update serves any active popup first, and only otherwise advances
 * playback or user play according to state. A correct full repeat appends one more entry and
 * replays the sequence; once runLength passes aimLen, Won shows the win popup. A wrong tap or a
 * timeout starts deadFade, which on expiry offers a continue popup. After fading out, the screen
 * cleans up and either restarts with the same character or returns to the games room.
 */
using UnityEngine;

public class SimonScreen : CompetitionScreen 
{
// States
	public const int STATE_NONE = 0;
	public const int STATE_PLAYBACK = 1;
	public const int STATE_USERPLAY = 2;
	
// Constants
	public const float PLAYBACK_TIME = 0.8f;
	public const float USER_TIME = 20.5f;
	public const int START_CHARS = 8;
	public const int MAX_RUN = 1024;
	private const float DEAD_FADE_TIME = 1.7f;
	
// Members
	public int numCharacters;
	public Character[] characters;
	public InfoImage[] infoImages;
	/// <summary>
	/// Holds indices into characters; only the first runLength entries are meaningful.
	/// </summary>
	public int[] runChars = new int[MAX_RUN];
	public int runLength;
	public int startLen = 2;
	/// <summary>
	/// The run is won when runLength exceeds this, so with aimLen 8 the ninth added entry triggers
	/// Won.
	/// </summary>
	public int aimLen = 2;
	public int currentChar;
	public int currentRunPos; // For playback only
	public int numRows;
	public float lowestCharacter = 0.8f;
	public float timer;
	public int state; // State
	/// <summary>
	/// Negative means inactive; a positive value counts down and then calls Dead.
	/// </summary>
	private float deadFade = -1f;
	
// UI files
	Priralin.UIControl memoryHud;

	Priralin.UIControl_Label runText;
	Priralin.UIControl_Label xpText;
	
	int lastLabelRun = -1;
	int lastLabelXP = -1;
	

public SimonScreen()
{
	screenIdx = 2;
}

public void AddStartControls()
{
	memoryHud = Priralin.UISystem.CreateControl<Priralin.UIControl>("memoryHUD");
	game.The.ui.Add(memoryHud);
	runText = game.The.ui.FindControl<Priralin.UIControl_Label>("runText", true);
	xpText = game.The.ui.FindControl<Priralin.UIControl_Label>("xpText", true);
	runText.MakeInfoUnique();
	xpText.MakeInfoUnique();
}

public void SetupNewCharacter(int idx)
{
	// Owned characters fill the first slots in order; later slots get random types not used by any
	// earlier slot.
	if (idx < Characters.The().numberOwned)
	{
		characters[idx] = Characters.The().GetCharacterFromArray(idx);
		return;
	}

	int max = Characters.The().topTypeIdx+1;
	bool found = false;
	int newId = -1;
	// Rejection sampling, so at least idx+1 distinct type ids must exist in the range for this
	// loop to end.
	while (!found)
	{
		newId = Random.Range(0, max);
		found = true;
		for (int i = 0; i < idx; i++)
		{
			if (newId == characters[i].type.typeId)
			{
				found = false;
				break;
			}
		}
	}
	if (idx == 0)
	{
		newId = typeIdx;
	}
	characters[idx] = new Character(Characters.The().types[newId], -1, "temp");
}

// Set up into rows
public void SetupCharacters()
{
	numCharacters = START_CHARS;
	characters = new Character [numCharacters];
	infoImages = new InfoImage[numCharacters];
	for (int i = 0; i < numCharacters; i++)
	{
		infoImages[i] = new InfoImage();
		infoImages[i].zOffset = -10;
	}
	// With START_CHARS at 8 this gives 2 rows of 4.
	numRows = 1;
	if (numCharacters > 8)
	{
		numRows = 3;
	}
	else if (numCharacters > 3)
	{
		numRows = 2;
	}
	int numPerRow = numCharacters/numRows;
	float yRange = lowestCharacter / numRows;
	float xStart = 0.1f;
	float yStart = 0.04f;
	
	
	bool offsetY = false;
	// Rows run from the top index down, so with 2 rows curRow 1 fills indices 0-3 and curRow 0
	// fills 4-7.
	for (int curRow = numRows-1; curRow >= 0; curRow--)
	{
		float minY = yRange * curRow;
		float maxY = yRange * (curRow+1);
	
		int numInRow = numPerRow;
		if ((curRow+1) * numPerRow > numCharacters)
		{
			numInRow = numCharacters - curRow*numPerRow;
		}
		// Width of one slot as a screen fraction, e.g. (1 - 0.2) / 4 = 0.2.
		float xTotRange = (1f - 2*xStart) / numInRow;
		
		float charHeight = yRange * ((float)Screen.height / (float)Screen.width);
	

		// Clamps the size to the slot width so neighbours do not overlap.
		if (xTotRange < charHeight)
		{
			charHeight = xTotRange;
		}
		
		for (int i = 0; i < numInRow; i++)
		{
			int wholeIdx = (numRows - 1-curRow)*numPerRow + i;
		
			SetupNewCharacter(wholeIdx);
			characters[wholeIdx].SetSizeFromWidth(charHeight);
			characters[wholeIdx].position = new Vector2(xStart*1.4f + i*xTotRange, (curRow*xTotRange + yStart)*game.ScreenWidOverH()); 
			if (offsetY)
			{
				characters[wholeIdx].position.y+= (0.6f*xTotRange*game.ScreenWidOverH());
			}
			// Flips after every character, including across rows, so every second character sits
			// 0.6 slot widths higher.
			offsetY = !offsetY;
			characters[wholeIdx].StartRendering();
			characters[wholeIdx].moving = false;
			characters[wholeIdx].Update(0);
		
		}
	
	}

	
}

public void UpdateMovingState()
{
	for (int i = 0; i < numCharacters; i++)
	{
		// Only currentChar animates; a value of -1 stops all of them.
		if (i == currentChar)
		{
			characters[i].moving = true;
		}
		else
		{
			characters[i].moving = false;
		}
	}
}

public override void SlideFinished()
{
	infoPop = null;
	UpdateMovingState();
}

public void MovePlaybackTo(int pos)
{
	currentRunPos = pos;
	// A negative position clears the highlight, which gives a silent first tick before the first
	// entry.
	if (pos < 0)
	{
		currentChar = -1;
		return;
	}
	currentChar = runChars[currentRunPos];
	characters[currentChar].type.PlayNoise();
}


public void StartUserPlay()
{
	state = STATE_USERPLAY;
	// The time limit scales with run length, e.g. a run of 5 allows 102.5 seconds.
	timer = USER_TIME*runLength;
	currentRunPos = 0;
	currentChar = -1;
}

public void StartPlayback()
{
	state = STATE_PLAYBACK;
	timer = PLAYBACK_TIME;
	MovePlaybackTo(-1);
}

public void AddToRun()
{
	runChars[runLength] = Random.Range(0, numCharacters);
	if (runLength > 0)
	{
		// Consecutive entries never match, which UpdateUserPlay relies on when it ignores a repeat
		// tap; numCharacters must be at least 2 for this loop to end.
		while (runChars[runLength] == runChars[runLength-1])
		{
			runChars[runLength] = Random.Range(0, numCharacters);
		}
	}
	runLength++;
	if (runLength > aimLen)
	{
		Won();
	}
}

public override void ContinuePressed()
{
	Analytics.LogEvent("Memory_Comtinue");
	UpdateMovingState();
	StartPlayback();
	game.PlayNextBackground(game.JUMP_MUSIC_VOLUME);
}

public void StartNewRun()
{
	runLength = 0;
	float diff = progress.GetDifficulty();
	// Example: difficulty 0.5 gives 4.6, so len is 4, aimLen is 8, and the run starts with 4
	// entries.
	float lengthTo = 2.1f + diff * 5f;
	int len = (int)lengthTo;
	aimLen = len+4;
	if (aimLen > MAX_RUN)
	{
		aimLen = MAX_RUN;
		len = MAX_RUN-10;
	}
	
	for (int i = 0; i < len; i++)
	{
		AddToRun();
	}
}

public override void NewGame(Character cha)
{
	base.NewGame(cha);
	
	Analytics.LogEvent("Played Simon Game");
	this.typeIdx = cha.type.typeId;
	this.charIdx = cha.charId;	
	
	xp = 0;
	progress = cha.levelProg[MINIGAMES_MEMORY];
	progress.StartLastLevel();
		
	if(progress.currentLevel < 3){
		presentChance = 0.04f * (float)RemoteConfig.data.presentModMemory;
	}else{
		presentChance = 0.015f * (float)RemoteConfig.data.presentModMemory;
	}
	
	presentsCollected = 0;
	
	game.PlayNextBackground(game.JUMP_MUSIC_VOLUME);

	charName= cha.name;
	// Controls, characters and the run must exist before StartPlayback, because playback reads
	// runChars and characters.
	infoPop = new SlideText(this, "         LEVEL " + progress.currentLevel + "\n     Intelligence: " + cha.finalIntelligence + "\nWATCH THE ORDER\nTHE MONSTERS SING!");
	AddStartControls();
	SetupCharacters();
	StartNewRun();
	
	StartPlayback();
	UpdateMovingState();
	FadeIn(1.1f);
}

public void Dead()
{
	// Ignored once a fade-out has started.
	if (fadeOutTime > 0)
	{
		return;
	}
	infoPop = new ContinuePopup(this, "Continue?");
}

public void Won()
{
	if (fadeOutTime > 0)
	{
		return;
	}
	infoPop = new WinPopup(this);
	
	if (progress.LevelCompleted()) {
		Analytics.LogEvent("Memory_Complete_Level"+progress.LevelComplete);
	}
	
}
	
public void EndPlayback()
{	
	// Runs no longer than startLen get the longer instruction popup.
	if (runLength > startLen)
	{
		SlideText pop = new SlideText(this, "YOUR TURN!");
		pop.inTime = 0.3f;
		pop.stayTime = 0.3f;
		pop.outTime = 0.3f;
		infoPop = pop;
	}
	else
	{
		SlideText pop = new SlideText(this, "PRESS THE MONSTERS\nIN THE SAME ORDER!");
		pop.inTime = 0.3f;
		pop.stayTime = 2f;
		pop.outTime = 0.3f;
		infoPop = pop;
	}

	currentRunPos = -1;
	currentChar = -1;
	state = STATE_NONE;
	StartUserPlay();
}
public void UserPlayFailed()
{
	SlideText pop = new SlideText(this, "WHOOPS WRONG MOVE!");
	pop.inTime = 0.3f;
	pop.stayTime = 1f;
	pop.outTime = 0.3f;
	infoPop = pop;
	deadFade = DEAD_FADE_TIME;
	// Resets the timer to a single USER_TIME so the timeout does not fire again on the next frame;
	// state is left unchanged.
	timer = USER_TIME;
}

public void UserPlaySucceed()
{
	SlideText pop = new SlideText(this, "GOOD! WATCH AGAIN");
	pop.inTime = 0.3f;
	pop.stayTime = 1f;
	pop.outTime = 0.3f;
	infoPop = pop;
	currentRunPos = -1;
	currentChar = -1;
	state = STATE_NONE;

	// Add New CHar
	AddToRun();
	
	StartPlayback();
}


public void UpdatePlayback(float elapsed)
{
	timer -=elapsed;
	if (timer < 0)
	{
		// Each expiry steps one entry; after the last one, control passes to user play.
		currentRunPos++;
		if (currentRunPos >= runLength)
		{
			EndPlayback();
		}
		else
		{
			MovePlaybackTo(currentRunPos);
			timer = PLAYBACK_TIME;
		}
		UpdateMovingState();
	}
}

public int GetPressedCharacterFromPosition(Vector2 pos)
{

	// Converts pixels to screen fractions for the hit tests; when characters overlap, the highest
	// index wins.
	pos.y = pos.y / Screen.height;
	pos.x = pos.x / Screen.width;
	
	int found = -1;
	
	// Return the last found
	for (int i = 0; i < numCharacters; i++)
	{
		if (characters[i].PointHits(pos))
		{
			found = i;
		}
	}
	return found;
}

public float presentChance = 0.02f;

public void UpdateUserPlay(float elapsed)
{
	timer -=elapsed;
	if (timer < 0)
	{
		UserPlayFailed();
		return;
	}
	if (game.GetMouseOrTouchDown())
	{
		Vector2 pos = game.GetMouseOrTouchPosition();
			
		int pressCharacter = GetPressedCharacterFromPosition(pos);
		
		int lastPressed = -1;
		// A repeat tap on the character just matched is ignored rather than counted as wrong;
		// since consecutive entries differ, such a tap could never be correct.
		if (currentRunPos > 0)
		{
			lastPressed = runChars[currentRunPos-1];
		}
		if ((pressCharacter >= 0) && (pressCharacter != lastPressed))
		{
			if (pressCharacter == runChars[currentRunPos])
			{
				// Echoes the correct tap by playing the character's noise and animating it.
				MovePlaybackTo(currentRunPos);
				UpdateMovingState();
				currentRunPos++;
				// pos is still in pixels here, because the hit test received a copy of the
				// Vector2.
				pos.y = pos.y / Screen.height;
				pos.x = pos.x / Screen.width;
				pos.x -= 0.05f*game.ScreenHOverWid();
				pos.y -= 0.15f;
				
				// Presents are capped at MAX_PRESENTS; every other correct tap awards 2 xp.
				if ((presentsCollected < MAX_PRESENTS) && (Random.value<presentChance))
				{
					infoImages[pressCharacter].Start(pos,"Graphics/Games/SkatePogo/PowerUps/Present");
					presentsCollected++;
				}
				else
				{
					infoImages[pressCharacter].Start(pos,"Graphics/Games/SkatePogo/PowerUps/XP");
					xp+=2;
				}
				
				if (currentRunPos >= runLength)
				{
					// Success
					UserPlaySucceed();
				}

			}
			else
			{
				// Failed
				UserPlayFailed();
			}
		}
	}
}


public override bool Update(float elapsed)
{
	float alpha = 1f;
	
	if (deadFade > 0)
	{
		deadFade -= elapsed;
		if (deadFade < 0)
		{
			Dead();
			deadFade = -1;
		}
	}

	// Gameplay is paused while any popup is active.
	if (mainPop != null)
	{
		mainPop.Update(elapsed);
	}
	else if (infoPop != null)
	{
		infoPop.Update(elapsed);
	}
	else if (state == STATE_PLAYBACK)
	{	
		UpdatePlayback(elapsed);
	}
	else if (state == STATE_USERPLAY)
	{
		UpdateUserPlay(elapsed);
	}
	
	if (infoImages != null)
	{
		for (int i = 0; i < numCharacters; i++)
		{
			if (infoImages[i] != null)
			{
				infoImages[i].Update(elapsed);
			}
		}
	}
	
	string colString = game.GetColorString(new Color(1f,1f,1f,alpha));
	if (characters != null)
	{
		for (int i = 0; i < numCharacters; i++)
		{
			if (characters[i] != null)
			{
				characters[i].color = colString;
				characters[i].Update(elapsed);
			}
		}
	}
	
	if (runText != null)
	{
		// The label is rebuilt only when the length changes; after a win runLength is aimLen + 1,
		// so the shown count is clamped.
		if (lastLabelRun != runLength)
		{
			int no = runLength;
			if (no > aimLen)
			{
				no = aimLen;
			}
			runText.text = "Run Length: "+ no + "/" + aimLen;
			lastLabelRun = runLength;
		}
		// Redraws only when the colour string changes.
		if (runText.info.color != colString)
		{
			runText.info.color = colString;
			runText.DrawCallChanged();
		}
	}
	
	
	if (xpText != null)
	{
		if (lastLabelXP != xp)
		{
			xpText.text = "Experience: " + xp;
			lastLabelXP = xp;
		}
		if (xpText.info.color != colString)
		{
			xpText.info.color = colString;
			xpText.DrawCallChanged();
		}
	}

	return base.Update(elapsed);
}

public override void Cleanup()
{
	if (memoryHud != null)
	{
		game.The.ui.Remove(memoryHud);
		memoryHud = null;
		runText = null;
		xpText = null;
	}
	if (characters != null)
	{
		for (int i = 0; i < characters.Length;i++)
		{
		
			// Every slot must be non-null here, as SetupCharacters fills them all.
			characters[i].StopRendering();
			characters[i] = null;
		}
		characters = null;
	}
	numCharacters = 0;
	if (infoPop != null)
	{
		infoPop.RemoveControls();
		infoPop = null;
	}
	base.Cleanup();
}




public override bool OnFadedOut(int option)
{
	base.OnFadedOut(option);
	Cleanup();	
	UISystem.RemoveAllControls();
	Resources.UnloadUnusedAssets();
	System.GC.Collect();
	
	// Cleanup runs first, so a restart rebuilds the HUD, characters and run from scratch.
	if (bAgain)
	{
		NewGame(theChar);
	}
	else
	{
		game.GoToGamesRoom();
	}
	return false;
}


}
