/*
 * Runs the wardrobe popup with three areas: hats, glasses, and an upgrade area that buys more
 * storage. Capacity is kept in PlayerPrefs; whenever stored accessories exceed it, the popup
 * forces a choice between upgrading and losing an arrived item. AddStoreButtons fills the grid and
 * buttonLookups, which maps button slots to accessory indices and uses -1 for remove or upgrade.
 * PressedIdx acts on the chosen index, while AddSurePanel and SetupSureText fill the confirmation
 * panel.
 */
using UnityEngine;

public class Wardrobe : HomeStorePopup {
    public Wardrobe( Character ch, GameScreen sc, int area = 0 ) : base( ch, sc, area ) {
        // The area names also serve as folder and file prefixes in icon paths, so their order must
        // match areas 0 to 2.
        areaNames = new string[ numTabs ];
        areaNames [ 0 ] = "Hats";
        areaNames [ 1 ] = "Glasses";
        areaNames [ 2 ] = "Upgrade";
        AddControls ();
        StartSlideIn ();
    }

    /// <summary>
    /// Falls back to one wardrobeSpaceGain from RemoteConfig until a value has been saved.
    /// </summary>
    public static int capacity {
        get {
            return PlayerPrefs.GetInt( "WardrobeCapacity", RemoteConfig.data.wardrobeSpaceGain );
        }
        set {
            PlayerPrefs.SetInt( "WardrobeCapacity", value );
        }
    }

    public override bool PressedIdx( int idx ) {
        if ( state != STATE_SHOWN ) {
            return false;
        }

        // While overfull, a press outside the upgrade area switches to that area instead of
        // acting.
        if ( OverFull() && area != 2 ) {
            ChangeArea( 2 );
            return false;
        }

        if ( area == 2 ) {
            // The cost is read before capacity grows, so it prices the size being bought and not
            // the next one. The controls are then rebuilt so the header shows the new size.
            int cost = GetUpCost();
            int newSize = capacity + RemoteConfig.data.wardrobeSpaceGain;
            capacity = newSize;
            game.Piggies -= cost;

            this.RemoveControls();
            this.AddControls();
        } else if ( idx < 0 ) {
            if ( theChar.accessories[ area ] != null ) {
                theChar.accessories[ area ].StopRendering();
                theChar.accessories[ area ].theChar = null;
                theChar.accessories[ area ] = null;
            }
        } else {
            // Other indices address Characters.The().accessories directly and put that accessory
            // on the character.
            Accessory acc = Characters.The().accessories[ idx ];


            theChar.AddListAccessory( acc );
            acc.StartRendering();
        }

        SoundManager.The().PlaySFX( 3, 1.0f, true );
        return true;
    }

    public override void AddSurePanel() {
        Priralin.UIControl_Grid grid = root.FindControl<Priralin.UIControl_Grid>( "store_grid", true );
        grid.RemoveAll();

        buttonLookups = null;
        // The upgrade panel shows the cost as a negative amount and the size after upgrade. The
        // question reads Upgrade now? only when selectedAffordable is set.
        if ( area == 2 ) {
            string icon = "Graphics/Pet Accessories/Wardrobe/Wardrobe_0";
            int currentSize = capacity;
            int newSize = currentSize + RemoteConfig.data.wardrobeSpaceGain;
            int cost = GetUpCost();
            Priralin.UIControl_Container surePanel = CreateSurePanel( "base_sure_pop", icon, -cost, "255,255,255,255", 0, newSize );
            Priralin.UIControl_Label question = surePanel.FindControl<Priralin.UIControl_Label>( "sureQuestion", true );
            if ( selectedAffordable ) {
                question.text = "Upgrade now?";
            }
            grid.Add( surePanel );
        } else {
            Accessory acc = null;
            // A negative selection means the character's current accessory in this area. With
            // none, the method returns with the grid already cleared and mode unchanged.
            if ( selectedLookup < 0 ) {
                acc = theChar.accessories[ area ];
            } else {
                acc = Characters.The().accessories[ selectedLookup ];
            }

            if ( acc == null ) {
                return;
            }

            string icon = "Graphics/Pet Accessories/" + areaNames[ acc.regionId ] + "/" + areaNames[ acc.regionId ] + "_" + acc.accId;
            string color = acc.color;

            Priralin.UIControl_Container surePanel = CreateSurePanel( "base_sure_pop", icon, 0, color, 0, acc.level );
            Priralin.UIControl_Label suretext1 = surePanel.FindControl<Priralin.UIControl_Label>( "suretext1", true );
            Priralin.UIControl_Label question = surePanel.FindControl<Priralin.UIControl_Label>( "sureQuestion", true );
            // When overfull, the panel becomes an upgrade-or-lose choice, with the buttons
            // relabelled Upgrade and Lose.
            if ( OverFull() ) {
                suretext1.text = "Not Enough Room!";
                Priralin.UIControl_Label suretext3 = surePanel.FindControl<Priralin.UIControl_Label>( "suretext3", true );
                suretext3.text = "This item was sent to\nwardrobe but will not fit!";
                question.text = "Upgrade Wardrobe or lose item?";
                Priralin.UIControl_Button posBtn = surePanel.FindControl<Priralin.UIControl_Button>( "buttonPos", true );
                Priralin.UIControl_Button negBtn = surePanel.FindControl<Priralin.UIControl_Button>( "buttonNeg", true );
                posBtn.SetTextInChildLabels( "Upgrade" );
                negBtn.SetTextInChildLabels( "Lose" );
            } else {
                suretext1.text = acc.name;
                question.text = "Wear Now?";
                if ( selectedLookup < 0 ) {
                    question.text = "Remove Item?";
                }
            }

            SetupSureText( surePanel );

            grid.Add( surePanel );
        }

        // Mode is set after the grid is filled; then the root is marked for redraw and realigned
        // so the new panel is laid out.
        this.mode = MODE_SURE;

        root.DrawCallChanged();
        root.Realign();

    }

    public override void SetupStoreButtonText( Priralin.UIControl_Container button, int level, int id ) {
        base.SetupStoreButtonText( button, level, id );

        // Upgrade buttons read To Size, and remove buttons (negative id) read Remove Item.
        if ( area == 2 ) {
            Priralin.UIControl_Label levelTitle = button.FindControl<Priralin.UIControl_Label>( "levelTitle", true );
            levelTitle.text = "To Size";
        }

        if ( id < 0 ) {
            Priralin.UIControl_Label levelTitle = button.FindControl<Priralin.UIControl_Label>( "levelTitle", true );
            levelTitle.text = "Remove";

            Priralin.UIControl_Label costTitle = button.FindControl<Priralin.UIControl_Label>( "costTitle", true );
            costTitle.text = "Item";
        }
    }

    public void AddUpgradeButton() {
        // The upgrade area uses a single slot mapped to -1, and its button is built only when
        // itembutton_0 does not exist yet.
        buttonLookups = new int[ 1 ];
        Priralin.UIControl_Container button = root.FindControl<Priralin.UIControl_Container>( "itembutton_" + 0, true );
        if ( button == null ) {
            buttonLookups[ 0 ] = -1;
            string icon = "Graphics/Pet Accessories/Wardrobe/Wardrobe_0";
            int currentSize = capacity;
            int newSize = currentSize + RemoteConfig.data.wardrobeSpaceGain;
            int cost = GetUpCost();
            button = CreateStoreButton( 0, -cost, icon, "255,255,255,255", 0, newSize );
            Priralin.UIControl_Grid grid = root.FindControl<Priralin.UIControl_Grid>( "store_grid", true );

            grid.Add( button );
        }

        this.mode = MODE_STORE;

        root.DrawCallChanged();
        root.Realign();
    }

    /// <summary>
    /// True only when stored contents strictly exceed capacity, so a wardrobe exactly at capacity
    /// is not overfull.
    /// </summary>
    public static bool OverFull() {
        return Characters.The().WardrobeContents() > capacity;
    }

    public override void NegPressed() {
        if ( OverFull() && area != 2 && selectedLookup >= 0 ) {
            Accessory acc = Characters.The().accessories[ selectedLookup ];
            // Only an item still in the arrived state is marked lost, so settled items are never
            // affected.
            if ( acc.status == Accessory.STATUS_ARRIVED ) {
                acc.status = Accessory.STATUS_LOST;
            }
        }
    }

    public override void AddStoreButtons() {
        Priralin.UIControl_Grid grid = root.FindControl<Priralin.UIControl_Grid>( "store_grid", true );
        grid.RemoveAll();
        int amt = Characters.The().numAcc;

        // When overfull outside the upgrade area, the selection falls on the highest-index arrived
        // accessory, or the last accessory if none has arrived. The sure panel then replaces the
        // list.
        if ( OverFull() && area != 2 ) {
            selectedLookup = amt - 1;

            for ( int i = 0; i < amt; i++ ) {
                Accessory acc = Characters.The().accessories[ i ];
                if ( acc.status == Accessory.STATUS_ARRIVED ) {
                    selectedLookup = i;
                }
            }

            AddSurePanel();
            return;
        } else if ( area == 2 ) {
            AddUpgradeButton();
            return;
        }

        int numItems = 0;
        // The first pass settles arrived items to normal and counts items stored for this area: no
        // character, matching region, not lost.
        for ( int i = 0; i < amt; i++ ) {
            Accessory acc = Characters.The().accessories[ i ];
            if ( acc.status == Accessory.STATUS_ARRIVED && area != 2 && !OverFull() ) {
                acc.status = Accessory.STATUS_NORMAL;
            }

            if ( acc.CharID < 0 && acc.regionId == area && acc.status != Accessory.STATUS_LOST ) {//in wardrobe
                numItems++;
            }
        }

        // One extra slot is reserved at the end for the remove button. For example, three stored
        // hats give four lookups: slots 0 to 2 map to accessory indices and slot 3 to -1.
        buttonLookups = new int[ numItems + 1 ];
        int lastOne = numItems;
        numItems = 0;
        for ( int i = 0; i < amt; i++ ) {
            Accessory acc = Characters.The().accessories[ i ];
            if ( acc.CharID < 0 && acc.regionId == area && acc.status != Accessory.STATUS_LOST ) {

                // Buttons are found by slot name and created only when missing, so repeated calls
                // reuse existing buttons.
                Priralin.UIControl_Container button = root.FindControl<Priralin.UIControl_Container>( "itembutton_" + numItems, true );
                if ( button == null ) {
                    buttonLookups[ numItems ] = i;
                    string icon = "Graphics/Pet Accessories/" + areaNames[ area ] + "/" + areaNames[ area ] + "_" + acc.accId;
                    string color = acc.color;
                    button = CreateStoreButton( numItems, 0, icon, color, 0, acc.level );

                    grid.Add( button );
                }

                numItems++;
            }
        }

        // The remove button appears only when the character has something in this area, but its
        // slot is set to -1 either way.
        if ( theChar.accessories[ area ] != null ) {
            Priralin.UIControl_Container button = root.FindControl<Priralin.UIControl_Container>( "itembutton_" + lastOne, true );
            if ( button == null ) {
                button = CreateStoreButton( lastOne, 0, theChar.accessories[ area ].GetPath(), theChar.accessories[ area ].color, -1, 0 );
                grid.Add( button );
            }
        }

        buttonLookups[ lastOne ] = -1;

        this.mode = MODE_STORE;

        root.DrawCallChanged();
        root.Realign();
    }

    public int GetUpCost() {
        int currentSize = capacity;
        int newSize = currentSize + RemoteConfig.data.wardrobeSpaceGain;
        // Prices the whole new size, not only the increment. With capacity 10, gain 5, cost per
        // size 20 and removal cost 30, the cost is 20 x 15 - 30 = 270, truncated to int.
        float upCost = (float)RemoteConfig.data.wardrobeBaseCostPerSize * newSize - (float)RemoteConfig.data.wardrobeRemoveCost;
        int cost = ( int )upCost;
        return cost;
    }

    public override bool CheckPressedAffordable( int idx ) {
        // Picking an item is free. A negative index is priced at the upgrade cost and is
        // affordable when that does not exceed Piggies.
        if ( idx >= 0 ) {
            return true;
        }

        int cost = GetUpCost();
        return cost <= game.Piggies;
    }

    public override void AddControls() {
        base.AddControls();
        int amt = Characters.The().WardrobeContents();
        // The header shows stored count over capacity, e.g. Wardrobe : 7/10.
        homeText[ 0 ].text = "Wardrobe : " + amt + "/" + capacity;
    }

    public override void SetupSureText( Priralin.UIControl_Container surePan ) {
        // Buff text is written only for the hat and glasses areas when not overfull, since the
        // overfull panel uses suretext3 for its warning.
        if ( area < 2 && !OverFull() ) {
            Accessory acc = null;
            if ( selectedLookup < 0 ) {
                acc = theChar.accessories[ area ];
            } else {
                acc = Characters.The().accessories[ selectedLookup ];
            }

            if ( acc == null ) {
                return;
            }

            Priralin.UIControl_Label suretext2 = surePan.FindControl<Priralin.UIControl_Label>( "suretext2", true );
            suretext2.text = "";

            string buffs = "";
            string help = "";
            // Each of the four game flags adds +level to one stat: 0 Strength, 1 Intelligence, 2
            // Agility, 3 Confidence.
            bool[] games = Accessory.GetUpgradeGames( acc.gearAreas );
            int numGames = 0;
            if ( games[ 0 ] ) {
                buffs += "+" + acc.level + " Strength ";
                numGames++;
            }
            if ( games[ 1 ] ) {
                buffs += "+" + acc.level + " Intelligence ";
                numGames++;
            }
            if ( games[ 2 ] ) {
                buffs += "+" + acc.level + " Agility ";
                numGames++;
            }
            if ( games[ 3 ] ) {
                numGames++;
                buffs += "+" + acc.level + " Confidence ";
            }

            // The empty for loops skip ahead to the next set flag, and numGames ensures one
            // exists. With only flags 0 and 2 set, the text names those two games joined by and.
            if ( numGames == 4 ) {
                help = "Will help with all games!";
            } else if ( numGames == 3 ) {
                int idx = 0;
                for ( ; !games[ idx ]; idx++ ) { }
                help = "Will help with " + AccessoryStore.GameNameFromIdx( idx );
                idx++;
                for ( ; !games[ idx ]; idx++ ) { }
                help += ", " + AccessoryStore.GameNameFromIdx( idx );
                idx++;
                for ( ; !games[ idx ]; idx++ ) { }
                help += " and " + AccessoryStore.GameNameFromIdx( idx ) + " games!";
            } else if ( numGames == 2 ) {
                int idx = 0;
                for ( ; !games[ idx ]; idx++ ) { }
                help = "Will help with " + AccessoryStore.GameNameFromIdx( idx );
                idx++;
                for ( ; !games[ idx ]; idx++ ) { }
                help += " and " + AccessoryStore.GameNameFromIdx( idx ) + " games!";
            } else if ( numGames == 1 ) {
                int idx = 0;
                for ( ; !games[ idx ]; idx++ ) { }
                help = "Will help with the " + AccessoryStore.GameNameFromIdx( idx ) + " game!";
            }

            suretext2.text = buffs;

            Priralin.UIControl_Label suretext3 = surePan.FindControl<Priralin.UIControl_Label>( "suretext3", true );
            suretext3.text = help;
        }
    }


    /// <summary>
    /// Cleanup, the slide callbacks and Update only defer to the base popup.
    /// </summary>
    public override void Cleanup() {
        base.Cleanup();
    }

    public override void FinishedSlideIn() {
        base.FinishedSlideIn();
    }

    public override void FinishedSlideOut() {
        base.FinishedSlideOut();
    }

    public override void Update( float elapsed ) {
        base.Update( elapsed );

    }
}
