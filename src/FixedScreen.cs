/*
 * Runs a screen where the player's owned characters roam, are picked by touch and are walked
 * toward numbered move buttons that set a destination. Activation refreshes the character list,
 * rebuilds the UI and creates one CharacterControl_Home per owned character, or only for
 * forceChar. Each Update waits out pressTimer before reading input, updates the controllers, keeps
 * a selection marker over the selected character, creates the corner stats panel when needed and
 * runs the open popup. Only one popup is held in mainPop at a time, and each Add*Popup method does
 * nothing while one is open. Subclasses override ProcessDestination and OnFadedOut to act on the
 * chosen button index.
 */
using UnityEngine;
using System.Collections.Generic;
using Priralin;

public class FixedScreen : GameScreen
{
	public UIControl_Container fixedRoot = null;
	
	public UIControl_Button wholeButton = null;

	public UIControl hudRoot = null;
	public CornerStats cornerStats = null;
	
	/// <summary>
	/// Filled by RecreateUI from controls named moveButton0, moveButton1 and so on; a button's
	/// index is the value that becomes destination.
	/// </summary>
	public UIControl_Button[] buttons;
	public CharacterControl_Home[] charControllers = null;

	public UIControl_Label hudPocket = null;
	public UIControl_Label hudMarbles = null;
	public UIControl_Button cornerButton = null;
	
	/// <summary>
	/// Count of valid entries in charControllers; every loop uses it rather than the array length.
	/// </summary>
	public int numChars = 0;
	public UISpriteHelper selectSprite = new UISpriteHelper();
	/// <summary>
	/// -1 means no selection; UpdateSelect selects lastSelectedChar, or 0, as soon as any
	/// controller exists.
	/// </summary>
	public int selectedChar = -1;
	public int lastSelectedChar = 0;

	/// <summary>
	/// Index of the move button the selected character was last sent to, or -1 when none;
	/// ProcessDestination acts on it.
	/// </summary>
	public int destination = -1;
	
	public string rootName = "homeRoot";
	/// <summary>
	/// While positive, CheckButtonPresses is skipped; handled taps set it to 0.1 so the same press
	/// is not read again on the next frames.
	/// </summary>
	public float pressTimer = 0f;
	
	/// <summary>
	/// Optional per-button targets: when an entry exists for the pressed button, the character is
	/// sent there with StartMoveSW instead of to the tap point.
	/// </summary>
	public Vector2[] overridePositions = null;
	/// <summary>
	/// When 0 or more, only the owned character with this charId gets a controller.
	/// </summary>
	public int forceChar = -1;

	public bool checkedHelp = false;
	public float helpTimer = 0f;

	public FixedScreen(int numButtons)
	{
		buttons = new UIControl_Button[numButtons];
	}
	
	public override void OnActivate()
	{
		Characters.The().RefreshCharacters();
		RecreateUI();
		CreateCharControllers();

		// Ads show only to players with no purchases; the return ad clears its flag after showing,
		// while the home ad shows on every activation.
		if( game.showReturnAd && InAppPurchaseManager.Get().GetTotalNumberOfPurchasedItems() == 0 )
		{
			Adverts.ShowFullscreen(null);
			game.showReturnAd = false;	
		}
		else if( game.showHomeAd && InAppPurchaseManager.Get().GetTotalNumberOfPurchasedItems() == 0 )
		{
			Adverts.ShowFullscreen(null);
		}

		game.CheckPlayingMusic(game.MUSIC_VOLUME); 
	}
	
	public void SetSelectPos()
	{
		if( selectedChar < 0 )
			return;
		selectSprite.position = charControllers[selectedChar].theChar.position;
		selectSprite.position.x += 0.01f;
		selectSprite.position.y += 0.11f * game.ScreenWidOverH();
	}

	public void AddCharPopup(string area = "Info")
	{
		if( mainPop != null )
			return;
		mainPop = new HomeCharacterPopup(charControllers[selectedChar],this, area);
	}
	
	public void AddAccessoryStorePopup(int area = 0)
	{
		if( mainPop != null )
			return;
		mainPop = new AccessoryStore(charControllers[selectedChar].theChar, this, area);
	}

	public void AddFoodStorePopup(int area = 0)
	{
		if( mainPop != null )
			return;
		mainPop = new FoodStore(charControllers[selectedChar].theChar, this, area);
	}

	public void AddWardrobePopup(int area = 0)
	{
		if( mainPop != null )
			return;
		mainPop = new Wardrobe(charControllers[selectedChar].theChar, this, area);
	}
	
	/// <summary>
	/// The sprite is removed and added again so the marker is rebuilt over the new character;
	/// lastSelectedChar keeps the choice for UpdateSelect after a rebuild.
	/// </summary>
	public void SelectChar(int cha)
	{
		selectSprite.RemoveSprite();
		selectedChar = cha;
		lastSelectedChar = cha;
		selectSprite.width = "9%sw";
		selectSprite.height = "4.5%sw";
		SetSelectPos();
		selectSprite.AddSprite("Atlas_PetSelect","main",15f);
	}
	
	/// <summary>
	/// Character controllers are cleaned up only when fixedRoot existed; references are nulled so
	/// later null checks treat the controls as gone.
	/// </summary>
	public virtual void RemoveControls()
	{
		if( fixedRoot != null )
		{
			game.The.ui.Remove(fixedRoot);
			fixedRoot = null;
			wholeButton = null;
			for( int a = 0; a < buttons.Length; a++ )
				buttons[a] = null;
			for( int b = 0; b < numChars; b++ )
				charControllers[b].Cleanup();
		}
		if( hudRoot != null )
		{
			game.The.ui.Remove(hudRoot);
			hudRoot = null;
			hudMarbles = null;
			hudPocket = null;
		}
		if( cornerStats != null )
		{
			cornerStats.RemoveControls();
			cornerStats = null;
			cornerButton = null;
		}
	}
	
	public override void StatsChanged()
	{
		if( cornerStats != null )
			cornerStats.UpdateInfo();
	}

	/// <summary>
	/// After this, no character is selected and charControllers is null until CreateCharControllers
	/// runs again.
	/// </summary>
	public void Cleanup()
	{
		RemoveControls();
		for( int a = 0; a < numChars; a++ )
			charControllers[a] = null;
		charControllers = null;
		numChars = 0;
		selectSprite.RemoveSprite();
		pressTimer = 0f;
		selectedChar = -1;
		destination = -1;
		RemoveCharPopup();
	}

	public virtual void ProcessDestination(CharacterControl_Home ctrl)
	{
		if( destination >= 0 )
			FadeOut(1f, destination);
	}

	public virtual void CharacterMoveFinished(CharacterControl_Home ctrl)
	{}

	/// <summary>
	/// Walks the linked list of owned characters starting at ownedHead. In the normal case numC
	/// keeps counting past numChars, so extra list entries are skipped instead of written past the
	/// array. With forceChar set, the loop stops at the first match.
	/// </summary>
	public void CreateCharControllers()
	{
		Character ch = Characters.The().ownedHead;

		int numC = 0;
		if( forceChar >= 0 )
		{
			numChars = 1;
			charControllers = new CharacterControl_Home[numChars];
			while( ch != null )
			{
				if( ch.charId == forceChar )
				{
					charControllers[numC] = new CharacterControl_Home(ch, this);
					charControllers[numC].Initialise();
					numC++;
					break;
				}
				ch = ch.nextCharacter;
			}
		}
		else
		{
			numChars = Characters.The().numberOwned;
			charControllers = new CharacterControl_Home[numChars];
			while( ch != null )
			{
				if( numC < numChars )
				{
					charControllers[numC] = new CharacterControl_Home(ch, this);
					charControllers[numC].Initialise();
				}
				ch = ch.nextCharacter;
				numC++;
			}
		}
	}
	
	/// <summary>
	/// Cleanup runs first, so a rebuild also drops every controller and the selection; OnActivate
	/// calls CreateCharControllers afterwards for that reason.
	/// </summary>
	public virtual void RecreateUI()
	{
		Cleanup();
		fixedRoot = UISystem.CreateControl<UIControl_Container>(rootName);
		game.The.ui.Add<UIControl_Container>(fixedRoot);

		wholeButton = game.The.ui.FindControl<UIControl_Button>("wholeButton");
		for( int a = 0; a < buttons.Length; a++ )
			buttons[a] = game.The.ui.FindControl<UIControl_Button>("moveButton" + a);

		hudRoot = UISystem.CreateControl<UIControl>("homeHUD");
		game.The.ui.Add<UIControl>(hudRoot);
		hudPocket = game.The.ui.FindControl<UIControl_Label>("hudPocket");
		hudMarbles = game.The.ui.FindControl<UIControl_Label>("hudMarbles");
		UpdateHUDText();
	}
	
	public void UpdateHUDText()
	{
		if( hudPocket != null )
			hudPocket.text = "" + game.Piggies;
		if( hudMarbles != null )
			hudMarbles.text = "" + game.Marbles;
	}

	public override void OnScreenResChanged()
	{
		// Controllers are not rebuilt here; UpdateSelect recreates them on the next frame, because
		// numChars is 0 while characters exist.
		RecreateUI();
	}
	
	/// <summary>
	/// When several characters under the touch overlap, the one with the largest charPos.y wins;
	/// for example, hits at y 0.3 and 0.5 return the one at 0.5. Returns -1 when no character is
	/// hit.
	/// </summary>
	public int GetPressedCharacter(Vector2 pos)
	{
		float maxYPos = -1000f;
		int pressed = -1;
		for( int a = 0; a < numChars; a++ )
		{
			if( charControllers[a].theChar.PointHits(pos) && charControllers[a].charPos.y > maxYPos)
			{
				pressed = a;
				maxYPos = charControllers[a].charPos.y;
			}
		}
		return pressed;
	}

	public override void ForceMove(Vector2 pos)
	{
		if( selectedChar < 0 || charControllers == null )
			return;
			
		charControllers[selectedChar].StartMoveForce(pos);
		charControllers[selectedChar].maxStillTime = 1e17f;
		charControllers[selectedChar].minStillTime = 1e17f;
	}
	
	public void CheckButtonPresses()
	{
		if( mainPop != null )
			return;

		if( cornerButton != null && cornerButton.Clicked() )
		{
			AddCharPopup("Info");
			charControllers[selectedChar].StartMoveForce(new Vector2(Random.Range(0.6f,0.9f), Random.Range(0.4f,0.8f)));
			charControllers[selectedChar].maxStillTime = 1e17f;
			charControllers[selectedChar].minStillTime = 1e17f;
			return;
		}
		// The touch is turned into 0..1 screen fractions; a tap with x above 0.8 and y below 0.2
		// opens the money store instead.
		if( wholeButton != null && wholeButton.ClickedOnce() )
		{
			Vector2 touched = game.GetMouseOrTouchPosition();
			touched.y = touched.y / Screen.height;
			touched.x = touched.x / Screen.width;
			if( touched.y < 0.2f && touched.x > 0.8f )
			{
				AddMoneyStorePopup();
				return;
			}

			// Tapping a character selects it. Tapping anywhere else walks the selected character
			// there, and if the tap also lands on a move button, the walk is redirected and that
			// button becomes the destination.
			int pressed = GetPressedCharacter(touched);
			if( pressed >= 0 )
			{
				charControllers[pressed].theChar.type.PlayNoiseRandomPitch(0.3f);
				if( pressed != selectedChar )
					SelectChar(pressed);
				
				destination = -1;
				pressTimer = 0.1f;
			}
			else
			{
				if( selectedChar < 0 )
					return;
				charControllers[selectedChar].theChar.type.PlayNoiseRandomPitch(0.3f);
				charControllers[selectedChar].StartMove(touched);

				destination = -1;
				// Buttons are tested against raw pixel coordinates, so the unscaled position is
				// fetched again; a button fires only while fadeOutTime is negative.
				Vector2 t2 = game.GetMouseOrTouchPosition();
				for( int a = 0; a < buttons.Length; a++ )
				{
					if( buttons[a] != null && buttons[a].Collide(t2) && fadeOutTime < 0f )
					{
						RemoveCharPopup();
						t2 = game.GetMouseOrTouchPosition();
						t2.y = t2.y / Screen.height;
						t2.x = t2.x / Screen.width;
						if( overridePositions != null && overridePositions.Length > a )
							charControllers[selectedChar].StartMoveSW(overridePositions[a]);
						else
							charControllers[selectedChar].StartMove(t2);
						pressTimer = 0.1f;
						destination = a;
						ProcessDestination(charControllers[selectedChar]);
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// With no controllers, this either builds them once characters exist or, with no characters,
	/// no popup and no fade, shows the welcome help the first time (recorded in PlayerPrefs) and
	/// the pet store on later visits.
	/// </summary>
	public void UpdateSelect(float elapsed)
	{
		if( selectedChar < 0 )
		{
			if( numChars < 1 )
			{
				if( game.NumCharacters > 0 )
				{
					CreateCharControllers();
				}
				else if( mainPop == null && fadeOutTime <= 0f )
				{
					int showed = PlayerPrefs.GetInt("ShownHelpWelcome", 0);
					if( showed > 0 )
					{
						AddPetStorePopup(2);
					}
					else
					{
						string mess = "In the world of Mini Monster Pets\nyou'll be able to buy, train and\naccesorize your monster to get\nyou on your way to become the\nbest trainer around!";
						mainPop = new HelpPop(this, " Welcome To\nMini Monster Pets", mess);
						PlayerPrefs.SetInt("ShownHelpWelcome", 1);
					}
				}
				return;
			}
				
			// lastSelectedChar can be out of range after a rebuild with fewer characters, so
			// selection falls back to the first.
			if( lastSelectedChar < numChars )
				SelectChar(lastSelectedChar);
			else
				SelectChar(0);
		}
		
		SetSelectPos();
		selectSprite.UpdateSprite(elapsed);
	}
	
	public override void HelpSlidOut()
	{
		if( helpTimer < 3.0f )
			helpTimer = 3.0f;
		base.HelpSlidOut();
	}
	
	public override void SlideFinished()
	{
		if( helpTimer < 3.0f )
			helpTimer = 3.0f;
		base.SlideFinished();
	}
	
	/// <summary>
	/// Input is read only after pressTimer has run out; controllers update before UpdateSelect, so
	/// the marker uses this frame's positions.
	/// </summary>
	public override bool Update(float elapsed)
	{
		if( pressTimer > 0f )
		{
			pressTimer -= elapsed;
		}
		else
		{
			CheckButtonPresses();
		}
		
		for( int a = 0; a < numChars; a++ )
			charControllers[a].Update(elapsed);

		UpdateSelect(elapsed);
		
		if( selectedChar >= 0 )
		{
			// The corner stats panel is created on the first frame with a selection and retargeted
			// every frame afterwards, so a change of selection only swaps theChar.
			if( cornerStats == null )
			{
				cornerStats = new CornerStats(charControllers[selectedChar].theChar);
				cornerStats.AddControls();
				cornerButton = game.The.ui.FindControl<UIControl_Button>("buttonCorner");
			}
			cornerStats.theChar = charControllers[selectedChar].theChar;
			cornerStats.Update(elapsed);
		}
				
		if( mainPop != null )
			mainPop.Update(elapsed);
		else if( Wardrobe.OverFull() )
		{
			AddWardrobePopup(0);
		}
		
		// In Unity, the Android back key arrives as Escape; it shuts down purchasing and quits.
		if( Input.GetKeyDown(KeyCode.Escape) )
		{
			InAppPurchaseManager.Get().Shutdown();
			Application.Quit();
			
		}
		UpdateHUDText();
		return base.Update(elapsed);
	}
}
