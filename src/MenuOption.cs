/*
 * Represents one entry of a store or selection list, holding its song, character, cost and
 * purchase data with the button, icon and text controls that show it. Update is called repeatedly:
 * it hides the entry when its button is off screen, keeps the button texture in line with IsLocked
 * and sets the price label to a status. Clicked reports a hit on an unlocked entry and starts a
 * purchase restore for the Restore Purchases row. UpdatePriceTag fills the price from the in-app
 * purchase catalogue entry whose id matches iapId.
 */
using System;
using UnityEngine;

public class MenuOption
{
    public int songIndex = 0;
    public int characterIndex = 0;
    public int cost = 0;
    public int column;
    public int lockedStateOpt = -1;//-1 undefined, 0 unlocked, 1 locked

    public String name;
    public String description;
    public String iconPath;
    public String iapId;
    public String price = null;
    public string unlockingIaps;
    public bool readyToPurchase = false;
    public bool highlighted = false;
    public string type;
    public int rarity = 0;

    public SongConfig songConfig;

    UIControl_Button ctrl_Button;
    UIControl_TextureRegion ctrl_Icon;

    public UIControl_Text ctrl_Title;
    public UIControl_Text ctrl_Description;
    public UIControl_Text ctrl_Price;

    /// <summary>
    /// Selects the shop variant of the unlocked button texture in SetPadlockIcon.
    /// </summary>
    bool fromShop = false;

    public UIControl_TextureRegion[] ctrl_Stars = new UIControl_TextureRegion[5];

    public void SetVisible(bool visible)
    {
        if (ctrl_Button != null)
        {
            ctrl_Button.SetVisible(visible);
        }
        if (ctrl_Icon != null)
        {
            ctrl_Icon.SetVisible(visible);
        }
        if (ctrl_Title != null)
        {
            ctrl_Title.SetVisible(visible);
        }
        if (ctrl_Price != null)
        {
            ctrl_Price.SetVisible(visible);
        }
        if (ctrl_Description != null)
        {
            ctrl_Description.SetVisible(visible);
        }
    }

    /// <summary>
    /// Builds five new star icons from best scores saved in PlayerPrefs, keyed by characterIndex
    /// and scored against thresholds for the character argument. Stars 0 to 3 light up when their
    /// count is above 2, that is 3 or more; star 4 lights up when CharacterLevel (default 1)
    /// reaches rarity. Stars are placed along x in steps of starSize, so 20 gives x = 0, 20, 40,
    /// 60, 80. The array is returned and ctrl_Stars is not touched.
    /// </summary>
    public UIControl_TextureRegion[] CreateStarsFront(float starSize, int character) {
        UIControl_TextureRegion[] stars = new UIControl_TextureRegion[5];
        float bestTimeSing = PlayerPrefs.GetFloat("BestCharTime_" + characterIndex, 0);
        float bestJumpDist = PlayerPrefs.GetFloat("BestCharDist_" + characterIndex, 0);
        float bestSimon = PlayerPrefs.GetFloat("BestCharSimon_" + characterIndex, 0);
        float bestJumpHeight = PlayerPrefs.GetFloat("BestCharHeight_" + characterIndex, 0);

        int charLevel = PlayerPrefs.GetInt("CharacterLevel_" + characterIndex, 1);

        int starCountSingTime = game.CalcStarCountTime(bestTimeSing, character);
        int starCountJumpDist = game.CalcStarCountDist(bestJumpDist, character);
        int starCountJumpHeight = game.CalcStarCountHeight(bestJumpHeight, character);
        int starCountSimon = game.CalcStarCountSimon(bestSimon, character);

        if (starCountSingTime > 2)
        {
            stars[0] = UIControlFactory.Instance().CreateControl("Store_StarHighlighted_Sing") as UIControl_TextureRegion;
        } else
        {
            stars[0] = UIControlFactory.Instance().CreateControl("Store_StarDisabled") as UIControl_TextureRegion;
        }

        if (starCountJumpDist > 2)
        {
            stars[1] = UIControlFactory.Instance().CreateControl("Store_StarHighlighted_Jump") as UIControl_TextureRegion;
        }
        else
        {
            stars[1] = UIControlFactory.Instance().CreateControl("Store_StarDisabled") as UIControl_TextureRegion;
        }

        if (starCountJumpHeight > 2)
        {
            stars[2] = UIControlFactory.Instance().CreateControl("Store_StarHighlighted_Sing") as UIControl_TextureRegion;
        }
        else
        {
            stars[2] = UIControlFactory.Instance().CreateControl("Store_StarDisabled") as UIControl_TextureRegion;
        }

        if (starCountSimon > 2)
        {
            stars[3] = UIControlFactory.Instance().CreateControl("Store_StarHighlighted_Jump") as UIControl_TextureRegion;
        }
        else
        {
            stars[3] = UIControlFactory.Instance().CreateControl("Store_StarDisabled") as UIControl_TextureRegion;
        }

        if (charLevel >= rarity)
        {
            stars[4] = UIControlFactory.Instance().CreateControl("Store_StarHighlighted") as UIControl_TextureRegion;
        }
        else
        {
            stars[4] = UIControlFactory.Instance().CreateControl("Store_StarDisabled") as UIControl_TextureRegion;
        }

        for (int i = 0; i < 5; ++i)
        {
            UISystem.AddControl(stars[i]);
            stars[i].ScaleUniformlyToPixels((int) (starSize), UIControl.Axis.X);
            float xPos = starSize * i;
            float yPos = 0.0f;
            stars[i].SetPos(xPos, yPos);
        }

        return stars;

    }

    /// <summary>
    /// Changes the texture only when the wanted state differs from lockedStateOpt, so repeated
    /// calls do no work. The control is removed from UISystem and added back around the texture
    /// change.
    /// </summary>
    void SetPadlockIcon(bool b) {
        if( ctrl_Button != null) {
            if(b) {
				if( lockedStateOpt != 1) {
					UISystem.RemoveControl( ctrl_Button);
					ctrl_Button.SetTextureName( "Graphics/Store/st_button");
					UISystem.AddControl( ctrl_Button);
					lockedStateOpt = 1;
				}
            } else {
				if( lockedStateOpt != 0) {
					UISystem.RemoveControl( ctrl_Button);
					if(fromShop) {
						ctrl_Button.SetTextureName( "Graphics/Store/st_button_unlock_shop");						
					} else {
						ctrl_Button.SetTextureName( "Graphics/Store/st_button_unlocked");
					}
					UISystem.AddControl( ctrl_Button);
					lockedStateOpt = 0;
				}
            }
        }
    }

    /// <summary>
    /// The flag is stored even without a button. With a button, a highlight child sized to the
    /// button is added at its origin only when none exists; turning off detaches and removes it, so
    /// repeated calls never stack highlights.
    /// </summary>
    public void Highlight(bool doHighlight) {
        highlighted = doHighlight;
        if (ctrl_Button == null) {
            return;
        }
        UIControl existing = ctrl_Button.FindControl("Store_Button_Highlight");
        if( doHighlight && existing == null) {
            UIControl_TextureRegion highlightRegion = UIControlFactory.Instance().CreateControl("Store_Button_Highlight") as UIControl_TextureRegion;
            UISystem.AddControl(highlightRegion);
            highlightRegion.SetHeight(ctrl_Button.Height());
            highlightRegion.SetWidth(ctrl_Button.Width());
            ctrl_Button.AddChild(highlightRegion);
            highlightRegion.SetPos(0, 0);
        }else if(!doHighlight && existing != null) {
            if(existing.GetParent() != null) {
                existing.GetParent().RemoveChild(existing);
            }
            UISystem.RemoveControl(existing);
        }
    }

    public float Height() {
        if (ctrl_Button != null) {
            return ctrl_Button.Height();
        }
        return 0;
    }

    String ToString() {
        return "songIndex=" + songIndex + " characterIndex=" + characterIndex + " name=" + name + " iconPath=" + iconPath + " iapId=" + iapId + " unlockingIaps=" + unlockingIaps;
    }

    /// <summary>
    /// Scans the available in-app items for one whose itemId matches iapId. On a match it shows
    /// currency and price, or a placeholder when the price is empty, and marks the entry ready to
    /// purchase. With a null iapId or no match, nothing changes.
    /// </summary>
    public void UpdatePriceTag() {
        if (iapId != null) {
            for (int i = 0; i < InAppPurchaseManager.Get().GetAvailableItemCount(); ++i) {
                InAppPurchaseItemData itemData = InAppPurchaseManager.Get().GetAvailableItemData(i);

                if (itemData.itemId.CompareTo(iapId) == 0) {
                    string priceString = null;
                    if (itemData.price == null || itemData.price.Length == 0) {
                        priceString = "$ XX.XX";
                    }
                    else {
                        priceString = itemData.currency + " " + itemData.price;
                    }
                    readyToPurchase = true;
                    ctrl_Price.SetText( priceString);
                }
            }
        }
    }

    public bool Clicked() {
        // The hit is read once and reused, so the restore request and the return value see the
        // same click.
        bool hit = ctrl_Button != null && ctrl_Button.Clicked();

        if ( ctrl_Title != null && ctrl_Title.GetText().CompareTo("Restore Purchases") == 0) {
            //Ask for to restore
            if (hit) {
                InAppPurchaseManager.Get().RestorePurchases();
            }
        }
        bool clickable = !IsLocked();
        return (clickable && ctrl_Button != null && hit);
    }

    /// <summary>
    /// Reports every entry as unlocked, so Clicked depends only on the button hit.
    /// </summary>
    bool IsLocked() {
        return false;
    }

    /// <summary>
    /// ctrl_Price, and ctrl_Title on the unhighlighted path, are used without null checks, so both
    /// must be set before this runs.
    /// </summary>
    public void Update() {
        UpdateVisible();
        bool locked = IsLocked();
        SetPadlockIcon( locked);


        // Entries with no unlocking purchase, or that are unlocked, show a status instead of a
        // price. Highlighted entries read selected in blue; others read owned on a zoo screen or
        // for sale elsewhere, in green. The Restore Purchases row ends up with an empty price.
        if (unlockingIaps == null || unlockingIaps.Length == 0 || !locked) {
            if (highlighted) {
				if(ctrl_Price.GetText() != null && ctrl_Price.GetText().CompareTo("selected") != 0) {
					ctrl_Price.SetTextColor( new Color(0.0f, 0.3f, 1.0f, 1.0f ) );
					ctrl_Price.SetText("selected");
				}
            }
            else {
				if(ctrl_Price.GetText() != null && ctrl_Price.GetText().CompareTo("owned") != 0) {
					ctrl_Price.SetTextColor( new Color(0.5f, 1.0f, 0.5f, 1.0f ) );
					if(game.CurrentScreen.isZoo) {
						ctrl_Price.SetText("owned");
					}
					else {
						ctrl_Price.SetText("for sale");
					}
				}
				if(ctrl_Title.GetText().CompareTo("Restore Purchases") == 0) {
					ctrl_Price.SetText(string.Empty);
				  }
            }
            return;
        }

		if (ctrl_Price.GetText() == null || ctrl_Price.GetText().Length == 0) {
			if(locked) {
				ctrl_Price.SetText( "Connecting...");
				return;
			}
		}


        // While any purchase transaction is pending the price reads Waiting.... Once none remain,
        // the next call refreshes the real price through UpdatePriceTag.
        if (InAppPurchaseManager.Get().CountPendingTransactions() > 0)
        {
            ctrl_Price.SetText("Waiting...");
            return;
        }

        if (ctrl_Price.GetText() == "Waiting...")
        {
            UpdatePriceTag();
        }

        // A click on a locked entry requests the purchase only after UpdatePriceTag has matched
        // its item; otherwise it logs an analytics event.
        if (locked && ctrl_Button != null && ctrl_Button.Clicked()) {
            if (readyToPurchase)
            {
                InAppPurchaseManager.Get().RequestPurchase(iapId);
            }
            else
            {
                Analytics.LogEvent("NotReadyToPurchase");
                Debug.Log("Still not ready to purchase...");
            }
        }
    }

    void UpdateVisible() {
        if (ctrl_Button != null) {
            Rect r = ctrl_Button.ComputeFinalDimensions();
            // Visible when the button's vertical span overlaps the screen. With height 100, y =
            // -50 stays visible because its bottom is at 50, while y = -120 is hidden.
            bool visible = (r.y + Height()) > 0 && r.y < Screen.height;
            SetVisible(visible);
        }
    }
}
