/*
 * Runs the accessory shop popup, which has three tabs: Hats, Glasses and Marbles. A press buys the
 * item if the player can pay for it. The sign of an item's cost picks the currency: a positive
 * cost is paid in Marbles and a negative cost is paid in Piggies. A hat or glasses purchase goes
 * to Characters, while a Marbles-tab purchase adds marbles to the game total. The confirmation
 * panel lists the stat bonuses of hats and glasses, and the tab buttons show marble amounts.
 */
using UnityEngine;
using Priralin;

public class AccessoryStore : HomeStorePopup
{
	public AccessoryStore( Character ch, FixedScreen sc, int area = 0 ) : base( ch, sc, area )
	{
		// The slots are indexed by area, which is the tab index: 0 and 1 are accessory tabs and 2
		// is the marbles tab that other methods test for.
		areaNames = new string[ numTabs ];
		
		areaNames[0] = "Hats";
		areaNames[1] = "Glasses";
		areaNames[2] = "Marbles";
		
		AddControls();
		
		StartSlideIn();
	}
	
	/// <summary>
	/// Returns false only when the popup is not fully shown. Otherwise it returns true whether or
	/// not the purchase went through, because an unaffordable press simply does nothing.
	/// </summary>
	public override bool PressedIdx( int idx )
	{
		if ( state != STATE_SHOWN )
			return false;
		
		StoreItemInfo info = storeInfos[idx];
		
		int avail = game.Marbles;
		int cost = info.cost;
		
		int totalCost = cost;
		// A negative cost means the price is in Piggies. For example, a cost of -3 checks Piggies
		// against 3, while a cost of 3 checks Marbles against 3.
		if ( totalCost < 0 ) 
		{
			avail = game.Piggies;
			totalCost = -totalCost;
		}
		
		if ( totalCost <= avail )
		{
			if ( cost < 0 ) 
				game.Piggies -= totalCost;
			else
				game.Marbles -= totalCost;
			
			SoundManager.The().PlaySFX( 3, 1.0f, true );
			
			// The region comes from the item's type string, and any type other than Hats or
			// Glasses counts as a marble bundle.
			int region = 2;
			if ( info.type == "Hats" ) region = 0;
			else if ( info.type == "Glasses" ) region = 1;
			
			if ( region < 2 )
			{
				Characters.The().PurchaseAccessory( info.name, info.areas, region, info.id, 
												   info.level, info.tints[ info.tintChoice ], theChar );
				Analytics.LogEvent( "Accessory_Purchased_" + region + "_" + info.id, null, false );
			}
			else
			{
				// The amount comes from the bundle id: id 1 gives 200, id 2 gives 500 and any
				// other id gives 50. This is added after the cost has been taken off.
				int mar = 50;
				if ( info.id == 1 ) mar = 200;
				if ( info.id == 2 ) mar = 500;
				
				game.Marbles += mar;
			}
		}
		
		// Once the wardrobe is over full, the store closes itself, whether or not this press
		// bought anything.
		if ( Wardrobe.OverFull() && state == STATE_SHOWN )
		{
			StartSlideOut();
		}
		
		return true;
	}
	
	/// <summary>
	/// Maps a minigame constant from GameScreen to its display name, and returns an empty string
	/// for any other index.
	/// </summary>
	public static string GameNameFromIdx( int idx )
	{
		string name = "";
		
		switch ( idx )
		{
		case GameScreen.MINIGAMES_POGO:
			name = "Pogo";
		
			break;
			
		case GameScreen.MINIGAMES_MEMORY:
			name = "Memory";
			
			break;
			
		case GameScreen.MINIGAMES_SKATE:
			name = "Skate";
			
			break;
			
		case GameScreen.MINIGAMES_SING:
			name = "Sing";
			
			break;
		}
		
		return name;
	}
	
	public override void SetupSureText( UIControl_Container surePan )
	{
		base.SetupSureText( surePan );
		
		// Only the Hats and Glasses tabs get bonus text; the Marbles tab keeps the base text.
		if ( area < 2 )
		{
			//set level
			
			StoreItemInfo info = storeInfos[selectedLookup];
			
			UIControl_Label suretext2 = surePan.FindControl<UIControl_Label>("suretext2", true);
			suretext2.text = "";
			
			string text = "";
			string help = "";
			
			// Flag index i matches both a stat and the minigame whose constant equals i. For
			// example, flags {true,false,true,false} at level 2 give "+2 Strength +2 Agility " and
			// "Will help with Pogo and Skate games!".
			bool[] games = Accessory.GetUpgradeGames( info.areas );
			
			int numGames = 0;
			
			if ( games[0] )
			{
				text += "+" + info.level + " Strength ";
				numGames++;
			}
			
			if ( games[1] )
			{
				text += "+" + info.level + " Intelligence ";
				numGames++;
			}
			
			if ( games[2] )
			{
				text += "+" + info.level + " Agility ";
				numGames++;
			}
			
			if ( games[3] )
			{
				numGames++;
				text += "+" + info.level + " Confidence ";
			}
			
			if ( numGames == 4 )
			{
				help = "Will help with all games!";
			}
			else if ( numGames == 3 )
			{
				int on=0;
				
				while ( !games[on] ) on++;
				
				help = "Will help with " + GameNameFromIdx( on );
				on++;
				
				while ( !games[on] ) on++;
				help += ", " + GameNameFromIdx( on );
				on++;
				
				while ( !games[on] ) on++;
				help += " and " + GameNameFromIdx( on ) + " games!";
			}
			else if ( numGames == 2 )
			{
				int on = 0;
				
				while ( !games[on] ) on++;
				
				help = "Will help with " + GameNameFromIdx( on );
				on++;
				
				while ( !games[on] ) on++;
				help += " and " + GameNameFromIdx( on ) + " games!";
			}
			else if ( numGames == 1 )
			{
				int on=0;
				
				while ( !games[on] ) on++;
				
				help = "Will help with the " + GameNameFromIdx( on ) + " game!";
			}
			
			suretext2.text = text;
			
			UIControl_Label suretext3 = surePan.FindControl<UIControl_Label>("suretext3", true);
			
			suretext3.text = help;
		}
	}
	
	/// <summary>
	/// A cost below -10000 is treated as always affordable. Any other cost follows the same sign
	/// rule as PressedIdx.
	/// </summary>
	public override bool CheckPressedAffordable( int idx )
	{
		StoreItemInfo info = storeInfos[idx];
		
		int avail = game.Marbles;
		int cost = info.cost;
		
		int totalCost = cost;
		if ( totalCost < -10000 ) 
		{
			return true;
		}
		if ( totalCost < 0 ) 
		{
			avail = game.Piggies;
			totalCost = -totalCost;
		}
		
		return ( totalCost <= avail );
	}
	
	public override void AddControls()
	{
		base.AddControls();
		
		homeText[0].text = "Accessories";
	}
	
	public override void SetupStoreButtonText( UIControl_Container button, int level, int id )
	{
		base.SetupStoreButtonText( button, level, id );
		
		// Marble bundles show how many marbles they give, from MoneyStore.GetMarbles, in place of
		// the level labels.
		if ( area == 2 )
		{
			StoreItemInfo info = storeInfos[id];
			
			UIControl_Label mLabel = button.FindControl<UIControl_Label>("levelTitle", true);
			mLabel.text = "Marbles";
			
			UIControl_Label mText = button.FindControl<UIControl_Label>("levelText", true);
			mText.text = "" + MoneyStore.GetMarbles( info );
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
	
	public override void Update( float elapsed )
	{
		base.Update( elapsed );
	}
}
