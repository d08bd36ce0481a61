/*
 * Base store popup that lists items in a grid with one tab per area and takes the player through
 * picking an item and then confirming it. AddControls looks up the header labels and tab buttons.
 * AddStoreButtons then fills the grid and records in buttonLookups which entry each button stands
 * for. Update counts pressTimer down and then calls CheckButtonPresses, which switches tabs or
 * swaps the grid for a confirmation panel through AddSurePanel. A confirm goes through
 * CheckPressedAffordable and PressedIdx. Subclasses fill areaNames before calling AddControls and
 * override the virtual hooks to supply item data and purchase effects.
 */
using System;
using LitJson;
using UnityEngine;
using Priralin;

// A popup that allows you to buy stuff
public class HomeStorePopup : SlideOn
{
	/// <summary>
	/// Values for mode. MODE_STORE is set while the grid holds item buttons and MODE_SURE while it
	/// holds the confirmation panel; CheckButtonPresses reads the confirm buttons only in
	/// MODE_SURE.
	/// </summary>
	public const int MODE_NONE = 0;
	public const int MODE_STORE = 1;
	public const int MODE_SURE = 2;
	
	/// <summary>
	/// Counts of header labels and tab buttons that AddControls looks up; areaNames needs at least
	/// numTabs entries.
	/// </summary>
	public int numText = 1;
	public int numTabs = 3;
	
	public int mode;
	
	// To remove it later
	public GameScreen screen;
	public SlideOn extraPopup;
	
	/// <summary>
	/// Entries loaded from the store configuration. In this class selectedLookup and buttonLookups
	/// hold indices into it, while PetStore uses the same fields as character type indices.
	/// </summary>
	public StoreItemInfo[] storeInfos;
	/// <summary>
	/// Seconds left before input is read again. Update only calls CheckButtonPresses once this has
	/// reached zero or below, so each reset debounces taps.
	/// </summary>
	public float pressTimer;
	/// <summary>
	/// Index of the item picked in the grid, -1 until a button is clicked; selectedAffordable
	/// caches CheckPressedAffordable for that pick.
	/// </summary>
	public int selectedLookup = -1;
	public bool selectedAffordable = true;
	
	public UIControl_Button closeButton = null;
	public UIControl_Label[] homeText;
	public UIControl_Button[] tabs;
	public UIControl_Label sureQuestion;
	
	/// <summary>
	/// Maps grid position i, whose control id is itembutton_i, to the index of the item it
	/// represents.
	/// </summary>
	public int[] buttonLookups;
	public Character theChar;
	public int area;
	/// <summary>
	/// Cost of the item on the confirmation panel, set by CreateSurePanel; a negative value is a
	/// Piggies price.
	/// </summary>
	public int selectedCost;
	
	/// <summary>
	/// Tab names indexed by area. They are also matched against each item's type to choose what a
	/// tab lists, and used as folder and file prefix in texture paths.
	/// </summary>
	public string[] areaNames;
	
    /// <summary>
    /// Sets timing and the per-area root name but builds no controls; subclasses call AddControls
    /// and then StartSlideIn after filling areaNames.
    /// </summary>
    public HomeStorePopup(Character ch, GameScreen sc, int area = 0)
		: base()
	{		
		this.area = area; // 0 is pets, 1 is accessories
		this.screen = sc;
		this.theChar = ch;
		
		// Each area loads its own root layout, e.g. area 1 gives homeStorePop_Tab1, so ChangeArea
		// has to rebuild this name.
		rootName = "homeStorePop_Tab" + this.area;
		
		this.pressTimer = 0.1f;
		this.inTime = 0.4f; 
		this.outTime = 0.4f;
		this.offDirection = Vector2.up;
		
		// Nudges the underlying screen by a random offset, x between 0.8 and 0.9 and y between 0.6
		// and 0.9.
		screen.ForceMove(new Vector2(UnityEngine.Random.Range(0.8f,0.9f),
		                             UnityEngine.Random.Range(0.6f,0.9f)));
	}
	
	/// <summary>
	/// Looks up controls by id in the current root layout, then rebuilds the grid; tab labels are
	/// read from areaNames, so that array must be filled first.
	/// </summary>
	public override void AddControls()
	{		
		base.AddControls();
		
		homeText = new UIControl_Label[numText];
		tabs = new UIControl_Button[numTabs];
		
		closeButton = game.The.ui.FindControl<UIControl_Button>("closeButton", true);
		
		for(int i = 0; i < numText; ++i)
		{
            homeText[i] = game.The.ui.FindControl<UIControl_Label>("homeLine" + i, true);
		}
		
		for(int i = 0; i < numTabs; ++i)
		{
			tabs[i] = game.The.ui.FindControl<UIControl_Button>("tab" + i, true);
			tabs[i].SetTextInChildLabels(this.areaNames[i]);
		}
			
        AddStoreButtons();
	}
	
	/// <summary>
	/// Builds the confirmation panel for one item and sets its cost label, currency sprite,
	/// question text and tint. It also stores cost in selectedCost, which the confirm handler
	/// reads.
	/// </summary>
	public UIControl_Container CreateSurePanel(string name, string path, int cost, string col = "255,255,255,255", int id = 0, int level = 1)
	{
		this.selectedCost = cost;
		
		UIControl_Container surePanel = UISystem.CreateControl<UIControl_Container>(name);
		
		UIControl_DrawCall tex = surePanel.FindControl<UIControl_DrawCall>("item_texture", true);
		UIControl_Label count = surePanel.FindControl<UIControl_Label>("itemcost", true);
		
		tex.MakeInfoUnique();
		
        this.sureQuestion = surePanel.FindControl<UIControl_Label>("sureQuestion", true);
        
		// Costs below -10000 only switch the currency sprite and leave the cost label as the
		// layout has it. Costs from -10000 to -1 show their absolute value with the same sprite,
		// e.g. -25 shows 25.
		if(cost < -10000) // Pennies
		{			
			UIControl_Sprite sprite = surePanel.FindControl<UIControl_Sprite>("currencySprite", true);
			sprite.MakeInfoUnique();
			
			sprite.info.spriteId = "Atlas_PocketMoney";
			
		} else if(cost < 0) // Pennies
		{			
			count.text = "" + (-cost);
			
			UIControl_Sprite sprite = surePanel.FindControl<UIControl_Sprite>("currencySprite", true);
			sprite.MakeInfoUnique();
			
			sprite.info.spriteId = "Atlas_PocketMoney";
			
			// selectedAffordable has to be set before this call, as CheckButtonPresses does,
			// because it picks the question text.
			if(!selectedAffordable)
			{
                this.sureQuestion.text = "Get More Piggies?";
			}
			
		}else
		{
			count.text = "" + cost;
			if(!selectedAffordable)
			{
                // When a Marble price is out of reach, the question offers a trade if
                // game.CanTrade allows it and otherwise points to getting more Piggies; the
                // confirm handler makes the same choice.
                if (game.CanTrade(cost))
                {
                    this.sureQuestion.text = "Trade Piggies for Marbles?";
                }
                else
                {
                    this.sureQuestion.text = "Get More Piggies?";
                }
			}
		}
		
		// SetupStoreButtonText is virtual, so subclasses relabel the confirmation panel here as
		// well as the grid buttons.
		this.SetupStoreButtonText(surePanel, level, id);
		
		tex.info.customTexture = path;
		
		UIControl_Sprite spr = surePanel.FindControl<UIControl_Sprite>("item_sprite", true);
		spr.MakeInfoUnique();
		spr.info.color = col;
		
		return surePanel;
	}
		
	/// <summary>
	/// Builds one grid button whose id itembutton_index is how CheckButtonPresses finds it again;
	/// the cost display follows the same three ranges as CreateSurePanel.
	/// </summary>
	public UIControl_Container CreateStoreButton(int index, int cost, string path, string col = "255,255,255,255", int id = 0, int level = 1)
	{
		UIControl_Container button = UISystem.CreateControl<UIControl_Container>("item_button");
						
		button.id = "itembutton_" + index;
		
		UIControl_DrawCall tex = button.FindControl<UIControl_DrawCall>("item_texture", true);
		
		tex.MakeInfoUnique();
		
		if(cost < -10000) // Pennies
		{			
			UIControl_Sprite sprite = button.FindControl<UIControl_Sprite>("currencySprite", true);
			sprite.MakeInfoUnique();
			
			sprite.info.spriteId = "Atlas_PocketMoney";
			
		} else if(cost < 0) // Pennies
		{			
			UIControl_Label count = button.FindControl<UIControl_Label>("itemcost", true);
			
			count.text = "" + (-cost);
			
			UIControl_Sprite sprite = button.FindControl<UIControl_Sprite>("currencySprite", true);
			sprite.MakeInfoUnique();
			
			sprite.info.spriteId = "Atlas_PocketMoney";
			
		}else
		{			
			UIControl_Label count = button.FindControl<UIControl_Label>("itemcost", true);
			
			count.text = "" + cost;
		}
		
		tex.info.customTexture = path;
		
		UIControl_Sprite spr = button.FindControl<UIControl_Sprite>("item_sprite", true);
		spr.MakeInfoUnique();
		spr.info.color = col;
		
		this.SetupStoreButtonText(button, level, id);
		
		return button;
	}
	
	/// <summary>
	/// Clearing extraPopup lets Update go back to reading this popup's buttons instead of
	/// forwarding updates to the helper.
	/// </summary>
	public override void HelpSlidOut()
	{
		// Remove that last helpPop
		this.extraPopup = null;
		
		base.HelpSlidOut();
	}
	
	/// <summary>
	/// Default labelling writes only the level number; subclasses override it to relabel the
	/// button.
	/// </summary>
	public virtual void SetupStoreButtonText(UIControl_Container button, int level, int id)
	{
        UIControl_Label levelText = button.FindControl<UIControl_Label>("levelText", true);
        levelText.text = "" + level;
	}
	
	public virtual void SetupSureText(UIControl_Container surePan)
	{		
		// Relies on selectedLookup already pointing at a valid entry of storeInfos.
		StoreItemInfo inf = storeInfos[selectedLookup];
		
		UIControl_Label l = surePan.FindControl<UIControl_Label>("suretext1", true);
		
		l.text = inf.name;
	}
	
		
	/// <summary>
	/// Replaces the whole grid with the confirmation panel for selectedLookup. Clearing
	/// buttonLookups makes the grid-button loop in CheckButtonPresses skip while the panel is up.
	/// </summary>
	public virtual void AddSurePanel()
	{
		UIControl_Grid store = this.root.FindControl<UIControl_Grid>("store_grid", true);
		store.RemoveAll();
		
		this.buttonLookups = null;
		
		StoreItemInfo inf = storeInfos[selectedLookup];
		// Tint rotates with the day of the month plus the item index: day 15, index 3 and four
		// tints give 18 % 4 = 2. tints must not be empty. AddStoreButtons uses the same formula,
		// so the panel's tint matches the button's.
		inf.tintChoice = (DateTime.Now.Day + selectedLookup) % inf.tints.Length;
		string col = inf.tints[inf.tintChoice];
		
		// The tab name serves as folder and file prefix, e.g. tab Hats with id 4 gives
		// Graphics/Pet Accessories/Hats/Hats_4.
		string path = "Graphics/Pet Accessories/" + areaNames[area] + "/" + areaNames[area] + "_" + inf.id;
		
		UIControl_Container surePan =
            CreateSurePanel("base_sure_pop", path, inf.cost, col, inf.id, inf.level);
		
		this.SetupSureText(surePan);
		
		store.Add(surePan);
		
		mode = MODE_SURE;
		
		this.root.DrawCallChanged();
		this.root.Realign();
	}
	
	/// <summary>
	/// Reloads entries from Config/StoreConfig and counts those whose type equals the current tab
	/// name. It then creates one button per match, in config order.
	/// </summary>
	public virtual void AddStoreButtons()
	{
		UIControl_Grid store = this.root.FindControl<UIControl_Grid>("store_grid", true);
		store.RemoveAll();
		
		string jsonData = Content.LoadText("Config/StoreConfig");	
		
		// When the config text is missing or empty, storeInfos keeps whatever it held before.
		if ((jsonData != null) && (jsonData.Length > 0))
		{
			storeInfos = JsonMapper.ToObject<StoreItemInfo[]>(jsonData);
		}	
		
		int count = 0;
		
		for(int i = 0; i < storeInfos.Length; ++i)
		{
			StoreItemInfo inf = storeInfos[i];
			
			if(inf.type == areaNames[this.area])
				++count;
		}
		
		int moreItemRounds = 1;
		
		// With SCROLL_TEST the matches repeat ten times, so three matches become thirty buttons,
		// itembutton_0 to itembutton_29, all mapped back to the same three indices.
		if(game.SCROLL_TEST)
		{
			moreItemRounds = 10;
			count *= moreItemRounds;
		}
		
		buttonLookups = new int[count];
		
		// count now serves as the running button index, so it keeps rising across repeat rounds.
		count = 0;
		
		for(int jk = 0; jk < moreItemRounds; ++jk)
		{
			for(int i = 0; i < storeInfos.Length; ++i)
			{
				StoreItemInfo inf = storeInfos[i];
				
				if(inf.type == areaNames[this.area])
				{
					UIControl_Container button = this.root.FindControl<UIControl_Container>("itembutton_" + count, true);
					
					// A button is only created when no control with that id exists under root;
					// count advances either way, keeping ids in step with buttonLookups positions.
					if(button == null)
					{
						buttonLookups[count] = i;
						
						string path = "Graphics/Pet Accessories/" + areaNames[this.area] + "/" + areaNames[this.area] + "_" + inf.id;
						
						inf.tintChoice = (DateTime.Now.Day + buttonLookups[count]) % inf.tints.Length;
						string col = inf.tints[inf.tintChoice];
						
						button = CreateStoreButton(count, inf.cost, 
						                           path, col, inf.id, inf.level);
						
						this.root.FindControl<UIControl_Grid>("store_grid", true).Add(button);
					}
					
					++count;
				}
			}
		}
		
		mode = MODE_STORE;
		
		this.root.DrawCallChanged();
		this.root.Realign();
	}
	
	/// <summary>
	/// Dropping buttonLookups stops CheckButtonPresses from looking for grid buttons in the removed
	/// layout.
	/// </summary>
	public override void RemoveControls()
	{		
		base.RemoveControls();
		
		closeButton = null;
		buttonLookups = null;
	}
	
	/// <summary>
	/// Also cleans up any helper popup that is still open.
	/// </summary>
	public override void Cleanup ()
	{
		base.Cleanup();
		
		theChar = null;
		buttonLookups = null;
		
		if(this.extraPopup != null)
		{
			this.extraPopup.Cleanup();
			this.extraPopup = null;
		}
	}
	
	public override void FinishedSlideIn()
	{
		base.FinishedSlideIn();
	}
	
	/// <summary>
	/// Hook run when a purchase is confirmed, with idx as the selected index. Returning true makes
	/// CheckButtonPresses rebuild the grid, and false keeps the confirmation panel shown.
	/// </summary>
	public virtual bool PressedIdx(int idx)
	{
		return true;
	}
	
	/// <summary>
	/// Hook that decides whether the selected item can be paid for outright; the default accepts
	/// everything.
	/// </summary>
	public virtual bool CheckPressedAffordable(int idx)
	{
		return true; 
	}
	
	/// <summary>
	/// Once the slide-out animation ends, the screen is asked to drop its popup.
	/// </summary>
	public override void FinishedSlideOut()
	{
		base.FinishedSlideOut();
		
		screen.RemoveCharPopup();
	}
	
	/// <summary>
	/// Tears down the controls, switches to the new area's root layout and rebuilds tabs and grid
	/// for it.
	/// </summary>
	public void ChangeArea(int newArea)
	{		
		this.RemoveControls();
		
		this.area = newArea;
		rootName = "homeStorePop_Tab" + this.area;
		this.AddControls();
	}
	
	public void GotoMoneyStore()
	{
		screen.RemoveCharPopup();
        screen.AddMoneyStorePopup(0, true);
	}
	
	/// <summary>
	/// Hook run when the confirmation is declined, before the grid is rebuilt.
	/// </summary>
	public virtual void NegPressed()
	{
        
	}
	
	/// <summary>
	/// Reads input only while fully shown. Checks run in order: close button, tabs, grid buttons,
	/// then the confirmation buttons; a tab switch returns at once.
	/// </summary>
	public void CheckButtonPresses()
	{
		if(this.state == STATE_SHOWN)
		{
			// Input is ignored while any in-app purchase transaction is pending.
			if (InAppPurchaseManager.Get().CountPendingTransactions() != 0)
			{
				return;
			}
			
			if(this.closeButton != null && this.closeButton.IsPressedOnce() && pressTimer <= 0)
			{
				this.StartSlideOut();
			}
			else
			{					
				for(int i = 0; i < numTabs; ++i)
				{				
					if(area != i
					   && this.tabs[i] != null && this.tabs[i].IsPressedOnce() && pressTimer <= 0)
					{
						this.ChangeArea(i);
						// Debounces, so the tap that switched tabs is not read again in the new
						// layout.
						this.pressTimer = 0.2f;
						return;
					}
				}
				
				if(this.buttonLookups != null && this.root != null)
				{
					for(int i = 0; i < this.buttonLookups.Length; ++i)
					{
						UIControl_Container con = this.root.FindControl<UIControl_Container>("itembutton_" + i, true);
						
						if(con != null)
						{
							UIControl_Button b = con.FindControl<UIControl_Button>(false);
							
							// Only the first clicked button is handled. AddSurePanel sets mode to
							// MODE_SURE, so the confirmation block below is reached in the same
							// call.
							if(b != null && b.ClickedOnce() && pressTimer <= 0)
							{
								selectedLookup = buttonLookups[i];
								this.selectedAffordable = CheckPressedAffordable(this.selectedLookup);
							
								this.AddSurePanel();
								
								SoundManager.The().PlaySFX(1, 1.0f, false);
								
								break;
							}
						}
					}
				}
			
				if(this.mode == MODE_SURE)
				{
					UIControl_Button b = this.root.FindControl<UIControl_Button>("buttonPos", true);
					UIControl_Button r = this.root.FindControl<UIControl_Button>("buttonNeg", true);
					
					if(b != null && b.ClickedOnce() && pressTimer <= 0)
					{
						if(this.selectedAffordable)
						{
							// A false return leaves the confirmation panel up.
							if(PressedIdx(selectedLookup))
								this.AddStoreButtons();
							
						}else
						{
                            // A negative selected cost is a Piggies price the player lacks, so the
                            // money store is opened instead.
                            if (this.selectedCost < 0)
                            {
                                this.GotoMoneyStore();
                                return;
                            }
                            else if (game.CanTrade(this.selectedCost))
                            {
                                // Converts in steps of 10 Piggies for 10 × marbleExchange Marbles
                                // until the cost is met. For example, with 30 Marbles, a cost of
                                // 100 and an exchange of 5, two steps reach 130 Marbles and spend
                                // 20 Piggies. PressedIdx then buys with the new balance.
                                while (game.Marbles < this.selectedCost)
                                {
                                    game.Marbles += 10 * RemoteConfig.data.marbleExchange;
                                    game.Piggies -= 10;
                                }

                                this.PressedIdx(selectedLookup);
                                this.AddStoreButtons();
                            }
                            else
							{
                                this.GotoMoneyStore();
                                return;
							}
						}
					}
					
					// Declining calls NegPressed and returns to the item grid.
					if(r != null && r.ClickedOnce() && pressTimer <= 0)
					{
						this.NegPressed();
						this.AddStoreButtons();
						SoundManager.The().PlaySFX(1, 1.0f, false);
					}
				}
			}
			
		}
	}
	
	/// <summary>
	/// pressTimer counts down first, and input is read only on frames where it has already run out.
	/// While extraPopup is set, it receives the update instead of this popup's button checks.
	/// </summary>
	public override void Update (float elapsed)
	{
		base.Update(elapsed);
		
		if(this.pressTimer > 0)
			this.pressTimer -= elapsed;
		else
		{
			if(this.extraPopup != null)
			{
				this.extraPopup.Update(elapsed);
			}
			else
			{
				this.CheckButtonPresses();
			}
		}
	}
}
