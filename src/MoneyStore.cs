/*
 * Money store popup built on HomeStorePopup. Its tabs buy Piggies through in-app purchases, buy
 * Marbles with either currency and, on iPhone, restore purchases. The constructor fills the tab
 * names, then builds the controls and slides in. SetupStoreButtonText relabels each button per tab
 * and PressedIdx carries out the chosen purchase. Update credits newly delivered purchases to
 * Piggies by comparing purchase counts with those saved in PlayerPrefs.
 */
using System.Text;

using UnityEngine;
using Priralin;

// A popup that allows you to buy stuff
public class MoneyStore : HomeStorePopup
{
    public MoneyStore(GameScreen sc, int area = 0)
        : base(null, sc, area)
    {
        this.areaNames = new string[this.numTabs];
    
        this.areaNames[0] = "Piggies";
        this.areaNames[1] = "Marbles";
        
        // Only iPhone gets a Restore tab name; on other platforms the third name stays null.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            this.areaNames[2] = "Restore";
        }
        
        this.AddControls();
        this.StartSlideIn();
    }
        
    /// <summary>
    /// Ignores indices past the available item count and any request while another transaction is
    /// pending. The product id is a fixed prefix with idx appended. The question text shows a wait
    /// message until Update sees the delivery.
    /// </summary>
    public void PressedIAP(int idx)
    {
        if (idx >= InAppPurchaseManager.Get().GetAvailableItemCount())
        {
            return;
        }

        if (InAppPurchaseManager.Get().CountPendingTransactions() == 0)
        {
            SoundManager.The().PlaySFX(5, 1.0f, true);
            InAppPurchaseManager.Get().RequestPurchase("com.priralin.minimonsters.iap" + idx);
            this.sureQuestion.text = "Processing IAP - Please Wait..";
          
        }
    }

    public override void SetupStoreButtonText(UIControl_Container button, int level, int id)
    {
        base.SetupStoreButtonText(button, level, id);
                
        // id comes from the item's id field but is used here as an index into storeInfos.
        StoreItemInfo inf = this.storeInfos[id];
        
        if(this.area == 2)
		{
			string titText = "Restore";
			string levText = "";
			string costText = "Purchases";
			string costValue = "";
			
			UIControl_Label titTextObj = button.FindControl<UIControl_Label>("levelTitle", true);
			titTextObj.text = titText;
			
			UIControl_Label levTextObj = button.FindControl<UIControl_Label>("levelText", true);
			levTextObj.text = levText;
			
			UIControl_Label costTextObj = button.FindControl<UIControl_Label>("costTitle", true);
			costTextObj.text = costText;
			
			UIControl_Label costValueObj = button.FindControl<UIControl_Label>("itemcost", true);
			costValueObj.text = costValue;
		}
		else if(area == 1) // Marbles
		{						
			UIControl_Label titleText = button.FindControl<UIControl_Label>("levelTitle", true);
			titleText.text = "Marbles";
			
			UIControl_Label levelText = button.FindControl<UIControl_Label>("levelText", true);
			levelText.text = "" + MoneyStore.GetMarbles(inf);
		}
		else if(area == 0) // Piggies
		{						
			string msgTitle = "Not";
			string msgAvailable = "Availaible";
			string prompt = "Try Later";
			string moreCoins = string.Empty;
			
			// Need IAP
			InAppPurchaseItemData item = InAppPurchaseManager.Get().GetAvailableItemData(id);
			
			if(item != null)
			{
				string moreTitle = "" + game.GetCoinsForIAP(id);
		        			
				msgTitle = "" + item.title;
				msgAvailable = "" + item.currency + " " + item.price;				
                prompt = "Gives";
				moreCoins = "" + moreTitle;
			}
			
			UIControl_Label titleText = button.FindControl<UIControl_Label>("levelTitle", true);
			titleText.text = msgTitle;
			
			UIControl_Label levelText = button.FindControl<UIControl_Label>("levelText", true);
			levelText.text = msgAvailable;
			
			UIControl_Label costText = button.FindControl<UIControl_Label>("costTitle", true);
			costText.text = prompt;
			
			UIControl_Label costValue = button.FindControl<UIControl_Label>("itemcost", true);
			costValue.text = moreCoins;
        }
	}
	
	/// <summary>
	/// Marble amount granted per entry: id 1 gives 200, id 2 gives 500 and any other id 50.
	/// </summary>
	public static int GetMarbles(StoreItemInfo inf)
	{
		int marbles = 50;
		if(inf.id == 1) 
			marbles = 200;
		if(inf.id == 2) 
			marbles = 500;
		
		return marbles;
	}
	
	/// <summary>
	/// Returns false for Restore and Piggies entries, so the confirmation panel stays up while the
	/// platform handles the request. Marbles entries return true even when unaffordable, and then
	/// nothing is charged or granted.
	/// </summary>
	public override bool PressedIdx(int idx)
	{
		if(this.state != 2)
			return false;
		
		StoreItemInfo inf = this.storeInfos[idx];
		
		if(inf.type == "Restore")
		{
			InAppPurchaseManager.Get().RestorePurchases();
			
			return false;
			
		}else if(inf.type == "Piggies")
		{
			this.PressedIAP(inf.id);
			
			return false;
			
		}else if(inf.type == "Marbles")
		{					
			int currency = game.Marbles;
			
			int _cost = inf.cost;
			
			int cost = _cost;
			
			// Minus cost is pennies
			if(cost < 0)
			{
				currency = game.Piggies;
				cost = -cost;
			}
			
			if(cost <= currency)
			{
				if(_cost < 0)
				{
					game.Piggies -= cost;
								
				}else
					game.Marbles -= cost;
							
				SoundManager.The().PlaySFX(3, 1.0f, true);
							
				// Give coins
				int m = GetMarbles(inf);
				
				game.Marbles += m;
            }
		}
		
		return true;
	}
	
	public override void AddControls()
	{		
		base.AddControls();
		
		homeText[0].text = "Bank";
	}
	
	public override void Cleanup ()
	{
		base.Cleanup();
	}
	
	public override bool CheckPressedAffordable(int idx)
	{
		StoreItemInfo inf = this.storeInfos[idx];
		
		if(inf.type != "Marbles")
			return true;
		
		int currency = game.Marbles;
		
		int _cost = inf.cost;
		
		int cost = _cost;
		
		// Minus cost is pennies
		if(cost < -10000) // Not IAP
		{
			return true;
			
		}
		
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
	
	public override void FinishedSlideIn()
	{
		base.FinishedSlideIn();
	}
	
	public override void FinishedSlideOut()
	{
		base.FinishedSlideOut();
	}
    
    void Finished()
    {
        this.AddStoreButtons();
    }
	
	/// <summary>
	/// Each frame compares every available item's purchased quantity with the last count saved in
	/// PlayerPrefs, whose key gets a GAME_ prefix on Android. For a rise, e.g. saved 1 and now 3 at
	/// 100 coins per item, 200 Piggies are added. The new count is saved so those purchases are not
	/// credited again, and the grid is rebuilt, which leaves the confirmation panel.
	/// </summary>
	public override void Update (float elapsed)
	{
		string prefix = "";
		if (Application.platform == RuntimePlatform.Android)
		{
			prefix = "GAME_";
		}
		
		int _numItems = InAppPurchaseManager.Get().GetAvailableItemCount();
		for (int i = 0; i < _numItems; ++i)
		{
			InAppPurchaseItemData item = InAppPurchaseManager.Get().GetAvailableItemData(i);
			
			int quantity = InAppPurchaseManager.Get().GetPurchasedQuantity(item.itemId);
			int oldquantity = PlayerPrefs.GetInt(prefix + item.itemId, 0);
			
			if (oldquantity < quantity)
			{
				int delta = quantity - oldquantity;
				
				Analytics.LogEvent("New_IAPDelivered_" + i + PlayerPrefs.GetString("ABUser"), null, false);
				game.Piggies += (delta * game.GetCoinsForIAP(i));
				
				PlayerPrefs.SetInt(prefix + item.itemId, quantity);
				
				SoundManager.The().PlaySFX(4, 1.0f, true);
				Finished();
			}
		}
		
		base.Update(elapsed);
	}	
}
