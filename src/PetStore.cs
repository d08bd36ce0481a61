/*
 * Pet store popup built on HomeStorePopup whose tabs list character types by type name instead of
 * store config entries. Grid buttons and the confirmation panel map to indices in
 * Characters.The().types. PressedIdx creates the new character, charges Marbles or Piggies, slides
 * the popup out and asks for a name. When there are no characters yet, a help popup is shown and
 * suspends store input until it slides out.
 */
using UnityEngine;
using Priralin;

// A popup that allows you to buy monsters
public class PetStore : HomeStorePopup
{
	public PetStore(GameScreen sc, int area = 0)
		: base(null, sc, area)
	{	
		this.areaNames = new string[this.numTabs];
		
		this.areaNames[0] = "Magimals";
		this.areaNames[1] = "Electros";
		this.areaNames[2] = "Crazys";
				
		this.AddControls();
		this.StartSlideIn();
	}
		
	public override void AddControls()
	{		
		base.AddControls();
		
		homeText[0].text = "Monster Store";
	}
	
	
	/// <summary>
	/// Any negative cost here is a Piggies price shown as its absolute value. The icon path comes
	/// from the type's iconPath. SetupStoreButtonText is not called, so the labels show rarity.
	/// </summary>
	private UIControl_Container CreatePetButton(int index, CharacterType ch)
	{
		UIControl_Container button = UISystem.CreateControl<UIControl_Container>("item_button");
		
		button.id = "itembutton_" + index;
		
		UIControl_DrawCall tex = button.FindControl<UIControl_DrawCall>("item_texture", true);
		
		tex.MakeInfoUnique();
		
		if(ch.options.cost < 0) // Pennies
		{
			UIControl_Label count = button.FindControl<UIControl_Label>("itemcost", true);
			
			count.text = "" + (-ch.options.cost);
			
			UIControl_Sprite sprite = button.FindControl<UIControl_Sprite>("currencySprite", true);
			sprite.MakeInfoUnique();
			
			sprite.info.spriteId = "Atlas_PocketMoney";
			
		}else
		{			
			UIControl_Label count = button.FindControl<UIControl_Label>("itemcost", true);
			
			count.text = "" + ch.options.cost;
		}
		
		this.SetRarityText(button, ch);
		
		string path = "Graphics/Characters/" + ch.options.iconPath + "/Character_Icon";
		
		tex.info.customTexture = path;
		
		return button;
	}
	
	public void SetRarityText(UIControl_Container button, CharacterType ch)
	{
		UIControl_Label rareText = button.FindControl<UIControl_Label>("levelTitle", true);
		rareText.text = "Rarity";
		
		UIControl_Label levelText = button.FindControl<UIControl_Label>("levelText", true);
		levelText.text = "" + ch.options.rarity;
	}
	
	/// <summary>
	/// Does nothing unless fully shown. When the price is met, the character is created before the
	/// currency is taken, and NumCharacters - 1, the index of the last character, goes to
	/// AddPetCallback. It returns true whether or not anything was bought, so the base rebuilds the
	/// grid.
	/// </summary>
	public override bool PressedIdx(int idx)
	{		
		if(this.state != STATE_SHOWN)
			return false;
		
		CharacterType ch = Characters.The().types[idx];
		
		int currency = game.Marbles;
		
		int _cost = ch.options.cost;
		int cost = _cost;
		
		// Minus cost is pennies
		if(cost < 0)
		{
			currency = game.Piggies;
			cost = -cost;
		}
		
		if(cost <= currency)
		{
			game.CreateNewCharacter(idx, ch.options.name);
			
			if(_cost < 0)
			{
				game.Piggies -= cost;
								
			}else
				game.Marbles -= cost;
							
			SoundManager.The().PlaySFX(3, 1.0f, true);
			
            Analytics.LogEvent("New_Pet_Type_" + idx, null, false);
			Analytics.LogEvent("TotalPets_" + game.NumCharacters, null, false);
            
			this.StartSlideOut();
            game.The.AddPetCallback(game.NumCharacters-1);

            EtceteraWrapper.ShowAlertPrompt("Choose A Name For Your Monster!", "", "", "", "OK", "Cancel",
                                            Characters.The().types[idx].options.name);
		}
		
		return true;
	}
	
	/// <summary>
	/// Uses the same currency rule as PressedIdx, so the confirm handler only calls PressedIdx
	/// directly when this returns true.
	/// </summary>
	public override bool CheckPressedAffordable(int idx)
	{
		int currency = game.Marbles;
		
		CharacterType ch = Characters.The().types[idx];
		
		int _cost = ch.options.cost;
		
		int cost = _cost;
		
		// Minus cost is pennies
		if(cost < 0)
		{
			currency = game.Piggies;
			cost = -cost;
		}
		
		if(cost > currency)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Builds the panel from the character type. The base labelling writes level 1, which
	/// SetRarityText then overwrites with the rarity, so their order matters.
	/// </summary>
	public override void AddSurePanel()
	{
		CharacterType ch = Characters.The().types[selectedLookup];
		
		UIControl_Grid store = this.root.FindControl<UIControl_Grid>("store_grid", true);
		store.RemoveAll();
		
		this.buttonLookups = null;
		
		string path = "Graphics/Characters/" + ch.options.iconPath + "/Character_Icon";
		                
		UIControl_Container surePan =  CreateSurePanel("base_sure_pop", path, ch.options.cost, "255,255,255,255", 0, 1);
		
		this.SetRarityText(surePan, ch);
		this.SetupSureText(surePan);
		
		store.Add(surePan);
		
		mode = MODE_SURE;
		
		this.root.DrawCallChanged();
		this.root.Realign();		
	}

	public override void AddStoreButtons()
	{
		UIControl_Grid store = this.root.FindControl<UIControl_Grid>("store_grid", true);
		store.RemoveAll();
		
		// Only types up to and including topTypeIdx are listed; e.g. topTypeIdx 5 scans indices 0
		// to 5.
		int max = Characters.The().topTypeIdx + 1;
		
		int count = 0;
		for(int i = 0; i < max; ++i)
		{
			CharacterType ch = Characters.The().types[i];
			
			if(ch.options.type == this.areaNames[this.area])
				++count;
		}
		
		buttonLookups = new int[count];
		
		count = 0;
		
		for(int i = 0; i < max; ++i)
		{
			CharacterType ch = Characters.The().types[i];
			
			if(ch.options.type == this.areaNames[this.area])
			{
				UIControl_Container button = this.root.FindControl<UIControl_Container>("itembutton_" + count, true);
				
				if(button == null)
				{
					button = CreatePetButton(count, ch);
					
					// Stores the type index, which PressedIdx and CheckPressedAffordable use
					// directly.
					buttonLookups[count] = i;
					
					this.root.FindControl<UIControl_Grid>("store_grid", true).Add(button);
				}
				
				++count;
			}
		}
		
		this.root.DrawCallChanged();
		this.root.Realign();
		
		mode = MODE_STORE;
	}
	
	public override void Cleanup ()
	{
		base.Cleanup();
	}
	
	/// <summary>
	/// Fills the panel's name and description lines from the selected type.
	/// </summary>
	public override void SetupSureText(UIControl_Container surePan)
	{
        CharacterType ch = Characters.The().types[selectedLookup];
				
		UIControl_Label l = surePan.FindControl<UIControl_Label>("suretext1", true);
		
        l.text = ch.options.name;
        
        UIControl_Label l2 = surePan.FindControl<UIControl_Label>("suretext3", true);

        l2.text = ch.options.description;
    }
	
	public override void FinishedSlideIn()
	{
		base.FinishedSlideIn();
		
		// Setting extraPopup makes Update forward to the help popup instead of reading store
		// buttons until HelpSlidOut clears it.
		if(game.NumCharacters == 0)
		{
			string txt = "Here you can find the available\nMonsters to buy. You can\nonly afford one in each tab at\nthe moment but start collecting\nMarbles and Piggies and\neventually you'll get more!";
			
			HelpPop help = new HelpPop(this, "Buying A Monster", txt);
			
			this.extraPopup = help;
		}
	}
	
	public override void FinishedSlideOut()
	{
		base.FinishedSlideOut();
	}
	
	public override void Update (float elapsed)
	{
		base.Update(elapsed);
	}
}
