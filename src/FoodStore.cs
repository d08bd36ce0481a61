/*
 * Store popup with three tabs: food and energy items that the character consumes at once, and
 * marble bundles. A negative item cost is paid in Piggies and a positive one in Marbles.
 * PressedIdx deducts the price and applies the item, while CheckPressedAffordable only tests
 * whether the player can pay. Button labels and the confirm question are reworded per tab.
 */
using UnityEngine;
using Priralin;

public class FoodStore : HomeStorePopup
{
	public FoodStore(Character ch, GameScreen sc, int area=0) : base(ch,sc,area)
	{
		// The index matches area: 0 Food, 1 Energy, 2 Marbles; numTabs must be at least 3.
		areaNames = new string[numTabs];
		areaNames[0] = "Food";
		areaNames[1] = "Energy";
		areaNames[2] = "Marbles";
		AddControls();
		StartSlideIn();
	}

	/// <summary>
	/// Returns true whenever the popup is shown, even if the player cannot pay, in which case
	/// nothing is charged. For example, a cost of -5 with 3 Piggies is refused, and with 8 Piggies
	/// it leaves 3.
	/// </summary>
	public override bool PressedIdx(int idx)
	{
		if( state != STATE_SHOWN )
			return false;
			
		StoreItemInfo info = storeInfos[idx];

		int usedCurrency = game.Marbles;
		int cost = info.cost;
		int checkVal = cost;
		if( checkVal < 0 )
		{
			usedCurrency = game.Piggies;
			checkVal = -checkVal;
		}
		
		if( checkVal <= usedCurrency )
		{
			if( cost < 0 )
				game.Piggies -= checkVal;
			else
				game.Marbles -= checkVal;
			SoundManager.The().PlaySFX(3,1f,true);
			
			// The tab comes from the item's type string, and any other type counts as a marble
			// bundle: id 1 grants 200 marbles, id 2 grants 500 and any other id grants 50.
			int area = 2;
			if( info.type == "Food" )
				area = 0;
			else if( info.type == "Energy" )
				area = 1;
			
			if( area < 2 )
			{
				theChar.EatFood(info);
			}
			else
			{
				int give = 50;
				if( info.id == 1 )
					give = 200;
				if( info.id == 2 )
					give = 500;
				game.Marbles += give;
			}
		}
		
		return true;
	}

	public override void SetupStoreButtonText(UIControl_Container button, int level, int id)
	{
		base.SetupStoreButtonText(button, level, id);
		
		if( area == 2 )
		{
			StoreItemInfo info = storeInfos[id];
			UIControl_Label label = button.FindControl<UIControl_Label>("levelTitle");
			label.text = "Marbles";
			UIControl_Label text = button.FindControl<UIControl_Label>("levelText");
			text.text = "" + MoneyStore.GetMarbles(info);
		}
		else if( area == 1 )
		{
			UIControl_Label label = button.FindControl<UIControl_Label>("levelTitle");
			label.text = "Refreshing";
			UIControl_Label text = button.FindControl<UIControl_Label>("levelText");
			text.text = "";
		}
		else
		{
			UIControl_Label label = button.FindControl<UIControl_Label>("levelTitle");
			label.text = "Tasty";
			UIControl_Label text = button.FindControl<UIControl_Label>("levelText");
			text.text = "";
		}

	}

	public override bool CheckPressedAffordable(int idx)
	{
		StoreItemInfo info = storeInfos[idx];

		int usedCurrency = game.Marbles;
		int cost = info.cost;
		int checkVal = cost;
		// Costs below -10000 count as affordable without checking any balance.
		if( checkVal < -10000 )
			return true;
		if( checkVal < 0 )
		{
			usedCurrency = game.Piggies;
			checkVal = -checkVal;
		}

		if( checkVal <= usedCurrency )
			return true;
		return false;
	}

	public override void AddControls()
	{
		base.AddControls();
		homeText[0].text = "Fridge";
	}
	
	public override void AddSurePanel()
	{
		base.AddSurePanel();
		// Only the default question is replaced, so any other text from the base class is kept.
		if( sureQuestion.text == "Buy now?" )
		{
			if( area == 0 )
				sureQuestion.text = "Eat now?";
			else if( area == 1 )
				sureQuestion.text = "Drink now?";
		}
	}

	public override void Cleanup()
	{
		base.Cleanup();
	}

	public override void FinishedSlideIn()
	{
		base.FinishedSlideIn();
	}

	public override void FinishedSlideOut()
	{
		base.FinishedSlideOut();
	}

	public override void Update(float elapsed)
	{		
		base.Update(elapsed);
	}


}
